/*
 * Shows one selectable stage in a scroll list. OnUpdate sets the name and icon from the stage key
 * and sets the toggle state. It then installs a listener that passes the key to the SetListenner
 * callback whenever the toggle turns on, and the over object stays visible while the stage is
 * unselected.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class ItemPvpStage : ScrollItem
{
	public Toggle btnStage;
	public Text txtName;
	public Image sprStage;
	public GameObject over;

    private Action<string> onCallback;

    public void SetListenner(Action<string> pCallback)
    {
        onCallback = pCallback;
    }

    public void OnUpdate( string pStageKey, bool isSelected )
	{
        // Listeners are cleared before isOn is set, so the programmatic change cannot fire a
        // callback left over from an earlier key.
        this.btnStage.onValueChanged.RemoveAllListeners();
		SetStageTxt( pStageKey );
		SetStageSpr( pStageKey );
        this.btnStage.isOn = isSelected;
        this.over.SetActive(!isSelected);

        this.btnStage.onValueChanged.AddListener ((bool result) =>
		                                           {
                                                   this.btnStage.isOn = result;
                                                   this.over.SetActive(!result);

                                                   // Turning off only updates the overlay; only turning
                                                   // on reports the key.
                                                   if(result)
                        						   {
                                                   if (onCallback != null)
                                                   {
                                                       onCallback(pStageKey);
                                                   }
                                                   }
		 										   });
	}

	private void SetStageTxt( string pStageKey )
	{
		GameLib.ObjectTextParam textInfo = GameLib.NetTable.GetObjectTextParam( pStageKey );
		// Stages without a text entry show this placeholder title.
		string title = textInfo != null ? textInfo.title : "??? RND STAGE ";
		// The text is assigned only when it actually changes.
		if( !this.txtName.text.Equals( title ) )
		{
			this.txtName.text = title;
		}
	}
	
	private void SetStageSpr( string pStageKey )
	{
		this.sprStage.sprite = GameLib.ResourceManager.LoadSpriteICO( GameLib.UIHelper.GetIconPath( GameLib.UIHelper.ICO.stage, pStageKey ) );
	}
}
