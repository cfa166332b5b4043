/*
 * Shows recent PvP opponents in a recycled scroll list and opens a detail popup for the one
 * tapped. SetCondition swaps a null list for an empty one, so Show and the row callbacks always
 * read a real Count. Show sets the row count and calls Init. Each row gets its Friend with
 * Tab.None and a listener that receives its index. OnRequestNice sends a like and, on success,
 * raises that user's counts in the list and in any open detail popup.
 */
using System;
using System.Collections.Generic;
using GameLib;

using UnityEngine;

/// <summary>
/// pvp 대기실 대전기록 최근상대
/// </summary>
public class ExtendScrollPvpPlayerHistory : ScrollLimitedController
{
	private List<GameLib.NetData.Friend> _historyPlaerys = new List<GameLib.NetData.Friend>();

	public void SetCondition(List<GameLib.NetData.Friend> pHistoryPlayers)
	{
		_historyPlaerys = (pHistoryPlayers != null) ? pHistoryPlayers : new List<GameLib.NetData.Friend>();
	}

	public void Show()
	{
		gridMaxAmount = _historyPlaerys.Count;
		Init();
	}

	protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
	{
		ItemPvpPlayerHistory item = obj.GetComponentInChildren<ItemPvpPlayerHistory>();
		item.Index = itemIdx;
		GameLib.NetData.Friend param = _historyPlaerys[itemIdx];
		item.OnUpdate(param, PopPvpInvite.Tab.None);
		item.SetListenner(OnOpenDetailPop);
		item.gradationNickName.SetViewPos(3.4f, -3.2f); //스크롤뷰에서 out mask 현상
	}

	private void OnOpenDetailPop(int pIndx)
	{
		// The row's index is checked against the current list, so a stale index (for example 5
		// when only 3 players are held) opens nothing.
		if (0 <= pIndx &&  pIndx < _historyPlaerys.Count)
		{
			GameLib.NetData.User friendData = _historyPlaerys[pIndx];
			PopPeerDetail popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopPeerDetail>();
			popup.Ready(friendData, PopPeerDetail.From.PVP_LOBBY, true);
		}
	}

	private void OnRequestNice(GameLib.NetData.User pFriend)
	{
		// The loader is shown before the request and hidden first thing in the callback, on
		// success and on error alike.
		UISceneController.Instance.UDPLoader(true);

		GameLib.NetManager.NiceToUser(pFriend.user_seq,
			delegate(GameLib.NetManager.ErrorCode pErrCode)
			{
				UISceneController.Instance.UDPLoader(false);

				if (pErrCode == GameLib.NetManager.ErrorCode.SUCCESS)
				{
					GameLib.NetManager.InCreaseLikeUser(pFriend.user_seq);
					int pos = -1;

					// Linear search by user_seq. If the liked user is not in the list, pos stays
					// -1 and only the popup is refreshed.
					for (int i = 0; i < _historyPlaerys.Count; i++)
					{
						if (_historyPlaerys[i].user_seq == pFriend.user_seq)
						{
							pos = i;
							break;
						}
					}

					if (pos >= 0)
					{
						_historyPlaerys[pos].nice++;
						_historyPlaerys[pos].nice_a++;
					}

					PopPeerDetail popPeer = SingletonWithMono<PopupManager>.Instance.GetCurrentPopup<PopPeerDetail>();
					if (popPeer != null)
					{
						popPeer.RefreshNiceCount(true);
					}
				}
				else
				{
					// The error code's enum name is the key into the SYSTEM text table for the
					// confirm alert's message.
					UISceneController.Instance.AlertBox(
						new AlertBox.AlertParam(
							AlertBox.AlertType.CONFIRM,
							new Vector2(700, 400),
							SingletonWithMono<FontManager>.Instance.GetText(FontManager.TableType.SYSTEM, pErrCode.ToString()),
							32,
							"message_btn_confirm",
							"message_btn_cancel",
							string.Empty,
							string.Empty));
				}
			});
	}
}
