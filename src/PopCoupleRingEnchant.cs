/*
 * Shows a couple ring's current and next enchant level, lists the materials the next enchant needs
 * with how many the player owns, and sends the enchant request. OnEnter resets the ruby and den
 * costs and rebinds the buttons. InitData then runs UpdateRingInfo, which stores the ring's table
 * row and enchant level for later calls, and UpdateMaterial, which fills the material slots,
 * records the costs and calls UpdateTicketState. OnEnchant checks the recorded costs against owned
 * currency, then sends the request with the ticket toggle's state and handles the server's answer.
 */
using System;
using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

public class PopCoupleRingEnchant : UIBasePopup
{
    /// <summary>
    /// Number of slots UpdateMaterial walks, so imgBgs, imgMats, ringMaterialBases and
    /// btnRingMaterials each need at least five entries.
    /// </summary>
    private static readonly int MAX_MATERIAL = 5;

    public Sprite sprRuby;

    public CoupleRing[] ringScripts;
    public Image[] imgBgs;
    public Image[] imgMats;
    public Text[] txtCpBonuses;
    public Text[] txtMatCnts;
    public Image imgRevalue;
    public Text txtDesc;
    public Text txtTicketCnt;
    public Text txtRevalue;
    public Button btnConfirm;
    public Button btnCancel;
    public Button btnSpecialUpgrade;
    public Button btnClose;
    public Button[] btnRingMaterials;
    public RewardBase[] ringMaterialBases;
    public Toggle toggleUseTicket;

    public GameObject objTicketPrevent;

    /// <summary>
    /// Set by UpdateRingInfo and sent by OnEnchant, so InitData must run before confirm is pressed.
    /// </summary>
    private CoupleRingParam ringParam;
    private int enchant;

    /// <summary>
    /// Read by OnEnchant, where 0 means the check never fails. UpdateMaterial assigns them only for
    /// a money entry with id rb or dn; only OnEnter resets them.
    /// </summary>
    private int reqRuby;
    private int reqDen;

    private List<CoupleStorageData> coupleStorageList;

    public override void OnEnter()
    {
        // Reset before InitData, because UpdateMaterial leaves a cost unchanged when it finds no
        // matching entry.
        reqRuby = 0;
        reqDen = 0;
        SetIntearction();
    }

    public override void OnLeave()
    {
        base.OnLeave();
        // Clears the ticket choice when the popup leaves; UpdateTicketState also clears it on each
        // InitData.
        toggleUseTicket.isOn = false;
    }

    private void SetIntearction()
    {
        // Each listener list is cleared before adding, so reopening the popup does not stack
        // handlers.
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(SingletonWithMono<PopupManager>.Instance.ClosePopup);
        btnCancel.onClick.RemoveAllListeners();
        btnCancel.onClick.AddListener(SingletonWithMono<PopupManager>.Instance.ClosePopup);
        btnConfirm.onClick.RemoveAllListeners();
        btnConfirm.onClick.AddListener(OnEnchant);
        btnSpecialUpgrade.onClick.RemoveAllListeners();
        // Both buttons run OnEnchant; InitData shows only one of them, depending on whether the
        // ring is special.
        btnSpecialUpgrade.onClick.AddListener(OnEnchant);
        toggleUseTicket.onValueChanged.RemoveAllListeners();
        toggleUseTicket.onValueChanged.AddListener(delegate(bool pIsOn)
        {
            // Below enchant 3 the ticket area is covered by objTicketPrevent, and the description
            // keeps the guide_00 text that UpdateRingInfo set.
            if (this.enchant < 3)
            {
                return;
            }

            this.txtDesc.text = NetTable.GetUITxt(!pIsOn ? "couple_ring_upgrade_info_guide_01" : "ring_shield_usenotice");
        });

        // Clearing these drops handlers from the last opening; UpdateMaterial adds fresh ones.
        for (int i = 0; i < btnRingMaterials.Length; i++)
        {
            btnRingMaterials[i].onClick.RemoveAllListeners();
        }
    }

    /// <summary>
    /// Entry point for the popup. A "special" ring shows only the special upgrade button; any other
    /// ring shows confirm and cancel. The storage list may be null, in which case UpdateMaterial
    /// counts ring materials and ring objects as 0 owned.
    /// </summary>
    public void InitData(GameLib.NetData.CoupleRing pCoupleRing, List<CoupleStorageData> pCoupleStorages = null)
    {
        bool isSpecial = pCoupleRing.ring_type.Equals("special");
        btnSpecialUpgrade.gameObject.SetActive(isSpecial);
        btnConfirm.gameObject.SetActive(!isSpecial);
        btnCancel.gameObject.SetActive(!isSpecial);

        coupleStorageList = pCoupleStorages;

        UpdateRingInfo(pCoupleRing);
        UpdateMaterial(pCoupleRing.enchant);
    }

