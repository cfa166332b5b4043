/*
 * Drives the in-game PVP overlay: chat shortcut buttons, per-player rank panels, a team score
 * panel and a countdown for the current song. Ready must store the stage first, because every
 * other method reads its players, avatar mode and music station. InitUI wires the buttons, lays
 * out and hides the rank panels and the team panel to suit the player count and mode, fills the
 * ranks, then slides the panels off screen. ShowUI and HideUI slide the panels in and out with
 * LeanTween. UPDATE_RANK_PANEL can be called again to re-rank players by team result and score.
 */
using System.Collections;
using System.Collections.Generic;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class PVPStagesUI : MonoBehaviour
{
    public Button btnFunEmot;
    public Button btnFunMacro;
    public Button btnFunHotChat;

    public Slider timeSlider;
    public Text txtRemainTime;

    public RectTransform panel_MusicTime;
    public RectTransform panel_Functions;
    public RectTransform panel_Players;
    public RectTransform panel_camFuntion;

    public PVPStage_RankPanel[] panel_PlayerRanks;
    public PVPStage_TeamScorePanel panel_TeamScore;
    public Toggle btnCam;
    public Toggle btnStageBack;
    public Text txtStageLabel;
    /// <summary>
    /// Set only by Ready; InitUI, the music timer and rank updates all dereference it, so Ready has
    /// to run before them.
    /// </summary>
    PVPStages stage;
    public void Ready(PVPStages pStage)
    {
        stage = pStage;
    }

    public IEnumerator InitUI(List<NetPlayer> pUsers)
    {
        // Listeners are cleared before adding, so calling InitUI again does not stack duplicate
        // handlers that would open the popup twice.
        btnFunEmot.onClick.RemoveAllListeners();
        btnFunEmot.onClick.AddListener(() =>
        {
            UISceneController.Instance.chatRefer.OpenChatPopup<ChatEmoticon>(ChatPopBase.PopAlign.Center);
        });

        btnFunHotChat.onClick.RemoveAllListeners();
        btnFunHotChat.onClick.AddListener(() =>
        {
            UISceneController.Instance.chatRefer.OpenHotChat();
        });

        btnFunMacro.onClick.RemoveAllListeners();
        btnFunMacro.onClick.AddListener(() =>
        {
            UISceneController.Instance.chatRefer.OpenChatPopup<ChatMacro>(ChatPopBase.PopAlign.Center);
        });
        for (int i = 0; i < panel_PlayerRanks.Length; i++)
        {
            // With 6 panels and 4 users, panel 0 moves to panel 2's spot and panel 3 to panel 5's,
            // so the used panels fill the last slots. Panels 4 and 5 are hidden.
            var _toindex = i + panel_PlayerRanks.Length - pUsers.Count;
            if (i + 1 <= pUsers.Count)
            {
                // The ascending loop only reads a panel at a higher index than the one being
                // moved, so it always reads a position that has not been changed yet.
                panel_PlayerRanks[i].transform.position = panel_PlayerRanks[_toindex].transform.position;
            }
            else
            {
                panel_PlayerRanks[i].transform.gameObject.SetActive(false);
            }
        }
        if (stage.avatarCtrl.IsModeVersusTeam || stage.avatarCtrl.IsModeCouple)
        {
            int _groupCount = 3;
            var _notInclude = NET_PLAYER_GROUP.TEAM_D;
            // The starting values 3 and TEAM_D are always overwritten by FindNotIncludeTeam.
            FindNotIncludeTeam(pUsers, ref _groupCount, ref _notInclude);
            panel_TeamScore.InitTeam(_groupCount, _notInclude);
            panel_TeamScore.Show(pUsers.ToArray());
        }
        else
        {
            panel_TeamScore.Hide();
        }

        UPDATE_RANK_PANEL(stage.avatarCtrl.IsModeVersusTeam, stage.avatarCtrl.IsModeVersusSingle, stage.avatarCtrl.IsModeCouple);

        HideUI();
        // HideUI has just started a 0.5 second tween on this object, so the coroutine ends only
        // after the panels have finished sliding away.
        while (LeanTween.isTweening(gameObject))
        {
            yield return WaitSecond.EndOfFrame;
        }
    }
    public void ShowIntro()
    {
        UISceneController.Instance.chatRefer.ShowChatWindow(ChatRefer.WINDOW_TYPE.MAIN_SMALL,ChatWindowBase.AnchorAndPivot.LeftTop, new Vector2(0, -85), new Vector2(300, 200));

        // This snaps the function panel into place with no tween, unlike ShowUI, and it leaves the
        // camera and player panels where they are.
        panel_Functions.anchoredPosition = Vector2.zero;

    }
    public void ShowUI()
    {
        UISceneController.Instance.chatRefer.ShowChatWindow(ChatRefer.WINDOW_TYPE.MAIN_SMALL, ChatWindowBase.AnchorAndPivot.LeftTop, new Vector2(0, -85), new Vector2(300, 200));

        // This slides all three panels from y 200 to 0 over 0.35 seconds. It also sets the chat
        // window to the same anchor, offset and size that ShowIntro uses.
        LeanTween.value(gameObject, (_y) =>
        {
            panel_Functions.anchoredPosition = Vector2.zero.SetY(_y);
            panel_camFuntion.anchoredPosition = Vector2.zero.SetY(_y);
            panel_Players.anchoredPosition = Vector2.zero.SetY(_y);
        }, 200f, 0f, 0.35f);
    }
    public void HideUI()
    {
        UISceneController.Instance.chatRefer.HideChatWindow();

        // This slides the panels from y 0 to 290 over 0.5 seconds. InitUI waits for this tween by
        // polling LeanTween.isTweening.
        LeanTween.value(gameObject, (_y) =>
        {
            panel_Functions.anchoredPosition = Vector2.zero.SetY(_y);
            panel_camFuntion.anchoredPosition = Vector2.zero.SetY(_y);
            panel_Players.anchoredPosition = Vector2.zero.SetY(_y);
        }, 0f, 290f, 0.5f);
    }
    public void SetToggle()
    {
        stage.ingameHelper.SetToggle(btnCam, btnStageBack, txtStageLabel, true, false);
    }
    public void ActivateStageBackBtn(bool pActivate)
    {
        btnStageBack.gameObject.SetActive(pActivate);
    }
    public IEnumerator BEGIN_MUSICTIMER()
    {
        // The music player's time is polled once a second. The loop exits after the update in
        // which the remaining time reaches zero or less, and it never runs if the song length is
        // not above the current time.
        float _time = stage.musicStation.musicPlayer.time;
        float _maxTime = stage.musicStation.musicInfo.time;
        float _remainTime = _maxTime - _time;

        while (_remainTime > 0)
        {
            _time = stage.musicStation.musicPlayer.time;
            _remainTime = _maxTime - _time;
            // With a 180 second song at 45 seconds, the slider shows 0.75 and the text reads
            // 02:15.
            timeSlider.value = 1 - (_time / _maxTime);
            txtRemainTime.text = string.Format("{0:00}:{1:00}", (int)(_remainTime / 60), (int)(_remainTime % 60));
            yield return WaitSecond.Get(1);
        }
    }


    /// <summary>
    /// Groups are counted from stage.inPlayers, not from pList. Team is set to the first of TEAM_A
    /// or TEAM_B that is absent, and otherwise to TEAM_C.
    /// </summary>
    void FindNotIncludeTeam(List<NetPlayer> pList, ref int Count, ref NET_PLAYER_GROUP Team)
    {
        List<NET_PLAYER_GROUP> _inList = new List<NET_PLAYER_GROUP>();
        for (int i = 0; i < stage.inPlayers.Count; i++)
        {
            if (!_inList.Contains(stage.inPlayers[i].group))
                _inList.Add(stage.inPlayers[i].group);
        }

        Count = _inList.Count;
        // Groups {B, C} give TEAM_A and {A, C} give TEAM_B. Both {A, B} and {A, B, C} give TEAM_C.
        Team = (_inList.Contains(NET_PLAYER_GROUP.TEAM_A)) ? ((_inList.Contains(NET_PLAYER_GROUP.TEAM_B)) ? NET_PLAYER_GROUP.TEAM_C : NET_PLAYER_GROUP.TEAM_B) : NET_PLAYER_GROUP.TEAM_A;
    }
    /// <summary>
    /// UI표시(순위,점수,펫,닉네임)
    /// </summary>
    public void UPDATE_RANK_PANEL(bool pTeamVersus, bool pVersusSingle, bool pCouple)
    {
        float[] _points;
        // This holds the same list object as stage.inPlayers, so the Sort below reorders the
        // stage's player list itself.
        List<NetPlayer> _sortUsers = stage.inPlayers;
        var _winTeam = NET_PLAYER_GROUP.NONE;
        var _loseTeam = NET_PLAYER_GROUP.NONE;
        if (pTeamVersus || pCouple)
        {
            //팀별 점수 표현
            var _totalCount = 3;
            var _notIncludeTeam = NET_PLAYER_GROUP.TEAM_D;
            FindNotIncludeTeam(stage.inPlayers, ref _totalCount, ref _notIncludeTeam);
            {
                _points = new float[3];
                for (int i = 0; i < stage.inPlayers.Count; i++)
                {
                    var netPlayer = stage.inPlayers[i];
                    if (netPlayer == null || netPlayer.avatarController == null) continue;
                    // Totals are stored by the group's integer value; the comparisons below read
                    // index 0, 1 and 2 as TEAM_A, TEAM_B and TEAM_C.
                    _points[(int)netPlayer.group] += netPlayer.score.RawValue;
                }

                if (_totalCount > 2)
                {
                    // If all three totals are equal, there is neither winner nor loser. Otherwise
                    // a tie for the highest or lowest total goes to the earliest team in A, B, C
                    // order.
                    _winTeam = _points[0] == _points[1] && _points[1] == _points[2] ? NET_PLAYER_GROUP.NONE : (Mathf.Max(_points) == _points[0] ? NET_PLAYER_GROUP.TEAM_A : (Mathf.Max(_points) == _points[1] ? NET_PLAYER_GROUP.TEAM_B : NET_PLAYER_GROUP.TEAM_C));
                    _loseTeam = _points[0] == _points[1] && _points[1] == _points[2] ? NET_PLAYER_GROUP.NONE : (Mathf.Min(_points) == _points[0] ? NET_PLAYER_GROUP.TEAM_A : (Mathf.Min(_points) == _points[1] ? NET_PLAYER_GROUP.TEAM_B : NET_PLAYER_GROUP.TEAM_C));

                }
                else
                {
                    //TEAM간 대결
                    if (_notIncludeTeam == NET_PLAYER_GROUP.TEAM_A)
                    {
                        // In a two-team match only the two present teams are compared and
                        // _loseTeam stays NONE. For example, totals A=120 and B=80 with C absent
                        // make TEAM_A the winner.
                        _winTeam = _points[1] == _points[2] ? NET_PLAYER_GROUP.NONE : (Mathf.Max(_points) == _points[1] ? NET_PLAYER_GROUP.TEAM_B : NET_PLAYER_GROUP.TEAM_C);
                    }
                    else if (_notIncludeTeam == NET_PLAYER_GROUP.TEAM_B)
                    {
                        _winTeam = _points[0] == _points[2] ? NET_PLAYER_GROUP.NONE : (Mathf.Max(_points) == _points[0] ? NET_PLAYER_GROUP.TEAM_A : NET_PLAYER_GROUP.TEAM_C);

                    }
                    else
                    {
                        _winTeam = _points[0] == _points[1] ? NET_PLAYER_GROUP.NONE : (Mathf.Max(_points) == _points[0] ? NET_PLAYER_GROUP.TEAM_A : NET_PLAYER_GROUP.TEAM_B);
                    }

                }
            }

        }

        if (!pVersusSingle && _winTeam != NET_PLAYER_GROUP.NONE)
        {
            // The winner ranks in tier 0, the loser in tier 2 and any other team in tier 1.
            // Players in the same group are ordered by score, highest first. If no team won, the
            // list keeps its existing order.
            _sortUsers.Sort((x, y) =>
            {
                var _xTeam = x.group == _winTeam ? 0 : (x.group == _loseTeam ? 2 : 1);
                var _yTeam = y.group == _winTeam ? 0 : (y.group == _loseTeam ? 2 : 1);

                if (x.group == y.group)
                    return y.score.RawValue.CompareTo(x.score.RawValue);
                else
                    return _xTeam.CompareTo(_yTeam);
            });
        }
        for (int i = 0; i < _sortUsers.Count; i++)
        {
            if (i < panel_PlayerRanks.Length && panel_PlayerRanks[i] != null)
            {
                var _netPlayer = _sortUsers[i];
                if (_netPlayer == null || _netPlayer.avatarController == null) continue;
                // In single mode this value is the player's rank position. Otherwise it is 0 for
                // the winning team, 2 for the losing team and 1 for everyone else.
                var _myTeamYn = i;
                if (!pVersusSingle)
                    _myTeamYn = (_netPlayer.group == _winTeam ? 0 : (_netPlayer.group == _loseTeam ? (_loseTeam == NET_PLAYER_GROUP.NONE ? 1 : 2) : 1));
                // A combo value is passed only in BEATUP control mode; every other mode shows 0.
                var _combo = stage.musicStation.musicstationControlMode != MUSICSTATION_CONTROLL_MODE.BEATUP ? 0 : _netPlayer.combo;
                panel_PlayerRanks[i].Set(pVersusSingle ? 1 : (int)_netPlayer.group,
                    _netPlayer.avatarController.avatarBase.GetNickname(),
                    _myTeamYn,
                    _netPlayer.score.RawValue,
                    _netPlayer.avatarController.GetPetID(),
                    _netPlayer.petState,
                    _netPlayer.chancelevel,
                    _netPlayer.avatarController.isMyAvatar,
                    _combo);
            }
        }
        // The team panel is refreshed from the newly sorted player list.
        if (pTeamVersus || pCouple)
            panel_TeamScore.Show(stage.inPlayers.ToArray());
    }

}
