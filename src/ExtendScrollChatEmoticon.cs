/*
 * Lists the emoticons held in GameLib.NetManager.invenCostume and reports a tapped one through the
 * select callback. SetCondition must run before rows are drawn. Each row looks up its emoticon's
 * param by id and passes that param's value when tapped.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExtendScrollChatEmoticon : ScrollLimitedController
{
    private OnSelectCallBack selectCallback;
    private List<GameLib.NetData.Emoticon> emoticonList = new List<GameLib.NetData.Emoticon>();

    public void SetSelectCallback(OnSelectCallBack callback)
    {
        selectCallback = callback;
    }

    public void SetCondition()
    {
        emoticonList = GameLib.NetManager.invenCostume.EmoticonList;
        // A null emoticon list gives an empty grid instead of a failure.
        gridMaxAmount = emoticonList == null ? 0 : emoticonList.Count;
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemChatEmoticon item = obj.GetComponentInChildren<ItemChatEmoticon>();
        string emoticonKey = emoticonList[itemIdx].emoticon_id;
        GameLib.EmoticonParam emoticonParam = GameLib.NetTable.GetEmoticonParamKey(emoticonKey);
        item.OnUpdate(emoticonParam, () =>
        {
            if(selectCallback!=null)
            {
                selectCallback(emoticonParam.value);
            }
        });
    }

    public delegate void OnSelectCallBack(string key);
}
