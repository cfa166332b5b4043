/*
 * Runs the decoration-preview avatar window. Init builds the player's avatar from the logged-in
 * user, puts it in common mode, and subscribes to profile refreshes that redraw the VIP discount
 * badge. SetCoupleAvatar can add a partner avatar and switch the controller into couple mode.
 * RemoveCoupleAvatar and OnLeave undo that by destroying the partner and leaving couple mode.
 * Whether coupleAvatarController is set decides which mode gets exited. The remaining methods pass
 * deco equips, preview effects and visibility changes on to the same avatarController.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using GameLib;
using static GameLib.NetData;
using static GameLib.UIHelper;

public class ExtendAvatarDeco : BaseAvatarWindow {

    [SerializeField] GameObject objVipSale;
    [SerializeField] Image imgVip;
    [SerializeField] Text txtVipSale;

    /// <summary>
    /// Set only by Init. While false, UpdateVipSale returns early, so the badge keeps whatever
    /// active state it already had.
    /// </summary>
    bool bSetVIP = false;

    /// <summary>
    /// Partner avatar. It is non-null only between SetCoupleAvatar and RemoveCoupleAvatar or
    /// OnLeave, which destroy it and clear the field.
    /// </summary>
    GameLib.AvatarController coupleAvatarController;
    public bool IsExistCoupleAvater { get { return coupleAvatarController != null; } }

    public override void OnLeave() {
        // Unsubscribes first so a refresh arriving during teardown cannot touch the badge.
        CustomEventManager.RemoveEventListener(CustomEvt.REFRESH_PROFILE, UpdateVipSale);

        // Exits whichever mode the controller is in. The partner object is destroyed at once and
        // the field cleared, so IsExistCoupleAvater reads false afterwards.
        if (IsExistCoupleAvater) {
            this.avatarController.ExitCoupleMode();
            UnityEngine.Object.DestroyImmediate(coupleAvatarController.gameObject);
            coupleAvatarController = null;
        }
        else {
            this.avatarController.ExitCommonMode();
        }
        
        base.OnLeave();
    }

    public void Init(bool pIsSetVIP = false) {
        bSetVIP = pIsSetVIP;

        base.OnEnter();
        CustomEventManager.AddEventListener(CustomEvt.REFRESH_PROFILE, UpdateVipSale);

        // A fresh AvatarBase from the current user is built on every Init, so the preview starts
        // from the saved look.
        this.ownBaseAvatar = new AvatarBase(GameLib.NetManager.user);
        SetAvatarObject(ownBaseAvatar);
        this.avatarController.ReadyCommonMode();

        // Draws the badge once now; later redraws come from REFRESH_PROFILE events.
        UpdateVipSale();
    }

    /// <summary>
    /// The event arguments are ignored; the params signature only lets this serve as the event
    /// handler.
    /// </summary>
    public void UpdateVipSale(params object[] args) {
        if (objVipSale != null) {
            if (bSetVIP == false) return;
            // A discount of zero hides the badge and stops; any other value shows it.
            var imgStatus = GameLib.NetManager.vipStatus.discount != 0;
            objVipSale.SetActive(imgStatus);
            if (imgStatus == false) return;

            imgVip.sprite = SprRefer.Instance.GetVipIcon(GameLib.NetManager.vipStatus.vip);

            // At or above VVIP_OPEN_LVL, the text is right-aligned and fills "vvip_sale" with two
            // numbers: discount and discount_deco. Below that level, it is centered and fills
            // "vip_sale" with discount alone. For example, discount 10 at a lower level gives the
            // vip_sale text filled with 10.
            txtVipSale.alignment = GameLib.NetManager.vipStatus.vip >= GameLib.VipHelper.VVIP_OPEN_LVL ? TextAnchor.MiddleRight : TextAnchor.MiddleCenter;
            txtVipSale.text = GameLib.NetManager.vipStatus.vip >= GameLib.VipHelper.VVIP_OPEN_LVL ?
                string.Format(GameLib.NetTable.GetUITxt("vvip_sale"), GameLib.NetManager.vipStatus.discount, GameLib.NetManager.vipStatus.discount_deco) :
                string.Format(GameLib.NetTable.GetUITxt("vip_sale"), GameLib.NetManager.vipStatus.discount);
        }
    }

    public void RemoveCoupleAvatar(bool pDecoSkin = false) {
        // Does nothing when there is no partner.
        if (IsExistCoupleAvater == false) return;

        this.avatarController.ExitCoupleMode();

        UnityEngine.Object.DestroyImmediate(coupleAvatarController.gameObject);
        coupleAvatarController = null;
        // Brings back the vehicle hidden by SetCoupleAvatar and replays the ride motion for the
        // costume's v part.
        avatarController.ShowVehicle();
        avatarController.RideMotion(avatarController.avatarBase.costume.v);
        // With pDecoSkin true, common mode is not re-entered, leaving that step to the caller.
        if (pDecoSkin == false)
            this.avatarController.ReadyCommonMode(false);
    }

    public void SetCoupleAvatar() {
        // When couple_seq is zero or below, or coupleUser is not a couple, any existing partner is
        // removed instead.
        if (NetManager.user.couple_seq <= 0 || GameLib.NetManager.coupleUser.isCouple == false) {
            RemoveCoupleAvatar(false);
            return;
        }

        // Keeps a second partner object from being created on repeated calls.
        if (IsExistCoupleAvater) {
            return;
        }
        // Common mode is exited and the vehicle hidden before the partner spawns, so both avatars
        // stand idle on foot.
        this.avatarController.ExitCommonMode();
        this.avatarController.HideVehicle();
        this.avatarController.Idle();

        coupleAvatarController = AvatarFactory.CreateAvatar(new AvatarBase(GameLib.NetManager.coupleUser));
        // Copies the parent, scale, position and rotation so the partner starts at the player's
        // spot before ReadyCoupleMode takes both controllers.
        coupleAvatarController.transform.SetParent(avatarController.transform.parent);
        coupleAvatarController.transform.localScale = avatarController.transform.localScale;
        coupleAvatarController.transform.localPosition = avatarController.transform.localPosition;
        coupleAvatarController.transform.localRotation = avatarController.transform.localRotation;


        this.avatarController.ReadyCoupleMode(coupleAvatarController, NetManager.user.isMarriage, true);
    }

    public void Change(PartsCostume pParts, string pParts_id) {
        this.avatarController.EquipDeco(pParts, pParts_id);
    }

    public void ResetDeco() {
        // Skips when there is no controller or its props component is inactive.
        if (this.avatarController == null) return;
        if (!this.avatarController.avatarProps.isActiveAndEnabled) return;

        // Copies the user's saved deco back into the avatar's deco and reapplies it, discarding
        // previewed changes.
        this.avatarController.avatarBase.deco.Copy(NetManager.user.deco);
        this.avatarController.ReSetDeco(true, false);
    }

    public void SetPreviewIdoleStartEffect(int pRank, string pSeasonStr) {
        // Previews only apply while the controller is active and enabled.
        if (this.avatarController.isActiveAndEnabled == false) { return; }
        this.avatarController.SetPreviewIdoleStartEffect(pRank, pSeasonStr);
    }

    public void RemoveIdoleStartEffect() {
        this.avatarController.UnSetPreivewIdoleStarEffect();
    }


    public void SetPreviewScoreStar(string pMode, int pRank) {
        if (this.avatarController.isActiveAndEnabled == false) { return; }
        this.avatarController.SetPreviewScoreStarEffect(pMode, pRank);
        this.avatarController.SetPreviewScoreMark(pMode, pRank);
    }
    public void RemoveScoreStartEffect() {
        this.avatarController.UnsetScoreStarEffect();
    }

    /// <summary>
    /// Changes only visibility; showing also plays Idle(true).
    /// </summary>
    public void ActiveAvatar(bool isActive) {
        if (this.avatarController == null) return;
        if (isActive) {
            this.avatarController.Show();
            this.avatarController.Idle(true);
        }
        else {
            this.avatarController.Hide();
        }
    }
    /// <summary>
    /// Enters or leaves common mode, unlike ActiveAvatar, which only shows or hides.
    /// </summary>
    public void ActiveAvatarAndProfile(bool isActive) {
        if (this.avatarController == null) return;
        if (isActive) {
            this.avatarController.ReadyCommonMode();
        }
        else {
            this.avatarController.ExitCommonMode();
        }
    }

}
