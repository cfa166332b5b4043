/*
 * Drives a limited scroll list of nick color items. SetCondition sizes the grid to the number of
 * ChatRefer.NICK_COLOR_TAG entries. Each item passed to OnUpdateItemControll is refreshed with its
 * index and wired to report a selection, which is then forwarded to the listener given to
 * SetListener.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;


public class ExtendScrollNickColor : ScrollLimitedController {

	//call function
	public delegate void OnComleteSetColor( int selectIdx );

	//view para
	//-------------------------------------------------------------
    OnComleteSetColor onCompleteCallBack;

	//call function
	//-------------------------------------------------------------
    public void SetListener( OnComleteSetColor callback ) {
        onCompleteCallBack = callback;
    }

	public void SetCondition( ) {
        gridMaxAmount = ChatRefer.NICK_COLOR_TAG.Length;
	}

	//local function
    //-------------------------------------------------------------------------
	protected override void OnUpdateItemControll( int itemIdx , GameObject obj) {
        var itemNickColor = obj.GetComponentInChildren<ItemNickColor>();

        itemNickColor.SetSelectCallBack(OnSelectCallback);
        itemNickColor.OnUpdate(itemIdx);
    }

    private void OnSelectCallback( int value ) {
        // The listener is optional, so a selection made before SetListener is called is dropped.
        if(onCompleteCallBack != null)
            onCompleteCallBack( value );
    }
}
