/*
 * Displays a family's summary (name, level, experience, member count, notice, join type,
 * categories and a three-part mark) and a member grid whose entries open a detail popup.
 * SetBaseInfo stores the family data, member list and weekly info in shared fields, registers the
 * grid's detail callback and then runs each label update. It must be called before any other
 * update method, because they all read famInfo. Derived classes use the protected helpers to
 * refresh single labels, reload the grid and show confirm alert boxes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using GameLib;
using static GameLib.NetData;

public class BaseFamInfo : UIBehaviour
{
    public Text txtFamName;
    public Text txtFamLv;
    public Text txtContribute;
    public Text txtCategory;
    public Text txtFamCnt;
    public Text txtNotice;
    public Text txtJoinType;
    public GameObject objDummyMark;
    public GameObject objMark;
    public Image[] imgMarks;
    public ExtendScrollFamUser grid;

    /// <summary>
    /// Shared state assigned by SetBaseInfo and read by the update methods.
    /// </summary>
    protected FamInfo famInfo;
    protected List<Friend> famUserList;
    protected List<FamWeekUserInfo> famWeekInfoList;
    protected ExtendScrollFamUser.GridType nowGridType;

    public void SetBaseInfo(FamInfo pFamInfo, List<Friend> pFamUserList, List<FamWeekUserInfo> pWeekInfoList = null)
    {
        famInfo = pFamInfo;
        famUserList = pFamUserList;
        // A null weekly list becomes an empty list, so UpdateGrid never passes null to the grid.
        famWeekInfoList = pWeekInfoList != null ? pWeekInfoList : new List<FamWeekUserInfo>();

        txtFamLv.text = string.Format(NetTable.GetUITxt("common_level"), pFamInfo.fam_lvl);
        grid.SetDetailListener(OnDetail);

        UpdateFamName();
        UpdateContribute();
        UpdateFamCnt();
        UpdateNotice();
        UpdateJoinType();
        UpdateFamCategory();
        UpdateFamMark();
    }

    protected void UpdateFamName()
    {
        txtFamName.text = famInfo.fam_nm;
    }

    protected void UpdateContribute()
    {
        txtContribute.text = string.Format(NetTable.GetUITxt("common_exp1"), famInfo.fam_exp, famInfo.fam_max_exp);
    }

    protected void UpdateFamCnt()
    {
        // Shows the member list size against the family cap; for example, 12 members and a
        // max_user of 30 give "12/30".
        txtFamCnt.text = string.Format("{0}/{1}", famUserList.Count, famInfo.max_user);
    }

    protected void ChangeFamCnt(bool pAdd)
    {
        // Moves the stored member counter by one in either direction, then redraws the count
        // label.
        if (pAdd == true)
            famInfo.curr_user++;
        else
            famInfo.curr_user--;

        UpdateFamCnt();
    }

    protected void UpdateNotice()
    {
        // The notice label is optional, so a layout without one skips this update.
        if (txtNotice == null) return;

        txtNotice.text = !string.IsNullOrEmpty(famInfo.notice) ? famInfo.notice : string.Empty;
    }

    protected void UpdateJoinType()
    {
        // Any confirm value other than "n" shows the approval text; only "n" shows free joining.
        txtJoinType.text = famInfo.confirm.Equals("n") == false ? NetTable.GetUITxt("fam_info_set_join_type_approval") : NetTable.GetUITxt("fam_info_set_join_type_free");
    }

    protected void UpdateFamCategory()
    {
        txtCategory.text = FamHelper.GetFamCategoryText(famInfo.ctg1, famInfo.ctg2, famInfo.ctg3);
    }

    protected void UpdateGrid(List<Friend> pUserList)
    {
        // The caller's user list is sent together with the current nowGridType and the stored
        // weekly info.
        grid.SetCondition(nowGridType, pUserList, famWeekInfoList, 3.5f, -3.8f);
    }

    protected void OnDetail(Friend pFriends)
    {
        PopPeerDetail popUserInfo = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPeerDetail>();
        // The clicked friend is passed to the detail popup as a User.
        User detailUser = pFriends;
        popUserInfo.Ready(detailUser, PopPeerDetail.From.NORMAL_PAGE, false);
    }

    protected void UpdateFamMark()
    {
        if (string.IsNullOrEmpty(famInfo.fam_mark))
        {
            objMark.SetActive(false);
            objDummyMark.SetActive(true);
            return;
        }

        // The mark is three comma-separated ids, one per layer, mapped to MarkType by position.
        // For example, "0,5,0" hides images 0 and 2, counts two empties and still shows the real
        // mark with only image 1.
        string[] new_fam_mark = famInfo.fam_mark.Split(',');
        if (new_fam_mark.Length != 3)
        {
            objDummyMark.SetActive(true);
            objMark.SetActive(false);
            return;
        }

        int emptyCount = 0;
        for (int i = 0; i < new_fam_mark.Length; i++)
        {
            int markId = 0;
            // A part that fails to parse neither toggles its image nor counts as empty, so that
            // image keeps its previous state.
            if (int.TryParse(new_fam_mark[i], out markId))
            {
                imgMarks[i].gameObject.SetActive(markId > 0);

                if (markId <= 0)
                {
                    emptyCount++;
                    continue;
                }
                string item_name;
                FamHelper.MarkType markType;
                string imgPath;

                markType = (FamHelper.MarkType)i;
                item_name = FamHelper.GetFamMarkName(markType, markId);
                imgPath = UIHelper.GetIconPath(UIHelper.ICO.famMark, item_name);
                imgMarks[i].sprite = GameLib.ResourceManager.LoadSpriteICO(imgPath);
            }
        }

        // The placeholder replaces the mark only when all three ids are zero or below.
        bool fullEmpty = (emptyCount == 3);
        objDummyMark.SetActive(fullEmpty);
        objMark.SetActive(!fullEmpty);
    }

    protected void ShowAlertBox(string msg)
    {
        // All three alert helpers use the same 700x400 confirm box.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), msg));
    }

    protected void ShowCommingSoon()
    {
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetUITxt("common_comingsoon")));
    }

    protected void ShowErrorCode(NetManager.ErrorCode errCode)
    {
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(errCode.ToString())));
    }
}
