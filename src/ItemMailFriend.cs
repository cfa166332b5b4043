/*
 * Shows one friend nickname in a scroll list. Pressing its button passes that nickname to the
 * callback stored by the latest OnUpdate.
 */
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

public class ItemMailFriend : ScrollItem
{
    public delegate void OnSelectCallBack(string nick);

    private OnSelectCallBack selectCallBack = null;


    public Text txtFriendName;

    public Button btnSelect;


    public void OnUpdate(string userNick, OnSelectCallBack callback)
    {
        txtFriendName.text = userNick;
        selectCallBack = callback;

        // Listeners are cleared so that a recycled item does not stack one handler per update.
        btnSelect.onClick.RemoveAllListeners();
        btnSelect.onClick.AddListener(() =>
        {
            if (selectCallBack != null)
            {
                selectCallBack.Invoke(userNick);
            }
        });
    }
}
