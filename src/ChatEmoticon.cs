/*
 * Shows the emoticon picker with a row of recently used emoticons and sends the chosen one to the
 * current chat. OnEnter first prunes the recent list, then fills the grid and the recent slots.
 * Both the grid and the slots call SendEmoticon, which records the use, sends by chat type and
 * closes the popup.
 */
using GameLib;

using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChatEmoticon : ChatPopBase
{
    public Button btnClose;
    public ExtendScrollChatEmoticon grid;
    public ChatRefer chatRefer;
    public ItemChatEmoticon[] timeLineItems;

    /// <summary>
    /// Used only for whispers; OnLeave clears it, so it must be set again through SetTargetNickName
    /// before a whisper send.
    /// </summary>
    string targetNick = string.Empty;
	private List<GameConfiguration.EmotTimeLine> timeLineList = null;

	public override void OnEnter()
    {
		ValidateTimeLineList();
        gameObject.SetActive(true);
		//정보갱신
		UpdateGrid();

		//버튼이벤트
		btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(() => { chatRefer.ClosePopup(); });

    }

    public override void OnLeave()
    {
        targetNick = string.Empty;
        gameObject.SetActive(false);
    }

	private void ValidateTimeLineList()
	{
		bool isListChange = false;

		// The do/while(false) runs its body once; the break only leaves it.
		do
		{
			timeLineList = GameConfiguration.Instance.GetEmotTimeLineList();

			// Walking backwards keeps the indexes of unvisited entries valid as entries are
			// removed.
			for(int i = timeLineList.Count-1; i >=0;i--)
			{
				string emoticonValue = timeLineList[i].value;
				EmoticonParam param =  NetTable.GetEmoticonParamValue(emoticonValue);
				NetData.Emoticon invenEmoticonData = (param != null) ? NetManager.invenCostume.GetEmoticonID(param.key) : null;

				// 1. 인벤토리에 없으면 삭제
				if (invenEmoticonData == null)
				{
					timeLineList.Remove(timeLineList[i]);
					isListChange = true;
				}
				// 2. 인벤토리에 있지만 기간이 지난경우 삭제
				else if (invenEmoticonData != null && DateTime.TryParse(invenEmoticonData.expire_dt, out DateTime expireDate))
				{

					// An expiry that does not parse leaves the entry in place; only a parsed date
					// earlier than server time removes it.
					if (expireDate < NetManager.ServerTime)
					{
						timeLineList.Remove(timeLineList[i]);
						isListChange = true;
					}
				}

			}

			break;

		} while (false);

		if (isListChange)
		{
			// The stored list is re-encoded only when something was removed.
			GameConfiguration.Instance.StrEmotTimeLine = NJson.Encode(timeLineList);
		}
	}

	private void UpdateGrid()
	{
		grid.SetSelectCallback(SendEmoticon);

		grid.SetCondition();
		grid.Init();

		for(int i = 0; i< timeLineItems.Length; i++)
		{
			bool isActive = i < timeLineList.Count;
			timeLineItems[i].gameObject.SetActive(isActive);
		}

		// With 3 entries and 5 slots, slots 0–2 are shown and slots 3–4 are hidden, and entries
		// past the slot count are not shown. A slot whose entry has no emoticon param is hidden
		// again here.
		for (int i = 0; i < timeLineList.Count && i < timeLineItems.Length; i++)
		{
			GameLib.EmoticonParam emot = NetTable.GetEmoticonParamValue(timeLineList[i].value);

			bool isActive = (emot != null);
			timeLineItems[i].gameObject.SetActive(isActive);

			if (isActive)
			{
				timeLineItems[i].GetComponent<ItemChatEmoticon>().OnUpdate(emot, () => { SendEmoticon(emot.value); });
			}
		}
	}

    public void SetTargetNickName(string target)
    {
        targetNick = target;
    }

    void SendEmoticon(string key)
    {
        if (string.IsNullOrEmpty(key) == false)
        {
            //채팅방에서 사용한 이모티콘인 경우 최근에 시간라인 최신화 
            GameConfiguration.Instance.AddEmotTimeLine(new GameConfiguration.EmotTimeLine { value = key, time = NetManager.ServerTime.ToString() });

            // Chat types other than these four send nothing, but the use is still recorded and the
            // popup still closes.
            if (chatRefer.GetChatType() == ChatRefer.CHAT_TYPE.ALL || chatRefer.GetChatType() == ChatRefer.CHAT_TYPE.COMMON)
            {
				chatRefer.SendChatToServer(false, key);
            }
            else if (chatRefer.GetChatType() == ChatRefer.CHAT_TYPE.WHISPER)
            {
                chatRefer.SendWhisperToServer(false, targetNick, key);
            }
            else if (chatRefer.GetChatType() == ChatRefer.CHAT_TYPE.COUPLE)
            {
                chatRefer.SendCoupleChatToServer(false, key);
            }
            else if (chatRefer.GetChatType() == ChatRefer.CHAT_TYPE.FAM)
            {
                chatRefer.SendFamChatToServer(false, key);
            }
        }

        chatRefer.ClosePopup();
    }


}
