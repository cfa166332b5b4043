/*
 * Shows a category label and, on click, hands the row's category to the callback, replacing
 * listeners from earlier reuse.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemPvpCategory : ScrollItem {

	public Button btnCategory;
	public Text txtCategory;

	public void OnUpdate(GameLib.UIHelper.PvpCategory pCategory, string pStrCategory, ExtendScrollCategory.OnClickCategoryCallback callback){
		txtCategory.text = pStrCategory;
		btnCategory.onClick.RemoveAllListeners();
		btnCategory.onClick.AddListener(()=>{
			if(callback != null){
				callback(pCategory);
			}
		});
	}
}
