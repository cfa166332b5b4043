/*
 * Builds a fixed-size wish-list view with one entry per slot number and shows it as ItemWishList
 * slots, tracking which slot is selected. SetTouchSlotListener stores the outer callback, and
 * SetCondition fills showList and sets the grid size. OnUpdateItemControll then marks the selected
 * slot and forwards touches to the callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ExtendScrollWishList : ScrollLimitedController
{
    PopMyCoordi.OnTouchWishListCallback onTouchWishListCallback;

    // トグル
    public ToggleGroup toggleGroup;

    // 表示用リスト
    List<GameLib.GameConfiguration.WishItem> showList = new List<GameLib.GameConfiguration.WishItem>();

    // 選択中スロットNo
    int selectSlotNum;

    // スロットタッチ時コールバック
    public void SetTouchSlotListener(PopMyCoordi.OnTouchWishListCallback pCallback)
    {
        onTouchWishListCallback = pCallback;
    }

    /// <summary>
    /// 表示条件を設定する
    /// </summary>
    public void SetCondition(string pGender)
    {
        // Clears the selection, so no slot shows as selected until one is touched again.
        selectSlotNum = -1;

        showList.Clear();
        // ローカルと性別の一致するアイテムを検索
        var list = GameLib.GameConfiguration.Instance.GetWishList(pGender);
        // 表示用リスト作成
        for (int i = 0; i < GameLib.GameConfiguration.MAX_ALLOW_WISHLIST; ++i)
        {
            // A slot with no matching item stays null. If two items share a slotNum, the first one
            // wins. Items with a slotNum outside 0 to MAX_ALLOW_WISHLIST-1 are never shown.
            GameLib.GameConfiguration.WishItem item = null;

            for (int j = 0; j < list.Count; ++j)
            {
                // 枠番一致
                if (list[j].slotNum == i)
                {
                    item = list[j];
                    break;
                }
            }

            showList.Add(item);
        }

        gridMaxAmount = GameLib.GameConfiguration.MAX_ALLOW_WISHLIST;
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemWishList itemWish = obj.GetComponent<ItemWishList>();

        // アイテム取得
        var item = showList[itemIdx];

        itemWish.toggleTouch.group = toggleGroup;

        // Empty slots never show as selected.
        bool select = item != null && item.slotNum == selectSlotNum;
        itemWish.OnUpdate(select, item,
            (pItem) =>
            {
                // Touching an empty slot resets the selection to -1 before the outer callback, if
                // set, receives the item.
                selectSlotNum = pItem != null ? pItem.slotNum : -1;

                if (onTouchWishListCallback != null)
                {
                    onTouchWishListCallback(pItem);
                }
            });
    }
}
