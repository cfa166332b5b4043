/*
 * Fills one row of the PVP result ranking. SetPersonalRank, SetTeamRank or SetCoupleRank picks the
 * bar and highlight colors, then hands off to SetAllocateBase. SetAllocateBase activates the row,
 * the rank mark, the nickname and the score, and starts a coroutine that reveals the judge counts
 * one by one. It also sets the friend-request button from a REQUEST_FRIEND_STATE. Clicking that
 * button sends a peer-register request and disables the button.
 */
using System.Collections;

using GameLib;

using UnityEngine;
using UnityEngine.UI;

public class PVPStage_Result_Rank : MonoBehaviour
{
    /// <summary>
    /// Values index sprRequestFriend in OnRefreshFriendUI, so the sprite array must follow this
    /// order; the shown code only ever assigns ME, FRIEND_PLUS and FRIEND_NOPLUS.
    /// </summary>
    public enum REQUEST_FRIEND_STATE
    {
        ME = 0,
        FRIEND_PLUS,
        FRIEND_NOPLUS,
        FRIEND_COUPLE_PLUS,
        FRIEND_COUPLE_NOPLUS,
    }

    /// <summary>
    /// Indexed by pRank - 1, so personal ranks 1 to 6 are covered; a larger rank throws
    /// IndexOutOfRangeException.
    /// </summary>
    private static readonly string[] RANK_PERSONAL_COLOR = new string[]
    {
        "#008be5ff",
        "#005297ff",
        "#003562ff",
        "#042745ff",
        "#001c33ff",
        "#021423ff",
    };

    /// <summary>
    /// Three entries per group: TEAM_A uses 0-2, TEAM_B 3-5, any other group 6-8, chosen within the
    /// group by team rank 1, 2 or other.
    /// </summary>
    private static readonly string[] RANK_TEAM_COLOR = new string[]
    {
        "#008be5ff",
        "#005297ff",
        "#003562ff",
        "#ff7585ff",
        "#e24658ff",
        "#a31f2eff",
        "#35c285ff",
        "#0b6840ff",
        "#043821ff",
    };

    /// <summary>
    /// Index 0 is used for personal rows and TEAM_A; index 1 for every other group.
    /// </summary>
    private static readonly string[] MYRANK_HIGHLIGHT_COLOR = new string[]
    {
        "#52bce1ff",
        "#f88566ff",
    };

    /// <summary>
    /// Applied only to the player's own row in SetAllocateBase; other rows keep their layout
    /// values.
    /// </summary>
    private static readonly float PANEL_WIDTH = 849.0f;
    private static readonly float PANEL_MARK_X = -435.0f;

    public NetPlayer netRankUser;
    public RectTransform rankMarkTr;
    public Text nickName;
    public Text resultScore;
    public Text[] resultJudgeScore;

    public Image rankBar;
    public Image imgChanceLevel;
    public Image[] rankMark;
    public Image[] rankBarHighlight;
    public Sprite[] sprRequestFriend;
    public Sprite[] sprChanceLevel;
    public Button btnRequestFriend;

    private REQUEST_FRIEND_STATE stateRequestFriend;

    /// <summary>
    /// Only SetPersonalRank writes this; team and couple setups keep whatever value it already
    /// holds.
    /// </summary>
    private bool isBeatup = false;

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Waits 0.5 s, then reveals each count in turn. scoreValues is indexed by i, so
    /// resultJudgeScore must have at most six entries.
    /// </summary>
    private IEnumerator ShowJudgeScoreTween()
    {
        int[] scoreValues = new int[] {
            netRankUser.xPerfect, netRankUser.Perfect, netRankUser.Great, netRankUser.Cool, netRankUser.Bad, netRankUser.Miss,
        };

        yield return WaitSecond.Get(0.5f);
        for (int i = 0; i < resultJudgeScore.Length; ++i)
        {
            int ii = i;
            // The first count (xPerfect) is always shown; in beat-up mode every other count is
            // hidden and skipped.
            if (ii == 0)
            {
                resultJudgeScore[ii].transform.parent.gameObject.SetActive(true);
            }
            else if (isBeatup == true)
            {
                resultJudgeScore[ii].transform.parent.gameObject.SetActive(false);
                continue;
            }
            else
            {
                resultJudgeScore[ii].transform.parent.gameObject.SetActive(true);
            }

            resultJudgeScore[ii].text = scoreValues[ii].ToString();
            LeanTween.scale(resultJudgeScore[ii].gameObject, new Vector3(1.0f, 1.0f, 1.0f), 0.5f).setEase(LeanTweenType.punch);

            // With six entries outside beat-up, the reveal takes 0.5 + 5 × 0.2 = 1.5 s plus one
            // frame.
            if (ii < 5)
            {
                yield return WaitSecond.Get(0.2f);
            }
            else
            {
                yield return WaitSecond.EndOfFrame;
            }
        }
    }

