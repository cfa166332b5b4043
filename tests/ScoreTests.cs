using System.Runtime.Serialization;
using GameLib;
using UnityEngine;
using Xunit;

// The story stage turns each chabo's judgement into points in StoryStage.MusicStation_ChaboEnd
// (src/StoryStage.cs, judgeKey at line 1029, getScore at lines 1043-1045), which calls
// AvatarTeamBase.GetStoryNormalScore / GetStoryFinishScore (src/GameLib/AvatarTeamBase.cs lines 211-225):
//   normal = LEVEL_SCORES[level] * CHABO_JUDGE_COE[judge] * notes * (1 + teamJudgeInc*0.01) * (1 + teamNpcInc*0.01)
//   finish = the same with one more factor (1 + teamFinishInc*0.01)
public class ScoreTests
{
    static AvatarController Member(int perfect, int great, int finish, int npcScore, int npcBuf)
    {
        // Only the grade row (param) and npc_buf are read by the score formula.
        var avatar = (AvatarBase)FormatterServices.GetUninitializedObject(typeof(AvatarBase));
        avatar.param = new AvatarGradeParam { perfect_inc = perfect, great_inc = great, finish_inc = finish, npc_score_inc = npcScore };
        avatar.npc_buf = npcBuf;
        var controller = new GameObject("member").AddComponent<AvatarController>();
        controller.avatarBase = avatar;
        return controller;
    }

    // Mirrors StoryStage lines 976-1046 outside fever and showtime: a miss scores nothing, a finish
    // chabo counts as level 0, PERFECT is keyed with the perfect combo clamped to 1..6, and each
    // chabo's points are truncated to int before they are added to the total.
    static int Chabo(AvatarTeamBase team, MUSICSTATION_TOUCH_TEMPO_JUDGE judge, int combo, int level, float notes, bool finish)
    {
        if (judge == MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS) return 0;
        int curChabo = finish ? 0 : level;
        string key = judge == MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT ? judge.ToString() + Mathf.Clamp(combo, 1, 6) : judge.ToString();
        return (int)(finish ? team.GetStoryFinishScore(curChabo, notes, key) : team.GetStoryNormalScore(curChabo, notes, key));
    }

    [Fact]
    public void GoodTimingAndMissesGiveTheFormulaScores()
    {
        var team = new AvatarTeamBase();
        // Team sums: perfect 30% (x1.3), great 15% (x1.15), cool/bad 0, finish 10% (x1.1), npc 3*2+1 = 7% (x1.07).
        team.member[0] = Member(10, 5, 10, 2, 1);
        team.member[1] = Member(10, 5, 0, 2, 0);
        team.member[2] = Member(10, 5, 0, 2, 0);
        var P = MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT;

        // Good timing: four level-5 chabos (250 points) of 5 notes with perfect combos 1..4, then a
        // finish (level 0, 800 points) of 6 notes with combo 5.
        int good = Chabo(team, P, 1, 5, 5, false)   // 250*1.5*5*1.3*1.07 = 2608.125
                 + Chabo(team, P, 2, 5, 5, false)   // 250*1.8*5*1.3*1.07 = 3129.75
                 + Chabo(team, P, 3, 5, 5, false)   // 250*2.0*5*1.3*1.07 = 3477.5
                 + Chabo(team, P, 4, 5, 5, false)   // 250*2.5*5*1.3*1.07 = 4346.875
                 + Chabo(team, P, 5, 5, 6, true);   // 800*3.0*6*1.3*1.1*1.07 = 22033.44
        Assert.Equal(2608 + 3129 + 3477 + 4346 + 22033, good);   // 35593
        // A stage keeps its total in a ShieldInt, which reads back whole at any size.
        var total = new ShieldInt { RawValue = good * 1001 };
        Assert.Equal(35628593, total.RawValue);

        // With misses: the misses add nothing, the other chabos have fewer correct notes.
        int missed = Chabo(team, P, 1, 5, 5, false)                                     // 2608.125
                   + Chabo(team, MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS, 0, 5, 0, false)   // 0
                   + Chabo(team, MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT, 0, 5, 3, false)  // 250*1.2*3*1.15*1.07 = 1107.45
                   + Chabo(team, MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD, 0, 5, 2, false)    // 250*0.5*2*1*1.07 = 267.5
                   + Chabo(team, MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS, 0, 5, 0, false)   // 0
                   + Chabo(team, MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL, 0, 5, 4, true);   // 800*1*4*1*1.1*1.07 = 3766.4
        Assert.Equal(2608 + 1107 + 267 + 3766, missed);   // 7748

        // The formula itself gives a miss no points (CHABO_JUDGE_COE["MISS"] = 0, line 78).
        Assert.Equal(0f, team.GetStoryNormalScore(5, 5, "MISS"));
        Assert.True(missed < good);
    }
}