    private void UpdateRingInfo(GameLib.NetData.CoupleRing pCoupleRing)
    {
        int bonus;

        enchant = pCoupleRing.enchant;
        ringParam = NetTable.GetCoupleRingParam(pCoupleRing.ring_id);
        // Left ring shows the current level and right ring the next one, e.g. enchant 2 shows 2
        // and 3.
        ringScripts[0].InitData(true, pCoupleRing.ring_id, pCoupleRing.enchant);
        ringScripts[1].InitData(true, pCoupleRing.ring_id, pCoupleRing.enchant + 1);

        // Bonus grows linearly: base_bonus 10, enchant_bonus 5 and enchant 2 give 20 now and 25 at
        // the next level.
        bonus = ringParam.base_bonus + ringParam.enchant_bonus * pCoupleRing.enchant;
        txtCpBonuses[0].text = string.Format(NetTable.GetUITxt("couple_ring_bonus"), bonus);

        bonus = ringParam.base_bonus + ringParam.enchant_bonus * (pCoupleRing.enchant + 1);
        txtCpBonuses[1].text = string.Format(NetTable.GetUITxt("couple_ring_bonus"), bonus);
        // At enchant 3 or more this is the same text the toggle listener restores when the ticket
        // is switched off.
        txtDesc.text = NetTable.GetUITxt((pCoupleRing.enchant >= 3 ? "couple_ring_upgrade_info_guide_01" : "couple_ring_upgrade_info_guide_00"));
    }

    private void UpdateMaterial(int pEnchant)
    {
        // Row for this ring type at the current level; GetEnchantMaterials returns the material
        // list and hands back the revalue entry separately through its out parameter.
        CoupleRingEnchantParam _param = NetTable.GetCoupleRingEnchantParam(ringParam.ring_type, pEnchant);
        ObtainObj _revalue;
        List<ObtainObj> _list;
        _list = _param.GetEnchantMaterials(out _revalue);

        // When a revalue entry exists, it alone sets reqRuby or reqDen; the money check inside the
        // loop runs only when it is null.
        if (_revalue != null)
        {
            imgRevalue.sprite = SprRefer.Instance.GetMoneySprite(_revalue.id);
            txtRevalue.text = _revalue.qty_days.ToString();

            UIHelper.ObtainType _type = UIHelper.ToEnumObtain(_revalue.type);
            if (_type == UIHelper.ObtainType.money)
            {
                var _check = _revalue.id.Equals(UIHelper.Money.rb.ToString());
                if (_check) reqRuby = _revalue.qty_days;

                _check = _revalue.id.Equals(UIHelper.Money.dn.ToString());
                if (_check) reqDen = _revalue.qty_days;
            }
        }

        // Slots past the list's end are greyed and hidden, e.g. three materials leave slots 3 and
        // 4 grey. Any entries past the fifth are not shown.
        for (int idx = 0; idx < MAX_MATERIAL; idx++)
        {
            // Copied so each click handler keeps its own slot index.
            var _matIndx = idx;
            var _holdingBtn = _matIndx < _list.Count;

            imgBgs[_matIndx].color = !_holdingBtn ? Color.gray : Color.white;
            imgMats[_matIndx].gameObject.SetActive(_holdingBtn);
            ringMaterialBases[idx].gameObject.SetActive(_holdingBtn);

            if (!_holdingBtn)
            {
                continue;
            }

            int ownCnt;
            bool isOwnable;
            UIHelper.ObtainType giftType;

            // ringmt and ringob items are counted from the couple storage list; every other type
            // is read from NetManager.monetary by id.
            isOwnable = _list[_matIndx].type.Equals(UIHelper.ObtainType.ringmt.ToString()) || _list[_matIndx].type.Equals(UIHelper.ObtainType.ringob.ToString());

            CoupleStorageData nfo = null;
            if (isOwnable && coupleStorageList != null)
            {
                for (int i = 0; i < coupleStorageList.Count; i++)
                {
                    if (coupleStorageList[i].item_id.Equals(_list[_matIndx].id))
                    {
                        nfo = coupleStorageList[i];
                        break;
                    }
                }
            }

            // An ownable item missing from storage, or a null storage list, counts as 0 owned.
            ownCnt = 0;
            if (!isOwnable)
            {
                ownCnt = NetManager.monetary[_list[_matIndx].id];
            }
            else if (nfo != null)
            {
                ownCnt = nfo.amount;
            }

            ringMaterialBases[idx].UpdateReward(_list[_matIndx], ownCnt);

            var _version = _list[_matIndx].qty_days;
            // qty_days is the required count; owning 2 of 3 greys the slot. This only colours the
            // slot, since OnEnchant checks ruby and den only.
            var _isAbleConfirm = ownCnt >= _version;

            imgMats[_matIndx].color = imgBgs[_matIndx].color = !_isAbleConfirm ? Color.gray : Color.white;

            giftType = UIHelper.ToEnumObtain(_list[_matIndx].type);
            if (_revalue == null && giftType == UIHelper.ObtainType.money)
            {
                var _check = _list[_matIndx].id.Equals(UIHelper.Money.rb.ToString());
                if (_check) reqRuby = _list[_matIndx].qty_days;

                _check = _list[_matIndx].id.Equals(UIHelper.Money.dn.ToString());
                if (_check) reqDen = _list[_matIndx].qty_days;
            }

            // Only ringmt and gem slots are clickable; the popup shows the owned count captured at
            // the time this slot was filled.
            btnRingMaterials[idx].enabled = _list[idx].type.Equals(UIHelper.ObtainType.ringmt.ToString()) || 
                        _list[idx].type.Equals(UIHelper.ObtainType.gem.ToString());
            if (btnRingMaterials[idx].enabled)
            {
                btnRingMaterials[idx].onClick.AddListener(delegate ()
                {
                    UIHelper.ShowItemPopup(giftType, _list[_matIndx].id, ownCnt);
                });
            }
        }

        UpdateTicketState(_param);
    }

