/*
 * Shows a preview avatar, either the user's own or an NPC of the other gender, with seven costume
 * slots beneath it. OnEnable builds both avatar bases. SetAvatar picks one and rebuilds the avatar
 * controller. The controller starts out of position, and OnWaitAndShow moves it into the window
 * after a short wait, with gestures blocked until then. Slot visuals are rebuilt from the
 * displayed avatar's costumes, and each costume is checked against the player's costume inventory.
 * Slot touches report the part and param from the user's own avatar to the callback set by
 * SetTouchSlotListener.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 아바타 꾸며보기(미리보기) 형식 코디
/// </summary>
public class ExtendAvatarCoordi : BaseAvatarWindow
{
    /// <summary>
    /// NPC param keys, one per gender. OnEnable loads the one opposite to the user's gender.
    /// </summary>
    private readonly string maleNpc = "avatar/50107_h180001103";
    private readonly string femaleNpc = "avatar/40107_h180001103";


    /// <summary>
    /// Built in OnEnable from the NPC param that was chosen there.
    /// </summary>
    private GameLib.AvatarBase otherGenderAvatar;

    private PopMyCoordi.OnTouchSlotCallback onTouchSlotCallback;

    public Sprite sprOwn;
    public Sprite sprNotOwn;
    public Sprite sprBrandOwn;
    public Sprite sprBrandNotOwn;

    public Image[] SlotBox;
    public Image[] SlotTexture;
    public GameObject[] objNotOwn;
    public GameObject[] objEmptySlot;
    public GameObject[] objChange;
    public GameObject slotParent;

    /// <summary>
    /// Set by SetAvatar and UpdateSlots. RefreshAllItemSlot reads it for the objChange markers, but
    /// takes the click listener switch from its own parameter.
    /// </summary>
    private bool allowTouch = false;

    public void SetTouchSlotListener(PopMyCoordi.OnTouchSlotCallback pCallback)
    {
        onTouchSlotCallback = pCallback;
    }

    protected override void OnEnable()
    {
        GameLib.NPCParam other;
        // Only a gender string equal to "f" loads the male NPC. Any other value, including an
        // unexpected one, loads the female NPC.
        if (GameLib.NetManager.user.GetGender() == GameLib.UIHelper.Gender.f.ToString())
            other = GameLib.NetTable.GetNPCParam(maleNpc);
        else
            other = GameLib.NetTable.GetNPCParam(femaleNpc);

        /// MyAvatar
        ownBaseAvatar = new GameLib.AvatarBase(GameLib.NetManager.user);

        /// DifferenceAvatar
        otherGenderAvatar = new GameLib.AvatarBase(other);
    }

    /// <summary>
    /// 아바타 셋팅.
    /// </summary>
    /// <param name="bMyGender">true: 나의 성별 아바타, false: 다른 성별 아바타.</param>
    public void SetAvatar(bool bMyGender, bool pAllowTouch)
    {
        allowTouch = pAllowTouch;

        // Relies on OnEnable having run first, since both avatar bases are created only there.
        SetAvatarObject(bMyGender ? ownBaseAvatar : otherGenderAvatar);
    }

    protected override void SetAvatarObject(GameLib.AvatarBase baseAvatar)
    {
        // Gesture input stays blocked until OnWaitAndShow has placed the avatar and turns it back
        // on.
        SetPreventGesture(true);

        if (avatarController != null)
        {
            // Destroyed immediately rather than at frame end, so the old and new avatars never
            // exist together.
            DestroyImmediate(avatarController.gameObject);
            avatarController = null;
        }
        avatarController = GameLib.AvatarFactory.CreateAvatar(baseAvatar, true);
        // Parked at y 1000 until OnWaitAndShow reparents and repositions it.
        avatarController.transform.localPosition = new Vector3(0, 1000, 0);
        gesture.avatar = avatarController;

        avatarController.Show();
        avatarController.HideVehicle();
        StartCoroutine(OnWaitAndShow());

        slotParent.SetActive(true);
    }

    protected override IEnumerator OnWaitAndShow()
    {
        // If the controller is gone, this exits early and gestures stay blocked.
        if (avatarController == null)
            yield break;

        yield return WaitSecond.Get(0.3f);

        // After 0.3 seconds, the avatar is moved under this window and given its UI position.
        avatarController.transform.parent = this.transform;
        avatarController.transform.localPosition = new Vector3(-193f, -227f, 1f);
        avatarController.SetUIDefaultAvatarTransform();
        avatarController.Show();

        avatarController.JumpDownAndMyMotion(true);

        SetPreventGesture(false);
    }

    protected override void BuildElementParts(BaseAvatarWindow.Mode mode, GameLib.UIHelper.PartsCostume parts)
    {
        // Stores the mode and rebuilds every slot, using the touch setting stored by SetAvatar or
        // UpdateSlots.
        showingMode = mode;

        ResetAllSlot();
        RefreshAllItemSlot(allowTouch);
    }

    protected override void ResetAllSlot()
    {
        // The loop length comes from SlotTexture, so objNotOwn and SlotBox need at least as many
        // entries. objEmptySlot and objChange are not cleared here.
        for (int i = 0; i < SlotTexture.Length; i++)
        {
            SlotTexture[i].sprite = null;
            SlotTexture[i].gameObject.SetActive(false);
            objNotOwn[i].SetActive(false);
            SlotBox[i].gameObject.SetActive(false);
        }
    }

    protected override void RefreshAllItemSlot(bool allowClick, bool pEmptySlot = false)
    {
        // Exactly seven slots, and each index is mapped to a part through AVATAR_PARTS.GetParts.
        // Copying captureIdx into idx gives each click lambda its own index.
        for (int captureIdx = 0; captureIdx < 7; ++captureIdx)
        {
            int idx = captureIdx;
            bool hasCostume = avatarController.avatarBase.costumeInv.ContainsKey(GameLib.AVATAR_PARTS.GetParts(idx));
            SlotBox[idx].gameObject.SetActive(true);
            SlotBox[idx].sprite = sprNotOwn;
            // Clears old listeners so repeated refreshes do not stack handlers on one button.
            SlotBox[idx].GetComponent<Button>().onClick.RemoveAllListeners();

            objEmptySlot[idx].SetActive(!hasCostume);
            objChange[idx].SetActive(allowTouch);

            if (allowClick == true)
                SlotBox[idx].GetComponent<Button>().onClick.AddListener(() => OnTouchSlot(idx));

            if (hasCostume == true)
            {
                GameLib.NetData.Costume costume = avatarController.avatarBase.costumeInv[GameLib.AVATAR_PARTS.GetParts(idx)];
                bool bInvenHas = GameLib.NetManager.invenCostume.GetCostumesID(costume.param.costume_id) != null;

                bool isBrand = false;
                // For a view 6 costume, brand status comes from another param in the same set
                // whose view is not 6. If no such param exists, the costume counts as not brand.
                if (costume.param.view == 6)
                {
                    var normalView = GameLib.NetTable.GetAvatarCostumeParamSetIDAndNotEqualsView(costume.param.set_id, 6);
                    isBrand = normalView != null && GameLib.ShopHelper.IsBrandProduct(normalView.view);
                }
                else
                    isBrand = GameLib.ShopHelper.IsBrandProduct(costume.param.view);

                // Example: a non-brand costume missing from the player's inventory gets sprNotOwn
                // and shows objNotOwn, while an owned brand costume gets sprBrandOwn.
                SlotBox[idx].sprite = isBrand ? (bInvenHas ? sprBrandOwn : sprBrandNotOwn) : (bInvenHas ? sprOwn : sprNotOwn);
                objNotOwn[idx].SetActive(!bInvenHas);

                // A single item always shows its icon. A set item shows its icon only in the slot
                // whose index equals the set's top part, while the other slots of the set still
                // get ownership sprites.
                if (costume.param.set_id == 0)
                    SlotTexture[idx].gameObject.SetActive(true);
                else
                {
                    int topParts = GameLib.ShopHelper.GetSetItemTopParts(costume.param.set_id);
                    SlotTexture[idx].gameObject.SetActive(idx == topParts);
                }
                
                // The icon is assigned even when the texture object stays hidden.
                SlotTexture[idx].sprite = GameLib.ResourceManager.LoadSpriteICO(costume.param.iconPath);
            }
        }
    }

    public bool CheckBtnsStatus(int coordiSlot)
    {
        bool btnStatus;
        switch (coordiSlot)
        {
            // Slot -1 always yields false, and any other value defers to IsEquipAble.
            case -1:
                btnStatus = false;
                break;

            default:
                btnStatus = IsEquipAble();
                break;
        }

        return btnStatus;
    }

    /// <summary>
    /// Returns false as soon as any worn costume in the seven slots is missing from the player's
    /// inventory. Empty slots are skipped, so an avatar with no costumes returns true.
    /// </summary>
    private bool IsEquipAble()
    {
        for (int captureIdx = 0; captureIdx < 7; ++captureIdx)
        {
            int idx = captureIdx;
            bool hasCostume = avatarController.avatarBase.costumeInv.ContainsKey(GameLib.AVATAR_PARTS.GetParts(idx));
            if(hasCostume == true)
            {
                GameLib.NetData.Costume costume = avatarController.avatarBase.costumeInv[GameLib.AVATAR_PARTS.GetParts(idx)];
                bool bInvenHas = GameLib.NetManager.invenCostume.GetCostumesID(costume.param.costume_id) != null;

                if (bInvenHas == false)
                    return false;
            }
        }
        return true;
    }

    public void AvatarActive(bool bShow)
    {
        if (bShow == true)
        {
            avatarController.Show();
            slotParent.SetActive(bShow);
        }
        else
        {
            avatarController.Hide();
            slotParent.SetActive(bShow);
        }
    }

    /// <summary>
    /// Reads the user's own avatar, not the displayed one, so the callback reports the user's
    /// costume even while the other-gender avatar is shown. The param is null when that part is
    /// empty, and may also be null if a view 6 lookup finds nothing.
    /// </summary>
    private void OnTouchSlot(int idx)
    {
        GameLib.UIHelper.PartsCostume costume = GameLib.AVATAR_PARTS.GetParts(idx);

        GameLib.NetData.Costume cloth = null;
        if (ownBaseAvatar.costumeInv.ContainsKey(costume))
            cloth = ownBaseAvatar.costumeInv[costume];
        GameLib.AvatarCostumeParam param = null;
        if (cloth != null)
        {
            param = cloth.param;
            
            if (param.view == 6)
                param = GameLib.NetTable.GetAvatarCostumeParamSetIDAndNotEqualsView(param.set_id, 6);
        }
        
        if(onTouchSlotCallback != null)
            onTouchSlotCallback(costume, param);
    }

    /// <summary>
    /// Changes the touch mode of an avatar that is already shown. The slots are reset before they
    /// are refreshed.
    /// </summary>
    public void UpdateSlots(bool pAllowTouch)
    {
        allowTouch = pAllowTouch;
        ResetAllSlot();
        RefreshAllItemSlot(allowTouch);
    }

    /// <summary>
    /// 해당 파츠를 아바타에 장착 및 해제 처리 한다.
    /// </summary>
    /// <param name="pEquip">true : 장착.</param>
    /// <param name="pParts">장착 및 해제 할 파츠.</param>
    /// <param name="pID">장착 및 해제 할 아바타코스튬 uid</param>
    public void ChangeParts(bool pEquip, GameLib.UIHelper.PartsCostume pParts, string pID, bool bPlaySound = false)
    {
        // Plays the clothing sound only when asked to and when it is not already playing, so
        // repeated changes do not overlap it.
        if (bPlaySound == true &&
            SingletonWithMono<SoundManager>.Instance.IsPlayingSfx(SoundManager.SfxName.shop_clothe) == false)
        {
            SingletonWithMono<SoundManager>.Instance.PlaySfx(SoundManager.SfxName.shop_clothe);
        }

        EquipCostume(pEquip, pParts, pID);
    }

    private void EquipCostume(bool pEquip, GameLib.UIHelper.PartsCostume pParts, string pID)
    {
        GameLib.NetData.Costume cloth = null;
        // A non-empty ID builds a new Costume from it. A null or empty ID falls back to whatever
        // the displayed avatar wears in that part.
        if (!(string.IsNullOrEmpty(pID)))
            cloth = new GameLib.NetData.Costume(pID);
        else
            if (avatarController.avatarBase.costumeInv.ContainsKey(pParts))
                cloth = avatarController.avatarBase.costumeInv[pParts];

        // Nothing happens when no costume is found or its param did not resolve.
        if (cloth == null || cloth.param == null)
            return;

        if (pEquip == true)
            avatarController.Equip(cloth);
        else
            avatarController.Unequip(cloth);
    }

    public List<string> GetEquipItemList()
    {
        List<string> equipItems = new List<string>();

        // Walks part values 0 to 12, but keeps only values below 8 and skips t. The list holds one
        // entry per kept part in enum order, with an empty string where the user's avatar wears
        // nothing.
        for (int i = 0; i <= 12; i++)
        {
            GameLib.UIHelper.PartsCostume parts = (GameLib.UIHelper.PartsCostume)i;
            if (parts == GameLib.UIHelper.PartsCostume.t)
                continue;

            if ((int)parts < 8)
                equipItems.Add(!ownBaseAvatar.costumeInv.ContainsKey(parts) ? string.Empty : ownBaseAvatar.costumeInv[parts].ID);
        }
        return equipItems;
    }
}
