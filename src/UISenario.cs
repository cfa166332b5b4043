/*
 * Plays a scripted two-sided dialogue scene. It loads a scenario by episode and stage, then steps
 * through its dialogue entries one phase at a time. Each phase uses tweens to slide the left and
 * right avatars in, out or into speaking position, plays an emotion and a stamp effect, then types
 * the line into the talk box. Tween callbacks set per-side completion flags that the typing
 * coroutine waits on, and tapping the talk box cuts typing short. The next button advances
 * currentPhase and rebuilds the scene, past the last entry the scene leaves, and the skip button
 * leaves at any time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;

using GameLib;

public class UISenario : MonoBehaviour
{
    /// <summary>
    /// Resource name of the scenario; episode 2 and stage 3 give "senario_2_3".
    /// </summary>
    protected static string STAGE_PREFIX = "senario_{0}_{1}";

    /// <summary>
    /// Tags around highlighted text; UpdateText reveals a whole highlighted span at once rather
    /// than three characters per frame.
    /// </summary>
    protected static readonly string HIGHLIGHT_ST = "<color=";
    protected static readonly string HIGHLIGHT_ED = "</color>";

    public enum CalledScene
    {
        STORY,
        EVENT_STORY
    }

    public enum Direction
    {
        LEFT,
        RIGHT
    }

    /// <summary>
    /// Tween durations in seconds: activeTime moves an avatar between speaking and waiting
    /// positions, and the other two slide it off or onto the screen.
    /// </summary>
    protected float activeTime = 0.1f;

    protected float screenOutTime = 0.5f;

    protected float screenInTime = 0.5f;

    /// <summary>
    /// SpwanStamp uses one stamp index into this array, stampL/stampR and stampLPos/stampRPos, so
    /// these arrays must line up.
    /// </summary>
    public SoundManager.SfxName[] stampSnd;

    public GameObject root;

    public GameObject labelLBG;

    public GameObject labelRBG;

    public GameObject[] stampL;

    public GameObject[] stampR;

    public Image bg;

    public Button btnDialouge;

    public Button btnSkip;

    public Button btnNext;

    public Text txtDialogue;

    public Text txtLName;

    public Text txtRName;

    public Vector3[] stampLPos;

    public Vector3[] stampRPos;

    public Transform cam3d;


    protected Senario senario;

    protected AvatarController avatarLeft;

    protected AvatarController avatarRight;

    protected bool isCompleteScaleL = false;

    protected bool isCompleteScaleR = false;

    /// <summary>
    /// Avatar names from the last phase; BuildFx compares them with the new names to keep, replace
    /// or first spawn an avatar.
    /// </summary>
    protected string prevAvatarLeft;

    protected string prevAvatarRight;

    /// <summary>
    /// Index into senario.dialouge; only the next button advances it.
    /// </summary>
    public int currentPhase = 0;

    public bool useTuto;

    /// <summary>
    /// Set when a side's avatar reaches speaking position or is missing; BuildPhase resets them and
    /// UpdateText polls them.
    /// </summary>
    protected bool isLComplete = false;

    protected bool isRComplete = false;

    protected bool isMoving;

    protected CalledScene curCalledScene = CalledScene.STORY;

    /// <summary>
    /// Never reset here, so only the first phase plays the expansion tween; later phases find the
    /// box already full width.
    /// </summary>
    bool isCompleteTalkBox = false;

    /// <summary>
    /// SetData runs as a coroutine, so the first phase is built a few frames later, after the fader
    /// hides.
    /// </summary>
    public virtual void Init(CalledScene pCalledScene)
    {
        curCalledScene = pCalledScene;

        StartCoroutine(SetData());
    }

    protected virtual IEnumerator SetData()
    {
        isMoving = false;
        useTuto = FindObjectOfType<TutorialStory>() != null;

        LoadSenarioData();

        root.SetActive(true);

        // Width zero lets ExpandTalkBox grow the box from 0 to 1280.
        btnDialouge.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 240f);

        // The listener removes itself so a second tap cannot call OnLeave again.
        btnSkip.onClick.AddListener(() => {    OnLeave();
            LeanTween.cancelAll();
            btnSkip.onClick.RemoveAllListeners();
        });

        // Polls each frame while the fader texture is active so the first phase does not play
        // under the fade.
        while (UISceneController.Instance.compFader.texture.gameObject.activeSelf)
        {
           yield return WaitSecond.EndOfFrame;
        }

        BuildPhase();
    }

    public virtual void OnLeave()
    {
        isMoving = true;

        // Stops tweens and coroutines first, so no pending callback or delayed stamp touches the
        // scene while it changes.
        LeanTween.cancelAll();
        StopAllCoroutines();

        DynamicEnvironment.CurQualityMode = UIHelper.QualityMode.STORY;

        UISceneController.Instance.ChangeScene(UISceneController.Scene.StoryStage, true);
    }

    protected virtual void LoadSenarioData()
    {
        // Reads the scenario text asset and decodes it from JSON into the Senario used by every
        // phase.
        TextAsset temp = ResourceManager.LoadSenario(string.Format(STAGE_PREFIX, DynamicEnvironment.EpisodeIndex, DynamicEnvironment.StageIndex));
        senario = NJson.Decode<Senario>(temp.text);

        bg.sprite = ResourceManager.LoadSenarioTexture(senario.bgName);

        txtDialogue.text = string.Empty;
    }

    public void BuildPhase()
    {
        // Stops tweens left over from the previous phase before the stamps and labels are reset.
        LeanTween.cancelAll(true);

        // Indexes stampR with the length of stampL, so stampR needs at least as many entries.
        for (int i = 0; i < stampL.Length; i++)
        {
            // A visible stamp with an Animator gets its "finish" trigger, and the sound effect
            // stops before the stamp is hidden.
            if (stampL[i].GetComponent<Animator>() && stampL[i].activeSelf)
            {
                stampL[i].GetComponent<Animator>().SetTrigger("finish");
                SingletonWithMono<SoundManager>.Instance.StopSfxSound();
            }
            stampL[i].gameObject.SetActive(false);

            if (stampR[i].GetComponent<Animator>() && stampR[i].activeSelf)
            {
                stampR[i].GetComponent<Animator>().SetTrigger("finish");
                SingletonWithMono<SoundManager>.Instance.StopSfxSound();
            }
            stampR[i].gameObject.SetActive(false);
        }

        labelLBG.SetActive(false);
        labelRBG.SetActive(false);
        txtLName.gameObject.SetActive(false);
        txtRName.gameObject.SetActive(false);
        btnNext.gameObject.SetActive(false);

        txtDialogue.text = string.Empty;

        // Cleared so UpdateText for the new phase waits for this phase's own tween callbacks.
        isLComplete = false;
        isRComplete = false;

        Process();
    }

    /// <summary>
    /// The talk box lambda captures the substituted line and the side flags, so a tap can show the
    /// full text without parsing it again.
    /// </summary>
    struct TalkState
    { public string updateTalk;
public bool leftActive;
public bool rightActive;
}
    /// <summary>
    /// Maps the entry's activeNpc to the avatars that step forward and show name labels: ALL gives
    /// both, L or R one side, M neither. Any other value also leaves both false.
    /// </summary>
    void Process()
    {
        TalkState temp = new TalkState();

        string leftAvatar = senario.dialouge[currentPhase].npcL;
        string rightAvatar = senario.dialouge[currentPhase].npcR;

        temp.leftActive = false;
        temp.rightActive = false;

        ActiveNpc activeNpc = senario.dialouge[currentPhase].activeNpc;
        switch (activeNpc)
        {
            case ActiveNpc.ALL:
                temp.leftActive = true;
                temp.rightActive = true;
                break;
            case ActiveNpc.L:
                temp.leftActive = true;
                temp.rightActive = false;
                break;
            case ActiveNpc.R:
                temp.leftActive = false;
                temp.rightActive = true;
                break;
            case ActiveNpc.M:
                temp.leftActive = false;
                temp.rightActive = false;
                break;
            default:
                break;
        }

        // Both sides are built before the previous names are updated, so each BuildFx compares
        // with the last phase.
        BuildFx(Direction.LEFT, leftAvatar, prevAvatarLeft, senario.dialouge[currentPhase].stampL, temp.leftActive, senario.dialouge[currentPhase].motionL);
        BuildFx(Direction.RIGHT, rightAvatar, prevAvatarRight, senario.dialouge[currentPhase].stampR, temp.rightActive, senario.dialouge[currentPhase].motionR);

        prevAvatarLeft = leftAvatar;
        prevAvatarRight = rightAvatar;            

        var talk = senario.dialouge[currentPhase].dialoug;
        temp.updateTalk = talk;

        bool hasNickName = NetManager.user != null && !string.IsNullOrEmpty(NetManager.user.nickname);
        // Example: "Hi |SELF|" with nickname Ace becomes "Hi Ace"; with no user or an empty
        // nickname, a fixed placeholder is used.
        temp.updateTalk = talk.Replace("|SELF|", !hasNickName ? "user nick name" : NetManager.user.nickname);

        // A tap on the talk box stops all coroutines, both this typing and any pending DelayCall
        // stamp, then shows the whole line.
        StartCoroutine(UpdateText(temp.updateTalk, temp.leftActive, temp.rightActive));

        btnDialouge.onClick.AddListener(() => {    StopAllCoroutines();
            ShowNextBtn(temp.updateTalk, temp.leftActive, temp.rightActive);
            btnDialouge.onClick.RemoveAllListeners();
        });
    }

    /// <summary>
    /// Reached either when typing ends or on a tap; it clears talk box listeners so the tap lambda
    /// cannot fire again.
    /// </summary>
    private void ShowNextBtn(string talk, bool activeL, bool activeR)
    {
        btnDialouge.onClick.RemoveAllListeners();
        txtDialogue.text = talk;
        btnDialouge.GetComponent<RectTransform>().sizeDelta = new Vector2(1280f, 240f);
        btnNext.gameObject.SetActive(true);
        // The handler removes its own listeners, so each phase leaves exactly one attached. Past
        // the last entry it calls OnFinishTalk; otherwise it rebuilds the next phase.
        btnNext.onClick.AddListener(delegate
        {
            btnNext.gameObject.SetActive(false); btnNext.onClick.RemoveAllListeners();
            currentPhase++;

            if (currentPhase >= senario.dialouge.Count)
            {
                OnFinishTalk();
                return;
            }

            BuildPhase();
        });

        labelLBG.SetActive(activeL);
        txtLName.gameObject.SetActive(activeL);

        labelRBG.SetActive(activeR);
        txtRName.gameObject.SetActive(activeR);
    }

    /// <summary>
    /// Hook for subclasses; by default the end of the dialogue leaves the scene like skip.
    /// </summary>
    protected virtual void OnFinishTalk()
    {
        OnLeave();
    }

    /// <summary>
    /// Three cases per side. "None" slides the current avatar out. A repeated name keeps the avatar
    /// and moves it with no delay. A new name slides out any old avatar, spawns the new one off
    /// screen and slides it in, then moves it into place after screenInTime. Each moving path then
    /// plays the emotion and, 0.5 s later, the stamp.
    /// </summary>
    private void BuildFx(Direction direction, string pEnterAvatar, string pPrevAvatar, GameLib.StampType pEnterStamp, bool isActive, string emotion)
    {
        if (pEnterAvatar == UIHelper.SenarioAvatar.None.ToString())
        {
            ScreenOutAvatar(direction == Direction.LEFT ? avatarLeft : avatarRight, direction);

            return;
        }

        if (pEnterAvatar == pPrevAvatar)
        {
            ActiveAvatar(direction, direction == Direction.LEFT ? avatarLeft : avatarRight, isActive, 0f,
                () => {
                    ShowEmotion(direction == Direction.LEFT ? avatarLeft : avatarRight, emotion);

                    StartCoroutine(DelayCall(() => SpwanStamp(direction, pEnterStamp)));
                });

            return;

        }

        // An empty previous name means this side had no avatar yet, so there is nothing to slide
        // out.
        if (string.IsNullOrEmpty(pPrevAvatar) || pPrevAvatar == UIHelper.SenarioAvatar.None.ToString())
        {
            SpawnAvatar(direction, pEnterAvatar);
        }
        else
        {
            // ScreenOutAvatar keeps its own reference, so SpawnAvatar may overwrite the field at
            // once.
            ScreenOutAvatar(direction == Direction.LEFT ? avatarLeft : avatarRight, direction);
            SpawnAvatar(direction, pEnterAvatar);
        }

        ScreenInAvatar(direction == Direction.LEFT ? avatarLeft : avatarRight, direction);

        ActiveAvatar(direction, direction == Direction.LEFT ? avatarLeft : avatarRight, isActive, screenInTime,
            () => {
                ShowEmotion(direction == Direction.LEFT ? avatarLeft : avatarRight, emotion);

                StartCoroutine(DelayCall(() => SpwanStamp(direction, pEnterStamp)));
            });
    }

    /// <summary>
    /// Waits 0.5 s and drops the callback if the object became inactive meanwhile.
    /// </summary>
    private IEnumerator DelayCall(System.Action pCallback)
    {
        yield return WaitSecond.Get(0.5f);

        if (gameObject.activeInHierarchy)
        {
            pCallback.Invoke();
        }     
    }

    /// <summary>
    /// Slides to x ±2, the spawn position, and destroys the avatar when done. A missing avatar
    /// marks its side complete so UpdateText does not wait for it.
    /// </summary>
    protected virtual void ScreenOutAvatar(AvatarController avatar, Direction direction)
    {
        if (avatar == null || avatar.gameObject == null) 
        {
            if (direction == Direction.LEFT) isLComplete = true;
            else isRComplete = true;
            return;
        }

        var tempAvatar = avatar;
        LeanTween.moveX(tempAvatar.gameObject, direction == Direction.LEFT ? -2f : 2f, screenOutTime).setEase(LeanTweenType.easeInSine)
        .setOnComplete(()=> { DestroyImmediate(tempAvatar.gameObject); DestroyImmediate(tempAvatar); });
    }

    /// <summary>
    /// Slides to ±0.84, the same x that ActiveAvatar uses for a speaking avatar.
    /// </summary>
    private void ScreenInAvatar(AvatarController avatar, Direction direction)
    {
        if (avatar == null || avatar.gameObject == null ) 
        {
            if (direction == Direction.LEFT) isLComplete = true;
            else isRComplete = true;
            return;
        }

        avatar.Idle(true);
        LeanTween.moveX(avatar.gameObject, direction == Direction.LEFT ? -0.84f : 0.84f, screenInTime).setEase(LeanTweenType.easeInSine);
    }

    private void ActiveAvatar(Direction direction, AvatarController avatar, bool isActive, float delay, System.Action onComplete)
    {
        if (avatar == null || avatar.gameObject == null) 
        {
            if (direction == Direction.LEFT) isLComplete = true;
            else isRComplete = true;
            return;
        }

        // Speaking sits at ±0.84 and waiting at ±0.94, nearer the edge; a waiting left avatar goes
        // to -0.94.
        float arg = 2f;

        if (direction == Direction.LEFT)
        {
            if (isActive) arg = -0.84f;
            else arg = -0.94f;
        }
        else arg = !isActive ? 0.94f : 0.84f;

        // Only a speaking avatar sets its side's flag, so a waiting side never releases
        // UpdateText.
        LeanTween.moveX(avatar.gameObject, arg, activeTime).setDelay(delay).setEase(LeanTweenType.easeInSine)
            .setOnComplete(() => {
                if (isActive) // 현재 캐릭터 자리.
                {
                    if (direction == Direction.LEFT) isLComplete = true;
                    else isRComplete = true;
                }

                if (onComplete != null) onComplete.Invoke();
            });
    }

    protected virtual void SpawnAvatar(Direction direction, string pEnterAvatar)
    {
        if (pEnterAvatar == UIHelper.SenarioAvatar.None.ToString()) return;

        // UserAvatar takes the NPC entry at index 0 and that entry's key for text lookup, but
        // shows the title "User".
        bool isUserAvatar = pEnterAvatar == UIHelper.SenarioAvatar.UserAvatar.ToString();
        string tempKey = !isUserAvatar ? pEnterAvatar : NetTable.GetNPCParamIndex(0).key;

        AvatarBase myAvatar = new AvatarBase(!isUserAvatar ? NetTable.GetNPCParam(pEnterAvatar) : NetTable.GetNPCParamIndex(0));

        var tempAvatar = AvatarFactory.CreateAvatar(myAvatar, true);

        // Starts off screen at x ±2, where ScreenOutAvatar sends avatars, and is turned toward the
        // centre.
        tempAvatar.transform.localRotation = Quaternion.AngleAxis(direction == Direction.LEFT ? 130f : 230f, Vector3.up);
        tempAvatar.transform.localPosition = new Vector3(direction == Direction.LEFT ? -2f : 2f, -1f, 3f);
        tempAvatar.transform.localScale = new Vector3(0.85f, 0.85f, 0.85f);

        var objText = NetTable.GetObjectTextParam(tempKey);
        string tempTitle = objText.title;
        tempTitle = !isUserAvatar ? tempTitle : "User";

        if (direction == Direction.LEFT)
        {
            avatarLeft = tempAvatar;
            txtLName.text = tempTitle;
        }
        else
        {
            avatarRight = tempAvatar;
            txtRName.text = tempTitle;
        }
    }

    private void ShowEmotion(AvatarController avatar, string emotion)
    {
        // "None" returns to idle. Any other value must contain an underscore: the animation is the
        // text before the last one, so "smile_01" plays "smile".
        if (emotion == "None")
        {
            avatar.Idle(true);
        }
        else
        {
            var idx = emotion.LastIndexOf("_");
            var ani = emotion.Substring(0, idx);
            avatar.avatarAnimator.PlayAfterQueued(AvatarAnimationType.Talk, ani, 1f, false);
        }
    }

    /// <summary>
    /// The StampType value is the array index; only that element is shown, placed, turned to cam3d
    /// and given its sound. An index past the array shows nothing.
    /// </summary>
    private void SpwanStamp(Direction direction, StampType stamp)
    {
        if (stamp == StampType.None) return;

        var idx = (int)stamp;

        if (direction == Direction.LEFT)
        {
            for (int i = 0; i < stampL.Length; i++)
            {
                if (i == idx)
                {
                    stampL[i].gameObject.SetActive(true);
                    var pos = stampLPos[i];
                    stampL[i].transform.localPosition = pos;

                    stampL[i].transform.LookAt(cam3d);
                    SingletonWithMono<SoundManager>.Instance.PlaySfx(stampSnd[i]);

                    if (stampL[i].GetComponent<Animator>())
                    {
                        stampL[i].GetComponent<Animator>().Play("ready");
                    }
                }
            }
        }
        else
        {
            for (int i = 0; i < stampR.Length; i++)
            {
                if (i == idx)
                {
                    stampR[i].gameObject.SetActive(true);
                    var pos = stampRPos[i];
                    stampR[i].transform.localPosition = pos;

                    stampR[i].transform.LookAt(cam3d);
                    SingletonWithMono<SoundManager>.Instance.PlaySfx(stampSnd[i]);

                    if (stampR[i].GetComponent<Animator>())
                    {
                        stampR[i].GetComponent<Animator>().Play("ready");
                    }
                }
            }
        }
    }

    private void ExpandTalkBox()
    {
        // Tweens the box from 0 to 1280 wide over 0.35 s through UpdateTalkBox, then marks it
        // complete.
        LeanTween.value(btnDialouge.gameObject, UpdateTalkBox, new Vector2(0f, 240f), new Vector2(1280f, 240f), 0.35f).setEase(LeanTweenType.easeInSine).setOnComplete(()=> { isCompleteTalkBox = true; });
    }

    /// <summary>
    /// Waits until at least one side flag is set, expands the box if needed, shows the name labels
    /// after 0.3 s, then reveals three characters per frame.
    /// </summary>
    IEnumerator UpdateText(string talk, bool activeL, bool activeR)
    {
        var fullTxt = talk;
        var txt = fullTxt.Length;
        var pos = 0;

        while (!isLComplete && !isRComplete)
        {
            yield return null;
        }

        if (!isCompleteTalkBox) ExpandTalkBox();

        while (!isCompleteTalkBox)
        {
            yield return null;
        }

        yield return WaitSecond.Get(0.3f);

        labelLBG.SetActive(activeL);
        txtLName.gameObject.SetActive(activeL);

        labelRBG.SetActive(activeR);
        txtRName.gameObject.SetActive(activeR);

        yield return WaitSecond.Get(0.3f);

        string tempTxt = "";

        // Can stop short of the end. With length 7, pos goes 0, 3 and 6, then 9 ends the loop, and
        // ShowNextBtn then shows all 7 characters.
        while (pos <= txt)
        {
            tempTxt = fullTxt.Substring(0, pos);

            // st is the next opening tag at or after pos, or -1. Its span is revealed from three
            // characters early: with a tag at 10, pos 9 passes the check at 7 and shows the text
            // through the closing tag.
            int st = Mathf.Min(fullTxt.Length, fullTxt.IndexOf(HIGHLIGHT_ST, pos));
            int ed = fullTxt.IndexOf(HIGHLIGHT_ED, st <= -1 ? 0 : st);

            // 강조 문구를 감지했고 폰트효과 중 강조문구에 도달했을 때 색깔 삼 자리를 추가해서 현재까지 텍스트를 보여준다...
            if (st > -1 && pos >= Mathf.Max(0, st - 3))
            {
                // If no closing tag follows, ed is -1 and the rest of the line is shown at once,
                // which moves pos past the end.
                int cut = ed < 0 ? fullTxt.Length : Mathf.Min(fullTxt.Length, ed + HIGHLIGHT_ED.Length);
                tempTxt = fullTxt.Substring(0, cut);
                txtDialogue.text = tempTxt;

                // Resumes three characters after the span. If that passes the length, the loop
                // ends.
                pos = cut + 3;
            }
            else
            {
                txtDialogue.text = tempTxt;
                pos+= 3;
            }

            yield return WaitSecond.EndOfFrame;
        }

        ShowNextBtn(fullTxt, activeL, activeR);
    }

    /// <summary>
    /// Per-frame callback for the ExpandTalkBox tween.
    /// </summary>
    private void UpdateTalkBox(Vector2 size)
    {
        btnDialouge.GetComponent<RectTransform>().sizeDelta = size;
    }

}