    private void SetAllocateBase(int pRank, NetPlayer pNetUser, bool pIsMe)
    {
        gameObject.SetActive(true);

        netRankUser = pNetUser;
        // Earlier rank marks are never switched off here, so an instance reused for a different
        // rank can show two marks.
        rankMark[pRank - 1].gameObject.SetActive(true);
        if (pRank == 1)
        {
            LeanTween.delayedCall(0.5f, () =>
            {
                // Unity's overloaded null check also catches a mark destroyed during the 0.5 s
                // delay.
                if (rankMark[0] != null)
                {
                    rankMark[0].transform.GetChild(0).gameObject.SetActive(true);
                }
            });
        }
        ShowBaseEelementUI(netRankUser.avatarController.avatarBase.GetNickname(), netRankUser.score.RawValue);

        if (pIsMe)
        {
            rankMarkTr.anchoredPosition = new Vector2(PANEL_MARK_X, rankMarkTr.anchoredPosition.y);
            rankBar.rectTransform.sizeDelta = new Vector2(PANEL_WIDTH, rankBar.rectTransform.sizeDelta.y);
        }

        rankBarHighlight[0].gameObject.SetActive(pIsMe);
        rankBarHighlight[1].gameObject.SetActive(pIsMe);

        stateRequestFriend = GetFriendState(pIsMe, netRankUser.avatarController.avatarBase.isFriend);
        // Clearing listeners first keeps repeated setups from stacking handlers and sending
        // several requests per click.
        btnRequestFriend.onClick.RemoveAllListeners();
        btnRequestFriend.onClick.AddListener(RequestFriend);

        if (imgChanceLevel != null)
        {
            // A level of 0 hides the icon; any other level is used directly as the sprite index,
            // so sprChanceLevel[0] is never shown.
            if (pNetUser.chancelevel == 0)
            {
                imgChanceLevel.gameObject.SetActive(false);
            }
            else
            {
                imgChanceLevel.gameObject.SetActive(true);
                imgChanceLevel.sprite = sprChanceLevel[pNetUser.chancelevel];
            }
        }
        OnRefreshFriendUI();
    }

    public void SetPersonalRank(int pRank, NetPlayer pNetUser, bool pIsMe, bool pIsBeatup)
    {
        Color color;

        isBeatup = pIsBeatup;
        ColorUtility.TryParseHtmlString(RANK_PERSONAL_COLOR[pRank - 1], out color);
        rankBar.color = color;
        if (pIsMe == true)
        {
            ColorUtility.TryParseHtmlString(MYRANK_HIGHLIGHT_COLOR[0], out color);
            rankBarHighlight[0].color = rankBarHighlight[1].color = color;
        }

        SetAllocateBase(pRank, pNetUser, pIsMe);
    }

    public void SetTeamRank(int pRank, int pTeamRank, NetPlayer pNetUser, bool pIsMe)
    {
        string teamHexColor;
        if (pNetUser.group == NET_PLAYER_GROUP.TEAM_A)
        {
            // Team rank 1 picks the first color and 2 the second; anything else picks the third.
            // For example, TEAM_B at team rank 2 resolves to index 4.
            teamHexColor = pTeamRank != 1 ? pTeamRank != 2 ? RANK_TEAM_COLOR[2] : RANK_TEAM_COLOR[1] : RANK_TEAM_COLOR[0];
        }
        else if (pNetUser.group == NET_PLAYER_GROUP.TEAM_B)
        {
            teamHexColor = pTeamRank != 1 ? pTeamRank != 2 ? RANK_TEAM_COLOR[5] : RANK_TEAM_COLOR[4] : RANK_TEAM_COLOR[3];
        }
        else
        {
            teamHexColor = pTeamRank != 1 ? pTeamRank != 2 ? RANK_TEAM_COLOR[8] : RANK_TEAM_COLOR[7] : RANK_TEAM_COLOR[6];
        }

        Color color;
        ColorUtility.TryParseHtmlString(teamHexColor, out color);
        rankBar.color = color;

        if (pIsMe == true)
        {
            ColorUtility.TryParseHtmlString(pNetUser.group == NET_PLAYER_GROUP.TEAM_A ? MYRANK_HIGHLIGHT_COLOR[0] : MYRANK_HIGHLIGHT_COLOR[1], out color);
            rankBarHighlight[0].color = rankBarHighlight[1].color = color;
        }

        SetAllocateBase(pRank, pNetUser, pIsMe);
    }

