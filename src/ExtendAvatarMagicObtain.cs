/*
 * Shows a preview avatar in a window and lets costume parts be tried on it: either the player's
 * own avatar or an opposite-gender partner, which is the couple user or a fixed NPC. OnEnter
 * builds both AvatarBase objects through SetAvatarInfo and spawns the props helper. SetAvatar
 * picks which avatar is shown, and SetAvatarObject rebuilds the controller for it; a coroutine
 * reveals it after a short delay. ChangeParts sends each part to an equip helper, which edits the
 * controller's avatarBase and refreshes the item slots, then plays a matching motion if the item
 * changed. The emotion and motion codes saved at entry are restored whenever those parts are taken
 * off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static GameLib.UIHelper;
using static GameLib.NetData;

public class ExtendAvatarMagicObtain : BaseAvatarWindow
{
	/// <summary>
	/// Table keys of the NPCs that stand in as the opposite-gender avatar when there is no
	/// opposite-gender couple.
	/// </summary>
	readonly string maleNpc = "npcguest_m_02";
	readonly string femaleNpc = "npcguest_f_02";
	/// <summary>
	/// Built in SetAvatarInfo from the couple user or an NPC, and displayed whenever bMyAvatar is
	/// false.
	/// </summary>
	private GameLib.AvatarBase otherGenderAvatar;

	public GameObject propsPrefab;
	private PropsManager props;

	/// <summary>
	/// Starts false, so SetAvatar(false) does nothing on first use unless bForce is true.
	/// </summary>
	private bool bMyAvatar;
	private bool bCouple;
	/// <summary>
	/// Cleared by SetAvatarObject and set only after the delay in OnWaitAndShow; until then
	/// AvatarShow does nothing.
	/// </summary>
	private bool bInitAvatar;

	/// <summary>
	/// Emotion and motion codes captured in SetAvatarInfo; EquipEmot and EquipMotion put them back
	/// on unequip, choosing by the avatar being shown.
	/// </summary>
	private string beforeEmot;
	private string beforeEmot_Other;
	private string beforeMotion;
	private string beforeMotion_Other;

	public override void OnEnter ()
	{
		base.OnEnter();

		SetAvatarInfo();

		// OnLeave destroys props and sets it to null, so each entry spawns a fresh instance.
		if(props == null)
		{
			props = GameObject.Instantiate(propsPrefab).GetComponent<PropsManager>();
		}
	}

	public override void OnLeave()
	{
		if(this.avatarController.avatarCanvas.parentAvatarController!=null)
		{
			avatarController.ExitCommonMode();
		}

		if(props != null)
		{
			DestroyImmediate(props.gameObject);
			props = null;
		}

		base.OnLeave();

		// Rebuilt from the user data after the base cleanup has run.
		ownBaseAvatar = new GameLib.AvatarBase(GameLib.NetManager.user);
	}

	private void SetAvatarInfo()
	{
		ownBaseAvatar = new GameLib.AvatarBase(GameLib.NetManager.user);

		GameLib.NPCParam npcOpp;
		// A user with gender "f" gets the male NPC; any other gender string gets the female NPC.
		if(GameLib.NetManager.user.GetGender() == "f")
			npcOpp = GameLib.NetTable.GetNPCParam(maleNpc);
		else
			npcOpp = GameLib.NetTable.GetNPCParam(femaleNpc);

		// Both sequence numbers must be positive. A couple of the same gender makes isWomen true,
		// so the NPC is used and bCouple stays false.
		if( GameLib.NetManager.user.couple_seq > 0 && GameLib.NetManager.coupleUser.user_seq > 0)
		{
			bool isWomen = GameLib.NetManager.coupleUser.GetGender().Equals(GameLib.NetManager.user.GetGender());
			this.bCouple = !isWomen;
			otherGenderAvatar = (isWomen) ? new GameLib.AvatarBase(npcOpp) : new GameLib.AvatarBase(GameLib.NetManager.coupleUser);
		}
		else
		{
			this.bCouple = false;
			otherGenderAvatar = new GameLib.AvatarBase(npcOpp);
		}

		this.beforeEmot = GameLib.NetManager.user.costume.e;
		this.beforeEmot_Other = this.otherGenderAvatar.costume.e;
		this.beforeMotion = GameLib.NetManager.user.costume.m;
		this.beforeMotion_Other = this.otherGenderAvatar.costume.m;
	}

	public void SetAvatar(bool bMy, bool bForce = false)
	{
		// Skips the rebuild when the requested avatar is already shown, unless bForce asks for it.
		if( bMyAvatar == bMy && bForce == false) return;

		bMyAvatar = bMy;

		if(bMyAvatar)
		{
			SetAvatarObject(ownBaseAvatar);
		}
		else
		{
			SetAvatarObject(otherGenderAvatar);
		}
	}

	protected override void SetAvatarObject(GameLib.AvatarBase baseAvatar)
	{
		// Gestures stay blocked and AvatarShow stays inert until OnWaitAndShow finishes.
		SetPreventGesture(true);
		bInitAvatar = false;

		if(avatarController != null )
		{
			// Common mode is left before the old controller is destroyed.
			if(this.avatarController.avatarCanvas.parentAvatarController != null)
				avatarController.ExitCommonMode();

			DestroyImmediate(avatarController.gameObject);
			avatarController = null;

		}
		// The new controller starts hidden and is placed under this window with a fixed position,
		// a uniform scale of 222 and a 180 degree turn about Y.
		avatarController = GameLib.AvatarFactory.CreateAvatar(baseAvatar, true);
		avatarController.Hide();
		avatarController.transform.parent = this.transform;
		avatarController.transform.localPosition = new Vector3(202, -200, 1);
		// 스케일 계산
		{
			avatarController.transform.localScale = new Vector3(222f, 222f, 222f);
			avatarController.transform.localRotation = Quaternion.AngleAxis(180f, new Vector3(0f, 1f, 0f));

			// The gesture handler is pointed at the new controller so it does not keep the
			// destroyed one.
			if( gesture != null)
				gesture.avatar = avatarController;
		}


		StartCoroutine(OnWaitAndShow());
	}

	private void ShowProflie()
	{
		if(bMyAvatar == true)
		{
			this.avatarController.ReadyCommonMode(false);
		}
		else
		{
			if(bCouple == true)
			{
				this.avatarController.ReadyCommonMode(false);
			}
		}
	}

	protected override IEnumerator OnWaitAndShow()
	{
		// When no controller exists the coroutine ends at once, and gestures are never unblocked.
		if( avatarController != null )
		{
			yield return WaitSecond.Get( 0.3f );

			bInitAvatar = true;
			AvatarShow();
			SetPreventGesture(false);
		}
	}

	public void AvatarHide()
	{
		avatarController.ExitCommonMode();

		if(props != null)
		{
			props.Clear();
		}
		avatarController.Hide();
	}

	public void AvatarShow()
	{
		if( bInitAvatar)
		{
			avatarController.Show();

			// 탈 것이 있는지 확인
			GameLib.NetData.Costume costume = avatarController.avatarBase.costumeInv[PartsCostume.v];
			if( costume != null && string.IsNullOrEmpty(costume.costume_id) == false)
			{
				avatarController.ShowVehicle();
			}
			else
			{
				avatarController.JumpDownAndMyMotion(true);
			}
			ShowProflie();
		}
	}

	public void SyncVehicle()
	{
		avatarController.avatarAnimator.SyncToVehicle();
	}

	public string GetInventoryVehicle()
	{
		// Returns an empty string when the vehicle slot holds nothing.
		return avatarController.avatarBase.costumeInv[GameLib.AVATAR_PARTS.VEHICLE]!=null ? avatarController.avatarBase.costumeInv[GameLib.AVATAR_PARTS.VEHICLE].ID : string.Empty;
	}

	public void ChangeParts(PartsCostume pParts ,string pID)
	{
		// The clothing sound is only started if it is not already playing, so repeated clicks do
		// not stack it.
		if(!SingletonWithMono<SoundManager>.Instance.IsPlayingSfx(SoundManager.SfxName.shop_clothe))
		{
			SingletonWithMono<SoundManager>.Instance.PlaySfx(SoundManager.SfxName.shop_clothe);
		}

		// Compared against the stored base avatar. Picking the item it already has makes bChanged
		// false, so the helpers below take that item off rather than putting it on.
		bool bChanged = !GetSlotItemID(bMyAvatar, pParts).Equals(pID);

		// Any non-vehicle part clears the vehicle first. If a vehicle was in the inventory, the
		// new item's motion, or none, replaces the riding motion.
		if(pParts != PartsCostume.v)
		{
			bool bHasVehicle = avatarController.avatarBase.costumeInv.ContainsKey(PartsCostume.v);

			this.avatarController.avatarBase.costume.v = string.Empty;
			EquipCostume(false, PartsCostume.v, string.Empty);

			if(bHasVehicle)
			{
				Costume costume2 = null;
				if(string.IsNullOrEmpty(pID) == false)
				{
					costume2 = new GameLib.NetData.Costume(pID);
				}

				this.avatarController.EquipMotion(costume2 !=null && costume2.hasMotion ? costume2.MOTION : string.Empty);
			}
		}

		// Pet (c), DJ box (d), effect (o), emotion (e) and motion (m) have their own helpers;
		// every other part goes through EquipCostume.
		switch(pParts)
		{
			case PartsCostume.c:
			{
				EquipPet(bChanged, pID);

				break;
			}
			case PartsCostume.d: // djbox
			{
				EquipDjBox(bChanged, pID);

				break;
			}
			case PartsCostume.o:
			{
				EquipEffect(bChanged, pID);

				break;
			}
			case PartsCostume.e:
			{
				EquipEmot(bChanged, pID, true);

				break;
			}
			case PartsCostume.m:
			{
				EquipMotion(bChanged, pID);

				break;
			}
			default:
			{
				EquipCostume(bChanged, pParts, pID);

				break;
			}
		}

		// Plays a preview motion only for a real change: fixed motions for emotion and effect, the
		// avatar's own motion for m, a ride for a vehicle, and otherwise the new item's motion if
		// it has one.
		if(bChanged)
		{
			switch(pParts)
			{
				case PartsCostume.e:
				{
					this.avatarController.EquipMotion(5, string.Empty);
					break;
				}
				case PartsCostume.o:
				this.avatarController.EquipMotion(4, string.Empty);
				break;
				case PartsCostume.m:
				{
					this.avatarController.MyMotion();
					break;
				}
				case PartsCostume.v:
				{
				this.avatarController.RideMotion(pID);
				break;
				}
				default:
				{
					GameLib.NetData.Costume costume = null;

					if(!string.IsNullOrEmpty(pID))
					{
						costume = new GameLib.NetData.Costume(pID);
					}

					this.avatarController.EquipMotion(costume!=null && costume.hasMotion ? costume.MOTION : string.Empty);

					break;
				}
			}
		}
	}


	private void EquipCostume(bool pEquip, PartsCostume pParts, string pID)
	{
		// Without an ID the item already worn in that slot is used. Nothing happens if neither
		// exists or the item has no table parameters.
		Costume costume = null;
		int nSetID = 0;

		if(!string.IsNullOrEmpty(pID))
		{
			costume = new Costume(pID);
		}
		else if(this.avatarController.avatarBase.costumeInv.ContainsKey(pParts))
		{
			costume = this.avatarController.avatarBase.costumeInv[pParts];
		}

		if(costume == null || costume.param == null) return;

		nSetID = costume.param.set_id;
		if(pEquip)
		{
			// A set item first unequips whatever is worn in every slot the set covers. A single
			// item unequips only its own slot. These calls pass false, so they never recurse
			// further.
			if(nSetID > 0)
			{
				var list = GameLib.NetTable.GetAvatarCostumeParamListSetID(nSetID);
				List<PartsCostume> costumes = new List<PartsCostume>();
				for(int i = 0; i < list.Count; ++i) {
					costumes.Add(list[i].parts);
				}
				PartsCostume cp;
				for(int i = 0; i < costumes.Count; ++i) {
					cp = costumes[i];
					if(this.avatarController.avatarBase.costumeInv.ContainsKey(cp)) {
						EquipCostume(false, costumes[i], this.avatarController.avatarBase.costumeInv[cp].ID);
					}
				}
			}
			else if(this.avatarController.avatarBase.costumeInv.ContainsKey(pParts))
			{
				EquipCostume(false, pParts, this.avatarController.avatarBase.costumeInv[pParts].ID);
			}

			this.avatarController.Equip(costume);
		}
		else
		{
			this.avatarController.Unequip(costume);
		}

		// Refreshes the slot of every part in the set, or just the one slot.
		if(nSetID > 0)
		{
			var list = GameLib.NetTable.GetAvatarCostumeParamListSetID(nSetID);
			for(int i = 0; i < list.Count; ++i)
			{
				UpdateItemSlot(list[i].parts, true);
			}
		}
		else
		{
			UpdateItemSlot(pParts, true);
		}
	}

	private void EquipPet(bool pEquip, string pID)
	{
		if(pEquip)
		{
			GameLib.NetData.Pet makePet = new GameLib.NetData.Pet(pID);

			avatarController.SetPet(makePet);
			avatarController.ShowPet();
		}
		else
		{
			avatarController.HidePet();
			avatarController.UnsetPet();
		}

		UpdateItemSlot(PartsCostume.c, true);

	}

	private void EquipDjBox(bool pEquip, string pID)
	{
		if(pEquip)
		{
			GameLib.NetData.DJBox makeDJBox = new GameLib.NetData.DJBox(pID);

			avatarController.SetDJBox(makeDJBox);
			avatarController.ShowDJBox();
		}
		else
		{
			avatarController.HideDJBox();
			avatarController.UnsetDJBox();
		}

		UpdateItemSlot(PartsCostume.d, true);
	}

	private void EquipMotion(bool pEquip, string pID)
	{
		if(pEquip)
		{
			// An unknown motion ID returns early, leaving the costume and the slots untouched.
			GameLib.MotionParam param = GameLib.NetTable.GetMotionParam(pID);
			if(param == null) return;

			this.avatarController.avatarBase.costume.m = pID;
		}
		else
		{
			// Restores the motion saved at entry for whichever avatar is shown.
			this.avatarController.avatarBase.costume.m = !bMyAvatar ? beforeMotion_Other : beforeMotion;
		}
		UpdateItemSlot(PartsCostume.m, false);
	}

	private void EquipEffect(bool pEquip, string pID)
	{
		if(pEquip)
		{
			GameLib.NetData.CostumeEffect makeCE = new GameLib.NetData.CostumeEffect(pID);

			// The previous effect is removed before the new one is set and shown.
			avatarController.UnsetCostumeEffect();

			avatarController.SetConstumeEffect(makeCE);
			avatarController.NewShowHandTail(0);
		}
		else
		{
			avatarController.HideHandtail();
			avatarController.UnsetCostumeEffect();
		}

		UpdateItemSlot(PartsCostume.o, true);
	}

	private void EquipEmot(bool pEquip, string pID, bool pShowBubble)
	{
		if(pEquip)
		{
			// An unknown emoticon key returns early. A known one is stored and, if props exists,
			// shown as a bubble for 4 seconds.
			GameLib.EmoticonParam param = GameLib.NetTable.GetEmoticonParamKey(pID);

			if(param == null) return;

			this.avatarController.avatarBase.costume.e = pID;

			if(props != null)
			{
				if(pShowBubble == true)
				{
					props.ShowEmoticonBubble(avatarController, param.value, 4.0f);
				}
			}
		}
		else
		{
			this.avatarController.avatarBase.costume.e = !bMyAvatar ? beforeEmot_Other : beforeEmot;
		}

		UpdateItemSlot(PartsCostume.e, false);
	}

	public string GetSlotItemID(bool pIsMe, PartsCostume pParts)
	{
		// Reads from the stored base avatar rather than the live controller.
		GameLib.AvatarBase baseAvatar = pIsMe ? ownBaseAvatar : otherGenderAvatar;

		string costumeID = string.Empty;

		switch (pParts)
		{
			case PartsCostume.c:
			{
				costumeID = baseAvatar.petBase!=null ? baseAvatar.petBase.ID: string.Empty;

				break;
			}
			case PartsCostume.d:
			{
				costumeID	= baseAvatar.djboxBase==null ? string.Empty : baseAvatar.djboxBase.ID;

				break;
			}
			case PartsCostume.o:
			{
				costumeID = baseAvatar.GetCostumeEffectID;

				break;
			}
			case PartsCostume.e:
			{
				costumeID = baseAvatar.costume.e;

				break;
			}
			case PartsCostume.m:
			{
				costumeID = baseAvatar.costume.m;

				break;
			}
			case PartsCostume.t:
			{
				// Only the first set list is searched, for its item in slot t. An empty string is
				// returned if there is no set or no match.
				var setList = baseAvatar.costumeInv.GetSetCostumeList();
				if(setList.Count <= 0) break;

				GameLib.NetData.Costume setCostume = null;
				for(int i = 0; i < setList[0].Count; ++i) {
					var data = setList[0][i];
					if(data.PARTS == pParts) {
						setCostume = data;
						break;
					}
				}
				if(setCostume != null) costumeID = setCostume.ID;
				break;
			}
			case PartsCostume.w:
			case PartsCostume.x:
			case PartsCostume.y:
			case PartsCostume.z:
			case PartsCostume.f:
			case PartsCostume.a:
			case PartsCostume.b:
			{
				// Listed slots are read straight from the inventory. Missing items, and parts not
				// listed here such as the vehicle, give an empty string.
				if(!baseAvatar.costumeInv.ContainsKey(pParts)) break;
				costumeID = baseAvatar.costumeInv[pParts].ID;
				break;
			}
		}

		return costumeID;
	}
}
