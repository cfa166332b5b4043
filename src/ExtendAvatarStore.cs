using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using GameLib;

using UnityEngine.Events;

public class ExtendAvatarStore : BaseAvatarWindow
{
    public delegate void OnUnequipCallback(string pParts);

    private OnUnequipCallback onUnequipCallback;

    public Sprite[] sprGrade;
    public Sprite sprOwn;
    public Sprite sprNotOwn;
    public Sprite sprBrandOwn;
    public Sprite sprBrandNotOwn;

    readonly string maleNpc = "npc_077";
    readonly string femaleNpc = "npc_078";

    AvatarBase otherGenderAvatar;

    public GameObject propsPrefab;

    public Image[] SlotBox;
	public Image[] SlotTexture;
    public GameObject[] objNotOwn;
    public GameObject[] objEmptySlot;

    public Image imgVip;
    public Image imgRidingGrade;

    public GameObject objVipSale;
    public Text txtVipSale;

    /// <summary>
    /// Emoticon and motion as they were when the window was enabled. Unequipping these parts falls
    /// back to these values instead of clearing them, and ResetCosutme and CalcChangedList compare
    /// against them.
    /// </summary>
    string beforeEmot;
    string beforeEmot_Other;
    string beforeMotion;
    string beforeMotion_Other;

    private PropsManager props = null;

    bool bMyAvatar = false;

    bool bCouple = false;

    bool bInitAvatar = false;

    bool bFashionista = false;

    Quaternion? rotBeforeDJBox = null;

    public void SetUnequipListener(OnUnequipCallback pCallback)
    {
        onUnequipCallback = pCallback;
    }

    protected override void OnEnable()
    {
        // Rebuilt on every enable so the preview starts from the server-side user data and not
        // from leftovers of an earlier session.
        ownBaseAvatar = new AvatarBase(NetManager.user);

        NPCParam npcParma;

        if (NetManager.user.GetGender() == "f")
        {
            npcParma = NetTable.GetNPCParam(maleNpc);
        }
        else
        {
            npcParma = NetTable.GetNPCParam(femaleNpc);
        }

        if (NetManager.user.couple_seq > 0 && NetManager.coupleUser.user_seq > 0)
        {
            bool ret = NetManager.coupleUser.GetGender().Equals(NetManager.user.GetGender());

            bCouple = !ret;

            otherGenderAvatar = !ret ?
                                new AvatarBase(NetManager.coupleUser) :
                                new AvatarBase(npcParma);
        }
        else
        {
            bCouple = false;
            otherGenderAvatar = new AvatarBase(npcParma);
        }

        // These are captured after otherGenderAvatar is chosen, because the _Other values are read
        // from it.
        beforeEmot = NetManager.user.costume.e;
        beforeEmot_Other = otherGenderAvatar.costume.e;

        beforeMotion = NetManager.user.costume.m;
        beforeMotion_Other = otherGenderAvatar.costume.m;

        UpdateVipSale();
    }

    /// <summary>
    /// The params signature lets this method be registered directly as a REFRESH_PROFILE listener.
    /// The banner shows only while the VIP discount is nonzero.
    /// </summary>
    public void UpdateVipSale(params object[] args)
    {
        if (objVipSale != null)
        {
            bool bSaleOpen = NetManager.vipStatus.discount != 0;

            objVipSale.SetActive(bSaleOpen);

            if (bSaleOpen)
            {
                imgVip.sprite = SprRefer.Instance.GetVipIcon(NetManager.vipStatus.vip);

                // The localized "vip_sale" text takes the discount as its {0} argument.
                txtVipSale.text = string.Format(NetTable.GetUITxt("vip_sale"), NetManager.vipStatus.discount);
            }
        }
    }

    public override void OnEnter()
    {
        base.OnEnter();

        // Registered on enter and removed on leave. Keep the two calls paired, or repeated visits
        // add duplicate listeners.
        CustomEventManager.AddEventListener(CustomEvt.REFRESH_PROFILE, UpdateVipSale);

        // The props instance is created lazily and destroyed in OnLeave, so at most one exists
        // while the window is open.
        if (props == null)
        {
            props = Instantiate<GameObject>(propsPrefab).GetComponent<PropsManager>();
        }
    }

    public override void OnLeave()
    {
        // An avatar parented under another controller is in couple-profile mode and has to leave
        // common mode before the window closes.
        if (avatarController.avatarCanvas.parentAvatarController) //커플프로필
        {
            avatarController.ExitCommonMode();
        }

        CustomEventManager.RemoveEventListener(CustomEvt.REFRESH_PROFILE, UpdateVipSale);

        if (props != null)
        {
            DestroyImmediate(props.gameObject);

            props = null;
        }

        base.OnLeave();

        // Discards preview edits so the next use starts from the real user state.
        ownBaseAvatar = new AvatarBase(NetManager.user);
    }

    // 아바타 교체
    public void SetAvatar(bool bMy, bool bForce = false, bool pIsFashionista = false, bool pIsReform = false)
    {
        // Without bForce, asking for the avatar that is already shown does nothing. Pass bForce to
        // rebuild after the underlying data changes.
        if (!bForce && bMyAvatar == bMy)
        {
            return;
        }

        bMyAvatar = bMy;
        bFashionista = pIsFashionista;

        if (pIsReform)
        {
            if (bMyAvatar)
            {
                SetReformAvatarObject(ownBaseAvatar);
            }
            else
            {
                SetReformAvatarObject(otherGenderAvatar);
            }
        }
        else
        {
            if (bMyAvatar)
            {
                SetAvatarObject(ownBaseAvatar);
            }
            else
            {
                SetAvatarObject(otherGenderAvatar);
            }
        }
    }

