/*
 * Shows a popup where the player picks one of their owned vehicles, or none, from a scrolling
 * grid. On entry it wires the buttons, fills the grid with a leading null entry plus each owned
 * vehicle, and reads the equipped vehicle ID from the user's costume. A coroutine then waits for
 * the grid to finish loading before highlighting that vehicle. Each selection updates
 * currentVehicle, and Confirm passes that value to the registered callback before closing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopPvpRoomVehicle : GameLib.UIBasePopup
{
    /// <summary>
    /// Receives the chosen vehicle's item ID, or an empty string when the empty entry is chosen.
    /// </summary>
    public delegate void OnCallbackChangeVehicle(string pID);

    public Button btnCancel;
    public Button btnConfirm;

    public ExtendScrollVehicle grid;

    OnCallbackChangeVehicle onCallback;

    /// <summary>
    /// Backing list for the grid; index 0 is always null and stands for "no vehicle".
    /// </summary>
    List<GameLib.ShopHelper.CostumeShopParam> vehicleParams = new List<GameLib.ShopHelper.CostumeShopParam>();

    [HideInInspector]
    public string currentVehicle;

    public void SetListenner(OnCallbackChangeVehicle pCallback)
    {
        onCallback = pCallback;
    }

    public override void OnEnter()
    {
        SetBaseAction();
    }

    private void SetBaseAction()
    {
        btnCancel.onClick.RemoveAllListeners();
        btnCancel.onClick.AddListener(() => { SingletonWithMono<PopupManager>.Instance.ClosePopup(); });

        btnConfirm.onClick.RemoveAllListeners();
        // Confirm reports the selection and then closes; Cancel closes without calling back, so
        // the caller sees no change.
        btnConfirm.onClick.AddListener(() =>
        {
            if (onCallback != null)
                onCallback(currentVehicle);

            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });

        UpdateGrid();

        // Must follow UpdateGrid, because InitSelector reads the currentVehicle that UpdateGrid
        // sets.
        StartCoroutine("InitSelector");
    }

    IEnumerator InitSelector()
    {
        // Checks every 0.01 seconds until the grid says it has loaded, then applies the initial
        // selection once and stops.
        while (true)
        {
            if (grid.isCompleteGridLoad)
            {
                GameLib.NetData.Costume cos;
                cos = GameLib.NetManager.invenCostume.GetCostumesID(currentVehicle);

                // If the equipped ID is not found in the inventory, null is passed, which selects
                // the empty entry and clears currentVehicle.
                GameLib.ShopHelper.CostumeShopParam param = cos != null ? new GameLib.ShopHelper.CostumeShopParam(cos.param, false):null;
                OnSelectVehicle(param);
                break;
            }

            yield return WaitSecond.Get(0.01f);
        }
    }

    void UpdateGrid()
    {
        grid.SetSelectListener(OnSelectVehicle);

        currentVehicle = GameLib.NetManager.user.costume.v;

        vehicleParams.Clear();
        vehicleParams.Add(null);
        var partList =
            GameLib.NetManager.invenCostume.GetCostumesListParts(GameLib.UIHelper.PartsCostume.v, true);
        for (int i = 0; i < partList.Count; i++)
        {
            var item = partList [i];
            // Inventory entries without data are skipped, so grid indexes can differ from
            // inventory indexes.
            if (item.param == null) continue;
            vehicleParams.Add(new GameLib.ShopHelper.CostumeShopParam(item.param, false));
        }

        grid.SetCondition(vehicleParams);
    }

    void OnSelectVehicle(GameLib.ShopHelper.CostumeShopParam pParam)
    {
        currentVehicle = pParam != null ? pParam.itemID : string.Empty; 

        grid.UpdateSelect(pParam);
    }
}
