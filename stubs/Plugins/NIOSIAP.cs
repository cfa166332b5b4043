// Stand-in for the native iOS StoreKit plugin: src/ only names its result callback type (the iOS purchase path in
// NPluginController is empty), so nothing is bought through it.
using UnityEngine;

public class NIOSIAP : MonoBehaviour
{
    public delegate void OnResultPurchaseCallback(bool pSuccess, string pReceipt);
}
