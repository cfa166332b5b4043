/*
 * Shows growth-package rewards in a limited scroll and lets the player claim the ones that are
 * ready. SetCondition stores the list and starts CheckGrowthStatus, which asks the server for the
 * package status and only then sizes and builds the grid. Each row looks up its own status entry
 * to decide whether it gets a claim listener. A claim runs GetGrowthItem, which shows the obtained
 * items and reopens the growth tab.
 */
using System.Collections;
using System.Collections.Generic;

using GameLib;
using static GameLib.NetData;

public class ExtendScrollGrowth : ScrollLimitedController
{
    UIStore    _ctrl;
    List<GrowthPackageItemParam> _iapProducts = new List<GrowthPackageItemParam>();

    /// <summary>
    /// Stays null until the status request succeeds with a result; rows built without it show no
    /// claimable reward.
    /// </summary>
    GrowthStatus _reciveStatus;

    public ExtendScrollGrowth() { }

    public void SetCondition(System.Collections.Generic.List<GrowthPackageItemParam> pList, UIStore pCtrl)
    {
        _ctrl        = pCtrl;
        _iapProducts = pList;
        	
		StartCoroutine("CheckGrowthStatus");
    }
	
	/// <summary>
	/// Every callback branch sets bComplete, so the outer loop sends one request, and the inner
	/// loop yields at each end of frame until the callback arrives. A failed request leaves
	/// _reciveStatus as it was and still builds the grid.
	/// </summary>
	IEnumerator CheckGrowthStatus()
	{
		bool bComplete = false;
		
		while(!bComplete)
		{
			UISceneController.Instance.TCPLoader(true);
			NetManager.ReqGrowthPackageStatus(
				UIStore.GROWTH_PACKAGE_ID,
				
				(NetManager.ErrorCode pErrCode, GrowthStatus pResult)=>
				{
					UISceneController.Instance.TCPLoader(false);
					
					switch(pErrCode)
					{
						case NetManager.ErrorCode.SUCCESS:
							if(pResult != null) { _reciveStatus = pResult; }
							
							bComplete = true;
							break;
							
						default:
							bComplete = true;
							break;
					}
				});

			while(!bComplete)
				yield return WaitSecond.EndOfFrame;
		}
		
		gridMaxAmount = _iapProducts.Count;
        Init();
	}

    protected override void OnUpdateItemControll(int itemIdx, UnityEngine.GameObject obj)
    {
        ItemIAPGrowth item = obj.GetComponentInChildren<ItemIAPGrowth>();
        item.Index = itemIdx;
		
		GrowthStatus.Status pStatus = null;
		
		// Takes the first status entry whose require_lvl equals this product's qualification; with
		// no status at all, pStatus stays null.
		for(int i = 0; _reciveStatus != null && i < _reciveStatus.status.Count; i++)
		{
			if(_reciveStatus.status[i].require_lvl == _iapProducts[itemIdx].qualification)
			{
				pStatus = _reciveStatus.status[i];			
				break;
			}
		}
		
        item.OnUpdate(_iapProducts[itemIdx], _reciveStatus);
        
		// A row can be claimed only when its entry has success "y" and complete "n". For example,
		// qualification 10 matching an entry with require_lvl 10, success "y" and complete "n"
		// gets OnSelectIAP_ITEM; the same entry with complete "y" sets the listener to null.
		if(pStatus != null && pStatus.success.Equals("y") && pStatus.complete.Equals("n"))
		{
			item.SetListenner(OnSelectIAP_ITEM);
		}
		else
		{
			item.SetListenner(null);
		}
    }

    void OnSelectIAP_ITEM(string pPackageID, int pQualification, List<SelectSbox> pSboxList)
    {
        StartCoroutine(GetGrowthItem(pPackageID, pQualification, pSboxList));
    }

    /// <summary>
    /// Waits on a single request, the same way as CheckGrowthStatus. On success the obtained items
    /// appear in a store popup, REFRESH_PROFILE is dispatched, and closing the popup reopens the
    /// GROWTH tab. A failure only ends the wait and shows no message.
    /// </summary>
    IEnumerator GetGrowthItem(string pPackageID, int pQualification, List<SelectSbox> pSboxList)
    {
        bool bComplete = false;

        while (!bComplete)
        {
            UISceneController.Instance.TCPLoader(true);

            NetManager.ReqGetGrowthPackageItem(pPackageID, pQualification, pSboxList, 
                (NetManager.ErrorCode pErrCode, System.Collections.Generic.List<ObtainObj> obtainList) =>
                {
                    UISceneController.Instance.TCPLoader(false);

                    switch (pErrCode)
                    {
                        case NetManager.ErrorCode.SUCCESS:
                            {
                                PopGetItem popup = SingletonWithMono<PopupManager>.Instance.OpenStorePopup<PopGetItem>(
                                    _ctrl.transPopParent, UIStore.POP_SIBLING_INDEX);

                                _ctrl.ActivatePop(popup.gameObject, true);
                                popup.OnEnter();
                                popup.Set3DItem(obtainList, true);
                                popup.SetCompleteListener(
                                    () =>
                                    {
                                        _ctrl.ActivatePop(popup.gameObject, false);
                                        _ctrl.Open(UIStore.IAP.GROWTH, true, true);
                                    }
                                );

                                CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);

                                bComplete = true;
                            }
                            break;

                        default:
                            bComplete = true;
                            break;
                    }
                }
            );

            while (!bComplete)
                yield return WaitSecond.EndOfFrame;
        }
    }
}
