/*
 * A scroll item for one nickname color choice. OnUpdate paints the swatch from the color tag list,
 * locks the item when the player's VIP level is too low, and rebinds the button so a click reports
 * this item's index to the registered callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemNickColor : ScrollItem
{
    public delegate void OnSelectCallBack(int idx);
    private OnSelectCallBack onSelectCallBack;
    public Button btnSelect;
    public Image imgColor;
    public Image imgVip;
    public Image imgLock;
    private bool isLock = false;

    public void SetSelectCallBack(OnSelectCallBack callback)
    {
        onSelectCallBack = callback;
    }

    public void OnUpdate(int idx)
    {
        string colorText = ChatRefer.NICK_COLOR_TAG[idx];
        Color c;
        ColorUtility.TryParseHtmlString(colorText, out c);
        imgColor.color = c;
        UpdateLock(idx);
        // Clearing first leaves one listener per button when OnUpdate runs again on the same item,
        // so a click reports only the latest idx.
        btnSelect.onClick.RemoveAllListeners();
        btnSelect.onClick.AddListener(() =>
        {
            if (onSelectCallBack != null)
            {
                onSelectCallBack(idx);
            }
        });
    }

    private void UpdateLock(int idx)
    {
        int level = GameLib.VipHelper.GetNickColorVipLv(idx);

        // Locked when the player's VIP level is below the color's required level; for example, VIP
        // 2 against a required 3 locks, and VIP 3 unlocks.
        isLock = GameLib.NetManager.vipStatus.vip < level;

        imgVip.gameObject.SetActive(isLock);
        imgLock.gameObject.SetActive(isLock);
        btnSelect.interactable = !isLock;
        if (isLock == false)
        {
            return;
        }
        imgVip.sprite = SprRefer.Instance.GetVipIcon(level);
    }
}
