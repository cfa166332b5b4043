/*
 * Fills one real-money store row for a currency pack and wires its purchase button. OnUpdate sets
 * art, texts and badges from an ExchangeParam. A click hands the store type, store product id and
 * price to the callback, together with an action that runs HideDouble. While a promotion end time
 * lies ahead, a coroutine watches it and hides the event badge once server time reaches it.
 */
using System;
using System.Collections;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

using BuildConfiguration = GameLib.BuildConfiguration;

public class ItemIAPCash : ScrollItem
{
    public delegate void OnCallbackRequestPurchase(BuildConfiguration.StoreType pStore, string pProductID, float pPrice, Action pFun);
    public Image texture;
    public Image border;
    public Text txtPrice;
    public Text txtRecive;
    public Text txtDesc;
    public Text txtFamEvent;
    public GameObject special;
    public GameObject famBonus;
    public GameObject rbEvent;
    public Button btnPurchase;
    public Sprite[] sprBorder;
    public ItemIAPCash.OnCallbackRequestPurchase onCallback;

    /// <summary>
    /// 콜백 셋팅
    /// </summary>
    /// <param name="pCallback"></param>
    public void SetListenner(ItemIAPCash.OnCallbackRequestPurchase pCallback)
    {
        onCallback = pCallback;
    }

    /// <summary>
    /// 업데이트
    /// </summary>
    /// <param name="pData"></param>
    public void OnUpdate(ExchangeParam pData)
    {
        texture.sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.store, pData.image));
        // The sign of price picks the border: zero or more uses sprBorder[0], negative uses
        // sprBorder[1]. The shown price is the absolute value, so -3.99 and 3.99 display alike.
        border.sprite = pData.price >= 0 ? sprBorder[0] : sprBorder[1];

        txtRecive.text = string.Format(NetTable.GetUITxt("store_ruby_title"), pData.amount);
        txtDesc.text = pData.amount_bonus <= 0 ? string.Empty : string.Format(NetTable.GetUITxt("store_ruby_notice"), pData.amount_bonus);

        string price = string.Empty;
        price = string.Format(NetTable.GetUITxt("common_android_price"), Mathf.Abs(pData.price));

        // The promotion counts as active only while its end time is strictly later than the
        // current server time.
        bool bPromBonus = pData.prom_bonus_time > NetManager.ServerTime;

        rbEvent.SetActive(pData.rb_event == 1 || bPromBonus);

        if (bPromBonus)
        {
            // Stopping by name before starting keeps a single watcher per item when OnUpdate runs
            // again; stopping by name works only because the coroutine was started by name.
            StopCoroutine("CheckPromBonusTime");
            StartCoroutine("CheckPromBonusTime", pData.prom_bonus_time);
        }

        var showFEB = pData.fam_event > 0;
        famBonus.SetActive(showFEB);
        if (showFEB) txtFamEvent.text = string.Format(NetTable.GetUITxt("fam_event"), pData.fam_event);

        txtPrice.text = price;
        special.SetActive(pData.twice > 0);
        btnPurchase.onClick.RemoveAllListeners();
        btnPurchase.onClick.AddListener(() =>
        {
            if (onCallback != null)
            {
                // The signed price goes to the callback unchanged, unlike the displayed absolute
                // value.
                onCallback((BuildConfiguration.StoreType)pData.store, pData.store_prod_id, pData.price,
                    () =>
                    {
                        // bPromBonus is the value captured at OnUpdate time, not rechecked at
                        // purchase time.
                        HideDouble(bPromBonus);
                    });
            }
        });

        txtDesc.transform.parent.gameObject.SetActive(pData.amount_bonus > 0);
    }

    /// <summary>
    /// Always hides the double badge, but leaves the event badge up while a promotion was active,
    /// since the promotion timer then decides when it goes.
    /// </summary>
    public void HideDouble(bool bIsPromBonus)
    {
        special.SetActive(false);

        if (bIsPromBonus == false)
        {
            rbEvent.SetActive(false);
        }
    }

    IEnumerator CheckPromBonusTime(DateTime pEndTime)
    {
        // Checks once per frame and leaves without touching the badge once the object is no longer
        // active in the hierarchy.
        while (gameObject.activeInHierarchy)
        {
            if (pEndTime <= NetManager.ServerTime)
            {
                rbEvent.SetActive(false);
                yield break;
            }

            yield return WaitSecond.EndOfFrame;
        }
    }
}
