/*
 * Shows one date-room category as read-only text. The title is always looked up by category, and
 * the value is either "-" or the label for the chosen option.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class DateRoom_Category : MonoBehaviour
{
	[SerializeField] private Text txtTitle;
	[SerializeField] private Text txtCategoryData;

	public void initDateCateogry(DateHelper.DateRoomCategory pCategory)
	{
		txtTitle.text = NetTable.GetUITxt("dancinghall_gameroom_date_00_" + ((int)pCategory).ToString("00"));
		txtCategoryData.text = "-";
	}

	public void initDateCateogry(DateHelper.DateRoomCategory pCategory, int pSelectIdx)
	{
		var categoryIdx = (int) pCategory;

		txtTitle.text = NetTable.GetUITxt("dancinghall_gameroom_date_00_" + categoryIdx.ToString("00"));

		// This is read as an array, so an out-of-range pSelectIdx throws instead of falling back.
		var categoryDataNum	= DateHelper.GetCategoryListNum(pCategory);

		// The label key ends with the option value stored at pSelectIdx, not with the index
		// itself.
		txtCategoryData.text = GameLib.NetTable.GetUITxt($"dancinghall_gameroom_date_00_{categoryIdx:00}_{(int)categoryDataNum.GetValue(pSelectIdx):00}");
	}

}
