/*
 * Shows another family's details in a popup and lets a user ask to join it. A caller passes the
 * family and its member list to SetFamInfo, which fills the shared info view and member grid and
 * keeps the family for later. OnEnter wires the buttons. Pressing join asks for confirmation and
 * sends the request with the stored family number. On the reply it either records the membership
 * locally or reports that the request was sent, or it shows the error text.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;

using GameLib;
using static GameLib.NetData;
using static GameLib.NetTable;


/// <summary>
/// 가족 정보 팝업
/// </summary>
public class PopFamInfo : UIBasePopup {
    public Button btnJoin;
    public Button btnClose;
    public BaseFamInfo baseFam;
    /// <summary>
    /// Kept from SetFamInfo so OnJoin can send its fam_seq. OnJoin reads it without a null check,
    /// so SetFamInfo must have received a family first.
    /// </summary>
    FamInfo famInfo;


    public override void OnEnter() {

        SetInteraction();


    }

    /// <summary>
    /// 정보 셋팅
    /// </summary>
    /// <param name="pFamInfo"></param>
    /// <param name="pUserList"></param>
    public void SetFamInfo( FamInfo pFamInfo, List<Friend> pUserList) {

        // A null family leaves nothing to show, so the popup closes itself instead of staying
        // blank.
        if ( null == pFamInfo) {
            
            SingletonWithMono<PopupManager>.Instance.ClosePopup();

            return;

        }

        this.famInfo = pFamInfo;

        //가족정보 설정
        baseFam.SetBaseInfo( pFamInfo, pUserList, null);

        //그리드 정보 설정
        baseFam.grid.SetCondition( ExtendScrollFamUser.GridType.Popup, pUserList, new List<FamWeekUserInfo>(), 3.5f, -3.8f);

    }


    void SetInteraction() {

        //가입 버튼
        btnJoin.interactable = 0 >= NetManager.user.fam_seq ? true : false ;

        //닫기 버튼
        btnClose.onClick.RemoveAllListeners();
        // Old listeners are cleared first, so entering the popup again does not stack duplicate
        // handlers on one click.
        btnClose.onClick.AddListener( SingletonWithMono<PopupManager>.Instance.ClosePopup);



        //가입 버튼
        btnJoin.onClick.RemoveAllListeners();
        btnJoin.onClick.AddListener( OnJoin);


    }

    /// <summary>
    /// 가족 가입 요청
    /// </summary>
    void OnJoin() {

        string txtMsg = GetUITxt( "fam_join_ask");
        Vector2 vcSizeMessage = new Vector2( 700, 400);//size: 700 x 400, font_size: 32
        AlertBox.AlertParam pData = new AlertBox.AlertParam( AlertBox.AlertType.SELECTABLE, vcSizeMessage, txtMsg, 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);

        UISceneController.Instance.AlertBox( pData, (AlertBox.UserSelect userInput) =>{
            

            // Only the confirm choice acts; any other answer just dismisses the question.
            switch( userInput) {

                case AlertBox.UserSelect.SELECTED_CONFIRM:
                    
                    // The loading overlay stays up until the server replies, and the callback
                    // takes it down first whatever the result.
                    UISceneController.Instance.TCPLoader( true);

                    NetManager.ReqSendJoinFam( famInfo.fam_seq, (GameLib.NetManager.ErrorCode errCode, string strAuto) =>{

                        UISceneController.Instance.TCPLoader( false);

                        switch( errCode) {

                            case GameLib.NetManager.ErrorCode.SUCCESS:

                                // The reply's second value is "y" when the join took effect at
                                // once; any other value takes the request-sent branch below.
                                bool bAutoJoin = strAuto.Equals( "y");

                                // The family page is told to refresh only when it is the current
                                // page.
                                if( UISceneController.Instance.current.DEFINE_PAGE == UISceneController.Page.MAIN_PAGE_FAM) {

                                    CustomEventManager.DispatchEvent( CustomEvt.REFRESH_FAM_INFO, new object[0]);

                                }

                                //if real auto join
                                if( bAutoJoin) {

                                    // Local user data is set to the new family and contribution is
                                    // reset, so code reading NetManager.user sees the membership.
                                    NetManager.user.fam_seq = famInfo.fam_seq;
                                    NetManager.user.auth = 8;
                                    NetManager.user.contribute = 0;

                                    //Show Popup Complete
                                    string txtComplete = GetUITxt( "fam_join_complete");
                                    Vector2 vcSizeComplete = new Vector2( 700, 400);//size: 700 x 400, font_size: 32
                                    AlertBox.AlertParam pComplete = new AlertBox.AlertParam( AlertBox.AlertType.CONFIRM, vcSizeComplete, txtComplete, 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);

                                    UISceneController.Instance.AlertBox( pComplete);

                                } else {

                                    //Show Popup Complete
                                    string txtComplete = GetUITxt( "fam_join_ask_complete");
                                    Vector2 vcSizeComplete = new Vector2( 700, 400);//size: 700 x 400, font_size: 32
                                    AlertBox.AlertParam pComplete = new AlertBox.AlertParam( AlertBox.AlertType.CONFIRM, vcSizeComplete, txtComplete, 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);

                                    UISceneController.Instance.AlertBox( pComplete);

                                }

                                //가입버튼 제어
                                btnJoin.interactable = false;

                                break;

                            default:

                                // The error code's name is the key for the system text, so each
                                // failing code shows its own message.
                                string txtFail = GetSystemTxt( errCode.ToString());
                                Vector2 vcSize = new Vector2( 700, 400);//size: 700 x 400, font_size: 32
                                AlertBox.AlertParam pParam = new AlertBox.AlertParam( AlertBox.AlertType.CONFIRM, vcSize, txtFail, 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);

                                UISceneController.Instance.AlertBox( pParam);

                                break;

                        }


                    });

                    break;
                

            }


        });

    }




}
