/*
 * Shows the user's friends as a grid of nicknames sorted with string.CompareTo, and reports a
 * tapped nickname through the callback given to SetCondition. SetCondition rebuilds the list from
 * NetManager.invenFriends each time it is called.
 */
using System.Collections.Generic;
using UnityEngine;

using GameLib;

public class ExtendScrollMailFriend : ScrollLimitedController {
	private OnSelectCallBack selectCallBack;

	private List<string> nickNameList = new List<string>();

	public delegate void OnSelectCallBack(string id);

	public void SetCondition(OnSelectCallBack callback) {
		selectCallBack = callback;
		nickNameList.Clear();

		for(int i = 0; i < NetManager.invenFriends.Count; ++i) {
			nickNameList.Add(NetManager.invenFriends[i].nickname);
		}

		nickNameList.Sort((a, b) => a.CompareTo(b));
		gridMaxAmount = nickNameList.Count;
	}

	protected override void OnUpdateItemControll(int itemIdx, GameObject obj) {
		ItemMailFriend template = obj.GetComponentInChildren<ItemMailFriend>();
		template.OnUpdate(nickNameList[itemIdx], (nick) => { OnSelectFriend(nick); });
	}

	private void OnSelectFriend(string nickName) {
		if (selectCallBack != null) {
			selectCallBack(nickName);
		}
	}
}
