/*
 * Fills one scrolling row for a friend entry. OnUpdate picks the row size and the remove button's
 * visibility from the category, then sets the avatar, nickname decoration, grade icon, level,
 * nickname and last-connection text, and binds the buttons. The three listener setters store
 * callbacks that the button handlers read only when clicked. They may therefore be set before or
 * after OnUpdate, and a callback left unset makes its button do nothing.
 */
using System;
using System.Runtime.CompilerServices;
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;
public class ItemFindFriend : ScrollItem
{
  private MainUIFriends.OnRequestListener onRequestCallback;
  private Action<long> onRemoveCallback;
  private MainUIFriends.OnDetailListener onDetailCallback;
  public Gradation gradationNickName;
  public RectTransform _rectTransform;
  public Image imgGrade;
  public Text txtLv;
  public Text txtNick;
  public Text txtLastCon;
  public Button btnAdd;
  public Button btnRemove;
  public Button btnDetail;
  public AvatarThumb avatarThumb;
  private Vector2 findSize;
  private Vector2 receiveSize;

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void SetRequestListener(MainUIFriends.OnRequestListener callback)
  {
    this.onRequestCallback = callback;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void SetRemoveListener(Action<long> callback)
  {
    this.onRemoveCallback = callback;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void SetDetailListener(MainUIFriends.OnDetailListener callback)
  {
    this.onDetailCallback = callback;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  public void OnUpdate(ElementFindFriends.FindCategory pFindCategory, Friend pFriend)
  {
    // Find rows use findSize and hide the remove button; any other category uses receiveSize and
    // shows it.
    this._rectTransform.sizeDelta = pFindCategory == ElementFindFriends.FindCategory.Find ? this.findSize : this.receiveSize;
    this.btnRemove.gameObject.SetActive(pFindCategory != ElementFindFriends.FindCategory.Find);
    this.avatarThumb.SetData(pFriend.sex, pFriend.costume.w, pFriend.costume.f, pFriend.photo, false);
    this.gradationNickName.Init(pFriend.deco);
    this.UpdateGrade(pFriend.grade);
    this.UpdateBaseText(pFriend.lvl, pFriend.nickname);
    this.UpdateLastConnect(pFriend.last_con);
    this.UpdateBtns(pFriend);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void UpdateGrade(int grade)
  {
    string path = UIHelper.GetIconPath(UIHelper.ICO.dancergrade, grade.ToString());
    this.imgGrade.sprite = ResourceManager.LoadSpriteICO(path);
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void UpdateBaseText(int lv, string nick)
  {
    this.txtLv.text = string.Format(NetTable.GetUITxt("common_level"), lv);
    this.txtNick.text = nick;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void UpdateLastConnect(int lastTime)
  {
    // lastTime is split as minutes, with 1440 per day and 60 per hour. For 1500, days is 1 and the
    // remainder of 60 gives 1 hour and 0 minutes; for 125, days is 0, hours is 2 and minutes is 5.
    int days = lastTime / 1440;
    int dayRemainderMinutes = lastTime - days * 1440;
    int hours = dayRemainderMinutes / 60;
    int minutes = dayRemainderMinutes - hours * 60;
    string lastConnectText = string.Empty;
    // Only the largest non-zero unit is shown, so 1500 displays as 1 day and 125 as 2 hours, and
    // the smaller units are dropped.
    if (days > 0)
      lastConnectText = string.Format(NetTable.GetUITxt("friend_list_lastconnect1"), days);
    else if (hours > 0)
      lastConnectText = string.Format(NetTable.GetUITxt("friend_list_lastconnect2"), hours);
    else
      lastConnectText = string.Format(NetTable.GetUITxt("friend_list_lastconnect3"), minutes);
    this.txtLastCon.text = lastConnectText;
  }

  [MethodImpl(MethodImplOptions.NoInlining)]
  private void UpdateBtns(Friend pFriend)
  {
    // A row for the signed-in user hides the add button, because its user_seq matches the current
    // user's.
    bool isMe = NetManager.user.user_seq == pFriend.user_seq;
    this.btnAdd.gameObject.SetActive(!isMe);
    // Clearing the existing listeners before adding new ones keeps repeated OnUpdate calls from
    // stacking handlers, so one click fires one callback for the friend bound last.
    this.btnAdd.onClick.RemoveAllListeners();
    this.btnAdd.onClick.AddListener(() =>
    {
      if (this.onRequestCallback == null)
        return;
      this.onRequestCallback(true, pFriend.user_seq, pFriend.nickname);
    });
    this.btnRemove.onClick.RemoveAllListeners();
    this.btnRemove.onClick.AddListener(() =>
    {
      if (this.onRemoveCallback == null)
        return;
      this.onRemoveCallback(pFriend.user_seq);
    });
    this.btnDetail.onClick.RemoveAllListeners();
    this.btnDetail.onClick.AddListener(() =>
    {
      // The handlers capture pFriend, so each button acts on the friend passed to the latest
      // OnUpdate rather than on a stored field.
      if (this.onDetailCallback == null)
        return;
      this.onDetailCallback(pFriend);
    });
  }
}
