/*
 * Scores tempo-touch judgements for a multi-stage music mode. Subclasses override
 * OnMusicStation_ResultTempo and report results through the onResultCalUserScore delegate.
 * successPoint is shared state: JudgeSuccessPoint adds to it for each judgement, and
 * UpdteaPetState turns it into a pet state and resets it once it reaches 30. The other helpers
 * read level and judgement coefficients from AvatarTeamBase tables and per-avatar increments.
 */
using UnityEngine;
using GameLib;

public class MultiStageScoreCalculator : MonoBehaviour{
    
	public delegate void OnCompleteCalculateSocre(int pScore,bool pIsSuccess,int pLastestJudge,
                                                  int pCombo,int pPetState,int pCurrentChabo,
                                                  bool pisBomb,float pBeatupDanceGauge);
	public OnCompleteCalculateSocre onResultCalUserScore = null;

	protected int successPoint = 0;
    
            
	/// <summary>
	/// The base version always throws, so each concrete calculator has to override it.
	/// </summary>
	public virtual void OnMusicStation_ResultTempo( MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, bool pisBomb, bool pIsFinish )
    {
        throw new System.Exception( "You Must Override "  );
    }

	protected void JudgeSuccessPoint(bool pIsFinish,MUSICSTATION_TOUCH_TEMPO_JUDGE pJudge)
	{
		// A finishing judgement adds no success points.
		if( pIsFinish )
		{
			return;
		}

		switch( pJudge )
		{
		case MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT:
			successPoint += 5;
			break;				
		case MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT:
			successPoint += 3;
			break;
		case MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL:
			successPoint += 2;
			break;
		case MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD:
			successPoint += 1;
			break;
		}
	}

	protected virtual void UpdteaPetState(NetPlayer pOwnPlayer,int pTotalChabo,int pCurrentChabo, bool pIsFinish,  MUSICSTATION_TOUCH_TEMPO_JUDGE pJudge)
	{
		// This branch is tested before the finish branch, so it wins. For example, with
		// pTotalChabo 5 and pCurrentChabo 4, any judgement except MISS gives state 4, and a MISS
		// leaves the state unchanged.
		if( pTotalChabo-1 == pCurrentChabo )
		{
			//거의 끝에 가까운 상황임.
			if( pJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS )
			{
				pOwnPlayer.petState = 4;
			}
		}
		else if( pIsFinish )
		{
			if( pJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS )
			{
				pOwnPlayer.petState = 3;
			}
			else
			{
				pOwnPlayer.petState = 2;
			}

		}
		else if( successPoint >= 30 )
		{
			pOwnPlayer.petState = 1;
			successPoint = 0;
		}
		else
		{
			pOwnPlayer.petState = 0;
		}
	}

    protected virtual float GetChaboLevSeed(bool pIsFinish,MusicStation pMusicStation)
    {
        float result = 0; 
        try
        {
       
        if (pIsFinish)
        {
            result = AvatarTeamBase.LEVEL_SCORES[ 0 ];
        }
        else
        {
            // currentCHABO is used as a 1-based index. A bad index or a null lookup falls into the
            // catch, which returns 0.
            result = AvatarTeamBase.LEVEL_SCORES[ pMusicStation.keynoteParams[pMusicStation.currentCHABO - 1].level ];
        }
        }
        catch (System.Exception)
        {
            result =0;
        }
        return result;
    }

    protected virtual float GetJudgeUserRatio(MUSICSTATION_TOUCH_TEMPO_JUDGE pJudge,int pComboPerfect)
	{
        string arrKey = string.Empty;
        if( pJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT )
        {
            // The combo is clamped to 1..6, so a combo of 9 builds the key "PERFECT6" and a combo
            // of 0 builds "PERFECT1".
            arrKey = pJudge.ToString() + Mathf.Clamp( pComboPerfect , 1 , 6).ToString();
        }
        else
        {
            arrKey = pJudge.ToString();
        }

		return AvatarTeamBase.CHABO_JUDGE_COE[arrKey];
    }

	protected virtual float GetJudgeInc( MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, AvatarBase pAvatar )
	{
		float judgeInc = 0;

		// A null avatar returns 0. So does MISS, which has no case below.
		if( null == pAvatar ) return judgeInc;

		switch( pResultJudge )
		{
		case MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT :
			judgeInc = pAvatar.PERFECT_INC;
			break;
		case MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT :
			judgeInc = pAvatar.GREAT_INC;
			break;
		case MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL :
			judgeInc = pAvatar.COOL_INC;
			break;
		case MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD :
			judgeInc = pAvatar.BAD_INC;
			break;
		}
		return judgeInc;
	}

}
