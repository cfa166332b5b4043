/*
 * Composes a sign-board post from a text, a color index taken from scrollview and an optional
 * profile picture. The post goes out through ChatRefer, or through NetManager.SendDatePhoto in
 * date mode. OnEnter resets the popup to normal mode with no picture, and UpdateDateBtns switches
 * the same popup into date mode. In UpdateBtns, isDate and isPicture together decide which buttons
 * show and which ticket count and price are displayed. A picture choice comes back from the
 * ChatAddPicture child popup through UpdatePictureData.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatSignBoard : ChatPopBase
{
    public ChatRefer chatRefer;
    public ExtendScrollChatSignBoardColor scrollview;
    public NInputFieldCtrl inputField;
    public Button btnSend;
    public Button btnCancel;
    public Button btnReview;
    public Button btnTicket;
    public Button btnChangeColor;
    public Button btnPicture;
    public Button btnReg;
    public Text txtMessage;
    public Text txtTicketCount;
    public Text txtPrice;
    public Text txtTitle;
    public Text txtDesc1;
    public Text txtDesc2;
    public Text txtContents;
    public Image imgSelectColor;
    public Image imgTicket;
    public RawImage imgPicture;
    public GameObject objColorWindow;
    public Texture texDefault;
    public Sprite normalTicketSprite;
    public Sprite luxuryTicketSprite;

    /// <summary>
    /// Attached to a post only while isPicture is true.
    /// </summary>
    private Texture2D sendTexture;
    private bool isPicture;
    private bool isDate;

    public override void OnEnter()
    {
        base.gameObject.SetActive(true);
        objColorWindow.SetActive(false);
        inputField.text = string.Empty;
        txtMessage.text = string.Empty;
        // isDate must be false before UpdatePictureData runs, because that call reaches
        // UpdateBtns, which reads isDate to choose the button set; SetDate then sets the matching
        // texts.
        isDate = false;
        UpdatePictureData (false);
        SetDate(false);
        scrollview.selectedIdx = 0;
        SetInteraction();
    }

    public override void OnLeave()
    {
        base.gameObject.SetActive(false);
    }

    void SetDate(bool pIsDate)
    {
        isDate = pIsDate;
        // Each text picks one UI key in normal mode and another in date mode; the second
        // description line is hidden in date mode.
        txtTitle.text = GameLib.NetTable.GetUITxt(isDate == false ? "chatting_billboard" : "dancinghall_gameroom_date_07_02");
        txtDesc1.text = GameLib.NetTable.GetUITxt(isDate == false ? "chatting_billboard_notice" : "dancinghall_gameroom_date_07_05");
        txtDesc2.gameObject.SetActive(isDate == false);
        txtContents.text = GameLib.NetTable.GetUITxt(isDate == false ? "chatting_billboard_input" : "dancinghall_gameroom_date_07_06");
    }

    void SetInteraction()
    {
        // Listeners are cleared before being added, so repeated OnEnter calls do not stack
        // handlers. The send and ticket buttons both lead to OnSendMessage.
        btnSend.onClick.RemoveAllListeners();
        btnSend.onClick.AddListener(()=> { OnSendMessage();});

        btnCancel.onClick.RemoveAllListeners();
        btnCancel.onClick.AddListener(() => { OnCancel(); });

        btnReview.gameObject.SetActive(true);
        btnReview.onClick.RemoveAllListeners();
        btnReview.onClick.AddListener(()=> { OnReview(); });

        btnTicket.onClick.RemoveAllListeners();
        btnTicket.onClick.AddListener(() => { OnSendMessage(); });

        btnReg.onClick.RemoveAllListeners();
        btnReg.onClick.AddListener(OnDateMessage);

        btnChangeColor.onClick.RemoveAllListeners();
        btnChangeColor.onClick.AddListener (()=> 
        {
            // Toggles the color window; scrollview is initialised again only when the window has
            // just opened.
            objColorWindow.SetActive (!objColorWindow.activeInHierarchy);
            if(objColorWindow.activeInHierarchy)
            {
                scrollview.OnInit(this);
            }
        });

        btnPicture.onClick.RemoveAllListeners();
        btnPicture.onClick.AddListener (()=> 
        {
            // A picture can be added only in the Main, PVPLobby or Garden scenes and never inside
            // a PVPRoom; any other scene gets the same alert.
            if(UISceneController.Instance.current is PVPRoom)
            {
                UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("chatting_billboard_photo_03"));
            }
            else if(UISceneController.Instance.CheckOnScene(new UISceneController.Scene[] { UISceneController.Scene.Main, UISceneController.Scene.PVPLobby, UISceneController.Scene.Garden}))
            {
                ChatAddPicture cap = UISceneController.Instance.chatRefer.OpenChatChildPopup<ChatAddPicture>(ChatPopBase.PopAlign.Center);
                if(cap != null)
                {
                    cap.OnInit(new System.Action<bool>(UpdatePictureData));
                }
            }
            else
            {
                UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("chatting_billboard_photo_03"));
            }
        });
    }

    void UpdatePictureData (bool pIsPicData)
    {
        // With false, the picture is dropped and the default texture is shown. With true, the
        // profile texture is fetched; if that yields null, an alert appears and the earlier
        // picture state and buttons stay as they were.
        Texture2D tex = pIsPicData == false ? null : NPluginController.Instance.GetProfileTexture(false);

        if(pIsPicData && tex == null)
        {
            UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("chatting_billboard_photo_08"), null, null); 
            return;
        }

        sendTexture = tex;
        isPicture = pIsPicData && sendTexture != null;
        imgPicture.texture = pIsPicData == false ? texDefault : sendTexture;
        UpdateBtns();
    }

    void UpdateBtns()
    {
        bool isPayment = false;
        if(isDate == false)
        {
            // Without a picture, the normal ticket, the monetary.tb count and a price of 30 are
            // shown; with one, the luxury ticket, monetary.tp and 500. isPayment is true when the
            // matching count is above zero, and it shows the ticket button in place of send.
            // Example: a picture is attached and tp is 0, so the price is 500 and the send button
            // shows.
            imgTicket.sprite = isPicture == false ? normalTicketSprite : luxuryTicketSprite;
            txtTicketCount.text = string.Format(GameLib.NetTable.GetUITxt("common_number1"), (isPicture == false ? GameLib.NetManager.monetary.tb : GameLib.NetManager.monetary.tp));
            txtPrice.text = (isPicture == false ? "30" : "500");
            isPayment = (isPicture == false ? (GameLib.NetManager.monetary.tb > 0) : (GameLib.NetManager.monetary.tp > 0));
            btnReg.gameObject.SetActive(false);

            btnReview.gameObject.SetActive(true);
            btnSend.gameObject.SetActive(!isPayment);
            btnTicket.gameObject.SetActive(isPayment);
        }
        else
        {
            btnReg.gameObject.SetActive(true);

            btnSend.gameObject.SetActive(false);
            btnReview.gameObject.SetActive(false);
            btnTicket.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// OnEnter resets the popup to normal mode, so this must run after it for date mode to hold.
    /// </summary>
    public void UpdateDateBtns()
    {
        SetDate (true);
        btnReg.gameObject.SetActive(true);

        btnSend.gameObject.SetActive(false);
        btnReview.gameObject.SetActive(false);
        btnTicket.gameObject.SetActive(false);
    }

    void OnSendMessage()
    {
        // Banned words are replaced and the filtered text is written back to the field before
        // sending.
        inputField.text = FilterHelper.ReplaceBanword (inputField.text, FilterHelper.FilterType.CHAT);
        chatRefer.SendBoardMsgToServer (scrollview.selectedIdx, inputField.text, isPicture == false ? null : sendTexture);
        chatRefer.ClosePopup ();
    }

    void OnDateMessage()
    {
        // Date posts need a picture; both checks show the same alert and leave the popup open.
        if (isPicture == false)
        {
            UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("dancinghall_gameroom_date_07_09"), null, null);
            return;
        }

        if(sendTexture == null)
        {
            UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("dancinghall_gameroom_date_07_09"), null, null);
            return;
        }

        chatRefer.ClosePopup ();
        GameLib.NetManager.SendDatePhoto (scrollview.selectedIdx, inputField.text, sendTexture);
    }

    void OnCancel()
    {
        chatRefer.ClosePopup ();
    }

    void OnReview()
    {
        // The loader stays up until the history request answers. On success the review popup opens
        // left-aligned with the returned list, and the loader is hidden whatever the result.
        UISceneController.Instance.TCPLoader (true);
        GameLib.NetManager.BoardHistoryRefresh (
            (GameLib.NetManager.ErrorCode errorCode, System.Collections.Generic.List<GameLib.NetData.GlobalBoardObj> list) => 
            {
                if (errorCode == GameLib.NetManager.ErrorCode.Success)
                {
                    ChatSignBoardReview b = chatRefer.OpenChatPopup<ChatSignBoardReview> (ChatPopBase.PopAlign.Left);
                    if (b != null) 
                    {
                        b.SetData (list);
                    }
                }
                UISceneController.Instance.TCPLoader (false);
            }
        );
    }
}
