/*
 * Shows the player's own garden info from NetManager.gardenInfo: remaining tree purchase time for
 * ruby and den, and remaining drone counts. A missing tree time or a zero drone count shows the
 * need-to-buy notice in needBuyColor. A present tree time starts a coroutine that re-reads the
 * property by name every frame and formats it with UIHelper.remainTime. Drone counts are written
 * once per Show. Each group's container is shown when either of its entries has a value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using GameLib;


public class RemainDefaultInfoSubPage : MonoBehaviour
{
    private readonly Color nomralColor = new Color( 86 / 255.0f, 121 / 255.0f, 158 / 255.0f, 1 );
    /// <summary>
    /// needBuyColor marks missing entries, and nomralColor marks entries that have a value.
    /// </summary>
    private readonly Color needBuyColor = new Color( 1, 52 / 255.0f, 52 / 255.0f, 1 );
    [SerializeField]
    private Text txtRemainRubyTime;
    [SerializeField]
    private Text txtRemainDenTime;
    [SerializeField]
    private Text txtWaterDroneTime;
    [SerializeField]
    private Text txtFertDroneTime;
    [SerializeField]
    private GameObject objTree;
    [SerializeField]
    private GameObject objDrone;


    public void CheckingShow( bool pisShow )
    {
        if( pisShow == true )
        {
            Show();
        }
        else
        {
            Hide();
        }        
    }


    /// <summary>
    /// Same as Show(true, false): the panel shows only if it is not already active.
    /// </summary>
    public void Show()
    {
        Show( true );
    }

    public void Show( bool pisMyGarden, bool pIsForce = false )
    {
        // Without force, an active panel is not rebuilt and another player's garden is never
        // shown. Show(false) returns at once, and Show(false, true) shows the panel.
        if( pIsForce == false && this.gameObject.activeInHierarchy == true )
        {
            return;
        }
        if( pisMyGarden == false && pIsForce == false )
        {
            return;
        }
        // A forced refresh of an active panel stops the running timers first so that they are not
        // duplicated.
        if( this.gameObject.activeInHierarchy == true )
        {
            StopAllCoroutines(); 
        }
        gameObject.SetActive( true );
        #region 열매 구매 정보
        bool isTreeInfoExist = SetTextInfo( txtRemainRubyTime, GameLib.NetManager.gardenInfo.remain_rb_tree, "remain_rb_tree" );
        // SetTextInfo sits left of || so the second text is always updated; with it on the right,
        // short-circuiting would skip it once the first returned true.
        isTreeInfoExist = SetTextInfo( txtRemainDenTime, GameLib.NetManager.gardenInfo.remain_den_tree, "remain_den_tree" ) || isTreeInfoExist;
        objTree.SetActive( isTreeInfoExist );
        
        #endregion

        #region 드론 구매 정보
        bool isDroneInfoExist = SetTextInfo( txtWaterDroneTime, GameLib.NetManager.gardenInfo.remain_auto_water_cnt );
        isDroneInfoExist = SetTextInfo( txtFertDroneTime, GameLib.NetManager.gardenInfo.remain_auto_fertilizer_cnt ) || isDroneInfoExist;
        objDrone.SetActive( isDroneInfoExist );
        #endregion
    }



    private bool SetTextInfo( Text pText, long? pRemaindTIme, string pPropertykey )
    {
        // A null time means the tree is not purchased, so no timer starts.
        bool isValueExist = pRemaindTIme != null;
        pText.color = ( isValueExist == false ) ? needBuyColor : nomralColor;
        if( isValueExist == false )
        {
            pText.text = NetTable.GetUITxt( "garden_item_notice_need_00" );
        }
        else
        {
            StartCoroutine( RemainTimer( pText, pPropertykey ) );
        }
        return isValueExist;
    }

    private IEnumerator RemainTimer( Text pText, string pPropertykey )
    {
        System.Type newType = typeof( NetData.GardenInfo );
        long? remainTime = null;
        while( true )
        {
            // The key must name a long? property of GardenInfo. The value is read again every
            // frame so server updates appear. The loop runs until StopAllCoroutines or
            // deactivation ends it.
            remainTime = (long?)newType.GetProperty( pPropertykey ).GetValue( NetManager.gardenInfo, null );
            pText.text = UIHelper.remainTime(
                                remainTime.Value,
                                60L,
                                "garden_item_notice_tree_02",
                                new string[] { "garden_item_notice_tree_01", "garden_item_notice_tree_00" }
                                );
            yield return null;
        }
    }

    private bool SetTextInfo( Text pText, int pRemaindTIme )
    {
        // A zero or negative count shows the need notice. The count is passed as the format
        // argument in both cases.
        bool isValueExist = pRemaindTIme > 0;
        pText.color = ( isValueExist == false ) ? needBuyColor : nomralColor;
        pText.text = string.Format( 
                            GameLib.NetTable.GetUITxt( isValueExist == false ? "garden_item_notice_need_00" : "garden_item_notice_drone_00" )
                            ,pRemaindTIme
                            );
        return isValueExist;
    }


    public void Hide()
    {
        // Stops any tree timers before the panel is hidden.
        StopAllCoroutines();
        gameObject.SetActive( false );        
    }
}
