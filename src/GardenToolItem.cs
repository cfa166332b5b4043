/*
 * Fills one garden tool row from a GardenItemParam with its sprite, title and, only when revalue
 * is positive, a price badge. The click listener passes the action, the param and the bUseTicket
 * choice to the caller's callback.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class GardenToolItem : MonoBehaviour
{
	public Sprite sprRuby;
	public Sprite sprDen;
	public Sprite sprNutr1;
	public Sprite sprNutr2;
	public Button btnSelect;
	public GameObject objBuy;
	public Image imgRevalueType;
	public Image imgItem;
	public Text txtItemName;
	public Text txtRevalue;

	/// <summary>
	/// The click listener reads this at click time, so it always reflects the latest OnUpdate.
	/// </summary>
	private bool bUseTicket = false;
	
	public void OnUpdate(MainUIGarden.ToolAction pAction, GardenItemParam pParam, PopGardenItem.OnSelectCallback pCallback)
	{
		// A null param only hides the row. The sprites, text and button stay as they were.
		if(pParam == null)
		{
			gameObject.SetActive(false);
			return;
		}
		
		imgItem.sprite = ResourceManager.LoadGardenItemSprite(pParam.imgName);
		txtItemName.text = NetTable.GetObjTxtTitle(pParam.item_id);
		
		
		bool bRevaluable = pParam.revalue > 0;
		bUseTicket = false;
		objBuy.SetActive(bRevaluable);

		if(bRevaluable)
		{
			// A matching nutrient item with a positive gg or ge count shows that count instead of
			// a price.
			if(pParam.item_id.Equals(GardenHelper.GARDEN_NUTR_ITEM01) && NetManager.monetary.gg > 0)
			{
				bUseTicket = true;
				imgRevalueType.sprite = sprNutr1;
				txtRevalue.text = string.Format(NetTable.GetUITxt("common_number1"), NetManager.monetary.gg);
			}
			else if(pParam.item_id.Equals(GardenHelper.GARDEN_NUTR_ITEM02) && NetManager.monetary.ge > 0)
			{
				bUseTicket = true;
				imgRevalueType.sprite = sprNutr2;
				txtRevalue.text = string.Format(NetTable.GetUITxt("common_number1"), NetManager.monetary.ge);
			}
			else
			{
				bUseTicket = false;
				imgRevalueType.sprite = UIHelper.ConvertToMoney(pParam.revalue_type) == UIHelper.Money.rb? sprRuby: sprDen;
				txtRevalue.text = string.Format(NetTable.GetUITxt("garden_crop_tool_notice_tonic_01"), pParam.revalue);
			}
		}

        // Clearing the old listeners first keeps repeated updates from stacking callbacks.
        btnSelect.onClick.RemoveAllListeners();
        btnSelect.onClick.AddListener(() => { if (pCallback != null) pCallback.Invoke(pAction, pParam, bUseTicket); });
	}
}
