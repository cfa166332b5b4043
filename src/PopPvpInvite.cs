/*
 * Lets the player pick a tab of invitable peers. InitData stores the observer mode and couple-only
 * flag, keeps the request callback and requests the current tab's list. Clicking another tab
 * records it and requests that tab; clicking the current one does nothing. SetCondition then takes
 * the peer list, derives a flag from the observer mode and current tab, and passes it to the grid
 * before updating tab sprites and the grid tab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using static GameLib.NetData;
using static PVPLobby_NetHandler;

public class PopPvpInvite : UIBasePopup
{
    public enum Tab
    {
        None = 0,
        Peer = 1,
        Fam = 2,
        Recommand = 3,
    }
    public delegate void OnRequestListCallback(uint pType);

    OnRequestListCallback onReqCallback = null;      // 친구 리스트를 요청한다

    public Button[] btnTab;
    public Button btnExit;
    public Sprite[] sprBtn;
    public ExtendScrollPvpPeers grid;

    /// <summary>
    /// Not reset in OnEnter, so a reused instance requests the last chosen tab.
    /// </summary>
    Tab selectTab = Tab.Peer;
    PVPDataRoom.ObserverMode observerMode;
    bool isCoupleOnly;

    public override void OnEnter()
    {
        SetBaseActionBtn();
    }

    private void SetBaseActionBtn()
    {
        btnExit.onClick.RemoveAllListeners();
        btnExit.onClick.AddListener(() => { SingletonWithMono<PopupManager>.Instance.ClosePopup(); });
        for (int i = 0; i < btnTab.Length; i++)
        {
            int idx = i;
            btnTab[idx].onClick.RemoveAllListeners();
            btnTab[idx].onClick.AddListener(() => {
                // Button i stands for Tab i+1, e.g. the third button is Recommand (3), and that
                // number is sent as the request type.
                Tab t = (Tab)(idx + 1);
                if (t == selectTab)
                    return;
                selectTab = t;
                if (null != onReqCallback)
                    onReqCallback((uint)(idx + 1));
            });
        }
    }

    public void InitData(PVPDataRoom.ObserverMode pObserverMode, bool pIsCoupleOnly, OnRequestListCallback pCallback)
    {
        observerMode = pObserverMode;
        isCoupleOnly = pIsCoupleOnly;
        onReqCallback = pCallback;
        if (onReqCallback != null)
            onReqCallback((uint)selectTab);
    }

    private void UpdateTab()
    {
        for (int i = 0; i < btnTab.Length; i++)
        {
            int capture = i;
            btnTab[capture].onClick.RemoveAllListeners();
            btnTab[capture].onClick.AddListener(() =>
            {
                UpdateTabColor((Tab)(capture + 1));
                UpdateGrid((Tab)(capture + 1));
            });
        }
    }

    private void UpdateTabColor(Tab pSelectTab)
    {
        for (int i = 0; i < btnTab.Length; i++)
        {
            if ((i + 1) == (int)pSelectTab)
                btnTab[i].GetComponent<Image>().sprite = sprBtn[0];
            else
                btnTab[i].GetComponent<Image>().sprite = sprBtn[1];
        }
    }

    private void UpdateGrid(Tab pSelectTab)
    {
        selectTab = pSelectTab;
        grid.SetShowTab(pSelectTab);
    }

    public void SetCondition(List<Friend> pInviteAblePeers)
    {
        bool myCheck = false;
        switch (observerMode)
        {
            case PVPDataRoom.ObserverMode.ALL:
                myCheck = true;
                break;
            case PVPDataRoom.ObserverMode.FAM_ONLY:
                // Under FAM_ONLY the flag is true for Peer and Fam only.
                myCheck = !(Tab.Recommand == selectTab ||
                    Tab.None == selectTab);
                break;
            case PVPDataRoom.ObserverMode.NOT_ALLOW:
            default:
                myCheck = false;
                break;
        }

        grid.SetCondition(myCheck, isCoupleOnly, pInviteAblePeers);
        // Sprite 0 marks the selected tab, sprite 1 the others.
        UpdateTabColor(selectTab);
        UpdateGrid(selectTab);
    }
}
