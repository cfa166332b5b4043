/*
 * Holds the shop's sale catalog in static lists filled from server data and answers price,
 * discount, ticket, badge and notice queries for costume and item listings.
 * SetProductList(BadgeSaleInfo) replaces the costume, license, brand and surprise-sale lists.
 * GetCostumeProduct then reads an item's badge plus its package and surprise sale rates, and
 * CostumeShopParam pulls these in through UpdateBadgeAndSaleInfo and adds them up. GetItemPrice
 * turns a base value, a period and a part into a final price: it applies a period multiplier, then
 * the VIP, fashion, event, coupon and decoration discounts, capped at a maximum rate.
 * CostumeShopParam.OnBuyItem may show a confirmation alert before it opens the buy popup. All
 * state is static, so every lookup sees only the most recently set data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static GameLib.NetData;

namespace GameLib
{
    public static class ShopHelper
    {
        /// <summary>
        /// IsBuffItem tests ids against this array, BUFF_20_ITEMS and the CP_BUFF_PER_ITEMS keys.
        /// The array refers to const fields declared further down, which works because const values
        /// are fixed at compile time. ALL_BUFF_ITEM is not listed here, so IsBuffItem returns false
        /// for it.
        /// </summary>
        public static readonly string[] BUFF_ITEMS = new string[]{
            EXP_BUFF_ITEM,
            DEN_BUFF_ITEM,
            BP_BUFF_ITEM,
            SP_BUFF_ITEM,
            CP_BUFF_ITEM
        };

        /// <summary>
        /// The second buff tier. IsBuffItem counts it alongside BUFF_ITEMS.
        /// </summary>
        public static readonly string[] BUFF_20_ITEMS = new string[] {
            EXP_20_BUFF_ITEM,
            DEN_20_BUFF_ITEM
        };

        /// <summary>
        /// Only the keys are read in this class. IsBuffItem and GetItemNoticeType test membership,
        /// and GetItemNoticeType maps any key found here, but absent from its own table, to
        /// CP_BUFF_PER. The integer values are not read anywhere in this class.
        /// </summary>
        public static readonly Dictionary<string, int> CP_BUFF_PER_ITEMS = new Dictionary<string, int>(){
            {"i0011", 150},
            {"i0012", 200},
            {"i0013", 250},
            {"i0014", 300},
            {"i0015", 350},
            {"i0016", 400},
            {"i0017", 450},
            {"i0018", 500},
        };

        /// <summary>
        /// Every id constant from here on is also a key in GetItemNoticeType's lazily built table.
        /// The ids must stay distinct, because Dictionary.Add throws on a duplicate key the first
        /// time that table is built.
        /// </summary>
        public const string VIP_ITEM_ID         = "v0001";

        public const string ALL_BUFF_ITEM       = "i0001";
        public const string EXP_BUFF_ITEM       = "i0002";
        public const string DEN_BUFF_ITEM       = "i0003";
        public const string SP_BUFF_ITEM        = "i0004";
        public const string CP_BUFF_ITEM        = "i0005";
        public const string BP_BUFF_ITEM        = "i0006";
        public const string AUTO_KEY_NOTE_ITEM  = "i0007";

        /// <summary>
        /// GetItemNoticeKey derives a notice key from the enum name. For this id the type is
        /// WEDDING_TIX, which gives the key "item_notice_wedding_tix".
        /// </summary>
        public const string WEDDING_ITEM        = "p0001"; //! 웨딩 파티용 티켓
        public const string LOVE_PARTY_ITEM     = "p0002"; //! 러브 파티용 티켓

        public const string WEDDING_FREEPASS_ITEM       = "p0003"; //! 웨딩 파티용 티켓 정기권
        public const string LOVE_PARTY_FREEPASS_ITEM    = "p0004"; //! 러브 파티용 티켓 정기권

        /// <summary>
        /// GetTicketItemKey maps this id to the tr ticket name. Its notice key is the fixed
        /// "ring_shield_usenotice" instead of the key built from the enum name.
        /// </summary>
        public const string RING_SHIELD_ITEM    = "rshield";   //! 파혼 시지용 티켓

        /// <summary>
        /// The gacha type's enum name and the draw count fill the two placeholders. For example, dn
        /// with 5 gives "gacha_dn_5".
        /// </summary>
        public static readonly string GACHA_PREFIX_KEY = "gacha_{0}_{1}";

        public const string EXP_20_BUFF_ITEM    = "i0008";
        public const string DEN_20_BUFF_ITEM    = "i0009";
        /// <summary>
        /// GetItemNoticeKey gives this item the fixed key "item_grade_onoff".
        /// </summary>
        public const string GRADE_ON_OFF_ITEM   = "i0010";
        public const string RB_GIFT_ITEM        = "rbvoucher"; //! 루비 기프티콘

        /// <summary>
        /// GetItemPrice caps the summed discount percent at this value. MAX_DECO_RATE replaces it
        /// for parts in the decoration range. For example, discounts of 60 and 40 add up to 100,
        /// which is capped at 90, so the buyer pays 10 percent.
        /// </summary>
        public static readonly int MAX_SALE_RATE = 90;
        public static readonly int MAX_DECO_RATE = 50;
        /// <summary>
        /// GetSurpriseSaleInfo adds this amount once for each step by which the next count passes
        /// the last index of the sale table.
        /// </summary>
        public static readonly int MAX_SURPRISE_SALE_CNT_OVER_RUBY = 500;   //! 서프라이즈 파는 템 개수가 초과됬을 때 할인율 루비 증가시키는 양
        public static readonly int MAX_SURPRISE_BUY_CNT = 10;   //! 서프라이즈 파는 템 최대 구매양

        /// <summary>
        /// GetItemPrice uses these ticket costs when the price type is Ticket, indexing them with
        /// the period's numeric value. Parts w, x, y and z read NEED_TICKET_COSTUME, parts a and b
        /// read NEED_TICKET_ACC, and part f reads NEED_TICKET_FACE. Each array holds two entries.
        /// </summary>
        public static readonly int[] NEED_TICKET_COSTUME = new int[]{ 100, 250 };
        public static readonly int[] NEED_TICKET_ACC = new int[]{ 120, 300 };
        public static readonly int[] NEED_TICKET_FACE = new int[]{ 120, 300 };

        public static readonly string PREFIX_SORT_STR = "store_costume_sort_{0}";

        /// <summary>
        /// The catalog lists are replaced wholesale by the setters. Every assignment substitutes an
        /// empty list for null, so the lookup loops never meet a null list.
        /// </summary>
        private static List<CostumeProduct> productList = new List<CostumeProduct>();
        private static List<LicenseProduct> licProductList = new List<LicenseProduct>();
        private static List<BrandProduct> brandProductList = new List<BrandProduct>();
        private static List<SurpriseShopProduct> surpriseProductList = new List<SurpriseShopProduct>();
        private static List<SurpriseShopSalePrice> surpriseSalePriceList = new List<SurpriseShopSalePrice>();
        private static List<SurpriseShopProduct> surpriseCoupleProductList = new List<SurpriseShopProduct>();
        /// <summary>
        /// SetSurpriseProductList writes this value, and CostumeShopParam.GetShopMessage formats it
        /// into the surprise-sale notice.
        /// </summary>
        public static int SurpriseBuyCnt = 0;
        /// <summary>
        /// The current step in the surprise discount table. GetSurpriseSaleInfo clamps it to the
        /// table's last index.
        /// </summary>
        private static int surpriseSaleNowCnt = 0;
        /// <summary>
        /// GetCoupleSurpriseSale adds this to an item's rate. It changes only when
        /// SetSurpriseProductList is called with pIsUpdateCoupleList set to true.
        /// </summary>
        private static int coupleFashionSaleRate = 0;

        private static List<CostumeItemProduct> itemProductList = new List<CostumeItemProduct>();

        /// <summary>
        /// GetShopItemColor returns these two colours for new and hot items.
        /// </summary>
        private static readonly Color32 newColor = new Color32((byte)0xF8, (byte)0xB0, (byte)0x3E, (byte)0xFF);
        private static readonly Color32 hotColor = new Color32((byte)0xD9, (byte)0x29, (byte)0x51, (byte)0xFF);

        public static readonly Color32 selectColor = new Color32(0x9E, 0x1A, 0xC8, 0xFF);

        /// <summary>
        /// Built on the first call to GetItemNoticeType. It maps each item id to a small integer
        /// that the switch there turns into an ItemNoticeType.
        /// </summary>
        private static Dictionary<string, int> itemNoticeKeys;

        /// <summary>
        /// Turns each object in pGoArr on or off according to whether the set has a piece whose
        /// part value equals that object's index. It returns true whenever pSet_id is positive,
        /// even if the table holds no pieces for that set. pGoArr is expected to hold at most four
        /// non-null objects, because each index is read from a four-slot flag array. For example,
        /// if a set's pieces have part values 0 and 2, objects 0 and 2 are shown and objects 1 and
        /// 3 are hidden.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static bool UpdateSetParts(int pSet_id, GameObject[] pGoArr)
        {
            bool result = false;

            if(pGoArr != null)
            {
                // One flag per part value from 0 to 3. Every flag starts false.
                var isActiveAry = new bool[4];

                // For an id of zero or less, the result stays false and every object ends up
                // hidden.
                if(pSet_id > 0)
                {
                    result = true;

                    var list = NetTable.GetAvatarCostumeParamListSetID(pSet_id);
                    if(list != null && list.Count > 0)
                    {
                        for(int i = 0; i < list.Count; i++)
                        {
                            int parts = (int)list[i].parts;
                            // Part values outside 0 to 3 are ignored instead of raising an error.
                            if(parts >= 0 && parts < isActiveAry.Length)
                            {
                                isActiveAry[parts] = true;
                            }
                        }
                    }
                }

                // Every object is set each call, so objects left on by a previously shown set are
                // turned off.
                for(int i = 0; i < pGoArr.Length; i++)
                {
                    pGoArr[i].SetActive(isActiveAry[i]);
                }
            }

            return result;
        }

        /// <summary>
        /// These getters return the live lists, so a caller that changes one changes the shared
        /// catalog until the next SetProductList call.
        /// </summary>
        public static List<CostumeProduct> ProductList
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return productList; }
        }

        public static List<LicenseProduct> LicProductList
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return licProductList; }
        }

        public static List<BrandProduct> BrandProductList
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return brandProductList; }
        }

        public static List<SurpriseShopProduct> SurpriseProductList
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return surpriseProductList; }
        }

        public static List<SurpriseShopProduct> SurpriseCoupleProductList
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return surpriseCoupleProductList; }
        }

        /// <summary>
        /// Replaces every catalog list and the surprise data together, passing true so that the
        /// couple list and the couple rate are also replaced. pBadgeSaleInfo itself is dereferenced
        /// and must not be null. Call this before creating CostumeShopParam objects with sale info,
        /// because they copy the rates at the moment of the lookup.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static void SetProductList(BadgeSaleInfo pBadgeSaleInfo)
        {
            productList = pBadgeSaleInfo.product_list ?? new List<CostumeProduct>();
            licProductList = pBadgeSaleInfo.license_list ?? new List<LicenseProduct>();
            brandProductList = pBadgeSaleInfo.brand_list ?? new List<BrandProduct>();
            surpriseSalePriceList = pBadgeSaleInfo.surprise_dc ?? new List<SurpriseShopSalePrice>();

            SetSurpriseProductList(pBadgeSaleInfo.sur_dc_buy_cnt, pBadgeSaleInfo.cnt, pBadgeSaleInfo.surprise_products, true, pBadgeSaleInfo.c_surprise_products, pBadgeSaleInfo.couple_fashiony_star_sale);
        }

        /// <summary>
        /// Can be called on its own to refresh only the surprise list and counters. If
        /// pIsUpdateCoupleList is false, the last two arguments are ignored and the previous couple
        /// list and rate stay in place.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static void SetSurpriseProductList(int pSurpriseBuyCnt, int pSurpriseNowCnt, List<SurpriseShopProduct> pSurpriseList, bool pIsUpdateCoupleList, List<SurpriseShopProduct> pSurpriseCoupleList = null, int pCoupleFashionSaleRate = 0)
        {
            SurpriseBuyCnt = pSurpriseBuyCnt;
            surpriseSaleNowCnt = pSurpriseNowCnt;

            surpriseProductList = pSurpriseList ?? new List<SurpriseShopProduct>();

            if(pIsUpdateCoupleList == true)
            {
                surpriseCoupleProductList = pSurpriseCoupleList ?? new List<SurpriseShopProduct>();
                coupleFashionSaleRate = pCoupleFashionSaleRate;
            }
        }

        /// <summary>
        /// Scans the license list in order and returns true as soon as an entry's costume_id
        /// matches. An empty list gives false.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static bool IsSellLicenseProduct(string pID)
        {
            int index = -1;

            for(int i = 0; i < licProductList.Count; i++)
            {
                if(licProductList[i].costume_id.Equals(pID) == true)
                {
                    index = i;
                    break;
                }
            }

            return (index >= 0);
        }

        /// <summary>
        /// Every output starts at zero and the badge starts at x. The Sell, SellSet and SellActEmot
        /// views search productList, SellLicense searches licProductList, and SellBrand searches
        /// brandProductList. A brand product's single rate is copied to all three package outputs:
        /// a sale of 30 gives pSale_pw, pSale_pm and pSale_pi each equal to 30. The first entry
        /// whose id matches wins.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static void GetCostumeProduct(ViewType pViewType, string pId, out BadgeType pBadgeType, out int pSale_pw, out int pSale_pm, out int pSale_pi, out int pSale_sw, out int pSale_sm, out int pSale_si)
        {
            pBadgeType = BadgeType.x;
            pSale_pw = pSale_pm = pSale_pi = pSale_sw = pSale_sm = pSale_si = 0;

            switch(pViewType)
            {
                case ViewType.Sell:
                case ViewType.SellSet:
                case ViewType.SellActEmot:
                {
                    CostumeProduct product = null;

                    for(int i = 0; i < productList.Count; i++)
                    {
                        if(productList[i].costume_id.Equals(pId) == true)
                        {
                            product = productList[i];
                            break;
                        }
                    }

                    if(product != null)
                    {
                        pBadgeType = GetBadgeTypeFromString(product.badge);
                        pSale_pw = product.sale_w;
                        pSale_pm = product.sale_m;
                        pSale_pi = product.sale_i;
                    }
                }
                break;

                case ViewType.SellLicense:
                {
                    LicenseProduct product = null;

                    for(int i = 0; i < licProductList.Count; i++)
                    {
                        if(licProductList[i].costume_id.Equals(pId) == true)
                        {
                            product = licProductList[i];
                            break;
                        }
                    }

                    if(product != null)
                    {
                        pBadgeType = GetBadgeTypeFromString(product.badge);
                        pSale_pw = product.sale_w;
                        pSale_pm = product.sale_m;
                        pSale_pi = product.sale_i;
                        // A license product that is found returns here, so it never receives
                        // surprise rates. A license id that is not found still goes on to the
                        // surprise search.
                        return;
                    }
                }
                break;

                case ViewType.SellBrand:
                {
                    BrandProduct product = null;

                    for(int i = 0; i < brandProductList.Count; i++)
                    {
                        if(brandProductList[i].costume_id.Equals(pId) == true)
                        {
                            product = brandProductList[i];
                            break;
                        }
                    }

                    if(product != null)
                    {
                        pBadgeType = GetBadgeTypeFromString(product.badge);
                        pSale_pw = product.sale;
                        pSale_pm = product.sale;
                        pSale_pi = product.sale;
                    }
                }
                break;

                // Every other view type, such as NotSell or MgItem, returns the default outputs
                // without searching the surprise list.
                default:
                    return;
            }

            // This search runs for the Sell group and for brand views, whether or not the catalog
            // search above found a product. An item can therefore carry surprise rates with no
            // package entry.
            SurpriseShopProduct surpriseProduct = null;

            for(int i = 0; i < surpriseProductList.Count; i++)
            {
                if(surpriseProductList[i].costumeId.Equals(pId) == true)
                {
                    surpriseProduct = surpriseProductList[i];
                    break;
                }
            }

            if(surpriseProduct == null)
            {
                return;
            }

            pSale_sw = surpriseProduct.sale_w;
            pSale_sm = surpriseProduct.sale_m;
            pSale_si = surpriseProduct.sale_i;
        }

        /// <summary>
        /// Reads the current and next discounts from the surprise table, and the ruby cost of the
        /// next step. Both counts are clamped to the table's last index and matched against each
        /// entry's cnt field, not its position. For example, with five entries whose cnt runs from
        /// 0 to 4, a current count of 2 gives entries 2 and 3 and no surcharge. A current count of
        /// 6 gives entry 4 for both, with 500 × (7 − 4) = 1500 added to that entry's ruby cost. An
        /// empty table gives zero for all three outputs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static void GetSurpriseSaleInfo(out int pNowSale, out int pNextSale, out int pNextRuby)
        {
            SurpriseShopSalePrice nowCntSale = null;
            SurpriseShopSalePrice nextCntSale = null;

            int maxCount = surpriseSalePriceList.Count - 1;
            int nowCnt = Mathf.Min(surpriseSaleNowCnt, maxCount);
            int nextCnt = Mathf.Min(surpriseSaleNowCnt + 1, maxCount);

            for(int i = 0; i < surpriseSalePriceList.Count; i++)
            {
                if(surpriseSalePriceList[i].cnt == nowCnt)
                {
                    nowCntSale = surpriseSalePriceList[i];
                    break;
                }
            }

            for(int i = 0; i < surpriseSalePriceList.Count; i++)
            {
                if(surpriseSalePriceList[i].cnt == nextCnt)
                {
                    nextCntSale = surpriseSalePriceList[i];
                    break;
                }
            }

            pNowSale = (nowCntSale == null)? 0 : nowCntSale.dc;
            pNextSale = (nextCntSale == null)? 0 : nextCntSale.dc;
            pNextRuby = (nextCntSale == null)? 0 : nextCntSale.ruby + MAX_SURPRISE_SALE_CNT_OVER_RUBY * Mathf.Max(surpriseSaleNowCnt + 1 - maxCount, 0);
        }

        /// <summary>
        /// Returns the couple item's sale_w plus the shared couple rate. For example, 20 plus a
        /// rate of 10 gives 30. An item missing from the couple list gives 0, and the rate is not
        /// added in that case. This sum is not capped here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static int GetCoupleSurpriseSale(string pId)
        {
            SurpriseShopProduct item = null;

            for(int i = 0; i < surpriseCoupleProductList.Count; i++)
            {
                if(surpriseCoupleProductList[i].costumeId.Equals(pId) == true)
                {
                    item = surpriseCoupleProductList[i];
                    break;
                }
            }

            int result = (item == null)? 0 : item.sale_w + coupleFashionSaleRate;

            return result;
        }

        /// <summary>
        /// Fills a separate item catalog, used only by GetItemProduct. A null argument becomes an
        /// empty list.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static void SetProductList(List<CostumeItemProduct> pList)
        {
            itemProductList = pList ?? new List<CostumeItemProduct>();
        }

        /// <summary>
        /// Returns the first entry whose item_id matches, or null if there is none.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static CostumeItemProduct GetItemProduct(string pID)
        {
            CostumeItemProduct item = null;

            for(int i = 0; i < itemProductList.Count; i++)
            {
                if(itemProductList[i].item_id.Equals(pID) == true)
                {
                    item = itemProductList[i];
                    break;
                }
            }

            return item;
        }

        /// <summary>
        /// Uses the same part groups as the ticket branch of GetItemPrice and as
        /// GetTicketCountFromParts: w to z give the tc ticket icon, f gives tf, and a and b give
        /// ta. Any other part gives an empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static string GetTicketIconPathFromParts(UIHelper.PartsCostume pParts)
        {
            switch(pParts)
            {
                case UIHelper.PartsCostume.w:
                case UIHelper.PartsCostume.x:
                case UIHelper.PartsCostume.y:
                case UIHelper.PartsCostume.z:
                {
                    return UIHelper.GetIconPath(UIHelper.ICO.ticket, UIHelper.Ticket.tc.ToString());
                }

                case UIHelper.PartsCostume.f:
                {
                    return UIHelper.GetIconPath(UIHelper.ICO.ticket, UIHelper.Ticket.tf.ToString());
                }

                case UIHelper.PartsCostume.a:
                case UIHelper.PartsCostume.b:
                {
                    return UIHelper.GetIconPath(UIHelper.ICO.ticket, UIHelper.Ticket.ta.ToString());
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Computes the price for one purchase from pRevalue, the period and the part. With
        /// tickets, it returns a fixed ticket count, or -1 for periods q and i. With any other
        /// price type, it multiplies the base value by a period factor, subtracts the combined
        /// discount percent (capped), and rounds up. pEventSale and pCouponSale are percentages
        /// added to the discounts that come from the user and the price type.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static int GetItemPrice(PriceType pPriceType, UIHelper.Period pPeriod, UIHelper.PartsCostume pParts = UIHelper.PartsCostume.n, float pRevalue = 0f, int pEventSale = 0, bool pIsItem = false, bool pIsFam = false, int pCouponSale = 0)
        {
            // The base value is truncated toward zero, so 99.9 becomes 99. In the ticket branch, a
            // part outside the three ticket groups returns this truncated value unchanged.
            int result = (int)pRevalue;

            // Parts c and d are the parts that GetCostumeType maps to pet and djbox.
            bool isPartsDet = pParts == UIHelper.PartsCostume.c || pParts == UIHelper.PartsCostume.d;

            //! 2019.06.11 : 곤듀 패치로 타임어택 시간권 및 유니크코스튬 (특정 파츠) 구입 시 기존 3일권의 가격으로 시간권 구매가 가능하도록 처리.
            if(pPeriod == UIHelper.Period.i)
            {
                // For c and d, period i is switched to q before any pricing. The ticket branch
                // then returns -1, and the ruby branch applies the q factor.
                if(isPartsDet == true)
                {
                    pPeriod = UIHelper.Period.q;
                }
            }

            bool isDnPrice = false;
            bool isDfPrice = false;

            if(pPriceType == PriceType.Ticket)
            {
                // Periods q and i cannot be paid with tickets, and -1 tells the caller so.
                if(pPeriod == UIHelper.Period.q || pPeriod == UIHelper.Period.i)
                {
                    return -1;
                }

                int index = (int)pPeriod;

                switch(pParts)
                {
                    case UIHelper.PartsCostume.w:
                    case UIHelper.PartsCostume.x:
                    case UIHelper.PartsCostume.y:
                    case UIHelper.PartsCostume.z:
                        result = NEED_TICKET_COSTUME[index];
                        break;
                    case UIHelper.PartsCostume.a:
                    case UIHelper.PartsCostume.b:
                        result = NEED_TICKET_ACC[index];
                        break;
                    case UIHelper.PartsCostume.f:
                        result = NEED_TICKET_FACE[index];
                        break;
                }
            }
            else
            {
                // isDnPrice becomes true only for Brand. It makes periods q and i charge the base
                // value once instead of multiplying it.
                isDnPrice = false;

                // Decoration pricing covers every part whose enum value lies from g through the
                // last part, g. Changing the order of PartsCostume changes which parts fall in this
                // range. It also switches the cap from MAX_SALE_RATE to MAX_DECO_RATE.
                isDfPrice = (pParts >= UIHelper.PartsCostume.g && pParts <= UIHelper.PartsCostume.g);

                // The period multiplier below changes this working copy. The original pRevalue is
                // reread only by the default case.
                int revalueAtRate = result;
                int saleRate = 0;

                // Discount sources: the VIP discount, the VIP decoration discount (only for parts
                // in the decoration range), and the general fashion sale rate.
                int goldDiscountRate = NetManager.vipStatus.discount;
                int dfDiscountRate = !isDfPrice ? 0 : NetManager.vipStatus.discount_deco;
                int baseDiscountRate = NetManager.FashionSaleRate;

                // Gifts never get the VIP discount. Gifted items also lose the fashion rate.
                if(pPriceType == PriceType.Gift)
                {
                    if(pIsItem == true)
                    {
                        baseDiscountRate = 0;
                    }

                    goldDiscountRate = 0;
                }
                else if(pPriceType == PriceType.License)
                {
                    // License prices keep only the event, coupon and decoration discounts.
                    goldDiscountRate = 0;
                    baseDiscountRate = 0;
                }
                else if(pPriceType == PriceType.Brand)
                {
                    goldDiscountRate = 0;
                    isDnPrice = true;
                    // Brand prices ignore the caller's period: c and d become i, and every other
                    // part becomes q. Because isDnPrice is set, both periods charge the base value
                    // once.
                    pPeriod = isPartsDet ? UIHelper.Period.i : UIHelper.Period.q;
                }
                else if(pPriceType == PriceType.Normal)
                {
                    // Items and decoration parts skip the fashion rate. When pIsFam is true, both
                    // the VIP and the fashion rates are dropped.
                    if(pIsItem == true || isDfPrice == true)
                    {
                        baseDiscountRate = 0;
                    }

                    if(pIsFam == true)
                    {
                        goldDiscountRate = 0;
                        baseDiscountRate = 0;
                    }
                }

                // Period factors: w gives ×1 (×2 for items), td and oh give ×1, q gives ×4 (×1 for
                // brand), th gives ×2, i gives ×6 (×1 for items or brand), m gives ×2, gift_rb_1
                // gives ×1 and gift_rb_3 gives ×3. Any other period returns the untouched base
                // value. For example, a normal costume with base 100 and period q costs 400 before
                // discounts.
                switch(pPeriod)
                {
                    case UIHelper.Period.w: result = !pIsItem ? revalueAtRate : revalueAtRate * 2; break; //! 아이템 7일 가격은 유저가 입력한 임의의 루비의 2배.
                    case UIHelper.Period.td: result = revalueAtRate; break;
                    case UIHelper.Period.oh: result = revalueAtRate; break;
                    case UIHelper.Period.q:
                    {
                        result = isDnPrice ? revalueAtRate : revalueAtRate * 4;
                    }
                    break;
                    case UIHelper.Period.th:
                        revalueAtRate *= 2;
                        result = revalueAtRate;
                        break;
                    case UIHelper.Period.i:
                    {
                        result = (pIsItem || isDnPrice) ? revalueAtRate : (revalueAtRate *= 6);
                    }
                    break;
                    case UIHelper.Period.m: revalueAtRate *= 2; result = revalueAtRate; break;
                    case UIHelper.Period.gift_rb_1:
                    {
                        result = revalueAtRate;
                    }
                    break;
                    case UIHelper.Period.gift_rb_3:
                    {
                        revalueAtRate *= 3;
                        result = revalueAtRate;
                    }
                    break;
                    default: result = (int)pRevalue;
                        break;
                }

                // Continuing the example: event 10, VIP 20 and fashion 15 add up to 45 percent, so
                // 400 becomes ceil(400 × 55 × 0.01) = 220. If the rates add up to 95, the sum is
                // capped at 90 and the price becomes 40. A rate of zero skips the rounding step
                // entirely.
                saleRate = Mathf.Min(pEventSale + goldDiscountRate + pCouponSale + baseDiscountRate + dfDiscountRate, isDfPrice ? MAX_DECO_RATE : MAX_SALE_RATE);

                if(saleRate != 0)
                {
                    result = Mathf.CeilToInt(result * (100 - saleRate) * 0.01f);
                }
            }

            return result;
        }

        /// <summary>
        /// License views map to License and brand views map to Brand. Every other view gives Gift
        /// or Normal depending on pIsGift. This method never returns Ticket.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static PriceType GetPriceType(ViewType pViewType, bool pIsGift = false)
        {
            switch(pViewType)
            {
                case ViewType.SellLicense:
                case ViewType.NotSellLicense:
                    return PriceType.License;

                case ViewType.SellBrand:
                case ViewType.NotSellBrand:
                    return PriceType.Brand;

                default:
                    return pIsGift ? PriceType.Gift : PriceType.Normal;
            }
        }

        /// <summary>
        /// Casts the integer without a range check. A value outside the enum falls to the default
        /// case.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static PriceType GetPriceType(int pViewType, bool pIsGift = false)
        {
            return GetPriceType((ViewType)pViewType, pIsGift);
        }

        /// <summary>
        /// Returns how many tickets of the part's group the user holds, read from
        /// NetManager.monetary. Parts without a ticket group return -99.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static int GetTicketCountFromParts(UIHelper.PartsCostume parts)
        {
            switch(parts)
            {
                case UIHelper.PartsCostume.w:
                case UIHelper.PartsCostume.x:
                case UIHelper.PartsCostume.y:
                case UIHelper.PartsCostume.z:
                {
                    return NetManager.monetary.tc;
                }

                case UIHelper.PartsCostume.a:
                case UIHelper.PartsCostume.b:
                {
                    return NetManager.monetary.ta;
                }

                case UIHelper.PartsCostume.f:
                {
                    return NetManager.monetary.tf;
                }
            }

            return -99;
        }

        /// <summary>
        /// True for the seven parts that have a ticket price in GetItemPrice: w, x, y, z, f, a and
        /// b.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static bool IsTicketBuyable(UIHelper.PartsCostume pParts)
        {
            switch(pParts)
            {
                case UIHelper.PartsCostume.w:
                case UIHelper.PartsCostume.x:
                case UIHelper.PartsCostume.y:
                case UIHelper.PartsCostume.z:
                case UIHelper.PartsCostume.f:
                case UIHelper.PartsCostume.a:
                case UIHelper.PartsCostume.b:
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only parts c, d, e, m and o map to a special kind. Every other part counts as a plain
        /// costume.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static CostumeType GetCostumeType(UIHelper.PartsCostume pParts)
        {
            switch(pParts)
            {
                case UIHelper.PartsCostume.c: return CostumeType.pet;
                case UIHelper.PartsCostume.d: return CostumeType.djbox;
                case UIHelper.PartsCostume.e: return CostumeType.emot;
                case UIHelper.PartsCostume.m: return CostumeType.motion;
                case UIHelper.PartsCostume.o: return CostumeType.effect;
            }

            return CostumeType.costume;
        }

        /// <summary>
        /// Only RING_SHIELD_ITEM has a ticket key. A null id or any other id gives an empty string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static string GetTicketItemKey(string pItemID)
        {
            if(pItemID != null)
            {
                switch(pItemID)
                {
                    case RING_SHIELD_ITEM: return UIHelper.Ticket.tr.ToString();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// A set id of 0 returns null without touching the table. Any other value, including a
        /// negative one, goes to the table lookup.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static List<AvatarCostumeParam> GetSetItemList(int pSetID)
        {
            if(pSetID == 0) return null;

            return NetTable.GetAvatarCostumeParamListSetID(pSetID);
        }

        /// <summary>
        /// Returns the lowest part value among the set's pieces, starting from d, so the result is
        /// never above d. An empty list returns d. The list from the table is dereferenced, so the
        /// set id must exist there.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static int GetSetItemTopParts(int setid)
        {
            var avatarlist = NetTable.GetAvatarCostumeParamListSetID(setid);

            UIHelper.PartsCostume topParts = UIHelper.PartsCostume.d;
            UIHelper.PartsCostume parts = UIHelper.PartsCostume.d;

            for(int i = 0; i < avatarlist.Count; i++)
            {
                parts = avatarlist[i].parts;
                if(topParts <= parts) continue;

                topParts = parts;
            }

            return (int)topParts;
        }

        /// <summary>
        /// Parses the string into a StoreSubTab, passing w as the fallback argument to ConvertEnum.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static StoreSubTab GetStoreSubTabFromString(string pParts)
        {
            return pParts.ConvertEnum<StoreSubTab>(StoreSubTab.w);
        }

        /// <summary>
        /// Only the five Sell views are buyable. The NotSell views, the gacha views and the reward
        /// views are not.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static bool IsBuyAbleItem(ViewType pViewType)
        {
            switch(pViewType)
            {
                case ViewType.Sell:
                case ViewType.SellSet:
                case ViewType.SellActEmot:
                case ViewType.SellLicense:
                case ViewType.SellBrand:
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Casts the integer without a range check and reuses the enum overload.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static bool IsBuyAbleItem(int pViewType)
        {
            ViewType viewType = (ViewType)pViewType;
            return IsBuyAbleItem(viewType);
        }

        /// <summary>
        /// True for both license views, whether or not the item is on sale.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static bool IsLicenseProduct(ViewType pViewType)
        {
            switch(pViewType)
            {
                case ViewType.SellLicense:
                case ViewType.NotSellLicense:
                {
                    return true;
                }
            }

            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static bool IsLicenseProduct(int pViewType)
        {
            return IsLicenseProduct((ViewType)pViewType);
        }

        /// <summary>
        /// True for both brand views, whether or not the item is on sale.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static bool IsBrandProduct(ViewType pViewType)
        {
            switch(pViewType)
            {
                case ViewType.SellBrand:
                case ViewType.NotSellBrand:
                {
                    return true;
                }
            }

            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static bool IsBrandProduct(int pViewType)
        {
            return IsBrandProduct((ViewType)pViewType);
        }

        /// <summary>
        /// Covers the two magic gacha views, MgSet and MgItem.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static bool IsMagicGachaItem(ViewType pViewType)
        {
            return pViewType == ViewType.MgSet || pViewType == ViewType.MgItem;
        }

        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static bool IsMagicGachaItem(int pViewType)
        {
            return IsMagicGachaItem((ViewType)pViewType);
        }

        /// <summary>
        /// Parses a product's badge string, passing x as the fallback argument. GetCostumeProduct
        /// calls this for every product it finds.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static BadgeType GetBadgeTypeFromString(string pBadge)
        {
            return pBadge.ConvertEnum<BadgeType>(BadgeType.x);
        }

        /// <summary>
        /// The exact-id table is checked first, and the CP_BUFF_PER_ITEMS keys second. Any other id
        /// gives NONE. pItemID must not be null, because Dictionary lookups throw
        /// ArgumentNullException for a null key.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
        public static ItemNoticeType GetItemNoticeType(string pItemID)
        {
            ItemNoticeType result = ItemNoticeType.NONE;

            if(itemNoticeKeys == null)
            {
                // The capacity of 17 matches the 17 entries. The integers are private indices that
                // only the switch below uses, so when an id is added, its number and its switch
                // case must be added together.
                itemNoticeKeys = new Dictionary<string, int>(17);
                itemNoticeKeys.Add(ALL_BUFF_ITEM, 0);
                itemNoticeKeys.Add(AUTO_KEY_NOTE_ITEM, 1);
                itemNoticeKeys.Add(BP_BUFF_ITEM, 2);
                itemNoticeKeys.Add(CP_BUFF_ITEM, 3);
                itemNoticeKeys.Add(DEN_BUFF_ITEM, 4);
                itemNoticeKeys.Add(EXP_BUFF_ITEM, 5);
                itemNoticeKeys.Add(LOVE_PARTY_ITEM, 6);
                itemNoticeKeys.Add(RING_SHIELD_ITEM, 7);
                itemNoticeKeys.Add(SP_BUFF_ITEM, 8);
                itemNoticeKeys.Add(VIP_ITEM_ID, 9);
                itemNoticeKeys.Add(WEDDING_ITEM, 10);
                itemNoticeKeys.Add(EXP_20_BUFF_ITEM, 11);
                itemNoticeKeys.Add(DEN_20_BUFF_ITEM, 12);
                itemNoticeKeys.Add(GRADE_ON_OFF_ITEM, 13);
                itemNoticeKeys.Add(RB_GIFT_ITEM, 14);
                itemNoticeKeys.Add(WEDDING_FREEPASS_ITEM, 15);
                itemNoticeKeys.Add(LOVE_PARTY_FREEPASS_ITEM, 16);
            }

            int key = -1;

            // Computed before the table lookup, but consulted only when the id is not in the
            // table.
            bool isCpBuffPerItem = CP_BUFF_PER_ITEMS.ContainsKey(pItemID);

            if(itemNoticeKeys.TryGetValue(pItemID, out key))
            {
                switch(key)
                {
                    case 0: return ItemNoticeType.ALL_BUFF;
                    case 1: return ItemNoticeType.AUTO_KEY;
                    case 2: return ItemNoticeType.BP_BUFF;
                    case 3: return ItemNoticeType.CP_BUFF;
                    case 4: return ItemNoticeType.DEN_BUFF;
                    case 5: return ItemNoticeType.EXP_BUFF;
                    case 6: return ItemNoticeType.LOVE_TIX;
                    case 7: return ItemNoticeType.RING_TIX;
                    case 8: return ItemNoticeType.SP_BUFF;
                    case 9: return ItemNoticeType.VIP;
                    case 10: return ItemNoticeType.WEDDING_TIX;
                    case 11: return ItemNoticeType.EXP_20_BUFF;
                    case 12: return ItemNoticeType.DEN_20_BUFF;
                    case 13: return ItemNoticeType.GRADE_ON_OFF;
                    case 14: return ItemNoticeType.RB_GIFT;
                    case 15: return ItemNoticeType.WEDDING_FREEPASS;
                    case 16: return ItemNoticeType.LOVE_FREEPASS;
                }
            }
            else if(isCpBuffPerItem == true)
            {
                return ItemNoticeType.CP_BUFF_PER;
            }

            return result;
        }

        /// <summary>
        /// The UI text key of the notice shown before buying or using an item, and the size of its
        /// alert box; an item with no notice gives an empty key.
        /// </summary>
        public static string GetItemNoticeKey(string pItemID, out Vector2 pAlertSize)
        {
            // Every item uses the same 700 × 400 alert size. Types without a fixed key map to
            // "item_notice_" plus the lowercased enum name: CP_BUFF_PER gives
            // "item_notice_cp_buff_per", and VIP gives "item_notice_vip".
            pAlertSize = new Vector2(700f, 400f);
            ItemNoticeType type = GetItemNoticeType(pItemID);
            switch(type)
            {
                case ItemNoticeType.NONE:           return string.Empty;
                case ItemNoticeType.GRADE_ON_OFF:   return "item_grade_onoff";
                case ItemNoticeType.RING_TIX:       return "ring_shield_usenotice";
            }
            return string.Format("item_notice_{0}", type.ToString().ToLower());
        }

        /// <summary>
        /// When an item is flagged both new and hot, new wins. With neither flag, it returns the
        /// transparent Color.clear. The Color32 fields convert implicitly to Color.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Color GetShopItemColor(bool isHot, bool isNew)
        {
            if(isNew)
                return newColor;

            if(isHot)
                return hotColor;

            return Color.clear;
        }

        /// <summary>
        /// Checks the id against BUFF_ITEMS, BUFF_20_ITEMS and the CP_BUFF_PER_ITEMS keys. Any
        /// match counts as a buff item.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsBuffItem(string pItemId)
        {
            return BUFF_ITEMS.Exists(pItemId) || BUFF_20_ITEMS.Exists(pItemId) || CP_BUFF_PER_ITEMS.ContainsKey(pItemId);
        }

        /// <summary>
        /// Parses the box type, passing energy as the fallback. Only the ebox, wbox and sbox types
        /// look up an event box. Any other type, or an id with no table entry, returns false.
        /// Otherwise it scans the box's obtain list for a buff item.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static bool IsEBoxContainBuffItem(string pType, string pId)
        {   
            UIHelper.ObtainType obtainType = pType.ConvertEnum<UIHelper.ObtainType>(UIHelper.ObtainType.energy);
            
            bool include_case_type = (obtainType == UIHelper.ObtainType.ebox) ||
                                     (obtainType == UIHelper.ObtainType.wbox) ||
                                     (obtainType == UIHelper.ObtainType.sbox);

            EventBoxParam dataParam = null;

            if(include_case_type) {
                dataParam = NetTable.GetEventBoxParam(pId);
            }

            if(dataParam == null) 
                return false;

            bool include_buff_item = false;

            // 오브젝트들을 순회.
            // 이중에 하나라도 정기권 버프아이템을 발견하면 true
            var objs = dataParam.GetObtainList();            
            // The loop stops at the first buff item it finds. An empty obtain list leaves the
            // result false.
            for(int i = 0, idx = objs.Length; i < idx; ++i)
            {
                if(IsBuffItem(objs[i].id))
                {
                    include_buff_item = true;
                }

                if(include_buff_item) break;
            }

            return include_buff_item;
        }

        /// <summary>
        /// Normal is 0, so MAX equals 5, the number of members declared before it.
        /// </summary>
        public enum SortType
        {
            Normal = 0,
            Ruby_High,
            Ruby_Low,
            Den_High,
            Den_Low,
            MAX
        }

        /// <summary>
        /// CostumeShopParam casts the table's integer view field to this enum, so each member's
        /// value follows declaration order: NotSell is 0, Sell is 1, and so on. Reordering the
        /// members changes what every stored view value means.
        /// </summary>
        public enum ViewType
        {
            NotSell,
            Sell,

            MgItem,

            SellSet,
            EventSet,
            MgSet,

            NotViewSet,

            SellActEmot,
            NotSellActEmot,

            SellLicense,
            NotSellLicense,

            SellBrand,
            NotSellBrand,

            NotSellReward,
        }

        /// <summary>
        /// GetCostumeType produces these values. GetNetTable, GetShopMessage and OnBuyItem switch
        /// on them.
        /// </summary>
        public enum CostumeType
        {
            costume,
            pet,
            djbox,
            effect,
            emot,
            motion
        }

        /// <summary>
        /// GetStoreSubTabFromString parses strings by member name, so renaming a member changes
        /// which strings match.
        /// </summary>
        public enum StoreSubTab
        {
            s,
            n,
            h,
            r,
            w,
            x,
            y,
            z,

            t,
            f,
            a,
            b,
            c,
            d,
            o,      // 효과
            e,
            m,      // 모션
            v,
        }

        /// <summary>
        /// GetItemPrice branches on this: Ticket uses fixed ticket counts, and the others choose
        /// which discounts apply.
        /// </summary>
        public enum PriceType
        {
            Normal,
            Ticket,
            Gift,
            License,
            Brand,
        }

        /// <summary>
        /// x is 0 and serves as the fallback when a badge string cannot be parsed or a product is
        /// not found.
        /// </summary>
        public enum BadgeType
        {
            x = 0,
            h,
            n
        }

        /// <summary>
        /// The member name becomes part of the gacha item id through GACHA_PREFIX_KEY, so renaming
        /// a member changes the ids. rb1 is 0, so it is the default for an unset field.
        /// </summary>
        public enum GachaType
        {
            rb1 = 0,
            rb,
            dn,
            sc,
            rb2     // 루비 뽑기2
        }
        
        /// <summary>
        /// The second ItemShopParam constructor casts an integer to this enum, so the declaration
        /// order fixes what each stored number means.
        /// </summary>
        public enum ItemType
        {
            ItemDay,
            ItemHour,
            ItemInf,
            Gacha,
            Crew,
            ItemCnt,
            ItemGift
        }

        /// <summary>
        /// GetItemNoticeKey lowercases these names to build UI text keys, except for NONE,
        /// GRADE_ON_OFF and RING_TIX. Renaming any other member changes its key.
        /// </summary>
        public enum ItemNoticeType
        {
            NONE,
            VIP,
            ALL_BUFF,
            EXP_BUFF,
            DEN_BUFF,
            SP_BUFF,
            CP_BUFF,
            BP_BUFF,
            AUTO_KEY,
            WEDDING_TIX,
            LOVE_TIX,
            RING_TIX,
            
            EXP_20_BUFF,
            DEN_20_BUFF,
            GRADE_ON_OFF,
            RB_GIFT,
            WEDDING_FREEPASS,
            LOVE_FREEPASS,
            CP_BUFF_PER
        }

        // Param 중첩 관련으로 Class화..
        public class ItemShopParam
        {
            /// <summary>
            /// revalueType is the currency and revalue is the amount for the listed price.
            /// </summary>
            public UIHelper.Money       revalueType;
            public string               itemID;
            public string               thumb;
            public ItemType             itemType;
            public GachaType            gachaType;
            public int                  count;
            public int                  revalue;
            public int                  view;
            public int                  lvl;
            public int                  grade;
            public CoolTimeGacha.Cool   coolTimeData;   //! 코인 뽑기 쿨타임 Data
            public DateTime             pivotTime;   //! 뽑기 쿨타임 기준 시간

            /// <summary>
            /// A draw: its id is the gacha text key for type and count, e.g. "gacha_rb_10".
            /// </summary>
            public ItemShopParam(UIHelper.Money pRevalueType, GachaType pGachaType, int pCount, int pRevalue, CoolTimeGacha.Cool pCoolTimeData, DateTime pPivotTime)
            {
                revalueType = pRevalueType;
                itemID = string.Format(GACHA_PREFIX_KEY, pGachaType.ToString(), pCount);
                // The gacha constructor leaves thumb, view, lvl and grade at their default values.
                itemType = ItemType.Gacha;
                gachaType = pGachaType;
                count = pCount;
                revalue = pRevalue;
                coolTimeData = pCoolTimeData;
                pivotTime = pPivotTime;
            }

            /// <summary>
            /// The constructor for ordinary items casts pItemType to ItemType without checking it.
            /// It leaves gachaType at rb1, so GetTicketType on such an object returns tj.
            /// </summary>
            public ItemShopParam(string pItemID, string pThumb, int pItemType, UIHelper.Money pRevalueType, int pRevalue, int pView, int pLvl, int pGrade)
            {
                itemID = pItemID;
                thumb = pThumb;
                itemType = (ItemType)pItemType;
                revalueType = pRevalueType;
                revalue = pRevalue;
                view = pView;
                lvl = pLvl;
                grade = pGrade;
            }

            /// <summary>
            /// rb2 maps to ticket tl and rb1 to tj. Every other gacha type, including rb, dn and
            /// sc, maps to tg.
            /// </summary>
            public UIHelper.Ticket GetTicketType()
            {
                switch(gachaType)
                {
                    case GachaType.rb2:     return UIHelper.Ticket.tl;
                    case GachaType.rb1:     return UIHelper.Ticket.tj;
                    default:                return UIHelper.Ticket.tg;
                }
            }
        }

        /// <summary>
        /// Wraps a costume table row together with its shop sale state. The sale_p fields come from
        /// the catalog lists and the sale_s fields from the surprise list. sale_w, sale_m and
        /// sale_i add the two together.
        /// </summary>
        public class CostumeShopParam : BaseCostumeParam
        {
            public CostumeType itemType;
            public ViewType viewType;
            public string itemID;
            public string gender;
            public int set_id;
            public int grade;

            public BadgeType badgeType;

            // 배지타입에 따라 차감될 통신용 // sale_p* -> 패키지 세일 sale_s* -> 서프라이즈 세일
            public int sale_pw;
            public int sale_pm;
            public int sale_pi;
            public int sale_sw;
            public int sale_sm;
            public int sale_si;

            /// <summary>
            /// This constructor skips the sale lookup, so the badge stays x and every rate stays
            /// zero until UpdateBadgeAndSaleInfo is called.
            /// </summary>
            public CostumeShopParam(BaseCostumeParam pParam) : this(pParam, false) {}

            /// <summary>
            /// Copies the table row. Pets, DJ boxes, emoticons and motions keep their kind in parts;
            /// a set piece keeps its own slot. pUpdateSaleInfo also reads the badge and sale rates.
            /// </summary>
            public CostumeShopParam(BaseCostumeParam pParam, bool pUpdateSaleInfo)
            {
                loadFolder = pParam.loadFolder;
                view = pParam.view;
                thumbs = pParam.thumbs;
                set_motion_id = pParam.set_motion_id;
                revalue_type = pParam.revalue_type;
                revalue = pParam.revalue;
                parts = pParam.isSet ? pParam.parts : pParam.convertParts;

                itemID = pParam.ID;
                itemType = pParam.GetCostumeType();
                // The integer view field from the table is reinterpreted as a ViewType, which
                // decides where GetCostumeProduct searches.
                viewType = (ViewType)pParam.view;
                // Only AvatarCostumeParam rows carry gender, set id and grade. For other rows,
                // gender stays null, so isEquipable is true, and set_id stays 0, so isSet is
                // false.
                AvatarCostumeParam costume = pParam as AvatarCostumeParam;
                if (costume != null)
                {
                    gender = costume.gender;
                    set_id = costume.set_id;
                    grade = costume.grade;
                }

                // The lookup copies values from the static lists at this moment. A later
                // SetProductList call does not reach this object until UpdateBadgeAndSaleInfo runs
                // again.
                if (pUpdateSaleInfo)
                    UpdateBadgeAndSaleInfo();
            }

            /// <summary>
            /// The item sold at another price, e.g. a family-shop item priced in family coins.
            /// </summary>
            public CostumeShopParam(BaseCostumeParam pParam, int pRevalue, string pRevalueType) : this(pParam, false)
            {
                // These assignments run after the chained constructor, so they overwrite the
                // copied price. Sale info is not loaded on this path.
                revalue = pRevalue;
                revalue_type = pRevalueType;
            }

            /// <summary>
            /// Returns a djbox row from djboxListDictionary, or a pet row from GetPetParam. For
            /// every other kind, it returns this object. The result is null when the lookup finds
            /// nothing or when the object is not a T.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            public T GetNetTable < T > () where T : class
            {
                object temp = null;

                switch(itemType)
                {
                    case CostumeType.djbox:
                    {
                        temp = NetTable.djboxListDictionary.ContainsKey(this.itemID) ? NetTable.djboxListDictionary[this.itemID] : null;
                    }
                    break;

                    case CostumeType.pet:
                    {
                        temp = NetTable.GetPetParam(this.itemID);
                    }
                    break;

                    default:
                    {
                        temp = this;
                    }
                    break;
                }
                
                return (temp is T) ? temp as T : null;
            }

            public override string ID
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return itemID; }
            }

            /// <summary>
            /// Package and surprise rates add up: for example, package 10 plus surprise 15 gives
            /// 25.
            /// </summary>
            public int sale_w
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return sale_pw + sale_sw; }
            }
            
            public int sale_m
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return sale_pm + sale_sm; }
            }
            
            public int sale_i
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return sale_pi + sale_si; }
            }

            /// <summary>
            /// Only sale_sw is tested. An item with only sale_sm or sale_si set does not count as a
            /// surprise-sale item.
            /// </summary>
            public bool IsSurpriseSaleItem
            {
                [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
                get { return sale_sw > 0; }
            }

            /// <summary>
            /// The surprise notice takes precedence over every item kind. Pets and DJ boxes format
            /// values from their own table rows, which must exist, because the fields of those rows
            /// are read directly. Effects and motions use fixed texts, and every other kind returns
            /// an empty string.
            /// </summary>
            public string GetShopMessage
            {
                [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
                get
                {
                    if(IsSurpriseSaleItem == true)
                    {
                        return string.Format(NetTable.GetUITxt("sshop_notice"), ShopHelper.SurpriseBuyCnt);
                    }

                    switch(itemType)
                    {
                        // 펫일 때 경험치
                        case CostumeType.pet:
                        {
                            PetParam pet = this.GetNetTable<PetParam>();
                            return string.Format(NetTable.GetUITxt("store_costume_pet_purchase_msg"), pet.add_exp);
                        }

                        case CostumeType.effect:                    return NetTable.GetUITxt("store_costume_effect_purchase_msg");
                        case CostumeType.motion:                    return NetTable.GetUITxt("store_costume_motion_purchase_msg");

                        case CostumeType.djbox:                 // 도우미 방 한칸과 경험치
                        {
                            DJBoxParam djbox = this.GetNetTable<DJBoxParam>();
                            return string.Format(NetTable.GetUITxt("store_costume_djbox_purchase_msg"), djbox.add_room_exp4, djbox.add_room_exp1);
                        }
                    }

                    // emot
                    return string.Empty;
                }
            }

            [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            public void OnBuyItem()
            {
                // Equivalent to a non-gift purchase with no close callback.
                OnBuyItem(false, false, null);
            }

            [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            public void OnBuyItem(bool pIsGift)
            {
                OnBuyItem(false, pIsGift, null);
            }

            /// <summary>
            /// Pets get a 700 × 400 confirmation, and DJ boxes, effects and motions get a 750 × 450
            /// one. A surprise-sale item always uses 700 × 400, whatever its kind. Items with an
            /// alert open the shop from the alert's callback, and the others open it at once.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            public void OnBuyItem(bool pisPossessionAndInfinity, bool pisGift, System.Action pCallback)
            {
                AlertBox.AlertParam alert = null;

                switch(itemType)
                {
                    case CostumeType.pet:
                    {
                        alert = AlertBox.AlertParam.alertParam_confirm_700_400;
                    }
                    break;

                    case CostumeType.djbox:
                    case CostumeType.effect:
                    case CostumeType.motion:
                    {
                        alert = AlertBox.AlertParam.alertParam_confirm_750_450;
                    }
                    break;
                }

                if(IsSurpriseSaleItem == true)
                {
                    alert = AlertBox.AlertParam.alertParam_confirm_700_400;
                }

                if(alert != null)
                {
                    UISceneController.Instance.AlertBox
                    (
                        alert.SetContents(GetShopMessage),

                        (pUserSelect) =>
                        {
                            ShowShop(pisPossessionAndInfinity, pisGift, pCallback);
                        }
                    );
                }
                else
                {
                    ShowShop(pisPossessionAndInfinity, pisGift, pCallback);
                }
            }

            [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            private void ShowShop(bool pisPossessionAndInfinity, bool pisGift, System.Action pCallback)
            {
                // An item the user already owns with no time limit shows the error and stops here.
                if(pisPossessionAndInfinity == true)
                {
                    UISceneController.Instance.ErrorAlertBox(NetManager.ErrorCode.ERROR_COSTUME_ALREADY_INDEFINITE);
                    return;
                }

                // This is the same test as isEquipable: an empty gender, the user's own sex, or
                // "a" counts as usable.
                bool isForCurrentUser = string.IsNullOrEmpty(gender) || gender.Equals(NetManager.user.sex) || gender.Equals("a");
                if(isForCurrentUser == false)
                {
                    // An item for another gender can be bought only with rubies. For any other
                    // currency, the not_denitemgift message is shown instead of the buy popup.
                    if(revalue_type.Equals(UIHelper.Money.rb.ToString()) == false)
                    {
                        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetUITxt("store_costume_not_denitemgift"), 32, "message_btn_confirm", "message_btn_cancel"));
                        return;
                    }
                }

                PopItemBuy buyPopup = SingletonWithMono<PopupManager>.Instance.OpenChildPopup<PopItemBuy>();
                // If the popup cannot be opened, the method returns silently and pCallback is
                // never attached.
                if(buyPopup == null)
                {
                    return;
                }

                buyPopup.InitData(this, pisGift);
                buyPopup.SetCloseListener(pCallback);
            }

            [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
            public void UpdateBadgeAndSaleInfo()
            {
                // The out arguments write straight into this object's fields, replacing every
                // badge and sale value at once.
                ShopHelper.GetCostumeProduct(viewType, itemID, out this.badgeType, out this.sale_pw, out this.sale_pm, out this.sale_pi, out this.sale_sw, out this.sale_sm, out this.sale_si);
            }

            /// <summary>
            /// Counts as a set only when set_id is positive, which only an AvatarCostumeParam
            /// source can supply.
            /// </summary>
            public override bool isSet
            {
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get { return set_id > 0; }
            }

            /// <summary>
            /// True for both action-emoticon views, whether or not the item is on sale.
            /// </summary>
            public bool IsActionEmot
            {
                [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
                get { return (this.viewType == ViewType.SellActEmot || this.viewType == ViewType.NotSellActEmot); }
            }

            public bool isEquipable
            {
                // 성별이!! 비었으면 착용제한이 없거나 혹은 자신 또는 모든 성별에 해당될 경우.
                [System.Runtime.CompilerServices.MethodImpl ( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
                get { return string.IsNullOrEmpty(gender) || gender.Equals(NetManager.user.sex) || gender.Equals("a"); }
            }
        }
    }
}
