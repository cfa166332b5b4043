// Stand-in for the native Google Play billing plugin. This store holds no purchases and takes no payment: a purchase
// ends as cancelled by the user (Result 1) through the listener the game set, one frame later, as the plugin
// answers. Only a test may make the next purchase go through, with NIAP.GrantNextPurchaseForTest.
using System.Collections.Generic;
using UnityEngine;

public class NIAP : MonoBehaviour
{
    /// <summary>Google Play billing response codes used here.</summary>
    public const int RESULT_OK = 0;
    public const int RESULT_USER_CANCELED = 1;

    public class IAP_AOS_RESULT
    {
        public int Result;
        public string Sku = string.Empty;
        public string OrderId = string.Empty;
        public string purchaseToken = string.Empty;
        public string developerPayload = string.Empty;
    }

    public delegate void OnResultPurhcaseCallback(IAP_AOS_RESULT pResult);

    public delegate void OnResultReConsumeAmount(int pAmount);

    /// <summary>Promotion purchases found by the last ReConSume (none on this store).</summary>
    public List<string> promotionList = new List<string>();

    private static IAP_AOS_RESULT grantedForTest;

    /// <summary>Test only: the next Purchase succeeds with this order id and purchase token.</summary>
    public static void GrantNextPurchaseForTest(string orderId, string purchaseToken)
    {
        grantedForTest = new IAP_AOS_RESULT { Result = RESULT_OK, OrderId = orderId, purchaseToken = purchaseToken };
    }

    private string receiver;
    private OnResultPurhcaseCallback purchaseListener;
    private OnResultPurhcaseCallback reconsumeListener;
    private readonly List<IAP_AOS_RESULT> owned = new List<IAP_AOS_RESULT>();

    public void Init(string pReceiver)
    {
        receiver = pReceiver;
    }

    /// <summary>Connects to the store: each unconsumed purchase goes to the re-consume listener, then the amount.</summary>
    public void SetUp(OnResultReConsumeAmount pCallback)
    {
        NativeDevice.Later(this, () =>
        {
            ReportOwned();
            if (pCallback != null)
                pCallback(owned.Count);
        });
    }

    public void SetLisntener(OnResultPurhcaseCallback pCallback)
    {
        purchaseListener = pCallback;
    }

    public void SetReConsumeListener(OnResultPurhcaseCallback pCallback)
    {
        reconsumeListener = pCallback;
    }

    public void Purchase(string pProductID, string pPayLoad)
    {
        IAP_AOS_RESULT result = grantedForTest ?? new IAP_AOS_RESULT { Result = RESULT_USER_CANCELED };
        grantedForTest = null;
        result.Sku = pProductID ?? string.Empty;
        result.developerPayload = pPayLoad ?? string.Empty;
        if (result.Result == RESULT_OK)
            owned.Add(result);

        NativeDevice.Later(this, () =>
        {
            if (purchaseListener != null)
                purchaseListener(result);
        });
    }

    /// <summary>Consumes the unconsumed purchases, reporting each to the re-consume listener.</summary>
    public void ReConSume()
    {
        promotionList.Clear();
        NativeDevice.Later(this, () =>
        {
            ReportOwned();
            owned.Clear();
        });
    }

    /// <summary>How many of the game's stored receipts match a purchase this store still holds unconsumed.</summary>
    public int OnAOSItemList(List<string> pItemList)
    {
        int count = 0;
        if (pItemList == null)
            return 0;
        foreach (string item in pItemList)
        {
            foreach (IAP_AOS_RESULT p in owned)
            {
                if (!string.IsNullOrEmpty(p.purchaseToken) && item != null && item.Contains(p.purchaseToken))
                {
                    count++;
                    break;
                }
            }
        }
        return count;
    }

    private void ReportOwned()
    {
        if (reconsumeListener == null)
            return;
        foreach (IAP_AOS_RESULT p in owned.ToArray())
            reconsumeListener(p);
    }
}
