/*
 * Popup that previews every grade of a ride's set on an avatar, with one button per grade that
 * puts that grade's item on the preview. OnEnter moves the 3D camera for an overlay popup, binds
 * the buttons and sets the avatar for the user's gender. Init then fills names, icons and keys in
 * ascending grade order and equips the requested item. OnLeave runs the stored close callback
 * before restoring the camera.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class PopRidingReinforceInfo : UIBasePopup
{
	public delegate void OnPreviewCallback(string pGender, UIHelper.PartsCostume pParts, string pID);

	private System.Action onCloseCallback;

	public Main mainScript;
	public ExtendAvatarMagicObtain avatarViewer;
	public Button btnClose;
	public Text[] txtGrade;
	public Image[] imgItem;
	public Button[] btnGradeItem;

	private List<ShopHelper.CostumeShopParam> itemList = new List<ShopHelper.CostumeShopParam>();
	private string nowGender;
	/// <summary>
	/// Fixed at six entries and filled by Init in grade order. Each grade button reads its entry
	/// when pressed.
	/// </summary>
	private string[] vehicleGrades = new string[6];

	protected override void OnDisable()
	{
	}

	public override void OnEnter()
	{
		mainScript = BaseMain<Main>.Instance;
		mainScript.SetActiveCam3dFromPopEnter(UIHelper.Cam3dDepth.OVERLAYPOP, 0.0f, 0.0f, -21.075f, 0f, 0f, 0f);

		avatarViewer.OnEnter();

		SetInteraction();

		UpdateGender(NetManager.user.sex, true);
	}

	public override void OnLeave()
	{
		// The callback runs before the avatar and camera are restored.
		if (onCloseCallback != null)
		{
			onCloseCallback();
		}

		avatarViewer.OnLeave();
		mainScript.SetActiveCam3dFromPopLeave(true, 0f, 0f, -8.43f, 0f, 0f, 0f);

		base.OnLeave();
	}

	public void SetCloseCallback(System.Action pCallback)
	{
		onCloseCallback = pCallback;
	}

	private void SetInteraction()
	{
		btnClose.onClick.RemoveAllListeners();
		btnClose.onClick.AddListener(() => SingletonWithMono<PopupManager>.Instance.ClosePopup());

		for (int i = 0; i < btnGradeItem.Length; i++)
		{
			btnGradeItem[i].onClick.RemoveAllListeners();
			// A local copy per iteration, so each button reads its own slot of vehicleGrades.
			var index = i;
			btnGradeItem[i].onClick.AddListener(() => EquipParts(NetManager.user.sex, UIHelper.PartsCostume.v, vehicleGrades[index]));
		}
	}

	public void Init(string pPartID)
	{
		RidingGradeParam rg = NetTable.GetRidingGradeParam(pPartID);
		var rgSub = NetTable.GetRidingGradeParamListType(rg.set_type);
		// Sorted by grade, so slot i gets the i-th lowest grade. The loop runs imgItem.Length
		// times and expects at least that many rows.
		rgSub.Sort((x, y) => x.grade.CompareTo(y.grade));


		for (int i = 0; i < imgItem.Length; i++)
		{
			AvatarCostumeParam ac = NetTable.GetAvatarCostumeParam(rgSub[i].key);
			// Rows without a costume param leave their slot's text, icon and key unchanged.
			if (null == ac)
			{
				continue;
			}
			var costumeType = ac.GetCostumeType();
			var objectKey = UIHelper.GetObjectKeyWithUnderLine(costumeType.ToString(), ac.costume_id);
			ObjectTextParam opc = NetTable.GetObjectTextParam(objectKey);
			var name = opc.title;

			txtGrade[i].text = name;
			imgItem[i].sprite = ResourceManager.LoadSpriteICO(ac.iconPath);
			vehicleGrades[i] = rgSub[i].key;
		}
		EquipParts(NetManager.user.sex, UIHelper.PartsCostume.v, pPartID);
	}

	public void ResetList(int pType)
	{
		InitViewList(pType);
		UpdateGender(NetManager.user.sex, true);
	}

	private void InitViewList(int pType = 0)
	{
		itemList.Clear();
		// The row list is looked up with pType + 1.
		var list = NetTable.GetMagicCardObtainTypeList(pType + 1);
		for (int i = 0; i < list.Count; i++)
		{
			var mObtain = list[i];
			UIHelper.PartsCostume parts = mObtain.parts;
			var cp = BaseCostumeParam.GetCostumeParam(parts, mObtain.id);
			if (cp == null)
			{
				continue;
			}

			itemList.Add(new ShopHelper.CostumeShopParam(cp, false));
		}
	}

	private void UpdateGrid()
	{
	}

	private void UpdateGender(string pGender, bool pEnforce = false)
	{
		// Skips the refresh when the gender is unchanged, unless the call is forced.
		if (string.Equals(nowGender, pGender) && pEnforce == false)
		{
			return;
		}
		nowGender = pGender;
		UpdateGrid();
		UpdateAvatar(pEnforce);
	}

	private void UpdateAvatar(bool pEnforce = false)
	{
		avatarViewer.SetAvatar(nowGender.Equals(NetManager.user.sex), pEnforce);
	}

	private void EquipParts(string pGender, UIHelper.PartsCostume pParts, string pID)
	{
		// Changes the part only for an empty gender, the current gender or "a"; any other gender
		// leaves the avatar as it is.
		if (string.IsNullOrEmpty(pGender) || nowGender.Equals(pGender) || pGender.Equals("a"))
		{
			avatarViewer.ChangeParts(pParts, pID);
			return;
		}
	}
}
