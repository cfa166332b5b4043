using GameLib;
using static GameLib.NetData;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ExtendScrollGiftTarget : ScrollLimitedController
{
    // 선물 주기 대상에서 선물하기 버튼 터치 시 (user_seq , nickname)
    public delegate void OnGiftCallBack(Int64 pSeq, string pNickName);

    // 커플 타입 선물 아이템 변경을 위한 스프라이트
    public Sprite sprCouple;
    public Sprite sprNormal;
    
    private OnGiftCallBack onGiftCallback = null;
    private List<Friend> showList = new List<Friend>();

    // Callback 등록
    public void SetGiftListener(OnGiftCallBack callback)
    {
        this.onGiftCallback = callback;
    }

    public void SetCondition(List<Friend> pFriendList)
    {
        //내용이 없을 수 있음!
        showList = pFriendList != null ? pFriendList : new List<Friend>();
        // The list may be empty; the row count follows it, so zero friends yields zero rows.
        gridMaxAmount = showList.Count;
    }
    
    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemGiftTarget itemController = obj.GetComponent<ItemGiftTarget>();

        //couple is existed and friend_seq is the same, display coupleIcon
        var isCoupleFriend = showList[itemIdx].user_seq == NetManager.coupleUser.user_seq;

        itemController.OnUpdate(isCoupleFriend ? sprCouple : sprNormal, showList[itemIdx],
            () =>
            {
                // The handler may never have been set, so a tap with no listener does nothing.
                if (onGiftCallback != null)
                {
                    onGiftCallback(showList[itemIdx].user_seq, showList[itemIdx].nickname);
                }
            });
    }
}