    private void UpdateTicketState(CoupleRingEnchantParam pEnchantParam)
    {
        // The toggle is usable only when the tr count reaches ringshield_number; in either case it
        // starts off.
        if (NetManager.monetary.tr >= pEnchantParam.ringshield_number)
        {
            toggleUseTicket.interactable = true;
        }
        else
        {
            toggleUseTicket.interactable = false;
        }

        toggleUseTicket.isOn = false;
        txtTicketCnt.text = string.Format(NetTable.GetUITxt("common_exp1"), NetManager.monetary.tr, pEnchantParam.ringshield_number);

        // Below enchant 3 this object blocks the ticket area.
        objTicketPrevent.SetActive(enchant < 3);
    }

    void OnEnchant()
    {
        // Ruby is checked before den; lacking either opens the charge popup and sends no request.
        if (reqRuby > NetManager.monetary.rb)
        {
            ShowChargePopup(true);
            return;
        }

        if (reqDen > NetManager.monetary.dn)
        {
            ShowChargePopup(false);
            return;
        }

        // The loader stays up until the server callback hides it.
        UISceneController.Instance.TCPLoader(true);

        // On OK the popup closes first, then the result goes to the MainUICouple on the current
        // scene, which must carry that component.
        NetManager.ReqEnchantCoupleRing(ringParam.id, ringParam.ring_type, enchant, toggleUseTicket.isOn, (pError, pSuccess, pEnchant)=> 
        {
            UISceneController.Instance.TCPLoader(false);

            if (pError == NetManager.ErrorCode.OK)
            {
                SingletonWithMono<PopupManager>.Instance.ClosePopup();
                UISceneController.Instance.current.GetComponent<MainUICouple>().OnReceiveEnchantResult(ringParam.id, pSuccess, pEnchant);
            }
            else
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700f, 400f), NetTable.GetSystemTxt(pError.ToString()), 32, "message_btn_confirm", "message_btn_cancel", "", ""), delegate (AlertBox.UserSelect pSelect) 
                {
                    // Cancel does nothing. On confirm, the sync, ring_12 and nonexistent errors
                    // close the popup and refresh the couple ring category with false, NOT_ALEADY
                    // closes it and refreshes with Category.NOT, and any other error only
                    // dismisses the alert.
                    if (pSelect != AlertBox.UserSelect.CONFIRM)
                    {
                        return;
                    }

                    if (pError == NetManager.ErrorCode.ERROR_COUPLERING_SYNC_00 
                        || pError == NetManager.ErrorCode.ERROR_COUPLE_RING_12
                        || pError == NetManager.ErrorCode.ERROR_COUPLERING_NONEXISTENT_00)
                    {
                        SingletonWithMono<PopupManager>.Instance.ClosePopup();
                        CustomEventManager.DispatchEvent(type: CustomEvt.REFRESH_COUPLE_INFO,
                            new object[] {
                            MainUICouple.Category.COUPLE_RING, 
                            false 
                            });
                    }
                    else if (pError == NetManager.ErrorCode.ERROR_COUPLERING_NOT_ALEADY_00)
                    {
                        SingletonWithMono<PopupManager>.Instance.ClosePopup();

                        CustomEventManager.DispatchEvent(type: CustomEvt.REFRESH_COUPLE_INFO,
                                   new object[] {
                            MainUICouple.Category.NOT, 
                                   });
                    }
                });
            }
        });
    }

    public void ShowChargePopup(bool isRuby)
    {
        // Confirming closes this popup and opens the store on the ruby or den purchase page;
        // cancel leaves it open.
        var _strTxt = !isRuby ? NetTable.GetUITxt("den_lack") : NetTable.GetUITxt("ruby_lack");
        UIStore.IAP _iapType = isRuby ? UIStore.IAP.RUBY : UIStore.IAP.DEN;

        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700f, 400f), _strTxt, 32, "message_btn_confirm", "message_btn_cancel", "", ""), delegate (AlertBox.UserSelect userSelect)
        {
            if (userSelect == AlertBox.UserSelect.CONFIRM)
            {
                SingletonWithMono<PopupManager>.Instance.ClosePopup();
                UISceneController.Instance.SpwanStoreIAP(_iapType);
            }
        });
    }
}
