/*
 * Builds the list of submenu entries for one menu type and shows them in a scrolling row.
 * SetCondition stores the menu type and the slot callback, and OnEnable reads them, so it has to
 * be called before the object is enabled. On each enable, UpdateData filters NetTable.subMenuList
 * into nowShowList and sets gridMaxAmount. The base controller is then initialised and refreshed,
 * and the row is centred. For each visible slot the base class calls OnUpdateItemControll, which
 * attaches the callback and passes that entry's beta and coming-soon flags to the slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using GameLib;

public class ExtendScrollSubMenu : ScrollLimitedController
{
    //-----------------------------------------------------
    //Interface

    /// <summary>
    /// 表示中のスロットをセットアップ
    /// </summary>
    /// <param name="itemIdx"></param>
    /// <param name="obj"></param>
    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        // When no callback has been set, SetListenner is skipped and only the slot's display is
        // updated.
        if (_callback != null)
        {
            var script = obj.GetComponent<ItemSubMenuSlot>();
            script.SetListenner(_callback);
        }

        // Both flags come from the entry's contents_mark_id, checked against the BETA_MARK and
        // COMMINGSOON_MARK arrays.
        var isBeta = IsBeta(itemIdx);
        var isCommingSoon = IsCommingSoon(itemIdx);
        obj.GetComponent<ItemSubMenuSlot>().UpdateTransform(nowShowList[itemIdx], true, isBeta, isCommingSoon);
    }

    /// <summary>
    /// オブジェクトが有効になった時に呼ばれる
    /// </summary>
    protected override void OnEnable()
    {
        // The list is rebuilt on every enable from the menu type that SetCondition stored.
        UpdateData(curMenuType);

        Init(true);

        //リフレッシュ
        UpdateItems();

        // Centring runs after the refresh and reads trContents.sizeDelta as it is at that point.
        MoveToCenter();
    }

    #region Task Define

    public void SetCondition(string pMenuType, ElementMainCenter.OnCallBackSubButton pCallback)
    {
        curMenuType = pMenuType;
        _callback = pCallback;
    }


    #endregion

    ElementMainCenter.OnCallBackSubButton _callback;


    #region Private Interface

    void UpdateData(string pMenuType)
    {
        nowShowList.Clear();


        switch (pMenuType)
        {
            //全てのメニュー
            case "all":
                // "all" replaces the list with a new copy of the whole table, so later Clear calls
                // leave NetTable.subMenuList untouched.
                nowShowList = new List<SubMenuParam>(NetTable.subMenuList);
                break;

            //チャレンジメニュー
            case "challenge":
                for (int i = 0; i < NetTable.subMenuList.Count; i++)
                {	//タイプが一致するかつ（イベントストーリナンバーが0または所有しているイベントストーリがある）

                    // When hotTimeStatus or its estory_episodes is null, every entry with a
                    // nonzero event_story_num is hidden and only the zero entries pass.
                    if (NetTable.subMenuList[i].menu_type.Equals(pMenuType) && ((NetTable.subMenuList[i].event_story_num == 0) || ((NetManager.hotTimeStatus != null) && (NetManager.hotTimeStatus.estory_episodes != null) && (Extension.ContainEqualss(NetTable.subMenuList[i].event_story_num, NetManager.hotTimeStatus.estory_episodes.ToArray())))))
                    {
                        nowShowList.Add(NetTable.subMenuList[i]);
                    }
                }
                break;

            //ダンシングメニュー 参加期間によって表示
            case "dancing":
                for (int i = 0; i < NetTable.subMenuList.Count; i++)
                {
                    if (NetTable.subMenuList[i].menu_type.Equals(pMenuType))
                    {
                        // An entry with a zero event_story_num always passes. Otherwise it passes
                        // only if its mark id names one of the two tournaments and that tournament
                        // is open; a null or other mark id drops it.
                        if (NetTable.subMenuList[i].event_story_num == 0)
                        {
                            nowShowList.Add(NetTable.subMenuList[i]);
                        }
                        else if (NetTable.subMenuList[i].contents_mark_id != null)
                        {
                            switch (NetTable.subMenuList[i].contents_mark_id)
                            {
                                case "Dancing_GmTournament":
                                    if (NetManager.IsOpenGmTournament())
                                    {
                                        nowShowList.Add(NetTable.subMenuList[i]);
                                    }
                                    break;

                                case "Dancing_WorldTournament":
                                    if (NetManager.IsOpenWorldTournament())
                                    {
                                        nowShowList.Add(NetTable.subMenuList[i]);
                                    }
                                    break;
                            }
                        }
                    }
                }
                break;

            //ショップメニュー
            case "shop":
                for (int i = 0; i < NetTable.subMenuList.Count; i++)
                {	//ショップメニューで、かつ「VIPチケット」でないもの。VIPチケットかつ対象期間のもの。
                    // && binds tighter than ||, so there are two separate hide rules. The first
                    // hides the entry with the "BtnVIPticket" sprite while the VIP ticket shop is
                    // off. The second hides any coming-soon entry while EnableIOSOption is set.
                    bool isDisable = (!NetManager.EnableVipTicketShop && (NetTable.subMenuList[i].enable_sprite.Equals("BtnVIPticket")))
                        || NetManager.EnableIOSOption && (Extension.ContainEqualss(NetTable.subMenuList[i].contents_mark_id, COMMINGSOON_MARK));
                    if (NetTable.subMenuList[i].menu_type.Equals(pMenuType) && !isDisable)
                    {
                        nowShowList.Add(NetTable.subMenuList[i]);
                    }
                }
                break;

            //メニュー
            default:
                // Any other menu type keeps only the entries whose menu_type matches exactly.
                for (int i = 0; i < NetTable.subMenuList.Count; i++)
                {
                    if (NetTable.subMenuList[i].menu_type.Equals(pMenuType))
                    {
                        nowShowList.Add(NetTable.subMenuList[i]);
                    }
                }
                break;

        }

        // The base controller uses this to decide how many slots to lay out.
        gridMaxAmount = nowShowList.Count;
    }

    /// <summary>
    /// 中央に置く処理
    /// </summary>
    void MoveToCenter()
    {
        // Example: a scroll rect 800 wide with content 500 wide gives correctX = 150, so x = 340 +
        // 150 = 490. Content as wide as the rect or wider sits at vecOrigin.
        Vector2 contentSize = trContents.sizeDelta;
        if (contentSize.x < trScrollrect.sizeDelta.x)
        {
            float correctX = (trScrollrect.sizeDelta.x - trContents.sizeDelta.x) * 0.5f;
            trScrollrect.anchoredPosition = new Vector3(vecOrigin.x + correctX, vecOrigin.y, vecOrigin.z);
        }
        else
        {
            trScrollrect.anchoredPosition = vecOrigin;
        }
    }

    /// <summary>
    /// ベータ版項目か
    /// </summary>
    /// <returns></returns>
    bool IsBeta(int itemIdx)
    {
        return Extension.ContainEqualss(nowShowList[itemIdx].contents_mark_id, BETA_MARK);
    }

    /// <summary>
    /// 近日公開項目か
    /// </summary>
    /// <returns></returns>
    bool IsCommingSoon(int itemIdx)
    {
        return Extension.ContainEqualss(nowShowList[itemIdx].contents_mark_id, COMMINGSOON_MARK);
    }

    /// <summary>
    /// Base anchored position for trScrollrect. The centring offset is added to its x.
    /// </summary>
    readonly Vector3 vecOrigin = new Vector3(340f, 0, 0);
    readonly string[] BETA_MARK = { "Beta_Dance", "Beta_Challenge" };

    readonly string[] COMMINGSOON_MARK = { "comming_soon_SHOP" };

    /// <summary>
    /// Set only by SetCondition.
    /// </summary>
    string curMenuType;

    /// <summary>
    /// Indexes in this list match the itemIdx values passed to OnUpdateItemControll, IsBeta and
    /// IsCommingSoon.
    /// </summary>
    List<SubMenuParam> nowShowList = new List<SubMenuParam>();
    #endregion

    //-------------------------------------------------+

    public RectTransform trScrollrect;
    public RectTransform trContents;
}
//------------------------------- EOF -----------------------------//