    //리포머유닛용 아바타 셋팅
    private void SetReformAvatarObject(AvatarBase baseAvatar)
    {
        // Gestures are blocked while the avatar is rebuilt. bInitAvatar is cleared so that
        // AvatarShow ignores calls until loading has finished.
        SetPreventGesture(true);

        bInitAvatar = false;

        if (avatarController)
        {
            // Before the old controller is destroyed it must leave whichever profile mode matches
            // bFashionista.
            if (avatarController.avatarCanvas.parentAvatarController) //커플프로필
            {
                if (bFashionista)
                {
                    avatarController.ExitFashionMode();
                }
                else
                {
                    avatarController.ExitCommonMode();
                }

            }

            // DestroyImmediate is used so the old avatar is gone before the new one is created in
            // the same frame.
            DestroyImmediate(avatarController.gameObject);
            avatarController = null;
        }

        avatarController = AvatarFactory.CreateAvatar(baseAvatar, true);
        avatarController.Hide(); // 조금 사용자스럽게 하기 위해 3d icon이 생성되고 보여줌
        avatarController.transform.parent = transform;
        // The offset places the avatar in the UI preview. The same
        // values are used in SetAvatarObject and the two must stay in step.
        avatarController.transform.localPosition = new Vector3(-225.0f, -225.0f, 1f);
        avatarController.SetUIDefaultAvatarTransform();

        gesture.avatar = avatarController;

        // The reform path shows the avatar immediately in common mode. It does not wait and never
        // sets bInitAvatar, so AvatarShow stays inert for this avatar.
        AvatarCommonShow();
    }

    // 아바타 로딩 처리
    protected override void SetAvatarObject(AvatarBase baseAvatar)
    {
        SetPreventGesture(true);

        bInitAvatar = false;

        if (avatarController)
        {
            if (avatarController.avatarCanvas.parentAvatarController) //커플프로필
            {
                if (bFashionista)
                {
                    avatarController.ExitFashionMode();
                }
                else
                {
                    avatarController.ExitCommonMode();
                }

            }

            DestroyImmediate(avatarController.gameObject);
            avatarController = null;
        }

        avatarController = AvatarFactory.CreateAvatar(baseAvatar, true);
        avatarController.Hide(); // 조금 사용자스럽게 하기 위해 3d icon이 생성되고 보여줌
        avatarController.transform.parent = transform;
        avatarController.transform.localPosition = new Vector3(-225.0f, -225.0f, 1f);
        avatarController.SetUIDefaultAvatarTransform();

        gesture.avatar = avatarController;

        // The normal path reveals the avatar through OnWaitAndShow after a short delay, and only
        // then sets bInitAvatar.
        StartCoroutine(OnWaitAndShow());
    }

    //아바타 숨기기
    public void AvatarHide()
    {
        if (bFashionista)
        {
            avatarController.ExitFashionMode();
        }
        else
        {
            avatarController.ExitCommonMode();
        }

        if (props != null) props.Clear();


        avatarController.Hide();
    }

    public void AvatarCommonShow()
    {
        avatarController.Show();
        avatarController.ReadyCommonMode();
    }

    public void AvatarShow(bool pIsVehicle = false)
    {
        // Nothing is shown until initialization has finished. The fashionista star effects below
        // are still cleared either way.
        if (bInitAvatar == true)
        {
            avatarController.Show();

            if (pIsVehicle)
            {
                avatarController.ShowVehicle();
            }
            else
            {
                // Passes the equipped vehicle's costume id, or an empty string when the vehicle
                // slot holds null.
                avatarController.JumpDownAndMyMotion(true, avatarController.avatarBase.costumeInv[AVATAR_PARTS.VEHICLE] != null ? avatarController.avatarBase.costumeInv[AVATAR_PARTS.VEHICLE].costume_id : string.Empty);
            }

            ShowProflie();
        }

        if (bFashionista)
        {
            avatarController.UnsetIdoleStarEffect();
            avatarController.UnsetScoreStarEffect();
        }
    }

    private void ShowProflie()
    {
        if (bMyAvatar)
        {
            if (bFashionista)
            {
                avatarController.ReadyFashionMode();
            }
            else
            {
                avatarController.ReadyCommonMode();
            }
        }
        else if (bCouple)
        {
            avatarController.ReadyCommonMode();
        }
    }

    //아바타 보여줌
    protected override IEnumerator OnWaitAndShow()
    {
        if (avatarController != null)
        {
            // About 0.3 seconds pass before bInitAvatar is set, so AvatarShow calls during that
            // time are ignored.
            yield return WaitSecond.Get(0.3f);

            bInitAvatar = true;

            AvatarShow();
        }
    }

    /// <summary>
    /// Clicking a filled slot unequips it. When the item belongs to a set, the callback reports
    /// part t instead of the clicked part.
    /// </summary>
    private void OnSelectCostumeListenner(UIHelper.PartsCostume pParts)
    {
        string id = null;
        AvatarCostumeParam param = null;

        id = GetSlotItemID(bMyAvatar, pParts.ToString());

        // The id is read before the change, because ChangeParts empties the slot.
        ChangeParts(false, pParts, id);

        //비의류가 아닌 경우
        if (!pParts.ContainEqualss(
                UIHelper.PartsCostume.c, UIHelper.PartsCostume.d, UIHelper.PartsCostume.o,
                UIHelper.PartsCostume.e, UIHelper.PartsCostume.m))
        {
            param = NetTable.GetAvatarCostumeParam(id);

            if (param != null && param.set_id > 0)
            { 
                pParts = UIHelper.PartsCostume.t;
            }
        }

        SendUnequipCallback(pParts);
    }

    private void SendUnequipCallback(UIHelper.PartsCostume pParts)
    {
        if (onUnequipCallback != null)
        {
            onUnequipCallback(pParts.ToString());
        }
    }

    #region Change Costume

