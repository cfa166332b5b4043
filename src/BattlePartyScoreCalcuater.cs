/*
 * Computes dance-battle scores for the local player and a boss NPC, and reports each new
 * cumulative total through a callback. Ready stores the stage that the scoring methods read.
 * CalculateBossJudgement pre-rolls one boss judgement per chabo into bossChabo from weighted odds,
 * limiting runs of PERFECT. Each user tap result goes through OnMusicStation_ResultTempo, and each
 * boss turn goes through OnMusicStation_ResultTempoBoss. Both multiply a level seed, a judgement
 * coefficient, a note count and percentage bonuses. The boss path reads the pre-rolled list by the
 * current chabo index, and pads it or draws fresh results when the index runs past its end.
 */
using GameLib;
using UnityEngine;
using System.Collections.Generic;

public class BattlePartyScoreCalcuater : MonoBehaviour
{
    /// <summary>
    /// Callback shape for both score results: the new cumulative score, whether the judgement was
    /// not MISS, the judgement as an int, the perfect combo, the pet state, the current chabo and
    /// the bomb flag.
    /// </summary>
    public delegate void OnCompleteCalculateSocre(int pScore, bool pIsSuccess, int pLastestJudge, int pCombo, int pPetState, int pCurrentChabo , bool pisBomb);    
    public OnCompleteCalculateSocre onResultCalUserScore;
    public OnCompleteCalculateSocre onResultCalBossScore;
    

    /// <summary>
    /// Boss judgements, indexed by chabo number minus one. CalculateBossJudgement fills it and
    /// GetBossComoboPerfect extends it; nothing here clears it.
    /// </summary>
    [SerializeField]
    private List<MUSICSTATION_TOUCH_TEMPO_JUDGE> bossChabo = new List<MUSICSTATION_TOUCH_TEMPO_JUDGE>();

    /// <summary>
    /// Assigned only in CalculateBossJudgement, and GetBossJudge draws from it, so that method must
    /// run before boss scoring.
    /// </summary>
    private Randomizer<MUSICSTATION_TOUCH_TEMPO_JUDGE> randomizerJudgement;
    private BattlePartyStage stage;

    /// <summary>
    /// Upper bound passed to the index generator for the randomizer's starting step.
    /// </summary>
    static readonly int JUDGE_MAX_RATIO = 10000;

    /// <summary>
    /// Must be called before either OnMusicStation_ method, because both of them and their helpers
    /// dereference stage.
    /// </summary>
    public void Ready( BattlePartyStage pStage) {
        stage = pStage;
    }

    public void CalculateBossJudgement(int pTotalChabo, BattlePartyParam pBossParam, RandomIndexGenerator pIndexer)
    {
        // Negative generator values are raised to 0.
        int randomStep = Mathf.Max(0, pIndexer.GetValue(pIndexer.latestOffset, JUDGE_MAX_RATIO));
        randomizerJudgement = new Randomizer<MUSICSTATION_TOUCH_TEMPO_JUDGE>(GetJudgementRatioDic(pBossParam), randomStep);

        int calBossChabo = pTotalChabo;
        int minPerfectRempCnt = pBossParam.x_p;
        int curPerfectRempCnt = 0;
        int i = 0;
        int finishIndex = 0;
        for ( i = 0 ; i < calBossChabo; i++ )
        {
            MUSICSTATION_TOUCH_TEMPO_JUDGE judgement = randomizerJudgement.GetResult();

            // The first x_p draws are kept as they come, and a non-PERFECT draw is always kept.
            if (judgement != MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT || i <= minPerfectRempCnt - 1)
            {
                bossChabo.Add(judgement);
                continue;
            }

            curPerfectRempCnt = 0;
            finishIndex = bossChabo.Count - 1;
            // The window covers the last x_p + 1 stored judgements; indices below zero are skipped
            // while the list is still short.
            for (int x = finishIndex; x > finishIndex - (minPerfectRempCnt + 1); x--) {
                if (x < 0)
                    continue;
                if (bossChabo[x] != MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT) 
                    continue;

                curPerfectRempCnt++; // 끝나는 시점의 Index에서 부터 거꾸로 N개의 잽을 세어서 계산.
            }

            // A PERFECT is accepted unless the whole window is already PERFECT, so runs stop at
            // x_p + 1. With x_p = 2, entries 0, 1 and 2 can all be PERFECT; the fourth PERFECT
            // draw then finds 3 in the window and is replaced.
            if (curPerfectRempCnt <= minPerfectRempCnt)
                bossChabo.Add(judgement);
            else
            {
                MUSICSTATION_TOUCH_TEMPO_JUDGE valueTest = MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT;
                // Redraws until a non-PERFECT result comes up, so the other judgements keep the
                // randomizer's weights.
                while(valueTest == MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT)
                    valueTest = randomizerJudgement.GetResult();
                bossChabo.Add(valueTest);
            }
        }
    }

