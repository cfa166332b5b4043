/*
 * Shows a popup with three lists of friends (FRIEND, FAM, HELPER) in one scrolling grid, with one
 * list on screen at a time. OnEnter wires the close and tab buttons. InitFriendList stores the
 * lists and the visit callback, then forces the FRIEND tab to draw. When a grid entry is chosen,
 * the grid passes its seq to OnVisitGardenCallback, which forwards it to the caller's callback.
 */
using System.Collections.Generic;
using UnityEngine;
using GameLib;
using UnityEngine.UI;
using static MainUIGarden;


public class PopGardenFriend : UIBasePopup
{

    /// <summary>
    /// The order of these values must match btnTabs: button i selects (Tab)i, and UpdateTab
    /// highlights the button at index (int)nowTab.
    /// </summary>
    public enum Tab
    {
        FRIEND = 0,
        FAM,
        HELPER
    }

    private OnVisitFriendCallback onVisitCallback;
    

    public Sprite sprEnable;
    public Sprite sprDisbale;
    public Button[] btnTabs;

    public Button btnClose;
    public ExtendScrollGardenFriend grid;

    private List<NetData.Friend> friendList;
    private List<NetData.Friend> famList;
    private List<NetData.Friend> helperList;

    private Tab nowTab;

    public override void OnEnter()
    {
        SetInteraction();
    }


    private void SetInteraction()
    {
        // Listeners are cleared first so that entering the popup again does not stack duplicate
        // handlers.
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener( SingletonWithMono<PopupManager>.Instance.ClosePopup );

        for( int i = 0; i < btnTabs.Length; i++ )
        {
            // Each pass copies the index into its own local, so each lambda captures its own tab
            // and not the shared loop variable.
            Tab tab = (Tab)i;
            btnTabs[i].onClick.RemoveAllListeners();
            btnTabs[i].onClick.AddListener( () => UpdateTab( tab ) );
        }

        
        grid.SetListner( OnVisitGardenCallback );
    }

    public void InitFriendList( List<NetData.Friend> pFams, List<NetData.Friend> pHelpers, OnVisitFriendCallback pCallback )
    {
        onVisitCallback = pCallback;
        // The friend tab reads whatever list NetManager.invenFriends holds now. Null FAM or helper
        // lists become empty lists.
        friendList = GameLib.NetManager.invenFriends;
        famList = pFams ?? new List<NetData.Friend>();
        helperList = pHelpers ?? new List<NetData.Friend>();
        // nowTab starts at FRIEND, the enum default of 0, so without pEnforce the same-tab check
        // in UpdateTab would skip this first fill.
        UpdateTab( Tab.FRIEND, true );
    }

    private void UpdateTab( Tab pTab, bool pEnforce = false )
    {
        // Clicking the tab that is already shown does nothing unless the caller forces a redraw.
        if( nowTab == pTab )
        {
            if( pEnforce == false )
            {
                return;
            }
        }

        nowTab = pTab;
        for( int i = 0; i < btnTabs.Length; i++ )
        {
            btnTabs[i].GetComponent<Image>().sprite = ( i == (int)nowTab ) ? sprEnable : sprDisbale;
        }

        List<NetData.Friend> selectList = null;
        switch( pTab )
        {
            case( Tab.FRIEND ) :
                selectList = friendList;
                break;

            case( Tab.FAM ) :
                selectList = famList;
                break;

            case( Tab.HELPER ) :
                selectList = helperList;
                break;
        }

        grid.SetCondition( selectList );
        grid.Init( true, null );
    }


    private void OnVisitGardenCallback( long pSeq )
    {
        if( onVisitCallback != null )
        {
            onVisitCallback( pSeq );
        }
    }
}
