/*
 * Draws one dancer grade row: a background tinted for the user's own grade, the benefit rates, the
 * grade icon, and an info button that opens an event box popup.
 */
using System.Collections.Generic;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class ItemGradeSlot : ScrollItem
{
#region editor
[SerializeField] public Image imgBg;
[SerializeField] public Image imgGrade;
[SerializeField] public Text[] txtBenefitDescs;
[SerializeField] public Text[] txtBenefitRates;
[SerializeField] public Button btnInfo;
#endregion
	
	//===== < Private > ======		
	private Color colorMyGrade;
	private Color colorOtherGrade;
    
	//===== < Public_Method > ======	
	public void OnUpdate (AvatarGradeParam param, PopDancerGrade.OnHelpEffectActivityCallback pCallback)
	{
        imgBg.color = (param.grade == NetManager.user.grade) ? colorMyGrade : colorOtherGrade;
		
		for(int i=0;i<txtBenefitRates.Length;i++) {
			// Each rate text i takes param[i], so the length of the text array sets how many
			// values are read.
			txtBenefitRates[i].text = string.Format(NetTable.GetUITxt("story_play_score"), param[i]);
        }
		
        var icoName = UIHelper.GetIconPath(UIHelper.ICO.dancergrade, param.grade.ToString());
        imgGrade.sprite = ResourceManager.LoadSpriteICO(icoName);

		// The info button shows only from grade 2301 up, with a non-empty open_costume and an
		// event box param that is found.
		var eboxParam = ((param.grade >= 2301) && !string.IsNullOrEmpty(param.open_costume)) ? NetTable.GetEventBoxParam (param.open_costume) : null;
		btnInfo.gameObject.SetActive (eboxParam != null);
		// Listeners are cleared before adding, so a reused slot keeps only the current grade's
		// handler.
		btnInfo.onClick.RemoveAllListeners ();
		btnInfo.onClick.AddListener (() => {

			if (eboxParam == null)
				return;

			if (pCallback != null) {
				// The callback gets false when the popup opens and true when it completes.
				pCallback (false);
			}

			var pop = PopupManager.Instance.OpenChildPopup<PopObtainInfo> ();
			pop.Init (PopObtainInfo.CallType.WBOX, eboxParam.view, eboxParam.eventbox_id, new List<NetData.ObtainObj> (eboxParam.GetObtainList ()), true);
			pop.SetCompleteListener (
				() => {

					if (pCallback != null)
						pCallback (true);

				});

		});
	}

}
