/*
 * Shows a rotating tooltip over the main screen. Each cycle waits 5 seconds, picks a random
 * target, then positions, styles and labels the tip next to it. It hides the tip after 7 seconds
 * and starts again. A second coroutine polls every 0.1 seconds. While any blocking UI, the quest
 * group or a tutorial is up, or while the magic tip's target has gone inactive, it hides the tip,
 * returns it under this object and restarts the cycle. Key drives PosByKey, and PosByKey indexes
 * the scale and offset tables.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using GameLib;

public class ElementMainTip : UIBehaviour
{
    /// <summary>
    /// Values double as indices into objOrigins, because UpdateRandomKey casts a random objOrigins
    /// index straight to KEY, and UpdateTip groups ranges of these values into positions.
    /// </summary>
    private enum KEY { notice, package, special_package, vip, mission, magic, cube, myinfo, energy, den, ruby, score, story, dancinghall, shop, couple, fam, mailbox, friend, quest, idolstar, ranking, treasure, mycostume, mybag }
    private KEY Key;

    /// <summary>
    /// Each value indexes TIP_SCALE_ARRAY and TIP_INTERVAL_ARRAY, so all three must keep the same
    /// order and hold seven entries.
    /// </summary>
    private enum POS_BY_KEY { LEFT, RIGHT, TOP_LEFT, TOP_RIGHT, CENTER_TOP, CENTER_BOTTOM, BOTTOM }
    private POS_BY_KEY PosByKey;

    /// <summary>
    /// A negative y scale flips the tip vertically for the center and bottom positions, and the x
    /// scale is 1.0 only for TOP_LEFT, TOP_RIGHT and BOTTOM.
    /// </summary>
    private readonly Vector3[] TIP_SCALE_ARRAY = {  new Vector3(0.8f, 0.8f, 1.0f),
                                                    new Vector3(0.8f, 0.8f, 1.0f),
                                                    new Vector3(1.0f, 0.8f, 1.0f),
                                                    new Vector3(1.0f, 0.8f, 1.0f),
                                                    new Vector3(0.8f, -0.8f, 1.0f),
                                                    new Vector3(0.8f, -0.8f, 1.0f),
                                                    new Vector3(1.0f, -0.8f, 1.0f), };

    /// <summary>
    /// Local offsets added after the tip is moved onto its target; for example, LEFT shifts it 310
    /// right and 25 down.
    /// </summary>
    private readonly Vector3[] TIP_INTERVAL_ARRAY = {   new Vector3(310.0f, -25.0f, 0.0f),
                                                        new Vector3(-360.0f, -25.0f, 0.0f),
                                                        new Vector3(-330.0f, -15.0f, 0.0f),
                                                        new Vector3(330.0f, -15.0f, 0.0f),
                                                        new Vector3(-340.0f, -35.0f, 0.0f),
                                                        new Vector3(-340.0f, 50.0f, 0.0f),
                                                        new Vector3(-340.0f, 13.0f, 0.0f)  };

    public Sprite sprVertical_01;
    public Sprite sprVertical_02;
    public Sprite sprHorizontal;
    public Text txtTip;
    public GameObject[] objOrigins;
    public GameObject objTip;
    public GameObject objQuestGroup;

    protected override void OnEnable()
	{
        // Started by string name so that OnDisable and TipCheckTimer can stop them by the same
        // name.
        StartCoroutine("TipTimer");
        StartCoroutine("TipCheckTimer");
    }

    protected override void OnDisable()
    {
        if (objTip != null)
            objTip.SetActive(false);

        StopCoroutine("TipTimer");
        StopCoroutine("TipCheckTimer");
    }

    private IEnumerator TipTimer()
    {
        yield return WaitSecond.Get(5.0f);
        objTip.SetActive(true);
        UpdateRandomKey();
        UpdateTip();
        yield return WaitSecond.Get(7.0f);
        objTip.SetActive(false);
        // Restarts itself instead of looping, so each cycle is a fresh coroutine named TipTimer
        // that StopCoroutine can find.
        StartCoroutine("TipTimer");
    }

    private IEnumerator TipCheckTimer()
    {
        // Ends on its own once the object leaves the hierarchy, and OnDisable also stops it.
        while (this.gameObject.activeInHierarchy)
        {
            // Because the 5-second wait restarts on every 0.1-second poll while a blocker
            // persists, the tip only appears after 5 blocker-free seconds.
            if (IsTouchInput() || IsHideMagicCardTip() || IsTutorialActive())
            {
                objTip.SetActive(false);
                // Forced, so a mailbox or friend tip that was moved under the chat canvas comes
                // back under this object.
                ChangeTipParent(true);
                StopCoroutine("TipTimer");
                StartCoroutine("TipTimer");
            }
            yield return WaitSecond.Get(0.1f);
        }
    }

    private void UpdateRandomKey()
    {
        // The int overload of Random.Range excludes its upper bound, giving 0 to Length-1, so
        // objOrigins needs one entry per KEY, in order.
        int intRandomIndex = Random.Range(0, objOrigins.Length);
        // Rerolls by recursion when magic is drawn while its origin is inactive.
        if (IsRandomIndexAgain(intRandomIndex))
        {
            UpdateRandomKey();
            return;
        }
        Key = (KEY)intRandomIndex;
    }

    private bool IsRandomIndexAgain(int pIndex)
    {
        return pIndex == (int)KEY.magic && !IsShowMagicCard();
    }

    private bool IsTouchInput()
    {
        if (SingletonWithMono<NPluginController>.Instance.IsOpenedWebView)
            return true;
        if (SingletonWithMono<PopupManager>.Instance.IsOpend() || UISceneController.Instance.IsSpawnIAP())
            return true;
        if (UISceneController.Instance.IsSpawnPackage() || UISceneController.Instance.chatRefer.GetWindowType() == ChatRefer.WINDOW_TYPE.MAIN_EXPEND)
            return true;
        return objQuestGroup.activeInHierarchy;
    }

    private bool IsTutorialActive()
    {
        // The tutorial counts as active whenever the scene controller holds any tutorialMgr
        // reference.
        return UISceneController.Instance.tutorialMgr != null;
    }

    private bool IsHideMagicCardTip()
    {
        // True only while the magic tip is showing but its target has gone inactive.
        return Key == KEY.magic && objTip.activeInHierarchy && !IsShowMagicCard();
    }

    private bool IsShowMagicCard()
    {
        return objOrigins[(int)KEY.magic].activeInHierarchy;
    }

	private void UpdateTip()
	{
        // Trace: magic (5) gives RIGHT, myinfo (7) gives TOP_LEFT, score (11) gives CENTER_TOP,
        // couple (15) gives CENTER_BOTTOM, and mailbox (17) or later gives BOTTOM.
        if ((int)Key <= 3)
        {
            PosByKey = POS_BY_KEY.LEFT;
        }
        else if ((int)Key <= 6)
        {
            PosByKey = POS_BY_KEY.RIGHT;
        }
        else if ((int)Key <= 7)
        {
            PosByKey = POS_BY_KEY.TOP_LEFT;
        }
        else if ((int)Key <= 10)
        {
            PosByKey = POS_BY_KEY.TOP_RIGHT;
        }
        else if ((int)Key <= 14)
        {
            PosByKey = POS_BY_KEY.CENTER_TOP;
        }
        else if ((int)Key <= 16)
        {
            PosByKey = POS_BY_KEY.CENTER_BOTTOM;
        }
        else
        {
            PosByKey = POS_BY_KEY.BOTTOM;
        }

        // Reparenting happens first so the offset added in UpdateTipComponent applies in the new
        // parent's local space.
        ChangeTipParent();
        UpdateTipComponent((int)PosByKey);
    }

    private void UpdateTipComponent(int pSetIndex)
    {
        Sprite verticalSpr;

        // Snaps to the target's world position, then shifts the tip in local space by the offset
        // for its position.
        objTip.transform.position = (objOrigins[(int)Key].transform.position);
        objTip.transform.localPosition = new Vector3(
        objTip.transform.localPosition.x + TIP_INTERVAL_ARRAY[pSetIndex].x,
        objTip.transform.localPosition.y + TIP_INTERVAL_ARRAY[pSetIndex].y,
        objTip.transform.localPosition.z + TIP_INTERVAL_ARRAY[pSetIndex].z);

        verticalSpr = (PosByKey == POS_BY_KEY.CENTER_TOP || PosByKey == POS_BY_KEY.CENTER_BOTTOM) ? sprVertical_01 : sprVertical_02;
        // Keys up to cube (0 to 6, the LEFT and RIGHT groups) get the horizontal sprite, and later
        // keys get sprVertical_01 for center positions and sprVertical_02 otherwise.
        objTip.GetComponent<Image>().sprite = (Key <= KEY.cube) ? sprHorizontal : verticalSpr;
        // The lookup key is built from the enum name, for example tooltip_mailbox.
        txtTip.text = NetTable.GetUITxt(string.Format("tooltip_{0}", Key));

        UpdateTipRectTransfrom(pSetIndex);
    }

    private void ChangeTipParent(bool bForce = false)
    {
        if (Key == KEY.mailbox || Key == KEY.friend)
        {
            if (bForce)
            {
                objTip.transform.SetParent(this.gameObject.transform);
            }
            else
            {
                Transform transformChatCanvas = UISceneController.Instance.chatRefer.canvasChat;
                objTip.transform.SetParent(transformChatCanvas);
                // After SetParent the tip is the last child, and index childCount - 2 moves it
                // back one slot, leaving one sibling drawn above it.
                objTip.transform.SetSiblingIndex(transformChatCanvas.childCount - 2);
            }
        }
        else
        {
            objTip.transform.SetParent(this.gameObject.transform);
        }
    }

    private void UpdateTipRectTransfrom(int pSetIndex)
    {
        RectTransform rectTransform;
        RectTransform txtRect;

        rectTransform = objTip.GetComponent<RectTransform>();
        txtRect = txtTip.GetComponent<RectTransform>();
        rectTransform.localScale = TIP_SCALE_ARRAY[pSetIndex];
        // Uses the same split as the sprite choice: keys after cube get the larger 270 by 100 box,
        // with matching text placement and size below.
        rectTransform.sizeDelta = (Key > KEY.cube) ? new Vector2(270.0f, 100.0f) : new Vector2(240.0f, 90.0f);
        txtRect.anchoredPosition = (Key > KEY.cube) ? new Vector2(0.0f, 11) : new Vector2(6.6f, 0);
        txtRect.localScale = TIP_SCALE_ARRAY[pSetIndex];
        txtRect.sizeDelta = (Key > KEY.cube) ? new Vector2(250.0f, 70.0f) : new Vector2(216.0f, 70.0f);
    }
}