    public void OnMusicStation_ResultTempo(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, bool pisBomb, bool pIsFinish)
    {
        // Observers score nothing and raise no callback.
        if (BaseStageForm<NetStageForm>.EnterTo.isObserverMode)
            return;

        // The finish flag comes from the music station, not from pIsFinish.
        bool isFinish = stage.musicStation.isFinish;
        float totalScoreSeed = GetChaboLevSeed(isFinish);
        float judgeINC = GetJudgeInc(pResultJudge);
        float judgeRatio = GetJudgeUserRatio(pResultJudge);
        float correctSuccess = stage.musicStation.prop_NoteBoard.GetTotalCorrectCount();

        // Example: a seed of 100, a coefficient of 1.2, 4 correct notes and a judgement bonus of
        // 10 give 100 × 1.2 × 4 × 1.1 = 528.
        float totalScore = totalScoreSeed * judgeRatio * correctSuccess * ( 1 + judgeINC * 0.01f);

        // An ace battle multiplies by the player count outside the finish. The finish instead
        // applies the avatar's FINISH_INC percent, so the two never stack.
        if (stage.nowMode == BattlePartyStage.DanceState.ACE_BATTLE && isFinish == false)
            totalScore *= stage.playerCnt;
        else if( isFinish )
            totalScore *= 1 + stage.myPlayer.avatarController.avatarBase.FINISH_INC * 0.01f;

        if (onResultCalUserScore != null)
        {
            // The increment is truncated to an int and added to the stored raw score, so the
            // callback receives a running total, not the gain.
            onResultCalUserScore(stage.myPlayer.score.RawValue + (int)totalScore
                                , !(pResultJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS)
                                , (int)pResultJudge
                                , stage.musicStation.comboPerfect
                                , stage.myPlayer.petState
                                , stage.musicStation.currentCHABO
                                , pisBomb );
        }
    }

    public void OnMusicStation_ResultTempoBoss(bool pIsFinish)
    {
        bool isFinish = pIsFinish;
        float totalScoreSeed = GetChaboLevSeed(isFinish);

        MUSICSTATION_TOUCH_TEMPO_JUDGE bossJudge = GetBossJudge();
        float judgeINC = GetJudgeBossInc(bossJudge);
        float judgeRatio = GetJudgeBossRatio(bossJudge);
        // Unlike the user path, the boss counts every note in the current keynote as correct.
        int correctSuccess = GetBossCorrectSuccessCnt();

  
        // NPCinc from the boss parameters is an extra flat multiplier that only the boss gets.
        float totalScore = totalScoreSeed * judgeRatio * correctSuccess * ( 1 + judgeINC * 0.01f ) * stage.avatarCtrl.bossParam.NPCinc;

        if( isFinish )
            totalScore *= 1 + stage.bossNPC.avatarController.avatarBase.FINISH_INC * 0.01f;

        if (onResultCalBossScore != null)
        {
            // The combo is passed unclamped here (pScoreCheck false), so it can be 0 or above 6;
            // the boss bomb flag is always false.
            onResultCalBossScore(stage.bossNPC.score.RawValue + (int)totalScore
                                , !(bossJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS)
                                , (int)bossJudge
                                , GetBossComoboPerfect(bossJudge, false)
                                , stage.bossNPC.petState
                                , stage.musicStation.currentCHABO
                                , false);
        }
    }


    private float GetChaboLevSeed(bool pIsFinish)
    {
        // The finish always uses LEVEL_SCORES[0]; otherwise the level of keynote currentCHABO - 1
        // is used, so currentCHABO must be at least 1.
        return AvatarTeamBase.LEVEL_SCORES[pIsFinish ? 0 : stage.musicStation.keynoteParams[stage.musicStation.currentCHABO - 1].level];
    }
    private float GetJudgeUserRatio(MUSICSTATION_TOUCH_TEMPO_JUDGE pJudge)
    {
        // PERFECT keys carry the combo clamped to 1..6, so a combo of 9 reads "PERFECT6"; other
        // judgements use their plain name.
        return (pJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT) ? AvatarTeamBase.CHABO_JUDGE_COE[pJudge.ToString()] : AvatarTeamBase.CHABO_JUDGE_COE[pJudge.ToString() + Mathf.Clamp(stage.musicStation.comboPerfect, 1, 6).ToString()];
    }
    private float GetJudgeBossRatio(MUSICSTATION_TOUCH_TEMPO_JUDGE pJudge)
    {
        string judgestring = pJudge.ToString();
        if (pJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT)
        {
            // Uses the same key scheme as the user path, but counts the combo from the boss's own
            // judgement history.
            judgestring = judgestring + GetBossComoboPerfect(pJudge).ToString();
        }
        return AvatarTeamBase.CHABO_JUDGE_COE[judgestring];
    }

