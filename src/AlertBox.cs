/*
 * Drives a single modal alert box. A caller opens it through DoCommand with an AlertParam, and the
 * box redraws itself for a confirm, two-button or text-input layout before scaling in with a
 * tween. A button press scales it out and then reports the choice to the caller's delegate,
 * together with the typed text in input mode. Every transition runs through currentState, which
 * moves from IDLE to OPENNING, OPENED and CLOSING as tweens complete, and button presses count
 * only while OPENED. When the message holds a money name between two '|' marks at font size 32,
 * the marks become blank space and an icon is placed over that gap.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using GameLib;
using static GameLib.UIHelper;

public partial class AlertBox : UIBehaviour
{
    /// <summary>
    /// Marks both ends of a money name inside the message; CheckMoney uses its first and last
    /// occurrence.
    /// </summary>
    private static readonly string CHECK_CH = "|";
    /// <summary>
    /// Five spaces that take the place of the marked money name, leaving the gap the money icon is
    /// drawn over.
    /// </summary>
    private static readonly string EMPTY = "     ";

    /// <summary>
    /// Activated on open and deactivated at the end of a close; IsActiveAlert reads it.
    /// </summary>
    public GameObject root;

    /// <summary>
    /// The panel that DrawAlertBox sizes and that every open, close and reset tween scales.
    /// </summary>
    public RectTransform rectBG;
    public Text textContents;
    public Text txtConfirm;
    public Text txtCancel;
    public Text txtConfirm_Only;

    public NInputFieldCtrl inputField;

    /// <summary>
    /// Holds the single confirm button used by CONFIRM; the selectable container holds the OK and
    /// cancel pair used by SELECTABLE and IUPUT_FIELD.
    /// </summary>
    public RectTransform containerConfirm;
    public RectTransform containerSelectable;
    public Button btnConfirm;
    public Button btnSelectOK;
    public Button btnSelectCancle;

    /// <summary>
    /// Hidden on every redraw and shown again only after WaitForMoneyFound has positioned it.
    /// </summary>
    public RectTransform rectMoney;
    public Image imageMoney;

    public enum Act
    {
        OPEN,
        CLOSE
    }

    public enum UserSelect
    {
        OK,
        CANCLE,
        // Other names callers give the two buttons: the first group is the confirm button, the
        // second the cancel button.
        YES = OK, Yes = OK, YesOrOk = OK, YesorOk = OK, Ok = OK, CONFIRM = OK, Confirm = OK, confirm = OK,
        SELECT = OK, select = OK, SELECT_CONFIRM = OK, SELECTED_CONFIRM = OK, BUTTON_A = OK,
        CANCEL = CANCLE, CLOSE = CANCLE,
    }

    public enum AlertType
    {
        CONFIRM,
        SELECTABLE,
        IUPUT_FIELD
    }

    public enum State
    {
        OPENNING,
        OPENED,
        CLOSING,
        IDLE,
        /// <summary>
        /// CLOSE is another name for CLOSING, not a separate state.
        /// </summary>
        CLOSE = CLOSING,
    }

    public delegate void OnCallbackUserSelected(UserSelect userSelect);
    public delegate void OnCallBackUserInput(UserSelect userSelect, string str);

    /// <summary>
    /// Only one of these two is used per close: a non-null onCallback takes precedence over
    /// onInputCallback.
    /// </summary>
    private OnCallbackUserSelected onCallback;
    private OnCallBackUserInput onInputCallback;

    [SerializeField]
    private State currentState = State.IDLE;

    public State STATEPOP
    {
        get { return currentState; }
    }

    public partial class AlertParam
    {
        public AlertType alertType;
        public string contents;
        public string inputTxt;
        public string hintTxt;
        public int fontSize;
        /// <summary>
        /// DrawAlertBox raises either side below 384 by 350 to that minimum and writes the result
        /// back into this field.
        /// </summary>
        public Vector2 Size = new Vector2(600, 300);
        public string confirmTxtKey;
        public string cancelTxtKey;

        public AlertParam SetContents(string pContents)
        {
            contents = pContents;
            return this;
        }

        public AlertParam SetContentsBySystemKey(string pSysKey)
        {
            contents = NetTable.GetSystemTxt(pSysKey);
            return this;
        }

        public AlertParam SetContentsByUIKey(string pUIKey)
        {
            contents = NetTable.GetUITxt(pUIKey);
            return this;
        }

        public AlertParam SetContentsByUIKey(string pUIKey, bool isTable)
        {
            // With isTable false the key itself becomes the message text.
            contents = isTable ? NetTable.GetUITxt(pUIKey) : pUIKey;
            return this;
        }

        /// <summary>
        /// These presets are shared instances. Because DrawAlertBox clamps Size in place, the 600
        /// by 300 preset holds 600 by 350 after its first use, and the Set methods change contents
        /// for every later user.
        /// </summary>
        public static readonly AlertParam alertParam_selectable_700_400 = new AlertParam(AlertType.SELECTABLE,
                                                                                         new Vector2(700f, 400f),
                                                                                         string.Empty,
                                                                                         32,
                                                                                         "message_btn_confirm",
                                                                                         "message_btn_cancel",
                                                                                         string.Empty,
                                                                                         string.Empty);
        public static readonly AlertParam alertParam_confirm_600_300 = new AlertParam(AlertType.CONFIRM,
                                                                                      new Vector2(600f, 300f),
                                                                                      string.Empty,
                                                                                      32,
                                                                                      "message_btn_confirm",
                                                                                      "message_btn_cancel",
                                                                                      string.Empty,
                                                                                      string.Empty);
        public static readonly AlertParam alertParam_confirm_700_400 = new AlertParam(AlertType.CONFIRM,
                                                                                      new Vector2(700f, 400f),
                                                                                      string.Empty,
                                                                                      32,
                                                                                      "message_btn_confirm",
                                                                                      "message_btn_cancel",
                                                                                      string.Empty,
                                                                                      string.Empty);
        public static readonly AlertParam alertParam_confirm_700_500 = new AlertParam(AlertType.CONFIRM,
                                                                                      new Vector2(700f, 500f),
                                                                                      string.Empty,
                                                                                      32,
                                                                                      "message_btn_confirm",
                                                                                      "message_btn_cancel",
                                                                                      string.Empty,
                                                                                      string.Empty);
        public static readonly AlertParam alertParam_confirm_750_450 = new AlertParam(AlertType.CONFIRM,
                                                                                      new Vector2(750f, 450f),
                                                                                      string.Empty,
                                                                                      32,
                                                                                      "message_btn_confirm",
                                                                                      "message_btn_cancel",
                                                                                      string.Empty,
                                                                                      string.Empty);
        public static readonly AlertParam alertParam_confirm_800_350 = new AlertParam(AlertType.CONFIRM,
                                                                                      new Vector2(800f, 350f),
                                                                                      string.Empty,
                                                                                      32,
                                                                                      "message_btn_confirm",
                                                                                      "message_btn_cancel",
                                                                                      string.Empty,
                                                                                      string.Empty);
    }

    public bool IsCloseAble()
    {
        // True only while OPENNING or OPENED, the states in which no close is under way or done.
        if (currentState == State.CLOSING || currentState == State.IDLE)
        {
            return false;
        }

        return true;
    }

    public bool IsActiveAlert()
    {
        return root != null && root.activeInHierarchy == true;
    }

    protected override void Awake()
    {
        // All three buttons share one handler, so the confirm-only button reports OK just as the
        // two-button layout's OK does.
        btnSelectOK.onClick.AddListener(() => { OnCloseCallbackByUserInput(UserSelect.OK); });
        btnSelectCancle.onClick.AddListener(() => { OnCloseCallbackByUserInput(UserSelect.CANCLE); });
        btnConfirm.onClick.AddListener(() => { OnCloseCallbackByUserInput(UserSelect.OK); });
    }

    private void OnCloseCallbackByUserInput(UserSelect userInput)
    {
        // Clicks during the bounce-in, a close or a reset window that left the state elsewhere are
        // dropped.
        if (currentState != State.OPENED)
        {
            return;
        }

        if (onCallback != null)
        {
            // onCallback is read again when the close finishes rather than captured here, and it
            // is never cleared, so the value held at completion time is the one called.
            OnBoxClose(() =>
            {
                if (onCallback != null)
                {
                    onCallback(userInput);
                }
            });
        }
        else if (onInputCallback != null)
        {
            // The input callback is captured and cleared before closing, so a later close without
            // a new input callback falls through to a plain close.
            OnCallBackUserInput pInputCallback = onInputCallback;
            onInputCallback = null;

            OnBoxClose(() =>
            {
                string pText = inputField.text;

                // Clears the input state once the text has been read, so the next box
                // does not start with the old text, hint or callback.
                inputField.text = string.Empty;
                inputField.Hint = string.Empty;

                pInputCallback(userInput, pText);
            });
        }
        else
        {
            OnBoxClose();
        }
    }

    /// <summary>
    /// Open is ignored only while OPENNING; from OPENED, CLOSING or IDLE it resets and redraws the
    /// box. Close sends CANCLE through the button handler, which does nothing unless the box is
    /// OPENED.
    /// </summary>
    public void DoCommand(Act action, AlertParam element = null, OnCallbackUserSelected callback = null, bool enableCancel = true)
    {
        if (action == Act.OPEN)
        {
            if (currentState == State.OPENNING)
            {
                return;
            }

            // The reset runs before the new callback is assigned, so a running close is finished
            // at once and still calls the old onCallback. The redraw and open happen later, when
            // the short reset tween completes.
            OnBoxReset(OnBoxOpen, element);
            onCallback = callback;
            // Affects only the two-button layout's cancel button; a close command still sends
            // CANCLE.
            btnSelectCancle.enabled = enableCancel;
        }
        else
        {
            if (currentState == State.CLOSING || currentState == State.IDLE)
            {
                return;
            }

            OnCloseCallbackByUserInput(UserSelect.CANCLE);
        }
    }

    public void DoCommand(Act action, int inputLimit, AlertParam element, OnCallBackUserInput callback)
    {
        // The inner call passes no selection callback, so when it opens it sets onCallback to null
        // and the close path falls to onInputCallback. The input callback and length limit are
        // stored even if the inner call returns early.
        onInputCallback = callback;
        inputField.MaxLen = inputLimit;
        DoCommand(action, element);
    }

    private void DrawAlertBox(AlertParam element)
    {
        var isInputField = false;

        isInputField = element.alertType == AlertType.IUPUT_FIELD;

        // Size
        element.Size.x = element.Size.x < 384f ? 384f : element.Size.x;
        element.Size.y = element.Size.y < 350f ? 350f : element.Size.y;

        rectBG.sizeDelta = element.Size;

        inputField.gameObject.SetActive(isInputField);

        textContents.rectTransform.offsetMax = new Vector2(-42, -101f);
        // The larger bottom margin in the input layout leaves room for the input field under the
        // message.
        textContents.rectTransform.offsetMin = isInputField == false ? new Vector2(42, 147f) : new Vector2(42f, 245f);

        textContents.fontSize = element.fontSize;

        textContents.text = element.contents;

        // Prefilled text also focuses the field; when inputTxt is empty, the field keeps whatever
        // text it already holds.
        if (string.IsNullOrEmpty(element.inputTxt) == false)
        {
            inputField.inputText.text = element.inputTxt;
            inputField.inputText.Select();
            inputField.inputText.ActivateInputField();
        }

        // An empty hintTxt leaves the existing hint text unchanged.
        if (string.IsNullOrEmpty(element.hintTxt) == false)
        {
            inputField.hintText.text = element.hintTxt;
        }

        switch (element.alertType)
        {
            case AlertType.CONFIRM:
                containerConfirm.gameObject.SetActive(true);
                containerSelectable.gameObject.SetActive(false);
                txtConfirm_Only.text = NetTable.GetSystemTxt(element.confirmTxtKey);
                break;

            case AlertType.SELECTABLE:
            case AlertType.IUPUT_FIELD:
                containerConfirm.gameObject.SetActive(false);
                containerSelectable.gameObject.SetActive(true);

                txtConfirm.text = NetTable.GetSystemTxt(element.confirmTxtKey);
                txtCancel.text = NetTable.GetSystemTxt(element.cancelTxtKey);
                break;
        }

        rectMoney.gameObject.SetActive(false);

        // Money marks are looked for only at font size 32, the size every preset uses; at other
        // sizes the marks show as plain text.
        if (element.fontSize == 32)
        {
            CheckMoney(element);
        }
    }

    private void CheckMoney(AlertParam element)
    {
        int pMoneyCheck1 = element.contents.IndexOf(CHECK_CH);

        if (pMoneyCheck1 < 0)
        {
            return;
        }

        int pMoneyCheck2 = element.contents.LastIndexOf(CHECK_CH);

        // Example: for "ab|Coin|cd" the marks are at 2 and 7, so the name starts at 3 with length
        // 4, and the span later removed starts at 2 with length 6, covering both marks.
        int pHasCheck = pMoneyCheck1 + 1;
        int pCheckSt = pMoneyCheck2 - 1;
        int pCheckLenght = pMoneyCheck2 - pMoneyCheck1 + 1;
        int pMoneyLenght = pCheckSt - pHasCheck + 1;

        // A single mark makes first equal last and gives a length of -1, and two adjacent marks
        // give 0; both leave the text as it is.
        if (pMoneyLenght < 1)
        {
            return;
        }

        object money = GameUtil.ConvertEnumObjectDefaultNull<Money>(element.contents.Substring(pHasCheck, pMoneyLenght));
        // When the conversion gives null, the marks stay in the text and no icon is shown.
        if (money == null)
        {
            return;
        }

        StartCoroutine(WaitForMoneyFound(element.contents, pMoneyCheck1, pCheckLenght, money.ToString()));
    }

    private IEnumerator WaitForMoneyFound(string pContent, int pMoneyCheck1, int pCheckLenght, string pMoney)
    {
        StringBuilder pMoneyContent = new StringBuilder(pContent);

        // The text is rewritten only after the end of the frame, and rectMoney stays hidden until
        // then.
        yield return WaitSecond.EndOfFrame;

        // Replaces the marked span, marks included, with five spaces, so "ab|Coin|cd" becomes "ab
        // cd" and index 2 is the first blank.
        pMoneyContent.Remove(pMoneyCheck1, pCheckLenght).Insert(pMoneyCheck1, EMPTY);

        textContents.text = pMoneyContent.ToString();

        Vector2 textMaxSize = textContents.rectTransform.rect.size;
        Vector2 textDelSize = textContents.cachedTextGenerator.rectExtents.size;
        // UI Text lays out four vertices per character, so the index times four is the first
        // corner of the first blank.
        Vector2 textMoneyPosition = textContents.cachedTextGenerator.verts[pMoneyCheck1 * 4].position;

        // Scales the generator-space position by rect size over extents size. With a 600-wide rect
        // and 300-wide extents, a vertex x of 50 maps to 100.
        rectMoney.anchoredPosition = new Vector2(textMoneyPosition.x / (textDelSize.x / textMaxSize.x), textMoneyPosition.y / (textDelSize.y / textMaxSize.y));
        imageMoney.sprite = SprRefer.Instance.GetMoneySprite(pMoney, false);
        rectMoney.gameObject.SetActive(true);
    }

    private void OnBoxOpen()
    {
        root.SetActive(true);

        currentState = State.OPENNING;

        // Clicks start to count only when the 0.6 second bounce finishes; ignoring time scale
        // keeps the tween running when the game's time scale is zero.
        LeanTween.scale(rectBG.gameObject, new Vector3(1f, 1f, 1f), 0.6f).setEase(LeanTweenType.easeOutBounce).setOnComplete(() => { currentState = State.OPENED; }).setIgnoreTimeScale(true);
    }

    private void OnBoxClose(Action userInputCallback = null)
    {
        // CLOSING is set at once, which blocks a second close and further clicks; IDLE comes only
        // at the end of the 0.3 second tween.
        currentState = State.CLOSING;

        LeanTween.scale(rectBG.gameObject, new Vector3(0f, 0f, 0f), 0.3f).setEase(LeanTweenType.easeInBack).setOnComplete(() =>
        {
            currentState = State.IDLE;
            root.SetActive(false);

            // The callback runs after the box is hidden and IDLE, so it can open the box again
            // straight away.
            if (userInputCallback != null)
            {
                userInputCallback();
            }
        }).setIgnoreTimeScale(true);
    }

    /// <summary>
    /// Cancels any running tween so an earlier open cannot finish later and change the state; a
    /// running close is finished at once so its callback still runs. It then snaps the box to zero scale over a very short tween, and only then redraws
    /// and opens.
    /// </summary>
    private void OnBoxReset(Action onCallbackResetComplete, AlertParam element)
    {
        if (LeanTween.isTweening(rectBG.gameObject))
        {
            LeanTween.cancel(rectBG.gameObject, currentState == State.CLOSING);
        }

        // Until this completes, the state stays whatever it was before the reset; completion sets
        // IDLE before drawing and opening.
        LeanTween.scale(rectBG.gameObject, new Vector3(0f, 0f, 0f), 0.01f).setOnComplete(() =>
        {
            currentState = State.IDLE;
            DrawAlertBox(element);
            onCallbackResetComplete();
        }).setIgnoreTimeScale(true);
    }
}
