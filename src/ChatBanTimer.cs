using System.Collections.Generic;
using System;
using GameLib;
using UnityEngine;

/// <summary>
/// Keeps a sliding window of the last stampInterval message times. A ban starts when the window
/// spans less than banSpan seconds and lasts banTime seconds.
/// </summary>
public class ChatBanTimer
{
    /// <summary>
    /// 횟수만큼 받은 채팅실 타임스탬프의 리스트
    /// </summary>
    private List<DateTime> timeStampList = new List<DateTime>();

    public float banSpan;

    /// <summary>
    /// 채팅이 block된 시간
    /// </summary>
    public float banTime;

    public int stampInterval;

    private DateTime banStartTime;

    /// <summary>
    /// 채팅 시각을 기록하고 Ban 과정을 실행한다.
    /// </summary>
    public void RecordTime()
    {
        // Server time is used so the client clock cannot shift the window.
        timeStampList.Add(NetManager.ServerTime);

        if (timeStampList.Count > stampInterval)
        {
            // Drops the oldest stamp, so the list never holds more than stampInterval entries.
            timeStampList.Remove(timeStampList[0]);
        }

        // No check runs until the window is full. With stampInterval 0 the check never runs.
        if (timeStampList.Count == stampInterval)
        {
            BanCheck();
        }
    }

    /// <summary>
    /// 최대 횟수의 채팅 사이의 구간이 interval 이내인지 확인하는 메서드.
    /// 만약 그렇다면 banStartTime를 설정하고 Ban 과정을 탄다.
    /// </summary>
    void BanCheck()
    {
        // Span from the oldest to the newest stamp in the full window; for example 5 messages in 3
        // s with banSpan 4 triggers a ban.
        TimeSpan timeInterval = timeStampList[stampInterval - 1] - timeStampList[0];

        if (timeInterval.TotalSeconds < banSpan)
        {
            banStartTime = NetManager.ServerTime;

            // BANNED MESSAGE
            string bannedChatMsg = string.Format(NetTable.GetUITxt("chatting_input_ban"), GetRemainBanTime());
            UISceneController.Instance.chatRefer.AddNotifyMsg(bannedChatMsg, false, ChatRefer.CHAT_TYPE.ALL);
        }
    }

    /// <summary>
    /// 채팅이 금지되어있는지 체크
    /// </summary>
    /// <returns>if(true == block)</returns>
    public bool IsBanned()
    {
        // banStartTime defaults to DateTime.MinValue, so before the first ban the elapsed time is
        // huge and this returns false.
        return (NetManager.ServerTime - banStartTime).TotalSeconds < banTime;
    }

    /// <summary>
    /// 금지 당한 사람이 querry할 때 남은 밴 시간을 return
    /// </summary>
    /// <returns>가진 남은 밴 시간</returns>
    public int GetRemainBanTime()
    {
        TimeSpan nowSpan = NetManager.ServerTime - banStartTime;
        // Rounded to whole seconds; the result goes negative once the ban has expired.
        return Mathf.RoundToInt(banTime - (float) nowSpan.TotalSeconds);
    }
}
