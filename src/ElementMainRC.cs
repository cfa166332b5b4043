/*
 * Runs the row of event buttons on the main screen. Each button opens one of four event pages,
 * chosen by its index in the button array. Two coroutines compare the server time against event
 * windows once a second to show or hide the magic gacha and couple mission badges. The default
 * page's IsChanging flag blocks overlapping taps: a tap sets it, and the reply and error paths
 * here clear it. Init must run before any tap, and UpdateMagicGachaTimer fills the date lists that
 * its coroutine reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GameLib;


public class ElementMainRC : UIBehaviour {
    /// <summary>
    /// Button indexes are cast straight to these values, so subPageBtns must follow this order: 0
    /// couple mission, 1 BmQuest, 2 MagicCard, 3 SecretCube.
    /// </summary>
    public enum SubPage {
        CoupleMission = 0,
        BmQuest,
        MagicCard,
        SecretCube
    }
    public GameObject objMagicGacha;
    public GameObject objCoupleMission;
    public GameObject objCoupleMissionClear;
    public Button[] subPageBtns;

    private MainUIDefault defaultPage;
    /// <summary>
    /// frDt and toDt are parallel lists: entry i of each is the start and the end of the same magic
    /// gacha window.
    /// </summary>
    private List<DateTime> frDt = new List<DateTime>();
    private List<DateTime> toDt = new List<DateTime>();

    public void Init(MainUIDefault pDefaultPage) {
        defaultPage = pDefaultPage;
        frDt.Clear();
        toDt.Clear();
        for (int i = 0; i < subPageBtns.Length; i++) {
            // The copy gives each delegate its own index. C# shares a for-loop variable across
            // iterations, so without it every button would pass subPageBtns.Length.
            int capture = i;
            // Clearing first keeps repeated Init calls from stacking handlers that would fire
            // OnOpenPage several times per tap.
            subPageBtns[capture].onClick.RemoveAllListeners();
            subPageBtns[capture].onClick.AddListener(
                delegate {
                    OnOpenPage((SubPage)capture);
                }
            );
        }
        // The guard skips the secret cube button when fewer than four buttons are assigned;
        // otherwise that button is always shown.
        if (subPageBtns.Length > 3) {
            subPageBtns[3].gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// The BmQuest button shows only when bm_mission is exactly "y" (case-sensitive). A null status
    /// or an empty field hides it.
    /// </summary>
    public void UpdateBmMission() {
        bool bmMiss = false;
        if (NetManager.hotTimeStatus != null) {
            if (!string.IsNullOrEmpty(NetManager.hotTimeStatus.bm_mission)) {
                bmMiss = NetManager.hotTimeStatus.bm_mission.Equals("y");
            }
        }
        subPageBtns[1].gameObject.SetActive(bmMiss);
    }
    

    /// <summary>
    /// Each call starts another polling coroutine and does not stop earlier ones.
    /// </summary>
    public void UpdateCoupleMissionTimer() {
        subPageBtns[0].gameObject.SetActive(true);
        StartCoroutine(UpdateCoupleMission());
    }

    /// <summary>
    /// magic_gacha_list is read without a null check, so hotTimeStatus and its list must be set
    /// before this call.
    /// </summary>
    public void UpdateMagicGachaTimer() {
        subPageBtns[2].gameObject.SetActive(true);
        for (int i = 0; i < NetManager.hotTimeStatus.magic_gacha_list.Count; i++) {
            toDt.Add(NetManager.hotTimeStatus.magic_gacha_list[i].to_dt);
        }
        for (int i = 0; i < NetManager.hotTimeStatus.magic_gacha_list.Count; i++) {
            frDt.Add(NetManager.hotTimeStatus.magic_gacha_list[i].fr_dt);
        }
        StartCoroutine(UpdateMagicGacha());
    }

    private void OnOpenPage(SubPage page) {
        if (defaultPage.IsChanging)
            return;
        // IsChanging is set only after all three guards pass, so a rejected tap leaves the flag
        // untouched.
        if (!gameObject.activeInHierarchy || SingletonWithMono<PopupManager>.Instance.IsOpend())
            return;
        defaultPage.IsChanging = true;
        switch (page) {
            case SubPage.BmQuest:
                FirebaseLogEvnet.Instance.FirebaseLogEvent("SPECIAL_MISSION_BUTTON_TOUCH");
                OnOpenBmQuest();
                break;
            case SubPage.MagicCard:
                FirebaseLogEvnet.Instance.FirebaseLogEvent("MAGIC_CARD_BUTTON_TOUCH");
                OnOpenMagicCard();
                break;
            case SubPage.SecretCube:
                FirebaseLogEvnet.Instance.FirebaseLogEvent("SECRET_CUBE_BUTTON_TOUCH");
                OnOpenSecretCube();
                break;
            case SubPage.CoupleMission:
                FirebaseLogEvnet.Instance.FirebaseLogEvent("COUPLE_MISSION_BUTTON_TOUCH");
                OnOpenCoupleMission();
                break;
            default:
                break;
        }
    }

    private void OnOpenSecretCube() {
        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_SECRET_CUBE, false, true);
    }

    private void OnOpenMagicCard() {
        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_MAGIC_CARD, false, true);
    }

    private void OnOpenBmQuest() {        
        // The loader stays up until OnResultSpecialStatus hides it.
        UISceneController.Instance.TCPLoader(true);
        NetManager.SpecialAchieveInQuery(OnResultSpecialStatus);
    }

    private void OnOpenCoupleMission() {
        // The group id and end date are read at tap time and handed to the page after the reply.
        string capture_groupId = NetManager.hotTimeStatus.couple_mission.group_id;
        DateTime capture_to_dt = NetManager.hotTimeStatus.couple_mission.to_dt;
        UISceneController.Instance.TCPLoader(true);
        NetManager.CoupleMissionAllStatus(string.Empty,
            (errCode, pCMStatusList) => {
                UISceneController.Instance.TCPLoader(false);
                defaultPage.IsChanging = false;
                if (errCode == NetManager.ErrorCode.SUCCESS) {
                    // The page opens only when all four lists are non-null and non-empty; any
                    // other successful reply shows the not-found alert.
                    if (pCMStatusList != null && pCMStatusList.my_cm != null && pCMStatusList.couple_cm != null &&
                        pCMStatusList.my_heartstamps != null && pCMStatusList.couple_heartstamps != null &&
                        pCMStatusList.my_cm.Count > 0 && pCMStatusList.couple_cm.Count > 0 &&
                        pCMStatusList.my_heartstamps.Count > 0 && pCMStatusList.couple_heartstamps.Count > 0) {

                        UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_COUPLE_MISSION, false,
                            true);
                        // This relies on current being the page that ChangePage just switched to.
                        UISceneController.Instance.current.GetComponent<MainUICoupleMission>().InitData(capture_groupId,
                            capture_to_dt, pCMStatusList);
                    }
                    else {
                        UISceneController.Instance.AlertBox(
                            new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400),
                                NetTable.GetSystemTxt("ERROR_MISSIONEVENT_NOTFOUND")), null);
                    }
                }
                else {
                    ShowErrorCode(errCode);
                }
            });        
    }

    /// <summary>
    /// Each second the badge shows if any window i has frDt[i] &lt;= now &lt; toDt[i]. Example:
    /// with windows 10:00–11:00 and 12:00–13:00, at 11:30 the badge is hidden but the loop goes on,
    /// because 13:00 has not passed yet.
    /// </summary>
    private IEnumerator UpdateMagicGacha() {
        while (true) {
            if (objMagicGacha == null)
                yield break;
            if (NetManager.hotTimeStatus == null || NetManager.hotTimeStatus.magic_gacha_list == null) {
                objMagicGacha.SetActive(false);
                yield break;
            }            
            bool activate = false;
            // Leaving here ends polling for good; it restarts only when a timer method is called
            // again.
            if (!gameObject.activeInHierarchy)
                yield break;
            for (int i = 0; i < frDt.Count; i++) {
                if (frDt[i] <= NetManager.ServerTime && toDt[i] > NetManager.ServerTime) {
                    activate = true;
                }
            }
            objMagicGacha.SetActive(activate);

            // The loop stops once every window has ended.
            bool anyRemain = false;
            for (int i = 0; i < toDt.Count; i++) {
                TimeSpan remainTime = toDt[i] - NetManager.ServerTime;
                // An end time equal to now still counts as remaining, so the loop runs one more
                // tick after the badge hides.
                if (remainTime.TotalSeconds >= 0) {
                    anyRemain = true;
                }
            }
            // With empty lists the loop never stops on its own; it keeps the badge hidden until
            // another exit applies.
            if (toDt.Count > 0 && !anyRemain) {
                objMagicGacha.SetActive(false);
                yield break;
            }
            yield return WaitSecond.Get(1f);
        }
    }

    private IEnumerator UpdateCoupleMission() {
        while (true) {
            if (objCoupleMission == null)
                yield break;
            if (NetManager.hotTimeStatus == null || NetManager.hotTimeStatus.couple_mission == null) {	            
	            objCoupleMission.SetActive(false);	            	            
	            yield break;
            }            
            bool activate = false;
            if (!gameObject.activeInHierarchy)
                yield break;
            activate = NetManager.hotTimeStatus.couple_mission.fr_dt <= NetManager.ServerTime && NetManager.hotTimeStatus.couple_mission.to_dt > NetManager.ServerTime;
            objCoupleMission.SetActive(activate);
	        // The clear marker is refreshed only while the mission window is open.
	        if (activate) {
	            objCoupleMissionClear.SetActive(NetManager.hotTimeStatus.couple_mission.clear > 0);
	        }
            TimeSpan remainTime = NetManager.hotTimeStatus.couple_mission.to_dt - NetManager.ServerTime;
            // At the exact end instant the badge is already hidden by activate, but the loop waits
            // one more tick before stopping.
            if (remainTime.TotalSeconds < 0) {
                objCoupleMission.SetActive(false);
                yield break;
            }
            yield return WaitSecond.Get(1f);
        }
    }

    /// <summary>
    /// The alert text key is the error code's enum name. The flag is cleared so the buttons accept
    /// taps again.
    /// </summary>
    private void ShowErrorCode(NetManager.ErrorCode errCode) {
        UISceneController.Instance.AlertBox(
            new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(errCode.ToString())),
            null);
        defaultPage.IsChanging = false;
    }

    private void ShowCommingSoon() {
        UISceneController.Instance.AlertBox(
            new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("common_comingsoon")), null);
    }

    /// <summary>
    /// On success the loader hides at the end, while IsChanging stays set after the page change. An
    /// empty or null list shows the coming-soon alert instead.
    /// </summary>
    void OnResultSpecialStatus(NetManager.ErrorCode errCode, List<NetData.SpecialInQuery> bmQuestList) {        
        if (errCode == NetManager.ErrorCode.SUCCESS) {
            if (bmQuestList == null || bmQuestList.Count == 0) {
                ShowCommingSoon();
                UISceneController.Instance.TCPLoader(false);
                defaultPage.IsChanging = false;
                return;
            }
            UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_BM_QUEST, false, true);
            UISceneController.Instance.current.GetComponent<MainUIBmQuest>().InitData(bmQuestList);            
        } else {
            ShowErrorCode(errCode);
        }
        UISceneController.Instance.TCPLoader(false);
    }
}
