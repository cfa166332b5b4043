/*
 * A popup panel offers three buttons that lead to the story page, the lobby page or the Fam page.
 * InitMode wires the button handlers, gives the child canvas the scene controller's camera, and
 * shows one of two child sections before it activates the panel. Each handler shows the TCP loader
 * around any network request and changes page through UISceneController. Most success paths end by
 * destroying the panel with Close. The Fam path also writes the user's Fam fields on
 * NetManager.user before it passes the server data to MainUIFam.
 */
using GameLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InduceMovement : UIBehaviour
{   
    /// <summary>
    /// objModeSelect is shown only for ModeSelect and objFam only for Fam, so after InitMode
    /// exactly one of the two is active.
    /// </summary>
    public GameObject objModeSelect;
    public GameObject objFam;
    public Button btnStory;
    public Button btnDancing;
    public Button btnFam;

    public enum InduceMode
    {
        ModeSelect,
        Fam,
    }

    /// <summary>
    /// Each call rebuilds the button handlers and reassigns the camera, so calling InitMode again
    /// on the same panel does not stack listeners.
    /// </summary>
    public void InitMode(InduceMode pMode)
    {
        SetInteraction();
        SetCamera();
        objModeSelect.SetActive(pMode == InduceMode.ModeSelect);
        objFam.SetActive(pMode == InduceMode.Fam);
        gameObject.SetActive(true);
    }

    #region private

    void SetCamera()
    {
        // Only the first Canvas found on this object or its children gets the camera. If there is
        // no canvas, or the controller has no camera among its children, the canvas keeps its
        // current worldCamera.
        Canvas can = gameObject.GetComponentInChildren<Canvas>();

        if (null != can)
        {
            Camera cam = UISceneController.Instance.GetComponentInChildren<Camera>();

            if(null != cam)
            {
                can.worldCamera = cam;
            }
        }
    }

    void SetInteraction()
    {
        // RemoveAllListeners clears the listeners added in code, so after repeated calls each
        // button keeps one handler from here.
        btnStory.onClick.RemoveAllListeners();
        btnStory.onClick.AddListener(delegate ()
        {
            OnOpenSceario();
        });

        btnDancing.onClick.RemoveAllListeners();
        btnDancing.onClick.AddListener(delegate ()
        {
            OnOpenDancingHall();
        });

        btnFam.onClick.RemoveAllListeners();
        btnFam.onClick.AddListener(delegate ()
        {
            OnOpenFam();
        });
    }

    void OnOpenSceario()
    {
        int  pEpi = GameConfiguration.Instance.LastEpi;        
        int[] pRecords = new int[] { pEpi - 1, pEpi };        
        bool pHave = true;

        // These branches build the window of episode records the story page needs around LastEpi.
        // For example, LastEpi 1 gives {1,2}, LastEpi 5 gives {4,5,6}, and with a maximum of 10,
        // LastEpi 10 gives {9,10}.
        if (pEpi == 1)
        {
            pRecords = new int[] { pEpi, pEpi + 1 };
        }
        else if (pEpi >= MainUISenarioSelect.GetMaxEpisode())
        {
            pRecords = new int[] { pEpi - 1, pEpi };
        }
        else
        {
            pRecords = new int[] { pEpi - 1, pEpi, pEpi + 1 };
        }                
        
        // pHave turns false at the first record that IsExistRecord reports as missing and then
        // stays false, so later records are skipped.
        for (int i = 0; i < pRecords.Length; ++i)
        {
            if (pHave)
            {
                if (!MainUISenarioSelect.IsExistRecord(pRecords[i]))
                {
                    pHave = false;
                }
            }
        }

        // If any record is missing, the whole window is requested, and the page change and Close
        // wait for the callback. The return stops the page from changing a second time.
        if (!pHave)
        {
            UISceneController.Instance.TCPLoader(true);
            MainUISenarioSelect.RequestRecordWithRating(pRecords, delegate () 
            {
                UISceneController.Instance.TCPLoader(false);
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_STORYMODE
                    , false
                    , true
                    , false);
                Close();
            });
            return;
        }

        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_STORYMODE
            , false
            , true
            , false);
        Close();
    }

    void OnOpenDancingHall()
    {        
        UISceneController.Instance.TCPLoader(true);       
        NetManager.CodyRefresh(delegate (NetManager.ErrorCode err, System.Collections.Generic.List<NetData.Codi> coordiList) 
        {
            // The loader is hidden before the result is checked, so it goes away on both success
            // and error. On an error the panel stays open and shows the error box.
            UISceneController.Instance.TCPLoader(false);
            if (NetManager.ErrorCode.NO_ERROR == err)
            {
                // The fetched list replaces NetManager.invenCodies before the lobby page opens.
                NetManager.invenCodies = coordiList;
                UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_LOBBY, true);
                Close();
                return;
            }
            UISceneController.Instance.ErrorAlertBox(err);
        });        
    }

    void OnOpenFam()
    {   
        // A user below level 5 gets an alert with no callback, and the panel closes without
        // sending any request.
        if(NetManager.user.lvl < 5)
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400)
                , NetTable.GetSystemTxt("ERROR_FAM_LEVEL_LACK"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
            Close();
            return;
        }

        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqFAM_MemberWithInfo(-1, true, delegate (NetManager.ErrorCode errCode
            , System.Collections.Generic.List<NetData.FamInfo> pInfo
            , System.Collections.Generic.List<NetData.Friend> pList
            , System.Collections.Generic.List<NetData.FamWeekUserInfo> pTodayInfo) 
        {
            // The callback branches on the count of FamInfo entries. With none, the user's Fam
            // fields are cleared and the page opens with no info. With one, attendance is fetched
            // first. With more, only the loader is hidden and the panel stays open.
            if(NetManager.ErrorCode.NO_ERROR == errCode)
            {
                if(null == pInfo || pInfo.Count == 0)
                {
                    //update nor-data  
                    UISceneController.Instance.TCPLoader(false);
                    NetManager.user.fam_seq = 0;
                    NetManager.user.fam_nm = string.Empty;
                    NetManager.user.auth = (int)MainUIFam.FamAuth.Normal;
                    NetManager.user.contribute = 0;
                    NetManager.user.fam_mark = string.Empty;
                    NetManager.user.fam_color = string.Empty;
                    UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_FAM, false, true, false);
                    // SetMyFamInfo is called on the MainUIFam of the controller's current page,
                    // read right after the change to MAIN_PAGE_FAM.
                    UISceneController.Instance.current.GetComponent<MainUIFam>().SetMyFamInfo(null, null, null, null);
                    Close();
                }
                else if (pInfo.Count == 1)
                {
                    // The user's own entry is found by user_seq. If none matches, NetManager.user
                    // keeps its earlier Fam fields.
                    NetData.Friend f = null;
                    for (int i = 0; i < pList.Count; ++i)
                    {
                        if (pList[i].user_seq == NetManager.user.user_seq)
                        {
                            f = pList[i];
                            break;
                        }
                    }
                    if (f != null)
                    {
                        NetManager.user.fam_seq = f.fam_seq;
                        NetManager.user.fam_nm = f.fam_nm;
                        NetManager.user.auth = f.auth;
                        NetManager.user.fam_color = f.fam_color;
                        NetManager.user.contribute = f.contribute;
                        NetManager.user.fam_mark = f.fam_mark;
                    }

                    // The loader stays on through this second request, and it is hidden in both
                    // outcomes of the callback.
                    NetManager.ReqInqueryAttendFam(delegate (NetManager.ErrorCode err, NetData.FamAttendStatus pAttend)
                    {
                        if(NetManager.ErrorCode.NO_ERROR == err)
                        {
                            UISceneController.Instance.TCPLoader(false);
                            Close();
                            UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_FAM, false, true, false);
                            UISceneController.Instance.current.GetComponent<MainUIFam>().SetMyFamInfo(pInfo[0], pList, pAttend, pTodayInfo);
                            return;
                        }
                        UISceneController.Instance.TCPLoader(false);
                        UISceneController.Instance.ErrorAlertBox(err);
                    });
                }
                else
                {
                    UISceneController.Instance.TCPLoader(false);
                }
                return;
            }
            UISceneController.Instance.TCPLoader(false);
            UISceneController.Instance.ErrorAlertBox(errCode);
        });
    }

    /// <summary>
    /// DestroyImmediate removes the panel at once. Code that runs after Close in the callbacks uses
    /// only UISceneController and captured data, not this panel's fields.
    /// </summary>
    void Close()
    {
        DestroyImmediate(gameObject);
    }
    #endregion
}