    private int GetBossComoboPerfect(MUSICSTATION_TOUCH_TEMPO_JUDGE pJudge, bool pScoreCheck = true)
    {
        int result = 0;

        if (pJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT)
            return result;

        int musicStationChabo = stage.musicStation.currentCHABO - 1;
        int diffValue = musicStationChabo - bossChabo.Count;

        // Pads the list so that index musicStationChabo exists. For example, index 5 with 3
        // entries gives a diff of 2 and adds 3 PERFECTs, for a count of 6. This changes bossChabo,
        // so later calls see the padding.
        if (diffValue >= 0)
        {
            for (int i = 0; i <= diffValue; i++)
                bossChabo.Add(pJudge);
        }

        // Counts consecutive PERFECTs backward from the current chabo.
        for (int i = musicStationChabo; i >= 0; i--)
        {
            if (bossChabo[i] != MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT)
                break;
            result++;
        }
        if (pScoreCheck)
            result = Mathf.Clamp(result, 1, 6);

        return result;
    }

    private int GetBossCorrectSuccessCnt()
    {
        // Past the last keynote, the first keynote's note count is reused.
        if ( stage.musicStation.currentCHABO - 1 >= stage.musicStation.keynoteParams.Count )
            return stage.musicStation.keynoteParams[0].note.Length;

        return stage.musicStation.keynoteParams[stage.musicStation.currentCHABO - 1].note.Length;

    }
    private float GetJudgeInc(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge)
    {
        // MISS and any other unlisted judgement get no bonus; the values are percentages, applied
        // by callers as 1 + inc × 0.01.
        float judgeInc = 0f;

        switch (pResultJudge)
        {
            case MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT: judgeInc = stage.myPlayer.avatarController.avatarBase.PERFECT_INC; break;
            case MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT: judgeInc = stage.myPlayer.avatarController.avatarBase.GREAT_INC; break;
            case MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL: judgeInc = stage.myPlayer.avatarController.avatarBase.COOL_INC; break;
            case MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD: judgeInc = stage.myPlayer.avatarController.avatarBase.BAD_INC; break;
        }

        return judgeInc;
    }
    private float GetJudgeBossInc(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge)
    {
        float judgeInc = 0f;

        switch (pResultJudge)
        {
            case MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT: judgeInc = stage.bossNPC.avatarController.avatarBase.PERFECT_INC; break;
            case MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT: judgeInc = stage.bossNPC.avatarController.avatarBase.GREAT_INC; break;
            case MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL: judgeInc = stage.bossNPC.avatarController.avatarBase.COOL_INC; break;
            case MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD: judgeInc = stage.bossNPC.avatarController.avatarBase.BAD_INC; break;

            default: judgeInc = 0f; break;
        }

        return judgeInc;
    }

    private MUSICSTATION_TOUCH_TEMPO_JUDGE GetBossJudge()
    {
        // Chabo numbers start at 1; a value of 0 is clamped to index 0.
        int bossChaboNum = Mathf.Max( 0, stage.musicStation.currentCHABO - 1 );

        // Beyond the pre-rolled list the boss gets a fresh draw, which is not stored here.
        if (bossChaboNum >= bossChabo.Count)
            return randomizerJudgement.GetResult();

        return bossChabo[bossChaboNum];
    }

    /// <summary>
    /// Weights come from p, g, c and b; MISS has no entry.
    /// </summary>
    private Dictionary<MUSICSTATION_TOUCH_TEMPO_JUDGE, int> GetJudgementRatioDic(BattlePartyParam pParam) {
        var newDic = new Dictionary<MUSICSTATION_TOUCH_TEMPO_JUDGE, int>();
        newDic.Add(MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT, pParam.p);
        newDic.Add(MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT, pParam.g);
        newDic.Add(MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL, pParam.c);
        newDic.Add(MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD, pParam.b);
        return newDic;
    }
}
