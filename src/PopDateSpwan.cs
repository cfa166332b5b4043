/*
 * Lets the player pick one option for each date room category and then request a match. The
 * category rows are built once, on the first enter, from the enum's values. Each row starts from a
 * choice restored from a JSON int array in PlayerPrefs, and the row's callback writes changes back
 * into that array. The array is saved again whenever the popup is disabled, and the matching
 * button sends it to the net controller.
 */
using GameLib;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PopDateSpwan : UIBasePopup
{
	[SerializeField]
	private DateCategory dateCategory;
	[SerializeField]
	private Transform dateCategoryParent;
	[SerializeField]
	private Button btnClose;
	[SerializeField]
	private Button btnMatching;
	private List<DateCategory> dateCategories;
	private PVPUINetController netController;
	private int dateCategoriesCount;
	private int[] dateCategoryData;

	protected override void Awake()
	{
		this.btnClose.onClick.AddListener(new UnityEngine.Events.UnityAction(SingletonWithMono<global::PopupManager>.Instance.ClosePopup));
		this.btnMatching.onClick.AddListener(new UnityEngine.Events.UnityAction(this.RequestMatching));
	}

	public override void OnEnter()
	{
		FirebaseLogEvnet.Instance.FirebaseLogEvent("DANCING_HALL_DATA_BUTTON_TOUCH");
		// dateCategories stays set after the first build, so later enters do not add duplicate
		// rows.
		if (this.dateCategories == null)
		{
			this.InitDateCategory();
		}
	}

	protected override void OnDisable()
	{
		// Writes under the same key that InitDateCategory reads, so choices from this visit carry
		// over to later sessions.
		PlayerPrefs.SetString("DateCategorySaveKey", NJson.Encode(this.dateCategoryData));
	}

	private void InitDateCategory()
	{
		this.dateCategories = new List<DateCategory>();
		DateHelper.DateRoomCategory[] categories = (DateHelper.DateRoomCategory[])Enum.GetValues(typeof(DateHelper.DateRoomCategory));
		this.dateCategoriesCount = categories.Length;
		// A saved array shorter than the category count is padded with zero choices so every
		// category below has a slot.
		this.dateCategoryData = (NJson.Decode<int[]>(PlayerPrefs.GetString("DateCategorySaveKey")) ?? new int[this.dateCategoriesCount]);
		if (this.dateCategoryData.Length < this.dateCategoriesCount)
		{
			Array.Resize<int>(ref this.dateCategoryData, this.dateCategoriesCount);
		}
		for (int i = 0; i < this.dateCategoriesCount; i++)
		{
			int idx = i;
			// The first row reuses the serialized template, and each later row is a clone placed
			// under the parent.
			DateCategory dateCategory = (i != 0) ? ResourceManager.Instantiate<DateCategory>(this.dateCategory.gameObject, this.dateCategoryParent) : this.dateCategory;
			this.dateCategories.Add(dateCategory);
			dateCategory.initDateCateogry(categories[i], (this.dateCategoryData == null) ? 0 : this.dateCategoryData[i], delegate(int pidx)
			{
				// idx holds a copy of the loop counter, so each callback writes only its own
				// category's slot.
				this.dateCategoryData[idx] = pidx;
			});
		}
	}

	public void SetNetController(PVPUINetController pNetController)
	{
		this.netController = pNetController;
	}

	private void RequestMatching()
	{
		// Each stored choice is raised by one and boxed as a byte. A saved 0 is sent as 1, and a
		// saved 2 as 3.
		IEnumerable<object> enumerable = from data in this.dateCategoryData
		select (object)(byte)(data + 1);
		this.netController.RequestDateMatching(enumerable.ToArray<object>());
	}
}
