/*
 * Lists friends in a limited scroll and passes the chosen friend's sequence number and nickname to
 * a callback supplied together with the list.
 */
using static GameLib.NetData;

public class ExtendScrollGift : ScrollLimitedController
{
    UIStoreGiftPop.OnCallBackGiftUser                   _callback;
    System.Collections.Generic.List<Friend>   _peerList  = new System.Collections.Generic.List<Friend>();

    public ExtendScrollGift() { }

    public void SetCondition(System.Collections.Generic.List<Friend> pList, UIStoreGiftPop.OnCallBackGiftUser pCallback)
    {
        _callback = pCallback;
        _peerList = pList;
        gridMaxAmount = _peerList.Count;
        Init();
    }

    protected override void OnUpdateItemControll(int itemIdx, UnityEngine.GameObject obj)
    {
        ItemGiftPeer item = obj.GetComponentInChildren<ItemGiftPeer>();
        item.Index = itemIdx;
        item.OnUpdate(_peerList[itemIdx]);
        // The lambda reads _callback when the row is tapped, so a null callback makes taps do
        // nothing.
        item.SetListenner((long pSeq, string pNick)=>
        {
            if (_callback != null) { _callback(pSeq, pNick); }
        });
    }
}
