/*
 * Shows a popup where the user types a room number and an optional password, then joins as a
 * player or an observer through a callback supplied by the caller. Init stores the callback and
 * picks PVP or tournament labels, hiding the observer button for tournament. OnEnter logs an
 * analytics event, clears both inputs and rewires the buttons. Each join button invokes the
 * callback and then closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class PopPvpJoinByRoomNumber : UIBasePopup
{
	public enum CallType
	{
		PVP,
		TOURNAMENT
	}
	
    /// <summary>
    /// Receives the parsed room number, the password text as typed, and true for player or false
    /// for observer.
    /// </summary>
    public delegate void OnCallbackJoinByNumber(int pRoomNum, string pPass, bool pIsPlayer);

    private OnCallbackJoinByNumber callback;
    
    public Text txtTitle;
    public Text txtTip;

    public Text txtSearchRoomNo;
    public Text txtPassword;
    public Text txtCancle;
    public Text txtPlay;

    public Button btnCancle;
    public Button btnPlayer;
    public Button btnObserver;


    public NInputFieldCtrl inputRoonNum;
    public NInputFieldCtrl inputPassNum;


    public override void OnEnter()
    {
        FirebaseLogEvnet.Instance.FirebaseLogEvent("DANCING_HALL_GAME_ROOM_SEARCH");

        // Clearing both inputs here means a reopened popup never shows the previous entry.
        inputRoonNum.text = string.Empty;
        inputPassNum.text = string.Empty;

        // Each listener copies edits back into the control's text, which the join buttons read.
        inputRoonNum.SetChangedTextListenner(delegate(string pRecive) { inputRoonNum.text = pRecive; });
        inputPassNum.SetChangedTextListenner(delegate(string pRecive) { inputPassNum.text = pRecive; });

        SetBaseAnction();
    }

    private void SetBaseAnction()
    {
        // Removing existing listeners first keeps repeated OnEnter calls from stacking duplicate
        // handlers.
        btnCancle.onClick.RemoveAllListeners();
        btnCancle.onClick.AddListener( () => { SingletonWithMono<PopupManager>.Instance.ClosePopup(); });
        btnPlayer.onClick.RemoveAllListeners();
        btnPlayer.onClick.AddListener(() =>
        {
            int nRoomNum = 0;
            // A non-numeric entry leaves nRoomNum at 0, and the check below rejects only blank
            // text, so such input reaches the callback as room 0.
            int.TryParse(inputRoonNum.text, out nRoomNum);

            if (string.IsNullOrEmpty(inputRoonNum.text))
                return;

            // With no callback set, the button just closes the popup.
            if(callback != null)
                callback.Invoke(nRoomNum, inputPassNum.text, true);

            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });
        btnObserver.onClick.RemoveAllListeners();
        btnObserver.onClick.AddListener(() =>
        {
            int nRoomNum = 0;
            int.TryParse(inputRoonNum.text, out nRoomNum);

            if (string.IsNullOrEmpty(inputRoonNum.text))
                return;

            if (callback != null)
                callback.Invoke(nRoomNum, inputPassNum.text, false);

            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });
    }

    public void Init(CallType pCallType, OnCallbackJoinByNumber pCallback)
    {
        callback = pCallback;

        // Any value other than PVP, which here means TOURNAMENT, takes the tournament text keys.
        bool bIsPvp = pCallType == CallType.PVP;

        txtTitle.text = bIsPvp == false ? NetTable.GetUITxt("user_tournament_information_23") : NetTable.GetUITxt("pvproom_search_title");
        txtTip.text = bIsPvp == false ? NetTable.GetUITxt("user_tournament_information_24") : NetTable.GetUITxt("pvp_roomlist_btn_searchsn_unnormal");

        txtSearchRoomNo.text = bIsPvp == false ? NetTable.GetUITxt("user_tournament_information_25") : NetTable.GetUITxt("pvp_roomlist_btn_searchsn");
        txtPassword.text = bIsPvp == false ? NetTable.GetUITxt("user_tournament_information_26") : NetTable.GetUITxt("pvproom_create_password");
        txtCancle.text = bIsPvp == false ? NetTable.GetUITxt("user_tournament_information_27") : NetTable.GetUITxt("pvproom_search_cancel");
        txtPlay.text = bIsPvp == false ? NetTable.GetUITxt("user_tournament_information_28") : NetTable.GetUITxt("gameroom_player");

        // Only PVP mode offers joining as an observer.
        btnObserver.gameObject.SetActive(bIsPvp);
    }
}
