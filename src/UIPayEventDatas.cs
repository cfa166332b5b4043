/*
 * Fills a pay-event page: it picks a store-specific banner sprite, shows the accumulated amount
 * and the event period from a PayEventStatus, and lights one reward sign per accumulation step
 * already received. It also wires the purchase buttons so each reports its configured ACTION to a
 * caller-supplied callback. It wires the box buttons too, so each opens an obtain-info popup for
 * the event box whose id sits at the same index. SetPayEventPageAndCallback runs all three steps,
 * while SetPayEventPage alone refreshes only the shown data and reward signs, keeping existing
 * listeners.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using GameLib;
using static GameLib.NetData;

public class UIPayEventDatas : MonoBehaviour
{
    [Serializable]
	public class PAY_EVENT_BUTTON
    {
        public enum ACTION
        {
            MOVE_RUBY_STORE = 1,
            MOVE_MONTHLY_PACKAGE_STORE,
            MOVE_GROWTH_PACKAGE_STORE
        };

        public delegate void OnPurchase(ACTION pAction);

        public Button       btnAction;
        public ACTION       action = ACTION.MOVE_RUBY_STORE;


        public void SetListenner(PAY_EVENT_BUTTON.OnPurchase pCallback)
        {
            if(btnAction == null)
            {
                return;
            }

            // Clearing first keeps repeated setup from stacking handlers, so one click fires the
            // callback once.
            btnAction.onClick.RemoveAllListeners();
            btnAction.onClick.AddListener(() =>
                                            {
                                                if(pCallback != null)
                                                {
                                                    // action is read when the click happens, so a later
                                                    // change to the field is what gets reported.
                                                    pCallback(action);
                                                }
                                            });
        }
    }


    [SerializeField]
    private Sprite          sprAos;
    [SerializeField]
    private Sprite          sprIos;
    [SerializeField]
    private Image           imgPage;
    [SerializeField]
    private Text            txtPay;
    [SerializeField]
    private Text            txtTime;
    [SerializeField]
    private GameObject[]    objGetRewardSigns;
    public Button[]         btnEventBoxInfos;
    public string[]         strEventBoxIds;

    public PAY_EVENT_BUTTON[]   payEventBtns;


    public void SetPayEventPageAndCallback(PayEventStatus pPayData, PAY_EVENT_BUTTON.OnPurchase pCallback)
    {
        SetBtnsListener(pCallback);
        SetPayEventPage(pPayData);
        SetBoxObtainInfos();
    }

    public void SetPayEventPage(PayEventStatus pPayData)
    {
        switch(BuildConfiguration.BUILD_TARGET_STORE)
        {
            case BuildConfiguration.StoreType.Google: imgPage.sprite = sprAos; break;
            case BuildConfiguration.StoreType.Apple: imgPage.sprite = sprIos; break;
            default: imgPage.sprite = null; break;
        }

        // A negative acc blanks the text instead of formatting it.
        txtPay.text = pPayData.acc >= 0 ? string.Format(NetTable.GetUITxt("store_accrue_00"), pPayData.acc) : string.Empty;
        if(txtTime != null) txtTime.text = string.Format(NetTable.GetUITxt("package_ui_00"), pPayData.fr_dt.ToString("yyyy.MM.dd"), pPayData.to_dt.ToString("yyyy.MM.dd"));
        SetObjRewardSigns(pPayData.rewards);
    }

    private void SetBtnsListener(PAY_EVENT_BUTTON.OnPurchase pCallback)
    {
        for(int i = 0; i < payEventBtns.Length; i++)
        {
            payEventBtns[i].SetListenner(pCallback);
        }
    }

    private void SetObjRewardSigns(List<PayEventStatus.PayData> pPayData)
    {
        bool    receive = false;
        for(int i = 0; i < objGetRewardSigns.Length; i++)
        {
            // Sign i stands for accumulation step i + 1: sign 0 shows only if some entry has
            // acc_cnt 1 and receipt 1, and a null list hides every sign.
            receive = pPayData != null && pPayData.Exists(pData => pData.acc_cnt == i + 1 && pData.receipt == 1);
            objGetRewardSigns[i].SetActive(receive);
        }
    }

    private void SetBoxObtainInfos()
    {
        int   boxCount = btnEventBoxInfos.Length;
        if(boxCount == 0) return;

        // Ids are matched to buttons by index, so setup is skipped entirely when the two arrays
        // differ in length, leaving any earlier listeners in place.
        if(boxCount != strEventBoxIds.Length || strEventBoxIds.Exists(string.Empty)) return;

        for(int i = 0; i < boxCount; i++)
        {
            // Copying i gives each closure its own index; the shared loop variable would otherwise
            // be read after the loop ends, at boxCount, past the array end.
            int captured = i;
            btnEventBoxInfos[i].onClick.RemoveAllListeners();
            btnEventBoxInfos[i].onClick.AddListener(() =>
                                                    {
                                                        EventBoxParam eventbox = NetTable.GetEventBoxParam(strEventBoxIds[captured]);
                                                        // An id with no table entry makes the click do
                                                        // nothing.
                                                        if(eventbox == null) return;

                                                        PopObtainInfo popup = PopupManager.Instance.OpenChildPopup<PopObtainInfo>();
                                                        popup.Init(UIHelper.IdToEnumObtain(strEventBoxIds[captured], true, true), eventbox.view, eventbox.eventbox_id, new List<ObtainObj>(eventbox.GetObtainList()), true);
                                                    });
        }
    }
}
