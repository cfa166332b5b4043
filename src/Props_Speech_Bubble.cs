/*
 * Shows a text speech bubble on the UI that follows an avatar's head for a set time. The avatar
 * overload finds the head among the avatar's child transforms, sizes and fills the text, activates
 * the object and starts a single ShowRun coroutine. Each frame, ShowRun maps the head position
 * plus a GetOffSet offset through the world camera onto the UI camera. It hides the bubble when
 * the time runs out or the head is gone, and Hide stops it early.
 */
using GameLib;
using System.Security.Policy;
using UnityEngine;
using UnityEngine.UI;

public class Props_Speech_Bubble : MonoBehaviour
{
    public Camera worldCamera;                              // 3d월드 카메라
    public Camera uiCamera;                                 // UI카메라
    public Image sppechBubbleBG;                            // 말풍선 배경이미지 (수정용)
    public Text txtSpeech;                                  // 말풍선 텍스트 (수정용)

    public Transform headTransform;                         // 머리위치값 3d월드값 ----> ui카메라 좌표값으로 만들기 위해 사용됨.
    public AvatarController avatarController;               // 아바타 컨트롤러

    void Start()
    {
    }

    void Update()
    {
    }

    public void Show(string pSpeechDoc)
    {
        txtSpeech.text = pSpeechDoc;
        // This overload fits the background width to the text plus 15, and the bubble neither
        // follows an avatar nor expires.
        sppechBubbleBG.rectTransform.sizeDelta = new Vector2(txtSpeech.preferredWidth + 15, 100);
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        StopAllCoroutines();
        this.gameObject.SetActive(false);
    }

    public void Show(string pSpeechDoc, AvatarController pAvatarController, float pLifeTime, PropsManager.SpeechBubble pStatus = PropsManager.SpeechBubble.NONE)
    {
        // Direction -1 takes the 120-high branch with no truncation and mirrors the offset's x;
        // for example, NONE gives (-0.01, 0.5, 0).
        Show(pSpeechDoc, pAvatarController, pLifeTime, -1f, pStatus);
    }

    public void Show(string pSpeechDoc, AvatarController pAvatarController, float pLifeTime, float pDirection, PropsManager.SpeechBubble pStatus = PropsManager.SpeechBubble.NONE)
    {
        // 말풍선 머리위치 잡기
        avatarController = pAvatarController;

        Transform[] showTr = avatarController.transform.GetComponentsInChildren<Transform>();
        // If no child has the head name, headTransform keeps whatever it held before.
        for (int i = 0; i < showTr.Length; i++) {
            if (showTr[i].name.Equals("Bip01 Head")) {
                headTransform = showTr[i];
                break;
            }
        }

        // 말풍선 내용입력 및 사이즈 조절
        if (pDirection > 0 ) { // Mvc 인식하는  말풍선
            sppechBubbleBG.rectTransform.sizeDelta = new Vector2(sppechBubbleBG.rectTransform.sizeDelta.x, 100);
            txtSpeech.horizontalOverflow = HorizontalWrapMode.Wrap;

            // A positive direction limits the text to 26 width units through split_string. In both
            // branches only the height changes and the width is kept.
            pSpeechDoc = split_string(pSpeechDoc, 26);
        }
        else {
            sppechBubbleBG.rectTransform.sizeDelta = new Vector2(sppechBubbleBG.rectTransform.sizeDelta.x, 120);
            txtSpeech.horizontalOverflow = HorizontalWrapMode.Wrap;
        }
        txtSpeech.text = pSpeechDoc;

        // 말풍선 띄우기
        this.gameObject.SetActive(true);

        // 일정시간 되면 사라짐.
        StopAllCoroutines();
        // The object is activated first because Unity starts coroutines only on active objects.
        // Stopping old coroutines means a new Show restarts the lifetime instead of running two
        // followers.
        StartCoroutine(ShowRun(pSpeechDoc, pLifeTime, GetOffSet(pStatus, pDirection)));
    }


    /// <summary>
    /// 말풍선 아바타에 따라다니기
    /// </summary>
    /// <param name="pSpeechDoc"></param>
    /// <param name="pLifeTime"></param>
    /// <returns></returns>
    System.Collections.IEnumerator ShowRun(string pSpeechDoc, float pLifeTime, Vector3 pOffset)
    {
        float runningTime = 0f;

        while (pLifeTime >= runningTime)
        {
            if (headTransform != null && headTransform.gameObject.activeSelf) {
                // The head point is projected to screen pixels by the world camera and then back
                // into UI space, so the bubble sits over the head. Time advances only while the
                // head is present.
                transform.position = uiCamera.ScreenToWorldPoint(worldCamera.WorldToScreenPoint(headTransform.position + pOffset));
                runningTime += Time.deltaTime;
                yield return WaitSecond.EndOfFrame;
            }
            else { // 캐릭터에 제거되면 말풍선을 강제 종료
                // Pushing runningTime past pLifeTime ends the loop at once, without waiting a
                // frame.
                runningTime = pLifeTime + 1000;
            }
        }

        this.gameObject.SetActive(false);
        yield break;
    }

    /// <summary>
    /// 제한된 글자수로 잘라서 근처 글자도 잘라서 자연스럽게 보내기
    /// </summary>
    /// <param name="str"></param>
    /// <param name="max"></param>
    /// <returns></returns>
    public string split_string(string str, int max)
    {
        string split;               //분리된 글
        string inStr;               //분리되지 않은 글
        string StringReaming;       //잘못된 문자열
        int length = 0;

        StringReaming = str.Trim();
        inStr = StringReaming.ToString();
        length = 0;

        //분리작업
        char[] cr = StringReaming.ToCharArray();        //분리관련하여 배열화 시켜서 동일하게 만든다(같이 ""를 포함한다)

        if (StringReaming.Length == 0)
        {
            return "";
        }
        split = "";
        for (int i = 0; i < cr.Length; i++)
        {
            int cnt = System.Convert.ToInt32(cr[i]);
            // A character outside ASCII counts as two units and an ASCII character as one. With
            // max 26, thirteen non-ASCII characters fit exactly, while a 30-letter ASCII string
            // keeps 26 letters and then gets "...".
            if (cnt < 0 || cnt >= 128)
            {
                length++;
            }
            length++;

            if (length > max)
            {
                split += "...";
                break;
            }

            split += StringReaming.Substring(i, 1);      // 제한된 글자수로 잘라서 짤린 글자도 잘라서 보낸다.
        }

        return (split);
    }

    private Vector3 GetOffSet(PropsManager.SpeechBubble pStatus, float pDirection)
    {
        switch (pStatus)
        {
            case PropsManager.SpeechBubble.NONE:
                // x scales with direction, and any status other than these two gets no offset.
                return new Vector3(0.01f * pDirection, 0.5f, 0f);
            case PropsManager.SpeechBubble.STORY_FAIL:
                return new Vector3(-0.04f * pDirection, 0.2f, 0f);
        }
        return new Vector3(0, 0, 0);
    }
}
