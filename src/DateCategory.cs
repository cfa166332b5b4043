/*
 * Fills one date-room filter dropdown for a single category. It sets the title and option labels
 * from UI text keys built from the category and option numbers, sizes the background from a fixed
 * per-category height table, and attaches one value-changed handler.
 */
using System.Collections.Generic;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class DateCategory : MonoBehaviour
{
	[SerializeField] private Dropdown dropdown;
	[SerializeField] private RectTransform bgRect;
	[SerializeField] private Text txtTitle;

	/// <summary>
	/// Background heights are looked up by category, and the custom comparer does the key matching.
	/// </summary>
	private static readonly Dictionary<DateHelper.DateRoomCategory, float> dropdownBGHeightDic = 
		new Dictionary<DateHelper.DateRoomCategory, float>(new DateHelper.DateRoomCategoryEqualityComparer())
	{
		{DateHelper.DateRoomCategory.age,			202.5f	},
		{DateHelper.DateRoomCategory.bType,			135f	},
		{DateHelper.DateRoomCategory.area,			270f	},
		{DateHelper.DateRoomCategory.interest,		337.5f	},
		{DateHelper.DateRoomCategory.gameType,		202.5f	},
		{DateHelper.DateRoomCategory.accessTime,	135f	},
	};

	public void initDateCateogry(DateHelper.DateRoomCategory pCategory, int pSelectIdx, UnityEngine.Events.UnityAction<int> pAction)
	{
		int categoryIdx = (int) pCategory;

		// The index is padded to two digits, so category 3 gives the key
		// "dancinghall_gameroom_date_00_03".
		txtTitle.text = NetTable.GetUITxt("dancinghall_gameroom_date_00_" + categoryIdx.ToString("00"));

		var categoryDataNum = DateHelper.GetCategoryListNum(pCategory);

		var categoryDropdown = new List<string>();
		foreach (var optionValue in categoryDataNum)
		{
			// Each option value becomes a key suffix, so category 3 with option value 7 gives
			// "..._03_07".
			categoryDropdown.Add(NetTable.GetUITxt($"dancinghall_gameroom_date_00_{categoryIdx:00}_{(int)optionValue:00}"));
		}

		dropdown.ClearOptions();

		// If the category has no options, the dropdown stays empty and the background and old
		// listeners are left unchanged.
		if (categoryDropdown.Count > 0)
		{
			bgRect.sizeDelta = bgRect.sizeDelta.SetY(dropdownBGHeightDic.GetValue(pCategory, 0f));

			dropdown.AddOptions(categoryDropdown);
			// The value is set before the listeners are replaced, so any change event raised here
			// goes to the earlier handler and not to pAction.
			dropdown.value = pSelectIdx;

			// Earlier listeners are cleared first, so each call leaves only one handler on the
			// dropdown.
			dropdown.onValueChanged.RemoveAllListeners();
			dropdown.onValueChanged.AddListener(pAction);
		}
	}
}
