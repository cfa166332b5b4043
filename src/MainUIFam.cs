/*
 * Switches the family screen between a search page and an info page, depending on whether the
 * player belongs to a family. SetMyFamInfo caches the family, member, attendance and weekly data,
 * and ShowSubPage then opens one sub-page and hands it delegates so its actions call back into
 * this class. Each network request turns the TCP loader on, and its result handler turns it off,
 * shows an error alert on failure, or updates NetManager.user and the cached state. While the
 * screen is entered, a REFRESH_FAM_INFO event reloads everything through RefreshPage and
 * OnRefreshPageResult.
 */
using GameLib;
using static GameLib.NetData;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainUIFam : UIBaseState
{
  public FamSubPageFind subPageFind;
  public FamSubPageInfo subPageInfo;
  /// <summary>
  /// A null value means the player has no family, and ShowSubPage picks the search page in that
  /// case.
  /// </summary>
  private FamInfo myFamInfo;
  private List<Friend> myFamUserList;
  private List<FamWeekUserInfo> weekInfoList;
  private FamAttendStatus attendInfo;
  public static readonly int MAX_CATEGORY = 3;
  public static readonly int MAX_COMASTER_CNT = 2;

  /// <summary>
  /// Registers RefreshPage for REFRESH_FAM_INFO. OnLeave removes that key, so refresh events stop
  /// reloading the page once the screen is hidden.
  /// </summary>
  public override void OnEnter()
  {
    this.gameObject.SetActive(true);
    CustomEventManager.AddEventListener(CustomEvt.REFRESH_FAM_INFO, new CustomEventManager.EventListener(this.RefreshPage));
  }

  public override void OnLeave()
  {
    CustomEventManager.RemoveKey(CustomEvt.REFRESH_FAM_INFO);
    this.gameObject.SetActive(false);
  }

  /// <summary>
  /// Null lists become empty lists, so the info page always gets non-null collections. A null
  /// pFamInfo or pAttend is kept as null, and a null pFamInfo leads ShowSubPage to the search page.
  /// </summary>
  public void SetMyFamInfo(FamInfo pFamInfo = null, List<Friend> pUserList = null, FamAttendStatus pAttend = null, List<FamWeekUserInfo> pWeekInfo = null)
  {
    this.myFamInfo = pFamInfo;
    this.myFamUserList = pUserList == null ? new List<Friend>() : pUserList;
    this.weekInfoList = pWeekInfo == null ? new List<FamWeekUserInfo>() : pWeekInfo;
    this.attendInfo = pAttend;
    this.ShowSubPage();
  }

  /// <summary>
  /// Only a change to null redraws the screen, which switches it to the search page. A non-null
  /// value is only stored, and the info page is not refreshed from here.
  /// </summary>
  private void ModifyFamInfo(FamInfo pInfo)
  {
    this.myFamInfo = pInfo;
    if (this.myFamInfo == null)
      this.ShowSubPage();
  }

  /// <summary>
  /// Unlike SetMyFamInfo, null lists are passed through unchanged to subPageInfo.UpdateFamUserList.
  /// </summary>
  private void ModifyFamUserList(List<Friend> pUserList, List<FamWeekUserInfo> pWeekInfoList)
  {
    this.myFamUserList = pUserList;
    this.weekInfoList = pWeekInfoList;
    this.subPageInfo.UpdateFamUserList(this.myFamUserList, this.weekInfoList);
  }

  /// <summary>
  /// The listeners are set again each time a sub-page is shown. On the no-family path, the family
  /// chat log is cleared before the search page opens.
  /// </summary>
  private void ShowSubPage()
  {
    if (this.myFamInfo != null)
    {
      this.subPageFind.OnLeave();
      this.subPageInfo.OnEnter();
      this.subPageInfo.SetModifyFamInfoListener(new MainUIFam.OnModifyFamInfoCallback(this.ModifyFamInfo));
      this.subPageInfo.SetRefreshUserListListener(new MainUIFam.OnRefreshFamUserList(this.RefreshUserList));
      this.subPageInfo.SetData(this.myFamInfo, this.myFamUserList, this.attendInfo, this.weekInfoList);
    }
    else
    {
      UISceneController.Instance.chatRefer.ClearChatLog(false, ChatRefer.CHAT_TYPE.FAM);
      this.subPageInfo.OnLeave();
      this.subPageFind.OnEnter();
      this.subPageFind.SetFamDetailListener(new MainUIFam.OnFamDetailCallback(this.OnFamDetail));
      this.subPageFind.SetFamJoinCallback(new MainUIFam.OnFamJoinCallback(this.OnFamJoin));
      this.subPageFind.SetFamJoinCancelCallback(new MainUIFam.OnFamJoinCancelCallback(this.OnFamJoinCancel));
    }
  }

  /// <summary>
  /// The loader turned on here is turned off in OnFamDetailResult.
  /// </summary>
  private void OnFamDetail(int pFamSeq)
  {
    UISceneController.Instance.TCPLoader(true);
    NetManager.ReqFAM_MemberWithInfo(pFamSeq, false, new NetManager.OnResultFam_MemberWithInfo(this.OnFamDetailResult));
  }

  /// <summary>
  /// The join request is sent only when the player picks YES in the confirmation box. The lambda
  /// captures pFamSeq, so OnFamJoinResult knows which family row to update.
  /// </summary>
  private void OnFamJoin(int pFamSeq)
  {
    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700f, 400f), NetTable.GetUITxt("fam_join_ask"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), new AlertBox.OnCallbackUserSelected(userInput =>
    {
      if (userInput != AlertBox.UserSelect.YES)
        return;
      FirebaseLogEvnet.Instance.FirebaseLogEvent("FAM_JOIN_REQUEST");
      UISceneController.Instance.TCPLoader(true);
      NetManager.ReqSendJoinFam(pFamSeq, new NetManager.OnResultFamSendJoin((errCode, strAuto) => this.OnFamJoinResult(pFamSeq, errCode, strAuto)));
    }));
  }

  private void OnFamJoinCancel(int pFamSeq)
  {
    UISceneController.Instance.TCPLoader(true);
    NetManager.ReqSendRevokeJoinFam(pFamSeq, new NetManager.OnCompleteResult(errCode => this.OnFamJoinCancelResult(pFamSeq, errCode)));
  }

  /// <summary>
  /// Copies the category list into an array, so a null list is sent as an empty array. The loader
  /// is turned off before the result is checked, and on success a null pCallback is ignored.
  /// </summary>
  public void ReqRecommendList(List<int> pCateList, string pFamName, MainUIFam.OnCompleteReqReccomendList pCallback)
  {
    if (pCateList == null)
      pCateList = new List<int>();
    int[] pCategory = new int[pCateList.Count];
    for (int index = 0; index < pCateList.Count; ++index)
      pCategory[index] = pCateList[index];
    UISceneController.Instance.TCPLoader(true);
    NetManager.ReqRecommandFAM(pCategory, pFamName, new NetManager.OnResultFamRecommand((errCode, pResultList) =>
    {
      UISceneController.Instance.TCPLoader(false);
      if (errCode == NetManager.ErrorCode.SUCCESS)
      {
        if (pCallback == null)
          return;
        pCallback(pResultList);
      }
      else
      {
        this.ShowErrorCode(errCode);
      }
    }));
  }

  /// <summary>
  /// The params signature matches CustomEventManager.EventListener, and args are ignored.
  /// OnRefreshPageResult or its nested attendance callback turns the loader off.
  /// </summary>
  private void RefreshPage(params object[] args)
  {
    UISceneController.Instance.TCPLoader(true);
    NetManager.ReqFAM_MemberWithInfo(-1, true, new NetManager.OnResultFam_MemberWithInfo(this.OnRefreshPageResult));
  }

  /// <summary>
  /// A fam_seq of zero or less is treated as having no family, so no request or loader is started.
  /// </summary>
  private void RefreshUserList()
  {
    if (NetManager.user.fam_seq <= 0)
      return;
    UISceneController.Instance.TCPLoader(true);
    NetManager.ReqFAM_Member(NetManager.user.fam_seq, true, new NetManager.OnResultFam_Member(this.OnRefreshUserListResult));
  }

  private void ShowErrorCode(NetManager.ErrorCode pErr)
  {
    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(pErr.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
  }

  /// <summary>
  /// On success, only the first FamInfo is shown, which assumes the list holds at least one entry.
  /// </summary>
  private void OnFamDetailResult(NetManager.ErrorCode errCode, List<FamInfo> pInfo, List<Friend> pList, List<FamWeekUserInfo> pTodayInfo)
  {
    UISceneController.Instance.TCPLoader(false);
    if (errCode == NetManager.ErrorCode.SUCCESS)
      SingletonWithMono<PopupManager>.Instance.OpenPopup<PopFamInfo>().SetFamInfo(pInfo[0], pList);
    else
      this.ShowErrorCode(errCode);
  }

  /// <summary>
  /// strAuto equal to "y" means the join took effect at once. Any other value means the request is
  /// pending, so the grid row is marked and a notice is shown.
  /// </summary>
  private void OnFamJoinResult(int pFamSeq, NetManager.ErrorCode errCode, string strAuto)
  {
    UISceneController.Instance.TCPLoader(false);
    if (errCode == NetManager.ErrorCode.SUCCESS)
    {
      bool isAutoAccepted = strAuto.Equals("y");
      if (!isAutoAccepted)
      {
        this.subPageFind.RefreshGrid(true, pFamSeq);
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("fam_join_ask_complete"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
      }
      else
      {
        // The local user gets Normal authority and zero contribution until the RefreshPage reload
        // fills in the server values.
        NetManager.user.fam_seq = pFamSeq;
        NetManager.user.auth = (int)FamAuth.Normal;
        NetManager.user.contribute = 0;
        this.RefreshPage(new object[0]);
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetUITxt("fam_join_complete"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
      }
    }
    else
    {
      UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
    }
  }

  private void OnFamJoinCancelResult(int pFamSeq, NetManager.ErrorCode errCode)
  {
    UISceneController.Instance.TCPLoader(false);
    // RefreshGrid(false, ...) reverses the mark that OnFamJoinResult set with true.
    if (errCode == NetManager.ErrorCode.SUCCESS)
      this.subPageFind.RefreshGrid(false, pFamSeq);
    else
      UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty), null);
  }

  private void OnRefreshPageResult(NetManager.ErrorCode errCode, List<FamInfo> pInfo, List<Friend> pList, List<FamWeekUserInfo> pTodayInfo)
  {
    // On failure the error is shown and the loader started by RefreshPage is turned off here.
    if (errCode != NetManager.ErrorCode.SUCCESS)
    {
      UISceneController.Instance.TCPLoader(false);
      this.ShowErrorCode(errCode);
      return;
    }
    // An empty result is handled as having no family: every cached family field on NetManager.user
    // is reset, then the search page is shown.
    if (pInfo == null || pInfo.Count == 0)
    {
      NetManager.user.fam_seq = 0;
      NetManager.user.fam_nm = string.Empty;
      NetManager.user.auth = (int)FamAuth.Normal;
      NetManager.user.fam_mark = string.Empty;
      NetManager.user.fam_color = string.Empty;
      NetManager.user.contribute = 0;
      UISceneController.Instance.TCPLoader(false);
      this.SetMyFamInfo(null, null, null, null);
    }
    else if (pInfo.Count == 1)
    {
      // Finds the player's own member entry to copy the family fields. If no entry is found,
      // NetManager.user keeps its previous values.
      Friend friend = null;
      for (int index = 0; index < pList.Count; ++index)
      {
        if (pList[index].user_seq == NetManager.user.user_seq)
        {
          friend = pList[index];
          break;
        }
      }
      if (friend != null)
      {
        NetManager.user.fam_seq = friend.fam_seq;
        NetManager.user.fam_nm = friend.fam_nm;
        NetManager.user.auth = friend.auth;
        NetManager.user.fam_color = friend.fam_color;
        NetManager.user.contribute = friend.contribute;
        NetManager.user.fam_mark = friend.fam_mark;
      }
      // Attendance is requested second, and the loader stays on until this callback. The fields
      // are cached before the error check, but the page is redrawn only on success.
      NetManager.ReqInqueryAttendFam(new NetManager.OnResultFamAttendStatus((err, pAttend) =>
      {
        this.myFamInfo = pInfo[0];
        this.myFamUserList = pList;
        this.attendInfo = pAttend;
        this.weekInfoList = pTodayInfo;
        UISceneController.Instance.TCPLoader(false);
        if (err == NetManager.ErrorCode.SUCCESS)
          this.SetMyFamInfo(pInfo[0], pList, pAttend, pTodayInfo);
        else
          this.ShowErrorCode(err);
      }));
    }
    else
      UISceneController.Instance.TCPLoader(false);
  }

  private void OnRefreshUserListResult(NetManager.ErrorCode errCode, List<Friend> pList, List<FamWeekUserInfo> pTodayInfo)
  {
    // On success, only the member and weekly lists change, and myFamInfo is kept as it was.
    UISceneController.Instance.TCPLoader(false);
    if (errCode == NetManager.ErrorCode.SUCCESS)
      this.ModifyFamUserList(pList, pTodayInfo);
    else
      this.ShowErrorCode(errCode);
  }

  public delegate void OnCompleteReqReccomendList(List<Fam> pFamList);

  public delegate void OnFamDetailCallback(int pFamSeq);

  public delegate void OnFamJoinCallback(int pFamSeq);

  public delegate void OnFamJoinCancelCallback(int pFamSeq);

  public delegate void OnModifyAttendStatus(FamAttendStatus pAttend);

  public delegate void OnModifyFamInfoCallback(FamInfo pFamInfo);

  public delegate void OnRefreshFamUserList();

  public delegate void OnSelectUserCallback(bool bOn, Friend user, int pAuth = -1);

  public delegate void OnUserDetailCalback(Friend user);

  /// <summary>
  /// Master, CoMaster and Manager take 0, 1 and 2, and Normal is set to 8. Values are cast to int
  /// when stored in NetManager.user.auth.
  /// </summary>
  public enum FamAuth
  {
    Master,
    CoMaster,
    Manager,
    Normal = 8,
  }
}
