/*
 * Lists the costumes obtainable from magic cards of one type, filters them by the selected gender
 * and previews the chosen item on a 3D avatar. OnEnter sets up the camera, the avatar viewer, the
 * hint order and the button listeners. ResetList then loads the table rows for a type and forces a
 * gender refresh, which rebuilds the grid and the avatar. The grid's reinforce callback swaps the
 * grid for a panel of riding grades whose buttons preview each grade's vehicle, and OnLeave runs
 * the stored close callback before tearing down the viewer and camera.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class PopMagicCardObtain : UIBasePopup {

	public delegate void OnPreviewCallback(string pGender, UIHelper.PartsCostume pParts, string pID);
	public delegate void OnReinforceInfoCallback(string pID);
	/// <summary>
	/// Formatted with a 1-based hint number, so hint 3 gives the UI text key "magic_advice3".
	/// </summary>
	private static readonly string PREFIX_HINT_KEY = "magic_advice{0}";
	private static readonly int HINT_CNT = 4;
	private System.Action onCloseCallback;
	public Main mainScript;
	public RectTransform hintMaskRect;
	public Button btnClose;
	public Button btnMale;
	public Button btnFemale;
	public Text txtHint;
	public GameObject objReinforceInfo;
	public GameObject objGrid;
	public Image[] imgGrade;
	public Text[] txtGrade;
	public Button[] btnGradeItem;
	public ExtendScrollMagicCardObtain grid;
	public ExtendAvatarMagicObtain avatarViewer;
	private List<GameLib.ShopHelper.CostumeShopParam> itemList;
	/// <summary>
	/// Holds the hint numbers 1 to HINT_CNT in shuffled order, and ChangeHintText maps a position
	/// in this list to a number.
	/// </summary>
	private List<int> hintIdxList;
	private string nowGender;
	/// <summary>
	/// Grade keys written slot by slot by SetReinforceInfo and read by the grade button at the same
	/// index.
	/// </summary>
	private string[] vehicleGrades;

	[MethodImpl(MethodImplOptions.NoInlining)]
	protected override void OnDisable ()
	{
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void OnEnter()
	{
		mainScript = Main.Instance;
		mainScript.SetActiveCam3dFromPopEnter(UIHelper.Cam3dDepth.OVERLAYPOP);
		avatarViewer.OnEnter();
		InitializeHint();
		SetInteraction();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void OnLeave()
	{
		// The callback runs before the viewer and camera are torn down and before base.OnLeave.
		if(onCloseCallback != null)
		{
			onCloseCallback();
		}
		avatarViewer.OnLeave();
		mainScript.SetActiveCam3dFromPopLeave(true);
		base.OnLeave();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void SetCloseCallback(System.Action pCallback)
	{
		onCloseCallback = pCallback;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void SetInteraction()
	{
		btnClose.onClick.RemoveAllListeners();

		grid.SetPreviewListener(EquipParts);
		grid.SetReinforceInfoListner(OnReinforceInfo);

		for(int i = 0; i < btnGradeItem.Length; ++i)
		{
			// Copying the loop variable gives each lambda its own value; capturing i directly
			// would leave every button reading the final value, btnGradeItem.Length.
			int index = i;
			btnGradeItem[i].onClick.RemoveAllListeners();
			btnGradeItem[i].onClick.AddListener(
					() =>
					{
						// Gender "a" passes EquipParts' gender check whatever nowGender is.
						EquipParts("a", UIHelper.PartsCostume.v, vehicleGrades[index]);
					}
			);
		}

		btnClose.onClick.AddListener(
				() =>
				{
					// A first press backs out of the reinforce panel and refilters the grid for
					// the current gender; only a press while the grid shows closes the popup.
					if(objReinforceInfo.activeSelf)
					{
						objReinforceInfo.SetActive(false);
						objGrid.SetActive(true);

						UpdateGrid();
					}
					else
					{
						PopupManager.Instance.ClosePopup();
					}
				}
		);

		btnMale.onClick.RemoveAllListeners();
		btnMale.onClick.AddListener(
				() =>
				{
					UpdateGender("m");
				}
		);

		btnFemale.onClick.RemoveAllListeners();
		btnFemale.onClick.AddListener(
				() =>
				{
					UpdateGender("f");
				}
		);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void ResetList(int pType)
	{
		InitViewList(pType);
		// Forced so the grid and avatar refresh even when the gender is unchanged, because
		// itemList was just replaced.
		UpdateGender(NetManager.user.sex, true);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void InitViewList(int pType = 0)
	{
		itemList.Clear();

		List<MagicCardObtain> getParam = NetTable.GetMagicCardObtainTypeList(pType+1); // type이 0부터 3으로 오게 되면서, 기존 코드를 유지하기 위해 +1

		for(int i = 0; i < getParam.Count; ++i)
		{
			MagicCardObtain param = getParam[i];
			UIHelper.PartsCostume parts = param.parts;
			// Rows without a matching costume param are skipped, so the grid can hold fewer items
			// than the table has rows.
			BaseCostumeParam itemParam = BaseCostumeParam.GetCostumeParam(parts, param.id);
			if(itemParam != null)
			{
				itemList.Add(new GameLib.ShopHelper.CostumeShopParam(itemParam, false));
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void UpdateGrid()
	{
		List<GameLib.ShopHelper.CostumeShopParam> filteredList = new List<GameLib.ShopHelper.CostumeShopParam>();

		for(int i = 0; i < itemList.Count; ++i)
		{
			// With nowGender "f", items marked "f", empty or NONE are kept and items marked "m"
			// are dropped.
			if(string.IsNullOrEmpty(itemList[i].gender) || itemList[i].gender.Equals(nowGender) || itemList[i].gender.Equals(AVATAR_GENDER.NONE))
			{
				filteredList.Add(itemList[i]);
			}
		}

		grid.SetCondition(filteredList);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void InitializeHint()
	{
		hintIdxList.Clear();
		for(int i = 1; i <= HINT_CNT; ++i)
		{
			hintIdxList.Add(i);
		}

		// Only positions 0 and 1 (HINT_CNT/2) are each swapped with a random position anywhere in
		// the list, possibly themselves; later positions move only when picked as a swap target.
		for(int i = 0; i < HINT_CNT/2; ++i)
		{
			int randIdx = UnityEngine.Random.Range(0, hintIdxList.Count);
			int tempIdx = hintIdxList[i];
			hintIdxList[i] = hintIdxList[randIdx];
			hintIdxList[randIdx] = tempIdx;
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ChangeHintText(int pIdx)
	{
		// pIdx is a position from 0 to HINT_CNT-1 in hintIdxList, not the hint number itself.
		string key = string.Format(PREFIX_HINT_KEY, hintIdxList[pIdx]);
		txtHint.text = NetTable.GetUITxt(key);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ResetHintPos()
	{
		RectTransform rect = txtHint.rectTransform;
		float width = hintMaskRect.rect.width;
		// Sets the hint's x offset to the mask's width and keeps its y.
		rect.anchoredPosition = new Vector2(width,rect.anchoredPosition.y);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void UpdateGender(string pGender, bool pEnforce = false)
	{
		// Returns early when the gender is unchanged and not forced, so pressing the already
		// selected button does nothing.
		if(!string.Equals(nowGender, pGender) || pEnforce)
		{
			nowGender = pGender;
			UpdateBtnImg();
		}
		else
		{
			return;
		}

		// While the reinforce panel is open the grid is not refiltered here; the close button's
		// UpdateGrid applies the new gender later.
		if(objGrid.activeSelf)
		{
			UpdateGrid();
		}
		UpdateAvatar(pEnforce);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void UpdateBtnImg()
	{
		btnMale.GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg(nowGender.Equals("m") ? SprRefer.BUTTON_BG.BLUE : SprRefer.BUTTON_BG.GRAY);
		btnFemale.GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg(nowGender.Equals("f") ? SprRefer.BUTTON_BG.BLUE : SprRefer.BUTTON_BG.GRAY);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void UpdateAvatar(bool pEnforce = false)
	{
		// The viewer is told whether the displayed gender matches the user's own sex.
		avatarViewer.SetAvatar(nowGender.Equals(NetManager.user.sex), pEnforce);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void EquipParts(string pGender, UIHelper.PartsCostume pParts, string pID)
	{
		// The preview goes ahead when the gender is empty, "a", or equal to nowGender.
		if(!string.IsNullOrEmpty(pGender) && !nowGender.Equals(pGender) && !pGender.Equals("a"))
		{
			return;
		}
		// Skips the change when the viewer's vehicle already has this id.
		if(avatarViewer.GetInventoryVehicle().Equals(pID))
		{
			return;
		}
		avatarViewer.ChangeParts(pParts, pID);
		avatarViewer.SyncVehicle();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnReinforceInfo(string pID)
	{
		RidingGradeParam param = NetTable.GetRidingGradeParam(pID);

		if(param == null)
		{
			return;
		}

		List<RidingGradeParam> paramList = NetTable.GetRidingGradeParamListType(param.set_type);

		if(paramList == null)
		{
			return;
		}

		// Sorting by key ascending puts the grade slots in key order.
		paramList.Sort((x,y) => x.key.CompareTo(y.key));

		SetReinforceInfo(paramList);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void SetReinforceInfo(List<RidingGradeParam> rideparams)
	{
		// rideparams, txtGrade and vehicleGrades are indexed with the same i, so each must hold at
		// least imgGrade.Length entries. A row without a costume param leaves that slot, and its
		// vehicleGrades entry, as it was.
		for(int i = 0; i < imgGrade.Length; ++i)
		{
			AvatarCostumeParam param = NetTable.GetAvatarCostumeParam(rideparams[i].key);

			if(param == null)
			{
				continue;
			}

			string objectKey = UIHelper.GetObjectKeyWithUnderLine(param.GetCostumeType().ToString(), param.costume_id);
			ObjectTextParam stringParam = NetTable.GetObjectTextParam(objectKey);
			string titleTxt = stringParam.title;
			txtGrade[i].text = titleTxt;
			imgGrade[i].sprite = ResourceManager.LoadSpriteICO(param.iconPath);
			vehicleGrades[i] = rideparams[i].key;
		}
		objReinforceInfo.SetActive(true);
		objGrid.SetActive(false);
	}
}
