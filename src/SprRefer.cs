/*
 * Provides sprites assigned in the inspector for currency, energy, remaining days, fam auth, slot
 * and button backgrounds, ranks and content marks, through one shared component. Instance lazily
 * instantiates a prefab from Resources on first access and caches its SprRefer component. Each
 * getter maps a string id, an int or an enum value to an index into one of the serialized arrays.
 * Some getters fall back to baseRect when the key is unknown or out of range. VIP icons come from
 * UISceneController's chatRefer rather than from this object's own fields.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class SprRefer : UIBehaviour
{
    /// <summary>
    /// Filled by Instance on first access; stays null until then.
    /// </summary>
    private static SprRefer m_Instance;

    [SerializeField]
    private Sprite baseRect;



    //==== money
    [SerializeField]
    private Sprite[] goods;
    [SerializeField]
    private Sprite[] bigGoods;

    /// <summary>
    /// The enum order is the index into buttonBG, so the inspector array must list the backgrounds
    /// in this same order.
    /// </summary>
    public enum BUTTON_BG
    {
        BLUE,
        GRAY,
        PUPPLE,
        RED,
        PINK,
        GREEN,
        YELLOW,
    }

    //==== energy
    [SerializeField]
    private Sprite energySprite;
    [SerializeField]
    private Sprite bigEnergySprite;

    //==== remain day
    [SerializeField]
    private Sprite[] remainDaySprite;

    //==== fam auth
    [SerializeField]
    private Sprite[] famAuthSprite;

    //=== Slot Backgound
    public enum Slot_BG
    {
        /// <summary>
        /// A Slot_BG value indexes both rewardBG and costumeBG, so both arrays follow this order.
        /// </summary>
        BASIC,
        BRAND,
        MAGIC,
    }

    [SerializeField]
    private Sprite[] rewardBG;
    [SerializeField]
    private Sprite[] costumeBG;
    [SerializeField]
    private Sprite[] buttonBG;
    [SerializeField]
    private Sprite[] rankSprite;

    //=== Content Mark
    public enum CONTENT_MARK
    {
        /// <summary>
        /// NEW selects markSprite[0] and HOT selects markSprite[1].
        /// </summary>
        NEW = 0,
        HOT,
    }
    [SerializeField]
    private Sprite[] markSprite;



    public static SprRefer Instance
    {
        get
        {
            // A destroyed Unity object also compares equal to null, so access after destruction
            // loads and caches a fresh copy of the prefab.
            if (m_Instance == null)
            {
                GameObject obj = Instantiate(Resources.Load<GameObject>("UI/common/SprRefer"));
                obj.name = "SprRefer";
                m_Instance = obj.GetComponent<SprRefer>();
            }
            return m_Instance;
        }
    }

    public Sprite GetBaseRect()
    {
        return baseRect;
    }

    //======================================================================
    /// <summary> 해당하는 재화의 스프라이트 반환 </summary>
    /// <param name="id"> 재화의 아이디 </param>
    /// <param name="isBig"> 스프라이트 크기 : default로 false, 확대줴이 big 스프라이트 변경해 줘야 할 경우에만 true </param>
    public Sprite GetMoneySprite(string id, bool isBig = false)
    {
        switch (id)
        {
            case "d":
            // The short and long forms of an id share one slot; for example, "d" and "dn" both
            // resolve to index 0.
            case "dn": return isBig == false ? goods[0] : bigGoods[0];
            case "r":
            case "rb": return isBig == false ? goods[1] : bigGoods[1];
            case "s":
            case "sc": return isBig == false ? goods[2] : bigGoods[2];
            case "f":
            case "fc": return isBig == false ? goods[3] : bigGoods[3];
            case "ct": return isBig == false ? goods[4] : bigGoods[4];
            case "cs": return isBig == false ? goods[5] : bigGoods[5];

            // These two ids always return the big sprite, whatever isBig is.
            case "rv": return bigGoods[6];
            case "hc": return bigGoods[7];

            // Any other id, including null, falls through to baseRect.
            default: return GetBaseRect();
        }
    }

    /// <summary> 에너지 스프라이트 반환 </summary>
    /// <param name="isBig"> 스프라이트 크기 : default로 false, 확대할 경우 big 스프라이트 변경해야 할 경우엔 true </param>
    public Sprite GetEnergySprite(bool isBig = false)
    {
        return isBig == false ? energySprite : bigEnergySprite;
    }

    //======================================================================
    public Sprite GetVipIcon(int level)
    {
        // VIP levels are 1-based. With 10 icons, level 10 reads index 9, while level 11 or level 0
        // return baseRect.
        int vipIconSize = UISceneController.Instance.chatRefer.vipLvIcons.Length;

        int iconSlotIdx = level - 1;
        if (iconSlotIdx >= vipIconSize)
            return GetBaseRect();
        else if (iconSlotIdx < 0)
            return GetBaseRect();
        else
            return UISceneController.Instance.chatRefer.vipLvIcons[iconSlotIdx];
    }
    //======================================================================
    public Sprite GetRemainDaySprites(int remainDay)
    {
        // Days 0 to 29 give [0], 30 or more give [1], and only negative values reach [2]; for
        // example, -1 yields the third sprite.
        if (0 <= remainDay && remainDay < 30)
            return remainDaySprite[0];
        else if (30 <= remainDay)
            return remainDaySprite[1];
        else
            return remainDaySprite[2];
    }

    //======================================================================
    /// <summary> PlayerData.m_EpisodeAuthorizeNum 에 해당하는 스프라이트 반환 </summary>
    /// <param name="pAuthorize"> 신분에 대한 데이터 PlayerData.m_EpisodeAuthorizeNum </param>
    public Sprite GetFamAuthSprite(int pAuthorize)
    {
        // Any int outside the array's range, negative or too large, gets baseRect instead of an
        // index error.
        if(pAuthorize < 0 || pAuthorize >= famAuthSprite.Length)
        {
            return GetBaseRect();
        }

        return famAuthSprite[pAuthorize];
    }
    //======================================================================
    /// <summary>
    /// 해당 슬롯의 배경이미지 리턴
    /// </summary>
    public Sprite GetRewardBg(Slot_BG pSlotBG)
    {
        // There is no bounds check here; the enum's integer value is used directly as the index.
        return rewardBG[(int)pSlotBG];
    }
    //======================================================================
    /// <summary>
    /// 해당 슬롯의 배경이미지 리턴
    /// </summary>
    public Sprite GetCostumeBg(Slot_BG pSlotBG)
    {
        return costumeBG[(int)pSlotBG];
    }
    //======================================================================
    /// <summary>
    /// 버튼의 배경이미지 리턴
    /// </summary>
    public Sprite GetButtonBg(BUTTON_BG bBtType)
    {
        return buttonBG[(int)bBtType];
    }

    //======================================================================
    public Sprite GetRankSprite(int rank)
    {
        // Rank 0 maps to the first sprite, and out-of-range ranks fall back to baseRect.
        if (rank < 0 || rank >= rankSprite.Length)
        {
            return GetBaseRect();
        }

        return rankSprite[rank];
    }

    //======================================================================
    public Sprite GetMarkSprite(CONTENT_MARK pContentMark)
    {
        return markSprite[(int)pContentMark];
    }
}