    // 파츠 변경
    public void ChangeParts(bool pEquip, UIHelper.PartsCostume pParts, string pID, bool bPlaySound = false, bool pPlayMotion = false, string pMotion = "0")
    {
        NetData.Costume costume = null, setCostume = null;

        if (avatarController == null) return;

        bool bBeforeShow = avatarController.gameObject.activeInHierarchy;

        if (!bBeforeShow)
        {
            avatarController.Show();
        }

        // The sound is not restarted while it is already playing, so rapid changes do not stack
        // it.
        if (bPlaySound && !SoundManager.Instance.IsPlayingSfx(SoundManager.SfxName.shop_clothe))
        {
            SoundManager.Instance.PlaySfx(SoundManager.SfxName.shop_clothe);
        }

        switch (pParts)
        {
            case UIHelper.PartsCostume.d:
                EquipDjBox(pEquip, pID);
                break;

            case UIHelper.PartsCostume.o:
                EquipEffect(pEquip, pID);
                break;

            case UIHelper.PartsCostume.e:
                EquipEmot(pEquip, pID, pPlayMotion);
                break;

            case UIHelper.PartsCostume.m:
                {
                    EquipMotion(pEquip, pID);
                }
                break;
                
            case UIHelper.PartsCostume.c:
                EquipPet(pEquip, pID);
                break;

            default:
                EquipCostume(pEquip, pParts, pID);
                break;
        }

        // Preview motions play only on equip when asked for. For other parts, a set costume that
        // has a motion plays that motion; otherwise the motion is cleared with an empty id.
        if (pEquip && pPlayMotion)
        {
            switch (pParts)
            {
                case UIHelper.PartsCostume.o:
                    avatarController.EquipMotion(4, string.Empty);
                    break;
                case UIHelper.PartsCostume.m:
                    avatarController.MyMotion();
                    break;
                case UIHelper.PartsCostume.v:
                    {
                        if (!string.IsNullOrEmpty(pID))
                        {
                            costume = new NetData.Costume(pID);
                        }

                        avatarController.RideMotion(costume.param.costume_id);
                    }
                    break;
                case UIHelper.PartsCostume.e:
                    avatarController.EquipMotion(5, string.Empty);
                    break;
                default:
                    {
                        if (!string.IsNullOrEmpty(pID))
                        {
                            setCostume = new NetData.Costume(pID);
                        }

                        // The set motion is stored in the motion slot as well as played, so it
                        // shows up in the m slot and in change tracking.
                        EquipMotion(pEquip, setCostume != null && setCostume.hasMotion ? setCostume.param.set_motion_id : string.Empty);

                        avatarController.EquipMotion(setCostume != null && setCostume.hasMotion ? setCostume.param.set_motion_id : string.Empty);
                    }
                    break;
            }
        }
        else
        {
            // Removing the vehicle clears the current motion, which ends the ride pose.
            if (!pEquip && pParts == UIHelper.PartsCostume.v)
            {
                avatarController.EquipMotion(string.Empty);
            }
        }

        if (!bBeforeShow)
        {
            avatarController.Hide();
        }
    }

    /// <summary>
    /// With no id, the part's current inventory costume is used, which is how unequip finds what to
    /// remove. Equipping first takes off every part the new item covers: all parts of its set, or
    /// just the same part.
    /// </summary>
    private void EquipCostume(bool pEquip, UIHelper.PartsCostume pParts, string pID)
    {
        NetData.Costume costume = null;

        if (!string.IsNullOrEmpty(pID))
        {
            costume = new NetData.Costume(pID);
        }
        else
        {
            if (avatarController.avatarBase.costumeInv.ContainsKey(pParts))
            {
                costume = avatarController.avatarBase.costumeInv[pParts];
            }
        }
        // 파츠를 아무것도 보여주지 않는 경우에는 커스툼 적용 불필요
        if (costume == null) return;

        if (costume.param == null) return;

        int setID = costume.param.set_id;

        if (pEquip)
        {
            // 커스툼이 세트인 경우
            if (setID > 0)
            {
                List<AvatarCostumeParam> costumes = NetTable.GetAvatarCostumeParamListSetID(setID);

                List<UIHelper.PartsCostume> listParts = new List<UIHelper.PartsCostume>();

                int i;

                for (i = 0; i < costumes.Count; i++)
                {
                    listParts.Add(costumes[i].parts);
                }

                UIHelper.PartsCostume tempParts = UIHelper.PartsCostume.none;

                for (int j = 0; j < listParts.Count; j++)
                {
                    tempParts = listParts[j];
                    if (avatarController.avatarBase.costumeInv.ContainsKey(tempParts))
                    {
                        // Each occupied set part is removed by recursion. This call has pEquip
                        // false, so the recursion does not go deeper than one level.
                        EquipCostume(false, listParts[j], avatarController.avatarBase.costumeInv[tempParts].ID);
                    }
                }
            }
            else
            {
                if (avatarController.avatarBase.costumeInv.ContainsKey(pParts))
                {
                    EquipCostume(false, pParts, avatarController.avatarBase.costumeInv[pParts].ID);
                }
            }

            avatarController.Equip(costume);
        }
        else
        {
            avatarController.Unequip(costume);
        }

        // For sets, every part of the set gets a new slot image, because equipping or removing one
        // piece affects them all.
        if (setID > 0)
        {
            List<AvatarCostumeParam> costumes = NetTable.GetAvatarCostumeParamListSetID(setID);

            for (int i = 0; i < costumes.Count; i++)
            {
                UpdateItemSlot(costumes[i].parts, true);
            }
        }
        else
        {
                 UpdateItemSlot(pParts, true);
        }
    }

    #endregion

    //펫 착용/탈착
    private void EquipPet(bool pEquip, string pID)
    {
        if (pEquip)
        {
            NetData.Pet petBase = new NetData.Pet(pID);

            if (petBase == null) return;

            avatarController.SetPet(petBase);

            avatarController.ShowPet();
        }
        else
        {
            avatarController.HidePet();
            avatarController.UnsetPet();
        }

        UpdateItemSlot(UIHelper.PartsCostume.c, true);
    }

    // 디제이 박스 착용/탈착
    private void EquipDjBox(bool pEquip, string pID)
    {
        NetData.DJBox box = null;

        if (pEquip)
        {
            box = new NetData.DJBox(pID);

            if (box == null) return;

            avatarController.SetDJBox(box);

            avatarController.ShowDJBox();
        }
        else
        {
            avatarController.HideDJBox();
            avatarController.UnsetDJBox();
        }

        UpdateItemSlot(UIHelper.PartsCostume.d, true);
    }

    //이펙트 착용/탈착
    private void EquipEffect(bool pEquip, string pID)
    {
        if (pEquip)
        {
            NetData.CostumeEffect effect = new NetData.CostumeEffect(pID);

            if (effect == null) return;

            avatarController.UnsetCostumeEffect();
            avatarController.SetConstumeEffect(effect);

            avatarController.NewShowHandTail(0);
        }
        else
        {
            avatarController.HideHandtail();
            avatarController.UnsetCostumeEffect();
        }

        UpdateItemSlot(UIHelper.PartsCostume.o, true);
    }

