/*
 * Runs a scene-wide pool of speech bubbles and emoticon pop-ups that follow avatars. Start fills
 * slots 1 to 3 of each array with clones of slot 0, so both arrays need at least four entries and
 * a set slot 0. Show requests, local or matched by nickname in the network handlers, take a slot
 * through the Get methods. Those prefer the avatar's own slot, then a hidden one, then slot 0.
 * Showing an emoticon also hides that avatar's speech bubble.
 */
using UnityEngine;
using GameLib;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class PropsManager : MonoBehaviour
{
    #region     Singleton
    public static PropsManager mInstance;
    /// <summary>
    /// Lazily searches the scene for a PropsManager when none is stored; Start later overwrites the
    /// field with itself.
    /// </summary>
    public static PropsManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = FindObjectOfType<PropsManager>();
            }

            return mInstance;
        }
    }
    #endregion  //  Singleton

    #region     Bubble
    public Camera worldCamera;
    public Camera uiCamera;
    public Props_Speech_Bubble[] mSpeechBubbleSrc;
    public Props_Speech_Emoticon[] mSpeechEmoticonSrc;
    public enum SpeechBubble
    {
        NONE,
        STORY_FAIL
    }
    #endregion  //  Bubble

    void Start()
    {
        PropsManager.mInstance = this;
        if (this.worldCamera == null)
        {
            // Fallback when no camera is assigned; fails with an exception if no object carries
            // the WORLD_CAM tag.
            this.worldCamera = GameObject.FindGameObjectWithTag("WORLD_CAM").GetComponent<Camera>();
        }

        // Builds slots 1 to 3 by cloning slot 0. Each clone is parented under this manager, has
        // its scale reset to one after reparenting, gets the cameras and is then hidden.
        for (int i = 1; i < 4; i++)
        {
            this.mSpeechBubbleSrc[i] = Instantiate(this.mSpeechBubbleSrc[0].gameObject).GetComponent<Props_Speech_Bubble>();
            this.mSpeechBubbleSrc[i].transform.SetParent(transform);
            this.mSpeechBubbleSrc[i].transform.localScale = Vector3.one;
            this.mSpeechBubbleSrc[i].worldCamera = worldCamera; 
            this.mSpeechBubbleSrc[i].uiCamera = uiCamera;
            this.mSpeechBubbleSrc[i].Hide();
        }
        // Slot 0 is the template and is not cloned, so it is wired to the cameras here.
        mSpeechBubbleSrc[0].worldCamera = worldCamera;
        mSpeechBubbleSrc[0].uiCamera = uiCamera;

        for (int i = 1; i < 4; i++)
        {
            this.mSpeechEmoticonSrc[i] = Instantiate(this.mSpeechEmoticonSrc[0].gameObject).GetComponent<Props_Speech_Emoticon>();
            this.mSpeechEmoticonSrc[i].transform.SetParent(transform);
            this.mSpeechEmoticonSrc[i].transform.localScale = Vector3.one;
            this.mSpeechEmoticonSrc[i].uiCamera = uiCamera;
            this.mSpeechEmoticonSrc[i].Hide();
        }
        mSpeechEmoticonSrc[0].worldCamera = worldCamera;
        mSpeechEmoticonSrc[0].uiCamera = uiCamera;
    }

    void Update()
    {

    }

    public void Clear()
    {
        // Hides exactly four slots of each pool, the count that Start sets up.
        for (int i = 0; i < 4; i++)
        {
            this.mSpeechBubbleSrc[i].Hide();
        }

        for (int i = 0; i < 4; i++)
        {
            this.mSpeechEmoticonSrc[i].Hide();
        }
    }

    #region     Speech   
    /// <summary>
    /// Picks the first bubble already bound to the avatar, else the first one whose GameObject is
    /// inactive, else slot 0. With four active bubbles owned by avatars A to D, avatar E is handed
    /// slot 0 while A is still using it.
    /// </summary>
    Props_Speech_Bubble GetSpeechBubble(AvatarController pAvatarController)
    {
        for (int i = 0; i < mSpeechBubbleSrc.Length; i++)
        {
            if (mSpeechBubbleSrc[i].avatarController == pAvatarController)
                return mSpeechBubbleSrc[i];
        }

        for (int i = 0; i < mSpeechBubbleSrc.Length; i++)
        {
            if (!mSpeechBubbleSrc[i].gameObject.activeSelf)
                return mSpeechBubbleSrc[i];
        }

        return mSpeechBubbleSrc[0];

    }

    public void ShowSpeechBubble(AvatarController pAvatarController, string pSpeechDoc)
    {
        // Default display is 8 seconds with status NONE.
        this.ShowSpeechBubble(pAvatarController, pSpeechDoc, 8.0f, PropsManager.SpeechBubble.NONE);
    }

    public void ShowSpeechBubble(AvatarController pAvatarController, string pSpeechDoc, float pTime, PropsManager.SpeechBubble pStatus)
    {
        Props_Speech_Bubble bubble = GetSpeechBubble(pAvatarController);
        bubble.Show(pSpeechDoc, pAvatarController, pTime, pStatus);
    }

    /// <summary>
    /// Same three-step choice as GetSpeechBubble, over the emoticon pool.
    /// </summary>
    Props_Speech_Emoticon GetEmoticonBubble(AvatarController pAvatarController)
    {
        for (int i = 0; i < mSpeechEmoticonSrc.Length; i++)
        {
            if (mSpeechEmoticonSrc[i].avatarController == pAvatarController)
                return mSpeechEmoticonSrc[i];
        }

        for (int i = 0; i < mSpeechEmoticonSrc.Length; i++)
        {
            if (!mSpeechEmoticonSrc[i].gameObject.activeSelf)
                return mSpeechEmoticonSrc[i];
        }

        return mSpeechEmoticonSrc[0];

    }

    public void ShowEmoticonBubble(AvatarController pAvatarController, string pEmoticonKey, float pTime)
    {
        Props_Speech_Emoticon emoticon;

        emoticon = GetEmoticonBubble(pAvatarController);

        emoticon.Show(pEmoticonKey, pAvatarController, pTime);
        // Showing an emoticon hides that avatar's speech bubble, so only one pop-up shows per
        // avatar. Only a bubble this avatar already holds is hidden; other avatars' bubbles stay
        // up.
        Props_Speech_Bubble bubble = GetSpeechBubble(pAvatarController);
        if (bubble.avatarController == pAvatarController)
            bubble.Hide();
    }
    #endregion  //  Speech

    //================================================================================
    //  NetCallback
    //================================================================================
    private void OnReciveEmoticonBubble(object[] pParam)
    {
        // pParam holds the nickname at index 0 and the emoticon key at index 1; both are cast to
        // string, so other types throw.
        string pNick = (string)pParam[0];
        string pEmoticonKey = (string)pParam[1];

        // Avatars with a null nickname are skipped, and the break means only the first match is
        // served.
        AvatarController[] avatars = FindObjectsOfType<AvatarController>();
        for (int i = 0; i < avatars.Length; i++)
        {
            if (null != avatars[i].avatarBase.GetNickname() &&
                avatars[i].avatarBase.GetNickname().Equals(pNick))
            {
                Props_Speech_Emoticon emoticon = GetEmoticonBubble(avatars[i]);
                // Emoticons from this handler stay up for 10 seconds instead of a caller-given
                // time.
                emoticon.Show(pEmoticonKey, avatars[i], 10);
                Props_Speech_Bubble bubble = GetSpeechBubble(avatars[i]);
                if (bubble.avatarController == avatars[i])
                    bubble.Hide();
                break;
            }
        }
    }

    /// <summary>
    /// Shows the text on the first scene avatar whose nickname equals pNick, with the default
    /// 8-second bubble; nothing is shown if none matches.
    /// </summary>
    public void OnReciveSpeechBubble(string pNick, string pSpeechDoc)
    {
        AvatarController[] avatars = FindObjectsOfType<AvatarController>();
        for (int i = 0; i < avatars.Length; i++)
        {
            if (null != avatars[i].avatarBase.GetNickname() &&
                avatars[i].avatarBase.GetNickname().Equals(pNick))
            {
                ShowSpeechBubble(avatars[i], pSpeechDoc);
                break;
            }
        }
    }
}
