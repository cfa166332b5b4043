/*
 * Lets the player pick a fertilizer or tonic item for a garden tool action. InitData loads the
 * matching item parameters from NetTable and closes the popup at once if there are none. Otherwise
 * it sets the title and description and fills one GardenToolItem slot per item. A slot's selection
 * goes through OnSelectItem, which asks for confirmation in one case. SendCallback then hands the
 * choice to the caller and closes the popup.
 */
using System.Collections.Generic;
using UnityEngine;
using GameLib;
using static MainUIGarden;


public class PopGardenItem : UIBasePopup
{
    public delegate void OnSelectCallback( MainUIGarden.ToolAction pAction, GameLib.GardenItemParam pParam, bool bUseTicket );
    private OnSelectCallback onSelectCallback;

    public UnityEngine.UI.Text txtTitle;
    public UnityEngine.UI.Text txtDesc;
    public UnityEngine.UI.Button btnClose;
    public GardenToolItem[] toolItems;

    private List<GardenItemParam> itemList;


    public override void OnEnter()
    {
        SetInteraction();
    }

    private void SetInteraction()
    {
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener( ()=> SingletonWithMono<PopupManager>.Instance.ClosePopup() );
    }

    public void InitData( ToolAction pToolAction, OnSelectCallback pCallback )
    {
        int objType = 4;

        // FERT uses skill 3, and every other action, such as NUTRIENT, uses skill 4.
        int skillID = pToolAction == ToolAction.FERT ? 3 : 4;
        itemList = NetTable.GetGardenItemParamListObjectTypeAndSkill( objType, skillID );
        // On a null or empty result the popup closes before onSelectCallback is assigned.
        if( itemList == null || itemList.Count == 0 )
        {
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
            return;
        }

        txtTitle.text = NetTable.GetUITxt( pToolAction == ToolAction.FERT ? "garden_crop_tool_select_fertilizer" : "garden_crop_tool_select_tonic" );
        // Fertilizer shows an empty description, and other actions show the tonic notice.
        txtDesc.text = pToolAction == ToolAction.FERT ? string.Empty : NetTable.GetUITxt( "garden_crop_tool_notice_tonic_00" );

        for( int i = 0; i < toolItems.Length; i++ )
        {
            // Slots past the item count are hidden, and items past the slot count are not shown.
            // For example, with 3 slots and 2 items, slot 2 is hidden.
            bool isActive = i < itemList.Count;
            toolItems[i].gameObject.SetActive( isActive );
            if( isActive == false )
            {
                continue;
            }
            toolItems[i].OnUpdate( pToolAction, itemList[i], OnSelectItem );
        }

        onSelectCallback = pCallback;
    }

    private void OnSelectItem( ToolAction pToolAction, GardenItemParam pParam, bool pUseTicket )
    {
        // Only a NUTRIENT pick made without a ticket needs confirmation. YES sends the choice, and
        // any other answer drops it and leaves the popup open.
        if( pToolAction == ToolAction.NUTRIENT && pUseTicket == false )
        {
            UISceneController.Instance.AlertBox( new AlertBox.AlertParam(
                                AlertBox.AlertType.SELECTABLE,
                                new Vector2( 700f, 400f ),
                                NetTable.GetUITxt( "garden_crop_tool_notice_tonic_06" ), 
                                32,
                                "message_btn_confirm",
                                "message_btn_cancel",
                                "", 
                                "" ),
                                ( AlertBox.UserSelect pSelect ) =>
                                {
                                    if( pSelect == AlertBox.UserSelect.YES )
                                    {
                                        SendCallback( pToolAction, pParam, pUseTicket );
                                    }
                                } );
            return;
        }

        SendCallback( pToolAction, pParam, pUseTicket );
    }

    private void SendCallback( ToolAction pToolAction, GardenItemParam pParam, bool pUseTicket )
    {
        // With no callback set, nothing is sent and the popup stays open.
        if( onSelectCallback != null )
        {
            onSelectCallback( pToolAction, pParam, pUseTicket );
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        }
    }
}
