/*
 * One deco shop row; GetMoney turns revalue_type into a money enum on first read and reuses it.
 */
using System;

namespace GameLib
{
    /// <summary>
    /// 숏컷 상점 파라미터
    /// </summary>
    [Serializable]
    public class DecoShopParam
    {
        public string deco_id;
        public string revalue_type;
        public UIHelper.PartsCostume parts;
        public int revalue;
        public int view;

        private UIHelper.Money? money;

        // 구매 화폐 타입
        public UIHelper.Money GetMoney
        {
            get
            {
                // The nullable field caches the result, so the string is converted only once, with
                // dn passed to ConvertEnum as the default.
                if (money == null)
                    money = revalue_type.ConvertEnum(UIHelper.Money.dn);
                return money.Value;
            }
        }
    }
}
