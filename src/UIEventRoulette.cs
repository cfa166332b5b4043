/*
 * Sets up and runs an event roulette screen. SetListenerPolicy stores the package, action type and
 * roulette info, then calls InitRoulette, which shows the matching layout, initialises its
 * UIRoulette and wires its start button. A press runs ReqStartRoulette as a coroutine: it blocks
 * input, asks the server for a result and waits frame by frame for the reply. It then updates
 * counts, reward tiers and ticket text and starts the spin. SetAccuReward flags a reward tier and
 * rebuilds the layout.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;
using UnityEngine.Events;

using GameLib;
using static GameLib.NetData;
using static GameLib.NetManager;

public class UIEventRoulette : MonoBehaviour
{
    [System.Serializable]
    public class ROULETTE_TYPES
    {
        /// <summary>
        /// The action picks the slot in type, script and btnStart: ROTATE (1) maps to 1-1 = 0,
        /// while BOARD (2) and LIMIT_BOARD both map to 1.
        /// </summary>
        public enum ACTION
        {
            NONE = 0,
            ROTATE = 1,
            BOARD,
            LIMIT_BOARD,
        }
        public ACTION action;

        public delegate void OnPurchase(ACTION pAction, string pID, BuildConfiguration.StoreType pStore, float pPrice, System.Action pRecive = null);

        public void SetListenner(OnPurchase pCallback)
        {
        }

        public void DeActivate()
        {

        }
    }

    public UnityEngine.UI.Button[] btnStart;
    public GameObject[] type;
    public UIRoulette[] script;
    public UIAccumulateReward accumulateReward;
    public int minLevel;
    public int maxLevel;
    public int minVipLevel;
    public int maxVipLevel;

    public string startTime;
    public string endTime;

    ROULETTE_TYPES.ACTION actionType;
    int resultIndex;
    List<GameLib.NetData.ObtainObj> obtainObj = new List<GameLib.NetData.ObtainObj>();

    UIPackage package;
    GameLib.NetData.EventRouletteInfo rouletteInfo;

    UIPackage.OnShowObtainInfoCallback onShowObtainInfoCallback;
    /// <summary>
    /// This must run before any start press, because InitRoulette and the request read package and
    /// rouletteInfo. A null btnStart or pInfo returns without storing anything, which leaves
    /// earlier state in place.
    /// </summary>
    public void SetListenerPolicy(UIPackage pPackage, ROULETTE_TYPES.ACTION pActionType, EventRouletteInfo pInfo, UIPackage.OnShowObtainInfoCallback pShowObtainInfoCallback)
    {
        switch (0)
        {
            case 0:
                if (btnStart == null)
                {
                    break;
                }

                if (pInfo == null)
                {
                    break;
                }
                onShowObtainInfoCallback = pShowObtainInfoCallback;

                rouletteInfo = pInfo;
                package = pPackage;
                actionType = pActionType;

                // endTime is overwritten with the server end time, whatever the serialized value
                // was.
                endTime = rouletteInfo.to_dt.ToString();
                InitRoulette();
                break;
        }
    }

    IEnumerator ReqStartRoulette()
    {
        UISceneController.Instance.IsAllowMoveBack = false;
        package.SetBlocker(true);

        bool complete = false;
        // occurError starts true, and only the success branch clears it.
        bool occurError = true;

        UISceneController.Instance.TCPLoader(true);
        package.netStore.REQ_ROULETTE_RESULT(rouletteInfo.roulette_id, (pErrorCode, pObtain, pProductId, pCurNum) =>
        {
            if (pErrorCode == ErrorCode.SUCCESS)
            {
                // The cleared list is dropped for pObtain.
                obtainObj.Clear();
                obtainObj = pObtain;
                resultIndex = pProductId;
                // The server count replaces curr_num, while the chosen product's own counter is
                // only raised locally.
                rouletteInfo.curr_num = pCurNum;

                EventRouletteInfo.Product product = rouletteInfo.GetProduct(pProductId);
                if (product != null)
                {
                    product.curr_num++;
                }

                occurError = false;
            }
            else
            {
                occurError = true;
                package.OnShowErrorCode(pErrorCode);
                // On failure, back navigation and the blocker are restored here; on success they
                // are left as set above.
                UISceneController.Instance.IsAllowMoveBack = true;
                package.SetBlocker(false);
            }

            UISceneController.Instance.TCPLoader(false);
            complete = true;
        });

        // The coroutine yields once per end of frame until the callback sets complete.
        while (!complete)
        {
            yield return WaitSecond.EndOfFrame;
        }

        if (occurError)
        {
            yield break;
        }

        int index = actionType == ROULETTE_TYPES.ACTION.LIMIT_BOARD ? 1 : (int)(actionType - 1);

        // Board layouts hide the start button after a spin; InitRoulette shows it again.
        if (actionType == ROULETTE_TYPES.ACTION.BOARD || actionType == ROULETTE_TYPES.ACTION.LIMIT_BOARD)
        {
            btnStart[index].gameObject.SetActive(false);
        }

        script[index].StartButton(resultIndex, obtainObj);

        for (int i = 0; i < rouletteInfo.reward_status.Count; i++)
        {
            // Marks every tier whose reward_num is at most the new curr_num as reached.
            if (rouletteInfo.reward_status[i].reward_num <= rouletteInfo.curr_num)
                rouletteInfo.reward_status[i].success = "y";
        }
        script[index].SetReward(rouletteInfo.reward_status, rouletteInfo.curr_num);

        // The ticket label is refreshed from NetManager.monetary.to after the spin starts.
        accumulateReward.txtTicket.text = string.Format(NetTable.GetUITxt("roulette_num"), NetManager.monetary.to);
    }

    void StartRoulette()
    {
        // Stopping by name before starting means a repeat press restarts the request rather than
        // running two at once.
        StopCoroutine("ReqStartRoulette");
        StartCoroutine("ReqStartRoulette");
    }

    public void InitRoulette()
    {
        int index = actionType == ROULETTE_TYPES.ACTION.LIMIT_BOARD ? 1 : (int)(actionType - 1);

        // Only the object at the chosen index stays active; all other layouts are hidden.
        for (int j = 0; j < type.Length; j++)
        {
            type[j].SetActive(j == index);
        }

        // The shared accumulate-reward panel moves to the anchor of the active layout.
        accumulateReward.transform.position = script[index].accumulateRewardPos.position;
        script[index].Init(package, rouletteInfo.roulette_id, rouletteInfo.prod_list, rouletteInfo.reward_status, rouletteInfo.to_dt, rouletteInfo.curr_num, rouletteInfo.buy_qty, rouletteInfo.roulette_type, package.ShowPopGetItem, onShowObtainInfoCallback);
        btnStart[index].gameObject.SetActive(true);

        // Listeners are cleared first, so repeated InitRoulette calls do not stack handlers and
        // send several requests per press.
        btnStart[index].onClick.RemoveAllListeners();
        btnStart[index].onClick.AddListener(() =>
            StartRoulette());
    }

    /// <summary>
    /// Sets complete on each tier whose reward_no equals pIndex, apart from the success flag set
    /// when a tier is reached. If pRouletteId does not match, nothing is flagged, but the layout is
    /// still rebuilt.
    /// </summary>
    public void SetAccuReward(string pRouletteId, int pIndex)
    {
        for (int i = 0; i < rouletteInfo.reward_status.Count; i++)
        {
            if (rouletteInfo.roulette_id == pRouletteId && rouletteInfo.reward_status[i].reward_no == pIndex)
                rouletteInfo.reward_status[i].complete = "y";
        }

        InitRoulette();
    }

    /// <summary>
    /// Returns the stored info, so it is whatever the last successful SetListenerPolicy supplied.
    /// </summary>
    public EventRouletteInfo getRouletteInfo()
    {
        return rouletteInfo;
    }
}
