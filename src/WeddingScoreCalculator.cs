/*
 * Turns each tempo judgement for the local player into a score increase and reports the new
 * running total through the onResultCalUserScore delegate. Ready must be called with the stage
 * first, because every calculation reads that stage's music station and player. Observers never
 * produce a score.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using GameLib;

public class WeddingScoreCalculator : MonoBehaviour
{
    public delegate void OnCompleteCalculateSocre(int pScore, bool pIsSuccess, int pLastestJudge, int pCombo, int pPetState, int pCurrentChabo,bool pisBomb);
    public OnCompleteCalculateSocre onResultCalUserScore;

    private WeddingStage weddingStage;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public WeddingScoreCalculator() : base() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Ready(WeddingStage pStage)
    {
        weddingStage = pStage;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnMusicStation_ResultTempo(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, bool pisBomb, bool pIsFinish)
    {        
		if(BaseStageForm<NetStageForm>.EnterTo.isObserverMode)
			return;

		float score;

		bool isFinish = weddingStage.musicStation.isFinish;

		float charbo_lev_seed = GetChaboLevSeed(isFinish);
		float charbo_judge_inc = GetJudgeInc(pResultJudge);
		float charbo_judge_user_ratio = GetJudgeUserRatio(pResultJudge);
		int total_correct_count = (int)weddingStage.musicStation.prop_NoteBoard.GetTotalCorrectCount ();
		// The score is the level seed times the judge ratio times the total correct count, raised
		// by the avatar's judge bonus as a percent. For example, with a seed of 100, a ratio of
		// 1.5, 10 correct notes and a bonus of 20, the score is 100 × 1.5 × 10 × 1.2 = 1800.
		score = charbo_lev_seed * charbo_judge_user_ratio * total_correct_count * (1.0f + charbo_judge_inc * 0.01f);
		if(isFinish) {
			// On the finish note, the FINISH_INC percent is applied on top, so 1800 with
			// FINISH_INC 50 becomes 2700.
			score *= 1.0f + weddingStage.myPlayer.avatarController.avatarBase.FINISH_INC * 0.01f;
		}
		if(onResultCalUserScore == null)
			return;

		// The fractional score is truncated and added to the player's raw score, and success means
		// any judge other than MISS.
		onResultCalUserScore.Invoke(weddingStage.myPlayer.score.RawValue + (int)score, pResultJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS, (int)(pResultJudge), weddingStage.musicStation.comboPerfect, weddingStage.myPlayer.petState, weddingStage.musicStation.currentCHABO, pisBomb);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private float GetChaboLevSeed(bool pIsFinish)
    {
        // currentCHABO is treated as 1-based when indexing keynoteParams. After the finish,
        // LEVEL_SCORES[0] is used instead.
        return AvatarTeamBase.LEVEL_SCORES[(!pIsFinish) ? weddingStage.musicStation.keynoteParams[weddingStage.musicStation.currentCHABO - 1].level : 0];
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private float GetJudgeUserRatio(MUSICSTATION_TOUCH_TEMPO_JUDGE pJudge)
    {
        // PERFECT looks up a key that includes the perfect combo clamped to 1–6, so a combo of 9
        // reads "PERFECT6" and a combo of 0 reads "PERFECT1".
        return AvatarTeamBase.CHABO_JUDGE_COE[(pJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT) ? pJudge.ToString() : pJudge.ToString() + (Mathf.Clamp(weddingStage.musicStation.comboPerfect, 1, 6).ToString())];
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private float GetJudgeInc(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge)
    {
        float retVal = 0.0f;

        switch (pResultJudge)
        {
            case MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT:
                retVal = weddingStage.myPlayer.avatarController.avatarBase.PERFECT_INC;
                break;
            case MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT:
                retVal = weddingStage.myPlayer.avatarController.avatarBase.GREAT_INC;
                break;
            case MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL:
                retVal = weddingStage.myPlayer.avatarController.avatarBase.COOL_INC;
                break;
            case MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD:
                retVal = weddingStage.myPlayer.avatarController.avatarBase.BAD_INC;
                break;
            // Any other judge, such as MISS, gets no percentage bonus.
            default: break;
        }

        return retVal;
    }
}