    // 이모티콘 착용/탈착
    private void EquipEmot(bool pEquip, string pID, bool pShowBubble)
    {
        EmoticonParam param = null;

        if (pEquip)
        {
            param = NetTable.GetEmoticonParamKey(pID);

            if (param == null) return;

            // For the emoticon and the motion, only the costume string is changed; no separate
            // equip call on the controller is made here. Unknown ids are ignored before anything
            // changes.
            avatarController.avatarBase.costume.e = pID;

            if (props != null)
            {
                if (pShowBubble)
                {
                    // The bubble shows the emoticon's value for 4 seconds, and only when props
                    // exists and the caller asked for it.
                    props.ShowEmoticonBubble(avatarController, param.value, 4.0f);                    
                }
            }
        }
        else
        {
            // Fashionista mode clears the emoticon. Other modes restore the pre-store emoticon for
            // whichever avatar is shown.
            avatarController.avatarBase.costume.e = bFashionista ? string.Empty : bMyAvatar ? beforeEmot : beforeEmot_Other;
            SendUnequipCallback(UIHelper.PartsCostume.e);
        }

        // Emoticon and motion slots are refreshed without click handlers. RefreshAllItemSlot also
        // never allows clicks on them.
        UpdateItemSlot(UIHelper.PartsCostume.e,false);
    }

    // 동작 착용/탈착
    private void EquipMotion(bool pEquip, string pID)
    {

        if (pEquip)
        {
            MotionParam param = NetTable.GetMotionParam(pID);
            if (param == null) return;

            avatarController.avatarBase.costume.m = pID;
        }
        else
        {
            avatarController.avatarBase.costume.m = bMyAvatar ? beforeMotion : beforeMotion_Other;
            SendUnequipCallback(UIHelper.PartsCostume.m);
        }

        UpdateItemSlot(UIHelper.PartsCostume.m, false);
    }