    /// <summary>
    /// Uses the same coloring rules as SetTeamRank.
    /// </summary>
    public void SetCoupleRank(int pRank, int pTeamRank, NetPlayer pNetUser, bool pIsMe)
    {
        string teamHexColor;
        if (pNetUser.group == NET_PLAYER_GROUP.TEAM_A)
        {
            teamHexColor = pTeamRank != 1 ? pTeamRank != 2 ? RANK_TEAM_COLOR[2] : RANK_TEAM_COLOR[1] : RANK_TEAM_COLOR[0];
        }
        else if (pNetUser.group == NET_PLAYER_GROUP.TEAM_B)
        {
            teamHexColor = pTeamRank != 1 ? pTeamRank != 2 ? RANK_TEAM_COLOR[5] : RANK_TEAM_COLOR[4] : RANK_TEAM_COLOR[3];
        }
        else
        {
            teamHexColor = pTeamRank != 1 ? pTeamRank != 2 ? RANK_TEAM_COLOR[8] : RANK_TEAM_COLOR[7] : RANK_TEAM_COLOR[6];
        }

        Color color;
        ColorUtility.TryParseHtmlString(teamHexColor, out color);
        rankBar.color = color;

        if (pIsMe == true)
        {
            ColorUtility.TryParseHtmlString(pNetUser.group == NET_PLAYER_GROUP.TEAM_A ? MYRANK_HIGHLIGHT_COLOR[0] : MYRANK_HIGHLIGHT_COLOR[1], out color);
            rankBarHighlight[0].color = rankBarHighlight[1].color = color;
        }

        SetAllocateBase(pRank, pNetUser, pIsMe);
    }

    private void ShowBaseEelementUI(string pNick, int pScore)
    {
        nickName.text = pNick;
        // The trailing 0 placeholder makes a zero score print "0"; 1234567 prints with group
        // separators, such as 1,234,567 under a comma culture.
        resultScore.text = string.Format("{0:###,###,###,##0}", pScore);
        StartCoroutine(ShowJudgeScoreTween());
    }

    /// <summary>
    /// The player's own row gets ME, and an existing friend gets FRIEND_NOPLUS. A stranger gets
    /// FRIEND_PLUS, except on a world server, where the button stays disabled.
    /// </summary>
    private REQUEST_FRIEND_STATE GetFriendState(bool pIsMe, bool pIsFriend)
    {
        if (pIsMe == true)
        {
            return REQUEST_FRIEND_STATE.ME;
        }
        if (pIsFriend == true)
        {
            return REQUEST_FRIEND_STATE.FRIEND_NOPLUS;
        }
        return !DynamicEnvironment.IsWorldServer ? REQUEST_FRIEND_STATE.FRIEND_PLUS : REQUEST_FRIEND_STATE.FRIEND_NOPLUS;
    }

    private void OnRefreshFriendUI()
    {
        // The button is both enabled and interactable only in FRIEND_PLUS; every other state shows
        // its sprite as a static image.
        btnRequestFriend.enabled = stateRequestFriend == REQUEST_FRIEND_STATE.FRIEND_PLUS;
        btnRequestFriend.interactable = stateRequestFriend == REQUEST_FRIEND_STATE.FRIEND_PLUS;
        btnRequestFriend.image.sprite = sprRequestFriend[(int)stateRequestFriend];
    }

    private void RequestFriend()
    {
        if (netRankUser != null)
        {
            NetUDPController.Instance.chatHandler.Request_PeerRegister(netRankUser.ID);
            // The state flips as soon as the request is sent, without waiting for a reply, so the
            // button allows just one request. If netRankUser is null, only the UI is refreshed.
            stateRequestFriend = REQUEST_FRIEND_STATE.FRIEND_NOPLUS;
        }
        OnRefreshFriendUI();
    }
}
