/// <summary>
/// Works out the local player's score gain for each note judgement and hands the new total to
/// onResultCalUserScore. Ready must store the stage before any judgement arrives, and observer mode
/// skips all of it. BEATUP mode scales a fixed base per judgement; other modes scale a level seed
/// by the judge ratio, chance rank and, after the finish, the avatar's finish bonus.
/// </summary>
public class PVPStagesScoreCalcuater : MultiStageScoreCalculator
{
    PVPStages stage = null;

    /// <summary>
    /// Indexed by the judgement enum cast to int; indexes 0 and 5 score nothing.
    /// </summary>
    readonly float[] BEATUP_JUDGE_BASE = { 0f, 200f, 150f, 120f, 100f, 0f };

    public PVPStagesScoreCalcuater()
    {
    }

    public void Ready(PVPStages pStage)
    {
        this.stage = pStage;
    }

    public override void OnMusicStation_ResultTempo(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, bool pisBomb, bool pIsFinish)
    {
        if (BaseStageForm<NetStageForm>.EnterTo.isObserverMode) return;

        bool isObMode = stage.musicStation.isFinish;
        float unitScore = GetChaboLevSeed(isObMode, stage.musicStation);

        float judgeInc = GetJudgeInc(pResultJudge, stage.myPlayer.avatarController.avatarBase);
        float ratioUserScore = GetJudgeUserRatio(pResultJudge, stage.musicStation.comboPerfect);
        int totalTouchCount = (int)stage.musicStation.prop_NoteBoard.GetTotalCorrectCount();

        float calculatedScore = 0;

        if (stage.musicStation.musicstationControlMode == MUSICSTATION_CONTROLL_MODE.BEATUP)
        {
            int judegedIndex = (int)pResultJudge;
            if (BaseStageForm<NetStageForm>.EnterTo.isGradeOff)
                judgeInc = 0;

            // Example: base 200, 10 correct touches, judgeInc 5 gives 200*10*1.05 = 2100, doubled
            // to 4200 once comboPerfect exceeds 300.
            calculatedScore = (float)(BEATUP_JUDGE_BASE[judegedIndex] * totalTouchCount * (1f + judgeInc * 0.01f) * (stage.musicStation.comboPerfect <= 300 ? 1f : 2f));
        }
        else
        {
            float userIncScore = stage.myPlayer.avatarController.avatarBase.FINISH_INC;

            if (BaseStageForm<NetStageForm>.EnterTo.isGradeOff)
            {
                userIncScore = judgeInc = 0;
            }

            calculatedScore = (float)(unitScore * ratioUserScore * totalTouchCount * (1f + judgeInc * 0.01f) * (1f + stage.musicStation.ChanceRank * 0.1f * stage.musicStation.countNoteChance));
            // The note board's bonus score is added after every multiplier, so it is never scaled.
            calculatedScore = (float)(calculatedScore * (isObMode == false ? 1f : 1f + (userIncScore * 0.01f)) + stage.musicStation.prop_NoteBoard.GetBunusScore(pResultJudge));
        }

        JudgeSuccessPoint(isObMode, pResultJudge);
        UpdteaPetState(stage.myPlayer, stage.musicStation.musicInfo.totalChabo, stage.musicStation.currentCHABO, isObMode, pResultJudge);

        // The value passed on is the running raw score plus the truncated gain, and any judgement
        // other than MISS counts as a hit.
        if (onResultCalUserScore != null)
            onResultCalUserScore(stage.myPlayer.score.RawValue + (int)calculatedScore, pResultJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS, (int)pResultJudge, stage.musicStation.comboPerfect, stage.myPlayer.petState, stage.musicStation.currentCHABO, pisBomb, stage.musicStation.beatupDanceGauge);
    }
}
