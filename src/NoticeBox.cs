/*
 * A banner at the top of the screen that queues notice messages and shows them one at a time,
 * sliding the panel in and out with LeanTween. Register adds a message to the back of the queue
 * and RegisterAstFirst puts one at the front. The CheckStatus coroutine polls the queue every
 * frame, and ShowContents hides the banner once a message's duration has passed. The isShowing
 * flag links the two so that only one message is on screen at a time. Scene loads resume polling
 * in the four listed scenes and force-hide the banner in any other scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

// 화면 상단의 알림 메시지 박스
public class NoticeBox : UIBehaviour
{
    private Queue<MsgBox> noticeList = new Queue<MsgBox>();
    private List<string> ableSceneNames = new List<string>();

    private struct MsgBox
    {
        public string msg;
        public float duration;
    }

    private RectTransform caching;

    public Text txt;
    public Image bg;

    private bool isShowing = false;

    protected override void OnEnable()
    {
        SceneManager.sceneLoaded += OnLevelFinishedLoading;
    }

    protected override void OnDisable()
    {
        SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    protected override void Start()
    {
        // Notices are allowed only in these scenes, and OnLevelFinishedLoading matches the loaded
        // scene's name against this list.
        ableSceneNames.Add(UISceneController.GetSceneName(UISceneController.Scene.Garden));
        ableSceneNames.Add(UISceneController.GetSceneName(UISceneController.Scene.Main));
        ableSceneNames.Add(UISceneController.GetSceneName(UISceneController.Scene.PVPLobby));
        ableSceneNames.Add(UISceneController.GetSceneName(UISceneController.Scene.TournamentLobby));
        caching = GetComponent<RectTransform>();
        // The banner starts hidden before polling begins.
        PowerHide();
        StartCoroutine("CheckStatus");
    }

    public void Register(string pMsg, float pDuration)
    {
        noticeList.Enqueue(GetMsgBox(pMsg, pDuration));
    }

    public void RegisterAstFirst(string pMsg, float pDuration)
    {
        // Queue has no insert, so the queue is rebuilt and the existing entries keep their order
        // behind the new message.
        MsgBox[] arr = noticeList.ToArray();
        noticeList.Clear();
        noticeList.Enqueue(GetMsgBox(pMsg, pDuration));
        for (int i = 0; i < arr.Length; i++) { noticeList.Enqueue(arr[i]); }
    }

    private void PowerHide()
    {
        isShowing = false;
        StopCoroutine("CheckStatus");
        StopCoroutine("ShowContents");
        LeanTween.cancel(gameObject);
        // y 90 is the hidden resting position and y 0 the shown one; a 0-second move snaps the
        // panel there at once.
        if (caching != null) LeanTween.move(caching, new Vector2(0, 90), 0f);
        bg.enabled = false;
        txt.enabled = false;
    }

    private void OnLevelFinishedLoading(Scene pScene, LoadSceneMode pMode)
    {
        // Ignores scene loads that arrive before Start has cached the RectTransform.
        if (caching == null) return;
        bool isShow = false;
        for (int i = 0; i < ableSceneNames.Count; i++) {
            if (pScene.name.Equals(ableSceneNames[i])) {
                isShow = true;
                break;
            }
        }

        if (isShow) StartCoroutine("CheckStatus");
        else PowerHide();
    }

    private IEnumerator CheckStatus()
    {
        while (true) {
            if (noticeList.Count > 0 && !isShowing) {
                MsgBox mb = noticeList.Dequeue();
                isShowing = true;
                bg.enabled = true;
                // The background appears one second before the text and the slide-in.
                yield return WaitSecond.Get(1f);
                txt.enabled = true;
                UpdateText(mb.msg);
                LeanTween.cancel(gameObject);
                LeanTween.move(caching, new Vector2(0, 0), 0.5f).setEase(LeanTweenType.easeOutExpo);
                yield return WaitSecond.Get(0.5f);
                // Waiting on ShowContents stops the loop from taking the next message until the
                // banner has slid back and cleared isShowing.
                yield return StartCoroutine("ShowContents", mb.duration);
            }
            yield return null;
        }
    }

    private IEnumerator ShowContents(float pDuration)
    {
        yield return WaitSecond.Get(pDuration);
        LeanTween.cancel(gameObject);
        LeanTween.move(caching, new Vector2(0, 90), 0.5f).setEase(LeanTweenType.easeOutExpo);
        yield return WaitSecond.Get(0.5f);
        bg.enabled = false;
        txt.enabled = false;
        isShowing = false;
    }

    private void UpdateText(string pMsg)
    {
        txt.text = pMsg;
    }

    private MsgBox GetMsgBox(string pMsg, float pDuration)
    {
        MsgBox mb = new MsgBox();
        mb.msg = pMsg;
        mb.duration = pDuration;
        return mb;
    }

    public static void warn()
    {
    }
}
