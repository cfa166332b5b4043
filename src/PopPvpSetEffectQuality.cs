/*
 * Shows a popup for choosing an effect quality level for one game mode, such as PVP or story. The
 * quality values are held in separate fields of the shared game configuration, one per mode. A
 * caller opens the popup and then calls InitQualityMode, which wires the toggles and buttons and
 * turns on the toggle for the saved level. Choosing a toggle changes the pending level and its
 * description, and only the Set button writes that level back to the configuration field for the
 * current mode.
 */
using UnityEngine;
using UnityEngine.UI;



public class PopPvpSetEffectQuality : GameLib.UIBasePopup
{
	public ToggleGroup tgGroup;
	public Toggle[] tgQualitySetting;
	public Text txtQualityDesc;
	public Button btnSet;
	public Button btnClose;

	GameLib.UIHelper.QualityMode qualityMode;
	/// <summary>
	/// Pending level, taken from the toggle's array index and cast to the enum, so the toggle order
	/// must match the enum's order.
	/// </summary>
	PVPRoomHelper.QUALITY quality;

	public override void OnEnter ()
	{
		gameObject.SetActive ( true );
	}

	/// <summary>
	/// Wiring happens here rather than in OnEnter, because the saved level depends on the mode.
	/// </summary>
	public void InitQualityMode(GameLib.UIHelper.QualityMode pQualityMode)
	{
		qualityMode = pQualityMode;
		SetInteraction ();
	}

	public void SetInteraction()
	{
		btnClose.ClearAndAddListener ( SingletonWithMono<PopupManager>.Instance.ClosePopup);
		// Turns every toggle off first so that only the saved level is on afterwards.
		tgGroup.SetAllTogglesOff ();
		tgQualitySetting.ArrayAddListener<int> (  GradeIndex => 
			{
				quality = (PVPRoomHelper.QUALITY)GradeIndex;
				// The text key comes from the lowercased enum name; a value named HIGH, for
				// example, gives "resolution_high_notice".
				txtQualityDesc.text = GameLib.NetTable.GetUITxt(string.Format("resolution_{0}_notice",System.Enum.GetName(typeof(PVPRoomHelper.QUALITY), quality).ToLower()));
			}, true );

		// Also seeds the pending level directly, so pressing Set without touching a toggle writes
		// the saved value back unchanged.
		quality = (PVPRoomHelper.QUALITY)GetQuality();
		tgQualitySetting [GetQuality ()].isOn = true;
        
		btnSet.ClearAndAddListener( 
			() => 
			{
				SetQuality(quality );
				SingletonWithMono<PopupManager>.Instance.ClosePopup();
			} );
	}

	/// <summary>
	/// Reads the configuration field that matches the current mode; any mode not listed returns -1.
	/// </summary>
	public int GetQuality()
	{
		int quality = -1;

		switch (qualityMode) 
		{
		case GameLib.UIHelper.QualityMode.PVP:
			quality = GameLib.GameConfiguration.Instance.quality;
			break;
		case GameLib.UIHelper.QualityMode.STORY:
			quality = GameLib.GameConfiguration.Instance.qualityStory;
			break;
		case GameLib.UIHelper.QualityMode.SCORE_BATTLE:
			quality = GameLib.GameConfiguration.Instance.qualityScoreBattle;
			break;
        case GameLib.UIHelper.QualityMode.EVENT_STORY:
            quality = GameLib.GameConfiguration.Instance.qualityEventStory;
            break;
        case GameLib.UIHelper.QualityMode.FAM:
            quality = GameLib.GameConfiguration.Instance.qualityFam;
            break;
        default:
			break;
		}

		return quality;
	}

	/// <summary>
	/// Mirrors GetQuality by writing to the same field for each mode; a mode not listed changes
	/// nothing.
	/// </summary>
	public void SetQuality(PVPRoomHelper.QUALITY pQuality)
	{
		switch (qualityMode) 
		{
		case GameLib.UIHelper.QualityMode.PVP:
			GameLib.GameConfiguration.Instance.quality = (int)pQuality;
			break;
		case GameLib.UIHelper.QualityMode.STORY:
			GameLib.GameConfiguration.Instance.qualityStory = (int)pQuality;
			break;
		case GameLib.UIHelper.QualityMode.SCORE_BATTLE:
			GameLib.GameConfiguration.Instance.qualityScoreBattle = (int)pQuality;
			break;
        case GameLib.UIHelper.QualityMode.EVENT_STORY:
            GameLib.GameConfiguration.Instance.qualityEventStory = (int)pQuality;
            break;
        case GameLib.UIHelper.QualityMode.FAM:
            GameLib.GameConfiguration.Instance.qualityFam = (int)pQuality;
            break;
        default:
			break;
		}
	}

	public override void OnLeave ()
	{
		gameObject.SetActive ( false );
	}
}
