/*
 * Holds the state of a story stage: the current story param, mission param, the player's and
 * enemy's avatar teams, and flags. Episode, stage and story type are read from the param rather
 * than from stored fields. TeamRelease tears down the teams of the held instance, keeping or
 * releasing the leader, and then passes the scenario selection on to DynamicEnvironment.
 */
using System;
using UnityEngine;
using GameLib;


[Serializable]
public class StageForm : BaseStageForm<StageForm>
{
    public int episode
    {
        get
        {
            // Falls back to -1 when no param is set. Stage does the same, and storytype falls back
            // to an empty string.
            return param == null ? -1 : param.episode;
        }
    }

    public int stage
    {
        get
        {
            return param == null ? -1 : param.stage;
        }
    }

    public string storytype
    {
        get
        {
            return param == null ? string.Empty : param.storytype;
        }
    }

    [Obsolete("get param episode")]
    public int episodeIndex;
    [Obsolete("get param stage")]
    public int stageIndex;

    public int play_seq;

    [Obsolete("get param storytype")]
    public UIHelper.Scenario difficulty_mode;

    public bool isBossStage;

    public StoryMissionParam missionParam;
    public StoryParam param;

    public AvatarTeamBase myTeam = new AvatarTeamBase();
    public AvatarTeamBase enemyTeam = new AvatarTeamBase();

    public bool crown_auto;


    /// <summary>
    /// A non-null argument replaces the stored param first. With no param at all, nothing is sent.
    /// </summary>
    public void SetSelectSenarioIndex(GameLib.StoryParam pNextParam = null)
    {
        if (pNextParam != null)
            this.param = pNextParam;

        if (this.param == null)
            return;

        GameLib.DynamicEnvironment.SetSelectSenarioIndex(UIHelper.ConvertScenario(storytype), episode, stage);
    }

    public static void TeamRelease(bool pisLeaderReady = true, GameLib.StoryParam pNextParam = null)
    {
        // Check is used instead of EnterTo, so calling this with no form never creates one.
        if (!Check()) return;

        EnterTo.enemyTeam.ReleaseTeam();
        // Member 0, the leader, is handled separately below. For example, TeamRelease() with
        // defaults keeps the leader, puts it into menu mode and hides it.
        EnterTo.myTeam.ReleaseMember(1);
        EnterTo.myTeam.ReleaseMember(2);

        if (pisLeaderReady)
        {
            EnterTo.myTeam.GetLeader().ReadyMenuMode();
            EnterTo.myTeam.GetLeader().Hide();
        }
        else
        {
            EnterTo.myTeam.ReleaseMember(0);
        }

        // Runs after the teams are released, so the selection reflects pNextParam if one was
        // given.
        EnterTo.SetSelectSenarioIndex(pNextParam);
    }
}
