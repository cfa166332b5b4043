/*
 * Popup holding a scroll grid of dress-code entries. On enter it refreshes each entry's badge and
 * sale info before initializing the grid, and the OK button closes the popup.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;
using ShopHelper = GameLib.ShopHelper;

public class PopFashionDressCodeBuy : UIBasePopup
{
    [SerializeField]
    private ExtendScrollFashionDressCode grid;
    [SerializeField]
    private Button OkBtn;

    #region MonoBevaior

    protected override void Start()
    {
        base.Start();

        OkBtn.onClick.AddListener(
            SingletonWithMono<PopupManager>.Instance.ClosePopup
            );
    }

    #endregion

    #region Public Method

    public override void OnEnter()
    {
        // A false result from UpdateAmount stops here without initializing the grid.
        if (grid.UpdateAmount() == false) return;

        // With no list loaded, the grid is still initialized, just without the refresh pass.
        if(NetManager.dressCodeList == null)
        {
            grid.Init(true, null);
            return;
        }

        NetManager.dressCodeList.ListEvent((_) =>
        {
            _.UpdateBadgeAndSaleInfo();
        });

        grid.Init(true, null);

    }

    #endregion
}
