/*
 * One material-cost slot in the crown upgrade UI. Init stores the cost type and id, shows the
 * material image and passes the player's owned amount from NetManager.monetary to the reward
 * display. It greys the image when the owned amount is below the cost. Clicking routes by obtain
 * type: tickets open an item popup or the event story, gems open the bag page, and money opens the
 * IAP store. Hide resets the slot and disables the button until the next Init.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using System.Runtime.CompilerServices;
using System.Linq;

public class MaterialBox : UnityEngine.EventSystems.UIBehaviour
{
    [SerializeField] private UnityEngine.UI.Image imgeMaterial;
    [SerializeField] private Text txtMaterial;
    [SerializeField] private Button btn;

    [SerializeField] private RewardBase rewardBase;

    /// <summary>
    /// obtainType and cost_id are written by Init and read by OnClickEvent, so a click acts on the
    /// last material passed in.
    /// </summary>
    private UIHelper.ObtainType obtainType;
    private string cost_id;
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Awake()
    {
        btn.ClearAndAddListener(OnClickEvent);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnClickEvent()
    {
        switch (obtainType)
        {
            case UIHelper.ObtainType.ticket:
                {
                    if (cost_id.Equals("tw")) //為了用來取得殘響券經驗值,殘響券都是tw
                    {
                        GoEventStory();
                    }
                    else
                    {
                        UIHelper.ShowItemPopup(obtainType, cost_id);
                    }
                }
                break;
            case UIHelper.ObtainType.gem:
                {
                    UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_MYBAG);
                }
                break;
            case UIHelper.ObtainType.money:
                {
                    // cost_id is converted by name to a UIStore.IAP value, with MONTHLY passed as
                    // the second argument.
                    UISceneController.Instance.SpwanStoreIAP(GameUtil.ConvertEnum(cost_id, UIStore.IAP.MONTHLY));
                }
                break;
        }
    }
    /// <summary>
    /// Takes the first current event-story episode, finds the first sub-menu entry with the same
    /// event_story_num, and opens the event story with that entry's enable_sprite. It returns
    /// silently when there is no status, no episodes or no matching menu.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private void GoEventStory()
    {
        if (NetManager.hotTimeStatus != null && NetManager.hotTimeStatus.estory_episodes != null)
        {
            // First() throws on an empty sequence, so the empty case returns here before it is
            // called.
            if (NetManager.hotTimeStatus.estory_episodes.Count == 0) return;

            var event_story_num = NetManager.hotTimeStatus.estory_episodes.First();
            SubMenuParam subMenuParam = null;
            for (int i = 0; i < NetTable.subMenuList.Count; i++)
            {
                SubMenuParam menu = NetTable.subMenuList[i];
                if (menu.event_story_num.Equals(event_story_num))
                {
                    subMenuParam = menu;
                    break;
                }
            }
            if (subMenuParam == null) return;
            UIHelper.OnOpenEventStory(subMenuParam.enable_sprite);

        }
      
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool isShowUpgradeEffect()
    {
        // True after Init has shown the image and before Hide, provided the slot's parents are
        // also active.
        return imgeMaterial.gameObject.activeInHierarchy;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Hide()
    {
        imgeMaterial.gameObject.SetActive(false);
        rewardBase.Init();
        // Init turns the button back on only for a cost that has a number.
        btn.interactable = false;
    }

    /// <summary> 卡片素材傳送進來. 若素材足夠則回傳True </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Init(CrownMaterialParam.CostParam pParam)
    {
        this.obtainType = pParam.cost_type;
        this.cost_id = pParam.cost_id;
        int? vCostNum = pParam.cost_number;

        //請求到CrownTable後畫面顯示
        imgeMaterial.gameObject.SetActive(true);
        rewardBase.UpdateReward(pParam, NetManager.monetary[cost_id]);

        var vInteractable = true;
        if (vCostNum.HasValue)
        {
            // For example, a cost of 5 with 3 owned returns false and greys the image, while 5
            // owned returns true in white.
            vInteractable = (vCostNum.Value <= NetManager.monetary[cost_id]);
            imgeMaterial.color = vInteractable ? Color.white : Color.gray;
            // The button stays clickable even when the material is short, so the click can lead to
            // where more can be obtained.
            btn.interactable = true;
            return vInteractable;
        }
        // A cost with no number always counts as enough and leaves the colour and button state
        // unchanged.
        return true;
    }
}
