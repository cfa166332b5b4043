/*
 * Shows the local user's profile summary: avatar thumbnail, grade icon, level, nickname, emoticon,
 * experience bar, VIP icon and VIP effect. Every part reads from NetManager.user, and the VIP
 * parts also read NetManager.vipStatus. OnEnable fills every part and subscribes Refresh to the
 * REFRESH_PROFILE event, and OnDisable removes that subscription. WaitServerInitData waits each
 * frame until both data objects exist, then runs the same updates. Clicking the profile button
 * opens the profile popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static GameLib.NetData;
using GameLib;

public class MainUIElementProfile : UIBehaviour
{
    [SerializeField]
    public Button btnMyProfile;

    [SerializeField]
    public Gradation gradationNickName;

    [SerializeField]
    public Text txtLv;

    [SerializeField]
    public Text txtNick;

    // vip
    [SerializeField]
    public Image imgVip = null;

    [SerializeField]
    public Image imgGrade;

    [SerializeField]
    public Image imgExp;

    [SerializeField]
    public RawImage emoticon;    
    
    // 아바타 썸네일
    [SerializeField]
    public AvatarThumb avatarThumb;
    
    /// <summary>
    /// Multiplies the VIP effect's prefab scale, so a local scale of 1 becomes 2.5.
    /// </summary>
    private static readonly float PROFILE_VIP_SCALE = 2.5f;
    /// <summary>
    /// The single VIP effect instance parented under imgVip, kept so a later update can destroy it
    /// before creating another.
    /// </summary>
    private GameObject objVipEffect = null;    
    /// <summary>
    /// Level format text, loaded once by SetStringFormat; null means not loaded yet.
    /// </summary>
    private string formatLev = null;

    protected override void Awake()
    {
        // Clearing first leaves OnPfClick as the only runtime click listener.
        btnMyProfile.onClick.RemoveAllListeners();
        btnMyProfile.onClick.AddListener(OnPfClick);
    }

    protected override void OnEnable()
    {
        UpdateAvatarThumb();
        UpdateDancerGrade();
        UpdateText();
        UpdateExp();
        UpdateVip();
        // Paired with the removal in OnDisable, so Refresh is subscribed only while this object is
        // enabled.
        CustomEventManager.AddEventListener(CustomEvt.REFRESH_PROFILE, Refresh);
    }

    private IEnumerator WaitServerInitData()
    {
        // Loops once per frame until both objects exist, because UpdateVip reads vipStatus without
        // a null check.
        while (NetManager.user == null || NetManager.vipStatus == null)
        {
            yield return null;
        }
        UpdateVip();
        UpdateExp();        

        UpdateText();
        UpdateDancerGrade();
        UpdateAvatarThumb();
    }

    /// <summary>
    /// 닉네임, 레벨, exp에 대한 업데이트. 파라미터 예상 없음.
    /// </summary>
    public void Refresh(object[] args = null)
    {
        UpdateAvatarThumb();
        UpdateDancerGrade();
        UpdateText();
        UpdateExp();
        UpdateVip();
    }

    protected override void OnDisable()
    {
        CustomEventManager.RemoveEventListener(CustomEvt.REFRESH_PROFILE, Refresh);
    }

    private void OnPfClick()
    {
        // Ignores clicks while the object is inactive in the hierarchy.
        if (!gameObject.activeInHierarchy) return;
        SingletonWithMono<PopupManager>.Instance.OpenPopup<PopProfile>();
    }

    private void SetStringFormat()
    {
        if(formatLev == null)
        {
            formatLev = NetTable.GetUITxt("myinfo_level");
        }
    }

    /// <summary>
    /// 아바타 썸네일 UI 업데이트
    /// </summary>
    private void UpdateAvatarThumb()
    {
        if(avatarThumb != null)
        {
            if(NetManager.user != null)
            {
                if(NetManager.user.costume != null)
                {
                    // Runs only when avatarThumb, the user and the costume are all present;
                    // otherwise the thumbnail is left unchanged.
                    avatarThumb.SetData(NetManager.user.sex, NetManager.user.costume.w, NetManager.user.costume.f, NetManager.user.photo);
                }
            }
        }
    }

    // 실력에 대한 등급 UI 업데이트
    private void UpdateDancerGrade()
    {        
        if (NetManager.user == null) return;

        // The grade value's string form is the key for the dancer grade icon.
        string strIconKey = NetManager.user.grade.ToString();

        string iconPath = UIHelper.GetIconPath(UIHelper.ICO.dancergrade, strIconKey);
        imgGrade.sprite = ResourceManager.LoadSpriteICO(iconPath);
    }

    /// <summary>
    /// 캐릭터 exp 업데이트
    /// </summary>
    private void UpdateExp()
    {
        if (NetManager.user == null) return;        

        // The bar fills at most 90 percent: exp 50 with max_exp 200 gives 0.25 × 0.9 = 0.225.
        imgExp.fillAmount = (float)NetManager.user.exp / (float)NetManager.user.max_exp * 0.9f;
    }

    /// <summary>
    /// 텍스트 그룹 UI 업데이트
    /// </summary>
    private void UpdateText()
    {
        User user = NetManager.user;
        if (user == null) return;

        // 레벨
        SetStringFormat();
        if (txtLv != null)
        {
            // Inserts user.lvl into the cached format text.
            txtLv.text = string.Format(formatLev, user.lvl);
        }

        // 닉넴
        if (txtNick != null)
        {
            txtNick.text = user.nickname;
        }

        // 불꽃
        if (gradationNickName != null)
        {
            gradationNickName.Init(user.deco, null);
        }

        // 감정표현 표시
        if (user.costume == null) return;

        string key = user.costume.e;
        EmoticonParam param = NetTable.GetEmoticonParamKey(key);
        // An unknown emoticon key also leaves the texture unchanged.
        if (param != null)
        {
            if (emoticon != null)
            {
                string path = UIHelper.GetIconPath(UIHelper.ICO.emoticon, param.value);
                emoticon.texture = ResourceManager.LoadTextureICO(path);
            }
        }

    }

    /// <summary>
    /// vip status 갱신
    /// </summary>
    private void UpdateVip()
    {

        // Only the user is checked, so vipStatus must already be set before this runs.
        if (NetManager.user == null) return;        

        // profile vip 아이콘
        string strVip = UIHelper.GetAvatarHeadIconPath(UIHelper.AvatarHeadIcon.vip, NetManager.vipStatus.vip);
        imgVip.sprite = ResourceManager.LoadSpriteICO(strVip);

        // Below VIP_EFF_MIN_LVL only the icon is shown. An effect created earlier is removed.
        if (NetManager.vipStatus.vip < VipHelper.VIP_EFF_MIN_LVL && objVipEffect != null)
            DestroyImmediate(objVipEffect);
        // At or above the threshold, the old effect is destroyed and a new one created on every
        // call, so repeated refreshes keep a single instance.
        if (NetManager.vipStatus.vip >= VipHelper.VIP_EFF_MIN_LVL)
        {
            if (objVipEffect != null)
                DestroyImmediate(objVipEffect);

            objVipEffect = Instantiate(ResourceManager.LoadAvatarCanvasEffect(VipHelper.GetVipEffectName(NetManager.vipStatus.vip)), imgVip.transform);
            objVipEffect.transform.localScale *= PROFILE_VIP_SCALE;
            // The effect and, through TransformChildEvent, each child are given this object's
            // layer.
            objVipEffect.layer = this.gameObject.layer;

            objVipEffect.transform.TransformChildEvent(child =>
            {
                child.gameObject.layer = this.gameObject.layer;
            });
        }
    }
}
