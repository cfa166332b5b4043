/*
 * Shows one reward tier of a growth package and wires its receive button. The tier's qualification
 * value is matched against each status entry's require_lvl. OnUpdate colours the row from the
 * matching entry, fills the RewardBase slots from the tier's obtain list, and sets the
 * description. On click it gathers selectable box params from the visible reward slots. If there
 * are any, a PopObtainSelect popup collects choices first; either way OnReceive forwards the
 * package id, qualification and choices to the callback.
 */
using System;
using System.Collections.Generic;

using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class ItemIAPGrowth : ScrollItem
{
    public delegate void OnCallbackRequestPurchase(string pPackageID, int pQualification, List<NetData.SelectSbox> pSboxList);
    public Image highlight;
    public Image border;
    public Image button;
    public Text txtDesc;
    public Button btnReceive;
    public GameObject objComplete;
    public Sprite[] sprBorder;
    public Sprite[] sprBtn;
    public ItemIAPGrowth.OnCallbackRequestPurchase onCallback;

    [SerializeField] private RewardBase[] rewardBases;
    /// <summary>
    /// Index 0 is the not-reached look and index 1 the reached one; sprBorder follows the same
    /// pairing, while sprBtn[0] is used only for a reached tier that is not yet claimed.
    /// </summary>
    private Color[] highLightColor = new Color[]
    {
        new Color(0.96f, 0.48f, 0.47f, 1), new Color(0.67f, 0.99f, 1, 1)
    };

    /// <summary>
    /// 콜백 셋팅
    /// </summary>
    /// <param name="pCallback"></param>
    public void SetListenner(ItemIAPGrowth.OnCallbackRequestPurchase pCallback)
    {
        onCallback = pCallback;
    }

    /// <summary>
    /// 업데이트
    /// </summary>
    /// <param name="pData"></param>
    public void OnUpdate(GameLib.GrowthPackageItemParam pData, NetData.GrowthStatus pStatus = null)
    {
        // Status-based looks apply only when a status with at least one entry is given; otherwise
        // the else branch draws the plain not-reached row.
        if (pStatus != null && pStatus.status.Count > 0)
        {
            // Qualification 0 is drawn as reached and claimed whenever any status exists, without
            // looking for a matching entry.
            if(pData.qualification.Equals(0))
            {
                border.sprite = sprBorder[1];
                highlight.color = highLightColor[1];
                button.sprite = sprBtn[1];
                objComplete.SetActive(true);
            }
            else
            {
                NetData.GrowthStatus.Status status = null;

                // Takes the first entry whose require_lvl equals the qualification; any later
                // duplicates are ignored.
                for(int i = 0; i < pStatus.status.Count; ++i)
                {
                    if(pStatus.status[i].require_lvl == pData.qualification)
                    {
                        status = pStatus.status[i];
                        break;
                    }
                }

                // With no status for this level, the row is drawn as neither reached nor claimed.
                if (status == null)
                {
                    border.sprite = sprBorder[0];
                    highlight.color = highLightColor[0];
                    button.sprite = sprBtn[1];
                }
                else
                {
                    border.sprite = status.success.Equals("y") ? sprBorder[1] : sprBorder[0];
                    highlight.color = status.success.Equals("y") ? highLightColor[1] : highLightColor[0];
                    // Example: success "y" and complete "n" gives sprBtn[0]; complete "y" gives
                    // sprBtn[1] whatever success is; success "n" gives sprBtn[1]. The matches are
                    // exact, so "Y" counts as not set.
                    button.sprite = status.complete.Equals("y") ? sprBtn[1] : status.success.Equals("y") ? sprBtn[0] : sprBtn[1];
                }

                if (status != null && status.complete.Equals("y"))
                    objComplete.SetActive(true);
                else
                    objComplete.SetActive(false);
            }
        }
        else
        {
            objComplete.SetActive(false);
            border.sprite = sprBorder[0];
            highlight.color = highLightColor[0];
            button.sprite = sprBtn[1];
        }
        

        var obtainList = pData.GetObtainList();

        for (int i = 0; i < rewardBases.Length; i++)
        {
            // Slots past the obtain list are hidden, and rewards past the slot count are not
            // shown; with 4 slots and 2 rewards, slots 0 and 1 are updated and 2 and 3 are hidden.
            rewardBases[i].gameObject.SetActive(i < obtainList.Length);

            if (i < obtainList.Length) 
            {
                rewardBases[i].UpdateReward(obtainList[i]);
            }
        }

        // Qualification 0 gets its own fixed text; any other value is formatted into the notice
        // template.
        if (pData.qualification.Equals(0))
        {
            txtDesc.text = NetTable.GetUITxt("growth_pakege_qualification_0");
        }
        else
        {
            txtDesc.text = string.Format(NetTable.GetUITxt("growth_pakege_qualification_notice"), pData.qualification);
        }

        // Old handlers are always cleared, but a new one is added only when a status is given, so
        // with a null status the button does nothing.
        btnReceive.onClick.RemoveAllListeners();

        if(pStatus != null)
        {
            btnReceive.onClick.AddListener(() =>
            {
                List<EventBoxParam> sboxParamList = new List<EventBoxParam>();
                for(int i = 0; i < rewardBases.Length; ++i)
                {
                    // Hidden slots report false for isActiveAndEnabled, so only rewards shown for
                    // this tier contribute their box params.
                    if(rewardBases[i].isActiveAndEnabled)
                    {
                        sboxParamList.AddRange(rewardBases[i].sboxParamList);
                    }
                }

                if(sboxParamList.Count > 0)
                {
                    var popObtainSelect = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopObtainSelect>();
                    // OnReceive runs only if the popup invokes this callback with the player's
                    // choices.
                    popObtainSelect.Init(sboxParamList, (List<NetData.SelectSbox> pSboxList) => 
                    {
                        OnReceive(pData.pakege_id, pData.qualification, pSboxList);
                    });
                }
                else
                {
                    // With nothing to choose, an empty list is passed rather than null.
                    OnReceive(pData.pakege_id, pData.qualification, new List<NetData.SelectSbox>());
                }
            });
        }
    }

    /// <summary>
    /// Forwards to the stored callback; while it is null the receive request is dropped.
    /// </summary>
    private void OnReceive(string pPackageID, int pQualification, List<NetData.SelectSbox> pSboxList)
    {
        if (onCallback != null)
        {
            onCallback(pPackageID, pQualification, pSboxList);
        }
    }
}