    protected override void ResetAllSlot()
    {
        for (int i = 0; i < SlotTexture.Length; i++)
        {
            SlotTexture[i].sprite = null;
            SlotTexture[i].gameObject.SetActive(false);
            objNotOwn[i].SetActive(false);
            SlotBox[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Order matters here. Slots are reset before refreshing, because UpdateItemSlot only turns on
    /// the slots that belong to the current mode.
    /// </summary>
    protected override void BuildElementParts(BaseAvatarWindow.Mode mode, UIHelper.PartsCostume parts)
    {
        showingMode = mode;

        ResetAllSlot();

        RefreshAllItemSlot(true);

        // Gestures are blocked only in DJ-box mode, where the avatar is turned 180 degrees about
        // Y.
        gesture.SetPrevent(showingMode == Mode.DJBox);

        if (showingMode != Mode.DJBox && rotBeforeDJBox.HasValue)
        {
            avatarController.transform.localRotation = rotBeforeDJBox.Value;
            rotBeforeDJBox = null;
        }

        switch (showingMode)
        {
            case Mode.Costume:
                avatarController.HideHandtail();

                if (parts == UIHelper.PartsCostume.v)
                {
                    avatarController.ShowVehicle();
                }
                else
                {
                    avatarController.HideVehicle();
                }

                HideDjBox();
                break;
            case Mode.Etc:
                avatarController.ShowHandtail();
                avatarController.HideVehicle();
                HideDjBox();
                break;
            case Mode.Ride:
                avatarController.HideHandtail();
                avatarController.ShowVehicle();
                HideDjBox();
                break;
            case Mode.DJBox:
                // The rotation before DJ-box mode is kept and restored when another mode is
                // built.
                if (!rotBeforeDJBox.HasValue) rotBeforeDJBox = avatarController.transform.localRotation;
                avatarController.transform.localRotation = Quaternion.AngleAxis(180f, new Vector3(0f, 1f, 0f));

                avatarController.HideHandtail();
                avatarController.HideVehicle();
                ShowDJBox();
                break;
        }
    }

    //라이딩 리폼모드에서 사용하는 파츠리스트 세팅
    public void BuildElementReformRiding(bool pIsInit = false)
    {
        showingMode = Mode.Ride;

        ResetAllSlot();

        // With pIsInit true, the ride slot is drawn empty whatever is equipped.
        RefreshAllItemSlot(true, pIsInit);

        gesture.SetPrevent(false);

        avatarController.HideHandtail();
        avatarController.HideVehicle();
        HideDjBox();
    }

    /// <summary>
    /// Slot index i maps to a part: below t it is part i, and from t on it is part i + 1, so t
    /// never gets a slot. Emoticon and motion slots are never clickable.
    /// </summary>
    protected override void RefreshAllItemSlot(bool pAllowClick, bool pEmptySlot = false)
    {
        for(int i = 0; i < SlotBox.Length; i++)
        {
            UIHelper.PartsCostume tempParts = (UIHelper.PartsCostume)i;

            if (tempParts >= UIHelper.PartsCostume.t) tempParts = (UIHelper.PartsCostume)i + 1;

            pAllowClick = tempParts != UIHelper.PartsCostume.m && tempParts != UIHelper.PartsCostume.e;

            UpdateItemSlot(tempParts, pAllowClick, pEmptySlot);
        }
    }

    /// <summary>
    /// The first checks skip parts that have no slot in the current mode. Ride mode updates only v,
    /// DJ-box mode only d, Costume mode parts below d and Etc mode parts above d.
    /// </summary>
    protected override void UpdateItemSlot(UIHelper.PartsCostume pParts, bool pAllowClick, bool pEmptySlot = false)
    {
        if (showingMode == Mode.DJBox && pParts != UIHelper.PartsCostume.d) return;

        if (showingMode == Mode.Costume && pParts >= UIHelper.PartsCostume.d) return;

        if (showingMode == Mode.Etc && pParts <= UIHelper.PartsCostume.d) return;

        if (showingMode != Mode.Ride && pParts == UIHelper.PartsCostume.v) return;

        if (showingMode == Mode.Ride && pParts != UIHelper.PartsCostume.v) return; //라이딩 모드에서는 라이딩 슬롯만 업데이트

        // Part values above 4 sit one slot lower, for example part 6 uses slot 5. This undoes the
        // skip in RefreshAllItemSlot.
        int _idx = (int)pParts;

        if (_idx > 4) _idx--;

        string id = string.Empty;

        if (!pEmptySlot)
        {
            id = GetSlotThumb(bMyAvatar, pParts);
        }

        bool isHave = !string.IsNullOrEmpty(id);

        SlotBox[_idx].gameObject.SetActive(true);

        objNotOwn[_idx].SetActive(false);

        SlotBox[_idx].sprite = sprNotOwn;

        SlotTexture[_idx].gameObject.SetActive(isHave);

        // Empty-slot markers exist only for parts up to t and for v. The v marker is two entries
        // below its slot index.
        if (pParts <= UIHelper.PartsCostume.t)
        {
            objEmptySlot[_idx].SetActive(!isHave);
        }
        else if (pParts == UIHelper.PartsCostume.v)
        {
            objEmptySlot[_idx - 2].SetActive(!isHave);
        }

        if (isHave)
        {
            bool isEquipItem = true;

            string equipItemID = GetSlotItemID(bMyAvatar, pParts.ToString());

            // Ownership is checked against the inventory, so a previewed item that is not owned
            // gets the not-owned frame.
            bool isQuipItem = IsOwnedItem(pParts, equipItemID);

            bool isBrandOwned = false;

            BaseCostumeParam costumeParam = null;

            if (!string.IsNullOrEmpty(equipItemID))
            {
                switch (pParts)
                {
                    case UIHelper.PartsCostume.c:
                        costumeParam = NetTable.GetPetParam(equipItemID);
                        break;
                    case UIHelper.PartsCostume.d:
                        costumeParam = NetTable.djboxListDictionary.ContainsKey(equipItemID) ? NetTable.djboxListDictionary[equipItemID] : null;
                        break;
                    case UIHelper.PartsCostume.e:
                        costumeParam = NetTable.GetEmoticonParamKey(equipItemID);
                        break;
                    case UIHelper.PartsCostume.m:
                        costumeParam = NetTable.GetMotionParam(equipItemID);
                        break;
                    default:
                        NetData.Costume costume = new NetData.Costume(equipItemID);

                        if (costume.param.isSet)
                        {
                            int top_cos_ID = ShopHelper.GetSetItemTopParts(costume.param.set_id);

                            // In a set, only the slot whose index equals the set's top part shows
                            // the icon. The other set slots keep the frame but hide the texture.
                            isEquipItem = _idx == top_cos_ID;

                            // For a set, the brand check and the icon use a set param picked
                            // through GetAvatarCostumeParamSetIDAndNotEqualsView with a view other than NotViewSet, not
                            // the clicked piece.
                            costumeParam = NetTable.GetAvatarCostumeParamSetIDAndNotEqualsView(costume.param.set_id, (int)ShopHelper.ViewType.NotViewSet);
                        }
                        else
                        {
                            costumeParam = costume.param;
                        }

                        costume = null;
                        break;
                }

                isBrandOwned = costumeParam != null && ShopHelper.IsBrandProduct(costumeParam.view);
            }

            // 무료이거나 구매하여 등록했을 경우에는 이미지
            SlotBox[_idx].sprite = isBrandOwned ? isQuipItem ? sprBrandOwn : sprBrandNotOwn :
                                                  isQuipItem ? sprOwn : sprNotOwn;

            objNotOwn[_idx].SetActive(!isQuipItem && !string.IsNullOrEmpty(equipItemID) && bMyAvatar);

            SlotTexture[_idx].gameObject.SetActive(isEquipItem);

            if (isEquipItem)
            {
				SlotTexture[_idx].sprite = ResourceManager.LoadSpriteICO(costumeParam.iconPath);

                if (imgRidingGrade != null)
                {
                    imgRidingGrade.gameObject.SetActive(false);

                    if (pParts == UIHelper.PartsCostume.v && sprGrade != null)
                    {
                        imgRidingGrade.sprite = sprGrade[GetVehicleGrade(costumeParam)];

                        imgRidingGrade.gameObject.SetActive(true);
                    }
                }
            }
        }

        Button button = SlotBox[_idx].GetComponent<Button>();

        button.enabled = isHave && pAllowClick;

        // Listeners are cleared on each refresh, so repeated updates never stack clicks. The
        // closure keeps pParts for this slot.
        button.onClick.RemoveAllListeners();

        if (pAllowClick)
        {
            button.onClick.AddListener(() => 
            {
                OnSelectCostumeListenner(pParts);

            });
        }
    }

    //라이딩 그레이드 가져오기
    private int GetVehicleGrade(BaseCostumeParam pParam)
    {
        List<RidingGradeParam> ridingGradeList;
        RidingGradeParam param = NetTable.GetRidingGradeParam(pParam.ID);

        ridingGradeList = NetTable.GetRidingGradeParamListType(param.set_type);

        // Grades of the same set_type are sorted ordinally by key, and the position of this
        // vehicle's param in that order is the index into sprGrade. For example, keys
        // "r1","r3","r2" sort to r1,r2,r3, so r3 gets index 2.
        ridingGradeList.Sort(delegate (RidingGradeParam x, RidingGradeParam y)
        {
            return string.Compare(x.key, y.key, System.StringComparison.Ordinal);
        });

        return ridingGradeList.IndexOf(param);
    }

    //썸네일리스트가져오기
    private string GetSlotThumb(bool pIsMe, UIHelper.PartsCostume pParts)
    {
        AvatarBase avatarBase = pIsMe ? ownBaseAvatar : otherGenderAvatar;

        string id = string.Empty;

        switch (pParts)
        {
            case UIHelper.PartsCostume.w:
            case UIHelper.PartsCostume.x:
            case UIHelper.PartsCostume.y:
            case UIHelper.PartsCostume.z:
            case UIHelper.PartsCostume.f:
            case UIHelper.PartsCostume.a:
            case UIHelper.PartsCostume.b:
            case UIHelper.PartsCostume.v:
                {
                    if (avatarBase.costumeInv.ContainsKey(pParts))
                    {
                        id = avatarBase.costumeInv[pParts].THUMB;
                    }
                }
                break;

            case UIHelper.PartsCostume.c:
                id = avatarBase.petBase != null ? avatarBase.petBase.THUMB : string.Empty;
                break;
                
            case UIHelper.PartsCostume.d:
                id = avatarBase.djboxBase != null ? avatarBase.djboxBase.THUMB : string.Empty;
                break;

            case UIHelper.PartsCostume.o:
                id = avatarBase.GetCostumeEffectTHUMB;

                break;

            case UIHelper.PartsCostume.e:
                string tempEmot = avatarBase.costume.e;

                EmoticonParam emot = !string.IsNullOrEmpty(tempEmot) ? NetTable.GetEmoticonParamKey(tempEmot) : null;

                if (emot != null)
                {
                    id = emot.value;
                }
                break;

            case UIHelper.PartsCostume.m:
                string tempMotion = avatarBase.costume.m;

                MotionParam motion = !string.IsNullOrEmpty(tempMotion) ? NetTable.GetMotionParam(tempMotion) : null;

                if (motion != null)
                {
                    id = motion.motion_key;
                }
                break;
        }

        return id;
    }

    /// <summary>
    /// Returns the equipped id for a part name. The names s, n, h, r and t return a "|"-joined list
    /// of every equipped id instead of a single one.
    /// </summary>
    public string GetSlotItemID(bool pIsMe, string pParts)
    {
        ShopHelper.StoreSubTab tempParts = ShopHelper.GetStoreSubTabFromString(pParts);

        AvatarBase avatarBase = pIsMe ? ownBaseAvatar : otherGenderAvatar;

        string tempID = string.Empty;

        switch (tempParts)
        {
            case ShopHelper.StoreSubTab.w:
            case ShopHelper.StoreSubTab.x:
            case ShopHelper.StoreSubTab.y:
            case ShopHelper.StoreSubTab.z:
            case ShopHelper.StoreSubTab.f:
            case ShopHelper.StoreSubTab.a:
            case ShopHelper.StoreSubTab.b:
            case ShopHelper.StoreSubTab.v:
                UIHelper.PartsCostume _parts = UIHelper.GetCostumePartFromString(pParts);
                if (avatarBase.costumeInv.ContainsKey(_parts))
                {
                    tempID = avatarBase.costumeInv[_parts].ID;
                }
                break;

            case ShopHelper.StoreSubTab.c:
                tempID = avatarBase.petBase != null ? avatarBase.petBase.ID : string.Empty;
                break;

            case ShopHelper.StoreSubTab.d:
                tempID = avatarBase.djboxBase != null ? avatarBase.djboxBase.ID : string.Empty;
                break;

            case ShopHelper.StoreSubTab.o:
                tempID = avatarBase.GetCostumeEffectID;
                break;

            case ShopHelper.StoreSubTab.e:
                tempID = avatarBase.costume.e;
                break;

            case ShopHelper.StoreSubTab.m:
                tempID = avatarBase.costume.m;
                break;

            case ShopHelper.StoreSubTab.s:
            case ShopHelper.StoreSubTab.n:
            case ShopHelper.StoreSubTab.h:
            case ShopHelper.StoreSubTab.r:
            case ShopHelper.StoreSubTab.t:
                tempID = GetAllSlotItemID(avatarBase);
                break;
        }

        return tempID;
    }

    /// <summary>
    /// Lists every equipped id. The fashion list leaves out the vehicle, the effect and the
    /// emoticon. Empty and null ids are removed at the end.
    /// </summary>
    public List<string> GetSlotItemIDList(bool pIsMe, bool pIsFahionList = false)
    {
        List<string> itemIDList = new List<string>();

        AvatarBase avatarBase = pIsMe ? ownBaseAvatar : otherGenderAvatar;

        List<AvatarCostumeInv.InvCostumeItem> costumeList = avatarBase.costumeInv.list;

        for(int i = 0; i < costumeList.Count; i++)
        {
            if (costumeList[i] != null && costumeList[i].value != null)
            {
                if (!(costumeList[i].key == UIHelper.PartsCostume.v && pIsFahionList == true))
                    itemIDList.Add(costumeList[i].value.ID);
            }
        }

        if (avatarBase.petBase != null)
            itemIDList.Add(avatarBase.petBase.ID);

        if (avatarBase.djboxBase != null)
            itemIDList.Add(avatarBase.djboxBase.ID);

        if (pIsFahionList == false && avatarBase.costumeEffectBase != null)
            itemIDList.Add(avatarBase.costumeEffectBase.ID);

        if (pIsFahionList == false)
            itemIDList.Add(avatarBase.costume.e);
        
        itemIDList.Add(avatarBase.costume.m);

        itemIDList.RemoveAll(string.IsNullOrEmpty);

        return itemIDList;
    }

    /// <summary>
    /// Every id is followed by "|", and empty emoticon or motion values still add a bare "|". For
    /// example, ids A and B with no emoticon give "A|B||m1|" for motion m1.
    /// </summary>
    private string GetAllSlotItemID(AvatarBase pAvatarBase)
    {
        List<AvatarCostumeInv.InvCostumeItem> costumeList = pAvatarBase.costumeInv.list;

        string tempFormat = "{0}|";

        StringBuilder stb = new StringBuilder();

        for (int i = 0; i < costumeList.Count; i++)
        {
            if (costumeList[i] != null && costumeList[i].value != null)
            {
                stb.AppendFormat(tempFormat, costumeList[i].value.ID);
            }
        }

        if (pAvatarBase.petBase != null)
            stb.AppendFormat(tempFormat, pAvatarBase.petBase.ID);

        if (pAvatarBase.djboxBase != null)
            stb.AppendFormat(tempFormat, pAvatarBase.djboxBase.ID);

        if (pAvatarBase.costumeEffectBase != null)
            stb.AppendFormat(tempFormat, pAvatarBase.costumeEffectBase.ID);

        stb.AppendFormat(tempFormat, pAvatarBase.costume.e);
        stb.AppendFormat(tempFormat, pAvatarBase.costume.m);

        return stb.ToString();
    }

	// 펫 표시(마이룸에서 사용)
	public void ShowPet()
	{
		AvatarBase avatarBase = bMyAvatar ? ownBaseAvatar : otherGenderAvatar;

		// 펫 없으면 무시
		if (avatarBase.petBase == null) return;

		avatarController.SetPet(avatarBase.petBase);

		avatarController.ShowPet();
	}

	// 펫 가리기
	public void HidePet()
	{
		AvatarBase avatarBase = bMyAvatar ? ownBaseAvatar : otherGenderAvatar;

		// 펫 없으면 무시
		if (avatarBase.petBase == null) return;

		avatarController.HidePet();
	}

	// DJ box 표시(마이룸에서 사용)
	public void ShowDJBox()
	{
		AvatarBase avatarBase = bMyAvatar ? ownBaseAvatar : otherGenderAvatar;

		// DJ box 없으면 무시
		if (avatarBase.djboxBase == null) return;

		avatarController.SetDJBox(avatarBase.djboxBase);
		avatarController.ShowDJBox();
	}

	// DJ box 가리기
	public void HideDjBox()
	{
		AvatarBase avatarBase = bMyAvatar ? ownBaseAvatar : otherGenderAvatar;

		// DJ box 없으면 무시
		if (avatarBase.djboxBase == null) return;

		avatarController.HideDJBox();
	}

	// 탈것 보이기
	public void ShowVehicle()
	{
		AvatarBase avatarBase = bMyAvatar ? ownBaseAvatar : otherGenderAvatar;

        //탈것 미착용중이면 패스
        if (string.IsNullOrEmpty(avatarBase.costume.v)) return;

        HideDjBox();
        
        avatarController.ShowVehicle();
    }

	// 탈것 숨기기
	public void HideVehicle()
	{
		AvatarBase avatarBase = bMyAvatar ? ownBaseAvatar : otherGenderAvatar;

		//탈것 미착용중이면 패스
		if (string.IsNullOrEmpty(avatarBase.costume.v)) return;

		avatarController.HideVehicle();
	}

    //보유중인 아이템인지 체크
    private bool IsOwnedItem(UIHelper.PartsCostume pParts, string pID)
    {

        switch (pParts)
        {
            case UIHelper.PartsCostume.c:
                return NetManager.invenCostume.GetPetsID(pID) != null;

            case UIHelper.PartsCostume.d:
                return NetManager.invenCostume.GetDjBoxesID(pID) != null;

            case UIHelper.PartsCostume.o:
                return NetManager.invenCostume.GetCostumeEffectsID(pID) != null;

            case UIHelper.PartsCostume.e:
                return NetManager.invenCostume.GetEmoticonID(pID) != null;

            case UIHelper.PartsCostume.m:
                return NetManager.invenCostume.GetMotionID(pID) != null;

            default:
                return NetManager.invenCostume.GetCostumesID(pID) != null;
        }
    }

    //장착한 아이템 리스트 반환
    public List<string> GetEquipItemList(bool pIncludeAll)
    {
        List<string> temp = new List<string>();

        // The loop covers part values 0 to 12 except t. Parts below c always take a place, empty
        // when unequipped. Parts from c on are added only when pIncludeAll is set.
        for (int i = 0; i <= 12; i++)
        {
            UIHelper.PartsCostume _parts = (UIHelper.PartsCostume)i;

            if (_parts == UIHelper.PartsCostume.t) continue;

            if (_parts <UIHelper.PartsCostume.c)
            {
                temp.Add(!ownBaseAvatar.costumeInv.ContainsKey(_parts) ? string.Empty : ownBaseAvatar.costumeInv[_parts].ID);
            }
            else
            { 
                
                if (pIncludeAll && _parts == UIHelper.PartsCostume.c)
                {
                    temp.Add(ownBaseAvatar.petBase == null ? string.Empty : ownBaseAvatar.petBase.ID);
                }
                else if (pIncludeAll && _parts == UIHelper.PartsCostume.d)
                {
                    temp.Add(ownBaseAvatar.djboxBase == null ? string.Empty : ownBaseAvatar.djboxBase.ID);
                }
                else if (pIncludeAll && _parts == UIHelper.PartsCostume.o)
                {
                    temp.Add(ownBaseAvatar.GetCostumeEffectID);
                }
                else if (pIncludeAll && _parts == UIHelper.PartsCostume.e)
                {
                    temp.Add(ownBaseAvatar.costume.e);
                }
                else if (pIncludeAll && _parts == UIHelper.PartsCostume.m)
                {
                    temp.Add(ownBaseAvatar.costume.m);
                }
                else if (pIncludeAll && _parts == UIHelper.PartsCostume.v) //라이딩
                {
                    temp.Add(!ownBaseAvatar.costumeInv.ContainsKey(_parts) ? string.Empty : ownBaseAvatar.costumeInv[_parts].ID);
                }
                    
            }
        }

        return temp;
    }

    /*리포머_아바타시타일링 키 작업*/
    #region 

    // 캐쉬로 교체 본 앱 착용아이템으로 변경
    public void ResetCosutme()
    {
        UIHelper.PartsCostume[] partList = new UIHelper.PartsCostume[]
        {UIHelper.PartsCostume.w,
         UIHelper.PartsCostume.x,
         UIHelper.PartsCostume.y,
         UIHelper.PartsCostume.z,
         UIHelper.PartsCostume.f,
         UIHelper.PartsCostume.a,
         UIHelper.PartsCostume.b,
         UIHelper.PartsCostume.c,
         UIHelper.PartsCostume.d,
         UIHelper.PartsCostume.o,
         UIHelper.PartsCostume.e,
         UIHelper.PartsCostume.m,
         UIHelper.PartsCostume.v
        };

        // 아바타 펫 변경시 탭이 변경되기 때문이 변경된 탭에서 껐는데 다시 변경한 탭때문에 되돌리지 못했을 경우 작동
        if (!IsChangeCostume())
        {
            return;
        }

        for (int i = 0; i < partList.Length; i++)
        {
            UndoChangeParts(avatarController.avatarBase, partList[i]);
        }

        SetMode(showingMode, UIHelper.PartsCostume.w);
    }

    // 특정 파츠를 본 앱 착용 아이템으로 돌림
    private void UndoChangeParts(AvatarBase pAvatarBase, UIHelper.PartsCostume pParts)
    {
        string id = string.Empty;

        bool bToggleOn;
        bool Playmotion = false;

        switch (pParts)
        {
            case UIHelper.PartsCostume.a:
                id = pAvatarBase.costume.a;
                break;

            case UIHelper.PartsCostume.b:
                id = pAvatarBase.costume.b;
                break;

            case UIHelper.PartsCostume.c:
                id = pAvatarBase.costume.c;
                break;
                
            case UIHelper.PartsCostume.d:
                id = pAvatarBase.costume.d;
                break;

            case UIHelper.PartsCostume.o:
                id = pAvatarBase.costume.o;
                break;

            case UIHelper.PartsCostume.e:
                id = bMyAvatar ? beforeEmot : beforeEmot_Other;
                break;

            case UIHelper.PartsCostume.m:
                id = bMyAvatar ? beforeMotion : beforeMotion_Other;
                break;

            case UIHelper.PartsCostume.v:
                id = pAvatarBase.costume.v;
                break;

            // 머리
            case UIHelper.PartsCostume.w:
                id = pAvatarBase.costume.w;
                break;

            // 눈
            case UIHelper.PartsCostume.x:
                id = pAvatarBase.costume.x;
                break;

            // 얼굴
            case UIHelper.PartsCostume.y:
                id = pAvatarBase.costume.y;
                break;

            // 악세사리
            case UIHelper.PartsCostume.z:
                id = pAvatarBase.costume.z;
                break;

            // 상의
            case UIHelper.PartsCostume.f:
                id = pAvatarBase.costume.f;
                break;
        }

        bToggleOn = !string.IsNullOrEmpty(id);

        if (pParts != UIHelper.PartsCostume.e)
        {
            ChangeParts(bToggleOn, pParts, id);
        }
        else
        {
            // The emoticon bubble plays only when the restored emoticon differs from the one now
            // shown.
            if (id.Equals(GetSlotItemID(bMyAvatar, UIHelper.PartsCostume.e.ToString())))
            {
                Playmotion = false;
            }
            else
            {
                Playmotion = true;
            }

            ChangeParts(bToggleOn, pParts, id, false, Playmotion);
        }
    }

    //바꿔야 할 파츠 리스트와 벗어줘야 할 파츠 리스트를 반환
    public void CalcChangedList(ref List<string> putonIDList, ref List<string> putoffPartsList)
    {
        string[] partList = new string[] { UIHelper.PartsCostume.w.ToString(),
                                           UIHelper.PartsCostume.x.ToString(),
                                           UIHelper.PartsCostume.y.ToString(),
                                           UIHelper.PartsCostume.z.ToString(),
                                           UIHelper.PartsCostume.f.ToString(),
                                           UIHelper.PartsCostume.a.ToString(),
                                           UIHelper.PartsCostume.b.ToString(),
                                           UIHelper.PartsCostume.c.ToString(),
                                           UIHelper.PartsCostume.d.ToString(),
                                           UIHelper.PartsCostume.o.ToString(),
                                           UIHelper.PartsCostume.e.ToString(),
                                           UIHelper.PartsCostume.m.ToString(),
                                           UIHelper.PartsCostume.v.ToString()
                                         };

        string[] ownPartsIDList = new string[] {
            ownBaseAvatar.costume.w,
            ownBaseAvatar.costume.x,
            ownBaseAvatar.costume.y,
            ownBaseAvatar.costume.z,
            ownBaseAvatar.costume.f,
            ownBaseAvatar.costume.a,
            ownBaseAvatar.costume.b,
            ownBaseAvatar.costume.c,
            ownBaseAvatar.costume.d,
            ownBaseAvatar.costume.o,
            beforeEmot,
            beforeMotion,
            ownBaseAvatar.costume.v
        };

        for (int i = 0; i < partList.Length; i++)
        {
            string _id = GetSlotItemID(true, partList[i]);

  
            // Equals is called on the saved value, so a null saved id for any part would throw
            // here.
            if (ownPartsIDList[i].Equals(_id)) continue;

            if(string.IsNullOrEmpty(_id))
            {
                putoffPartsList.Add(partList[i].ToString());
            }
            else
            {
                putonIDList.Add(_id);
            }
       
        }

    }

    // 본 앱 착용 아이템과 달라진 파츠가 있는지 체크
    public bool IsChangeCostume()
    {
        string[] partList = new string[] {
            UIHelper.PartsCostume.w.ToString(),
            UIHelper.PartsCostume.x.ToString(),
            UIHelper.PartsCostume.y.ToString(),
            UIHelper.PartsCostume.z.ToString(),
            UIHelper.PartsCostume.f.ToString(),
            UIHelper.PartsCostume.a.ToString(),
            UIHelper.PartsCostume.b.ToString(),
            UIHelper.PartsCostume.c.ToString(),
            UIHelper.PartsCostume.d.ToString(),
            UIHelper.PartsCostume.o.ToString(),
            UIHelper.PartsCostume.e.ToString(),
            UIHelper.PartsCostume.m.ToString(),
            UIHelper.PartsCostume.v.ToString()
        };

        string[] ownPartsIDList = new string[] {
            ownBaseAvatar.costume.w,
            ownBaseAvatar.costume.x,
            ownBaseAvatar.costume.y,
            ownBaseAvatar.costume.z,
            ownBaseAvatar.costume.f,
            ownBaseAvatar.costume.a,
            ownBaseAvatar.costume.b,
            ownBaseAvatar.costume.c,
            ownBaseAvatar.costume.d,
            ownBaseAvatar.costume.o,
            beforeEmot,
            beforeMotion,
            ownBaseAvatar.costume.v
        };

        for (int i = 0; i < partList.Length; i++)
        {
            string _id = GetSlotItemID(true, partList[i]);

            if (!ownPartsIDList[i].Equals(_id)) return true;
        }

        return false;
    }

    // 캐쉬로 교체본에서 본 앱에 등록되지 않은 파츠를 제거함
    public void RemoveNotOwnParts()
    {
        UIHelper.PartsCostume[] partList = new UIHelper.PartsCostume[]
        {UIHelper.PartsCostume.w,
         UIHelper.PartsCostume.x,
         UIHelper.PartsCostume.y,
         UIHelper.PartsCostume.z,
         UIHelper.PartsCostume.f,
         UIHelper.PartsCostume.a,
         UIHelper.PartsCostume.b,
         UIHelper.PartsCostume.c,
         UIHelper.PartsCostume.d,
    	 UIHelper.PartsCostume.o,
         UIHelper.PartsCostume.e,
         UIHelper.PartsCostume.m,
         UIHelper.PartsCostume.v
        };

        for (int i = 0; i < partList.Length; i++)
        {
            string _id = GetSlotItemID(true, partList[i].ToString());

            if (string.IsNullOrEmpty(_id) || IsOwnedItem(partList[i], _id)) continue;

            UndoChangeParts(ownBaseAvatar, partList[i]);
        }
    }

    //본앱 데이터로 아바타 정보 초기화
    public void UpdateAvatar()
    {
        // Reloads the baseline from server user data, for example after the changes were saved.
        ownBaseAvatar = new AvatarBase(NetManager.user);
    }

    #endregion
    /*리포머_아바타시타일링 키 작업*/

    //아바타 초기화 여부 체크
    public bool IsInit()
    {
        return bInitAvatar;
    }
}
