using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ItemPlusProduct : ScrollItem
{
    #region Variable_Sets

    public Text[] txtBuyCounts;				        // 구매 제한 수량 Text.
    public GameObject[] objPanels;					// 이미지 패널.
    public GameObject[] objPrevents;			    // 구매 방지 GameObject.
    public RectTransform[] rectTrans;			    // 큰 상품, 작은 상품 사이즈 확인용.
    public RectTransform thisRectTrans;			    // 해당 RectTransform 사이즈 적용.
    public Button[] defaultBtnInfos;         	    // 큰 상품 ObtainInfo Button.
    public Button[] smallBtnInfos;         	        // 작은 상품 ObtainInfo Button.

    [SerializeField]

    public RewardBase[] defaultRewardBases;			// RewardBase 배열(큰 상품).
    [SerializeField]
    public RewardBase[] smallRewardBases;			// RewardBase 배열(작은 상품).

    #endregion // Variable_Sets


    public void OnUpdate(bool pIsExistBasicItem, int pBuyCnt, PlusProduct product, UIPackage.OnShowObtainInfoCallback pShowObtainInfoCallback)
    {

        // 설정할 idx 반환.
        int idx = !pIsExistBasicItem ? 0 : 1;

        // 구매 횟수 설정.
        int buyMax = 999999; // 최대 999,999

        // 구매제한 수량 보여줌.
        txtBuyCounts[idx].text = product.buy_to >= buyMax ?
            string.Format(NetTable.GetUITxt("plusstore_05"), product.buy_fr) :
            string.Format(NetTable.GetUITxt("plusstore_04"), product.buy_fr, product.buy_to);

        // 상품 패널 보여줌.
        objPanels.ArrayEvent((i, x) => x.SetActive(idx == i));

        // 큰 상품/작은 상품 사이즈 적용.
        (thisRectTrans).sizeDelta = (rectTrans[idx]).sizeDelta;

        // 구매 횟수가 범위 밖이면 구매불가 처리.
        bool goingTyp = product.buy_fr <= pBuyCnt && pBuyCnt <= product.buy_to;
        // The blocking overlay is shown unless pBuyCnt is inside buy_fr to buy_to inclusive, e.g.
        // 2 is inside 1 to 3.
        objPrevents[idx].SetActive(!goingTyp);

        // 리워드 info 정렬 순서대로 소팅.
        product.rewards.Sort((l, r) => l.psr_seq.CompareTo(r.psr_seq));

        // default, small 구분.
        var itm = !pIsExistBasicItem ? defaultRewardBases : smallRewardBases;
        // Both arrays must be at least as long as the reward slot array, because they are indexed
        // by the same slot.
        var btnInfos = !pIsExistBasicItem ? defaultBtnInfos : smallBtnInfos;

        itm.ArrayEvent((i, x) =>
        {
            // Slots past the reward count are hidden, and their info button gets the exception
            // type and is hidden too.
            bool bti = i < product.rewards.Count;

            x.gameObject.SetActive(bti);

            if (bti) x.UpdateReward(product.rewards[i].prod_type, product.rewards[i].prod_id, product.rewards[i].prod_qty);

            UIHelper.ObtainType type = !bti ? UIHelper.ObtainType.exception : UIHelper.ToEnumObtain(product.rewards[i].prod_type);
            // Only ebox, wbox and sbox rewards get an info button.
            btnInfos[i].gameObject.SetActive(type == UIHelper.ObtainType.ebox || type == UIHelper.ObtainType.wbox || type == UIHelper.ObtainType.sbox);
            btnInfos[i].onClick.RemoveAllListeners();
            btnInfos[i].onClick.AddListener(() =>
            {
                if (pShowObtainInfoCallback != null)
                    pShowObtainInfoCallback(type, product.rewards[i].prod_id);
            });
        });
    }
}
