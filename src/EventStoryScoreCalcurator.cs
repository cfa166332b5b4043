/*
 * Computes per-chabo scores for the player and for a simulated enemy, and reports them through two
 * callbacks. Ready must supply the stage first, and CalculateEnemyJudgement then pre-rolls the
 * enemy's whole list of judgements, which later calls read by the stage's current chabo index.
 * Each result call multiplies a level score, a judge coefficient, a note count and the avatar's
 * percentage bonuses, and it also derives an attack-gauge value from pointDic. On the enemy side,
 * an attack state is tracked as well: a non-PERFECT judge while that state is active forces a set
 * number of the following enemy judgements to MISS.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 쇼타임 점수 계산기
/// </summary>
public class EventStoryScoreCalcurator: MonoBehaviour
{
    /// <summary>
    /// Upper bound passed to the index generator when it picks the range for the judgement
    /// randomizer.
    /// </summary>
    private  static readonly int JUDGE_MAX_RATIO = 10000;
    /// <summary>
    /// Maps a keynote level to the divisor used for the gauge value on a finish; GetChaboLev reads
    /// it only when pIsFinish is true.
    /// </summary>
    private Dictionary<int, int> finishLevelDic;
    // Attack-gauge points per judge (never filled before), as the story stage's fever points: 3 for PERFECT down to 0.
    private Dictionary<MUSICSTATION_TOUCH_TEMPO_JUDGE, int> pointDic = new Dictionary<MUSICSTATION_TOUCH_TEMPO_JUDGE, int> {
        { MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT, 3 }, { MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT, 2 }, { MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL, 1 },
        { MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD, 0 }, { MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS, 0 }, { MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE, 0 } };
    /// <summary>
    /// The player path always passes 1 as the pet state and the enemy path always passes 0; the
    /// second argument is the attack-gauge value computed from pointDic.
    /// </summary>
    public delegate void OnCompleteCalculateSocre(int pScore, int pAttackBombScore, bool pIsSuccess, int pLastestJudge, int pCombo, int pPetState , int pCurrentChabo, bool pisBomb);  //pPetState 0: 공격실패, 1: 공격성공, 2: 펫폭탄공격, 3: 일격
    public OnCompleteCalculateSocre onResultCalUserScore;
    public OnCompleteCalculateSocre onResultCalEnemyScore;
    [SerializeField]
    private List<MUSICSTATION_TOUCH_TEMPO_JUDGE> enemyChabo;
    /// <summary>
    /// Created by CalculateEnemyJudgement, which must therefore run before GetEnemyJudge needs a
    /// fallback draw.
    /// </summary>
    private Randomizer<MUSICSTATION_TOUCH_TEMPO_JUDGE> randomizerJudgement;
    private EventStoryStage stage;
    public EventStoryStage.ATTACK_STATE enemyAttState = EventStoryStage.ATTACK_STATE.NONE;
    /// <summary>
    /// Number of forced enemy MISSes set by the latest attack: 1 or 2 for a normal attack and 2 or
    /// 4 for a bomb, with the larger value in the fever play modes.
    /// </summary>
    public int attackStep;
    /// <summary>
    /// While this is above zero, each enemy result is forced to MISS and the counter drops by one.
    /// </summary>
    public int countMissPanelty;        //미스패널티
    #region public 
    public void Ready(EventStoryStage pStage)
    {
        this.stage = pStage;
    }

    /// <summary>
    /// Because this is an iterator, the list is filled only when the enumerator is first advanced,
    /// for example by StartCoroutine. It then yields once.
    /// </summary>
    public IEnumerator CalculateEnemyJudgement(int pTotalChabo, GameLib.EventStoryParam pEnemyParam, RandomIndexGenerator pIndexer)
    {
        var pEnemyCombo = pEnemyParam.x_p;
        var pJudgeRange = Mathf.Max(0, pIndexer.GetValue(pIndexer.latestOffset, JUDGE_MAX_RATIO));
        // The weights come from p, g, c and b only, so MISS and NONE get no weight entry.
        randomizerJudgement = new Randomizer<MUSICSTATION_TOUCH_TEMPO_JUDGE>(GetJudgementRatioDic(pEnemyParam), pJudgeRange);
        enemyChabo.Clear();
        var i = 0;
        var pJudge = randomizerJudgement.GetResult();
        // Rolls 12 more entries than the chabo count, which gives headroom past the last chabo.
        while( i < (pTotalChabo + 12))
        {
            if(pJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT && i > (pEnemyCombo - 1))
            {
                var comboCnt = 0;
                // Walks back over at most pEnemyCombo + 1 trailing entries and counts how many
                // PERFECTs end the list.
                for(var j = enemyChabo.Count - 1; j > enemyChabo.Count - (pEnemyCombo + 2) ; j --)
                {
                    if(0 <= j && enemyChabo[j] == MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT)
                    {
                        comboCnt ++;
                        continue;
                    }
                    break;
                }

                // A run of PERFECTs can therefore reach pEnemyCombo + 1. For example, with
                // pEnemyCombo 2, a list ending in two PERFECTs gives a count of 2 and accepts a
                // third PERFECT, while three trailing PERFECTs give a count of 3 and force a
                // reroll.
                if(comboCnt <= pEnemyCombo )
                {
                    enemyChabo.Add(pJudge);
                }
                else
                {
                    // Draws again until a result other than PERFECT comes back.
                    while(true)
                    {
                        pJudge = randomizerJudgement.GetResult();
                        if(pJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT)
                            break;
                    }
                    enemyChabo.Add(pJudge);
                }
            }
            else
            {
                enemyChabo.Add(pJudge);
            }            
            i ++;            
            pJudge = randomizerJudgement.GetResult();            
        }
        yield return null;
    }

    public void OnMusicStation_ResultTempoEnemy(bool pIsFinish){

        var chaboLev = GetChaboLevSeed(pIsFinish);
        // The penalty is checked before this call's attack handling, so a penalty set below
        // applies from the next enemy result onward.
        var enemyJudge = GetEnemyJudge( countMissPanelty > 0);
        if(countMissPanelty > 0){
            countMissPanelty--;
        }

        var judgeInc = GetJudgeInc( stage.enemyAvatar , enemyJudge , true , false );
        var judgeRatio = GetJudgeEnemyRatio(enemyJudge);
        var correctSuccessCnt = GetEnemyCorrectSuccessCnt();
        // Example: a level score of 100, a coefficient of 1.5, 4 notes, a judge bonus of 10 and an
        // NPC bonus of 0 give 100 × 1.5 × 4 × 1.1 = 660.
        float score = chaboLev * judgeRatio * correctSuccessCnt * (1 + judgeInc * 0.01f) * (1 + stage.enemyAvatar.avatarBase.NPC_SCORE_INC * 0.01f);
        if(pIsFinish)
        {
            score *= (1 + stage.enemyAvatar.avatarBase.FINISH_INC * 0.01f);    
        }
        else
        {
            // The fever bonus of ×1.3 applies only when the result is not a finish; a finish uses
            // the avatar's FINISH_INC instead.
            score *= (!MusicStation.isFever) ? 1f : 1.3f;
        }
        // The integer product is divided by a float, so the result stays fractional until the
        // cast. For example, PERFECT (3 points) with 4 notes on level 4 gives 3 × 4 / 4 × 100 =
        // 300.
        var suekect = (pointDic[enemyJudge] * correctSuccessCnt) / GetChaboLev(pIsFinish) * 100;
        
        // During an enemy attack, a PERFECT ends the attack with a defence and clears the penalty.
        // Any other judge plays the attack, switches to the matching check state and schedules
        // attackStep forced MISSes.
        if(enemyAttState ==  EventStoryStage.ATTACK_STATE.BOMB_ATTACK || enemyAttState == EventStoryStage.ATTACK_STATE.ATTACK){
            if(enemyJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT){
                stage.avatarMgr.PlayDefense(false);
                enemyAttState = EventStoryStage.ATTACK_STATE.NONE;
                countMissPanelty = 0;
            }else{
                if(enemyAttState == EventStoryStage.ATTACK_STATE.BOMB_ATTACK){
                    attackStep = (stage.curPlayMode == EventStoryStage.PLAY_MODE.KEY2_FEVER || stage.curPlayMode == EventStoryStage.PLAY_MODE.KEY4_FEVER) ? 4 :2;
                    countMissPanelty = attackStep;
                    enemyAttState = EventStoryStage.ATTACK_STATE.BOMB_ATTACK_CHECK;
                }else{
                    attackStep = (stage.curPlayMode == EventStoryStage.PLAY_MODE.KEY2_FEVER || stage.curPlayMode == EventStoryStage.PLAY_MODE.KEY4_FEVER) ? 2 : 1;
                    countMissPanelty = attackStep;
                    enemyAttState = EventStoryStage.ATTACK_STATE.ATTACK_CHECK;
                }
                stage.avatarMgr.PlayAttack(false);
            }
        }
        if(onResultCalEnemyScore != null)
            onResultCalEnemyScore((int)score , (int)suekect, !(enemyJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS), (int)enemyJudge, GetEnemyComoboPerfect(enemyJudge, false), 0, this.stage.musicStation.currentCHABO, false);  
    }

    public void OnMusicStation_ResultTempo(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, bool pisBomb, bool pIsFinish)
    {
        var chaboLev = GetChaboLevSeed(pIsFinish);
        var judgeInc = GetJudgeInc( stage.ownAvatar , pResultJudge , false , false);
        var judgeRatio = GetJudgeUserRatio(pResultJudge);        
        // The player's note count comes from the note board's correct count, whereas the enemy
        // uses the keynote's full note length.
        var correctSuccessCnt = stage.musicStation.prop_NoteBoard.GetTotalCorrectCount();
        var score = (chaboLev * judgeRatio * correctSuccessCnt) * (1 + stage.ownAvatar.avatarBase.NPC_SCORE_INC * 0.01f) * (1 + judgeInc * 0.01f) ;
        if(pIsFinish)
        {
            score *= (1 + stage.ownAvatar.avatarBase.FINISH_INC * 0.01f);    
        }
        else
        {
            score *= (!MusicStation.isFever) ? 1f : 1.3f;
        }

        var suekect = (pointDic[pResultJudge] * correctSuccessCnt) / GetChaboLev(pIsFinish) * 100;
        if(onResultCalUserScore != null)
            onResultCalUserScore((int)score, (int)suekect , !(pResultJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS), (int)pResultJudge, stage.musicStation.comboPerfect, 1, this.stage.musicStation.currentCHABO, pisBomb);        
    }
    #endregion
    #region private
    /// <summary>
    /// 챠보 레벨에 대응하는 레벨수치를 가져온다. 피니시 처리를 할 경우 0레벨 수치를 리턴함
    /// </summary>
    /// <returns></returns>
    private float GetChaboLevSeed(bool pIsFinish){        
        // When not finishing, this needs currentCHABO to lie between 1 and the keynote count,
        // because the index is not clamped here as it is in GetChaboLev.
        return GameLib.AvatarTeamBase.LEVEL_SCORES[(!pIsFinish) ? stage.musicStation.keynoteParams[stage.musicStation.currentCHABO - 1].level : 0];
    }
    /// <summary>
    /// 챠보 레벨을 초과하지 않도록 레벨이 포함된 챠보값 밧음
    /// </summary>
    /// <returns></returns>
    private float GetChaboLev(bool pIsFinish){
        // The chabo index is clamped into the keynote list, so an index of 0 or one past the end
        // reads the first or the last keynote.
        var level = stage.musicStation.keynoteParams[Mathf.Clamp(stage.musicStation.currentCHABO, 1, stage.musicStation.keynoteParams.Count) - 1].level;
        if(stage.musicStation.isFeverChabo)
        {
            if(level >= 100)
            {
                // On a fever chabo, levels of 100 and above drop their hundreds (for example, 103
                // becomes 3), and this check comes before the finish lookup.
                return level % 100; 
            }
        }
        if(pIsFinish)
        {
            return finishLevelDic[level];
        }
        else
        {
            return level;
        }
    }

    /// <summary>
    /// 판정 비율에 대응하는 유저 낼수치 배율을 가져옴
    /// </summary>
    /// <returns></returns>
    private float GetJudgeUserRatio(MUSICSTATION_TOUCH_TEMPO_JUDGE pJudge){
        String strJudgement = pJudge.ToString();
        if( pJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT)
            strJudgement += Mathf.Clamp(stage.musicStation.comboPerfect, 1, 6).ToString();
        return GameLib.AvatarTeamBase.CHABO_JUDGE_COE[strJudgement];
    }

    /// <summary>
    /// 판정 비율에 대응하는 적 낼수치 배율을 가져옴
    /// </summary>
    /// <returns></returns>
    private float GetJudgeEnemyRatio(MUSICSTATION_TOUCH_TEMPO_JUDGE pJudge){
        // MISS and any other rating look up their own name.
        var strJudgement = pJudge.ToString();
        if(pJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT || pJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL || pJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD)
            strJudgement = pJudge.ToString();
        else if(pJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT)
            strJudgement = pJudge.ToString() + GetEnemyComoboPerfect(pJudge);

        return GameLib.AvatarTeamBase.CHABO_JUDGE_COE[strJudgement];
    }

    /// <summary>
    /// Returns 0 for a judge other than PERFECT. With pScoreCheck, the count is clamped to 1–6 so
    /// that it can form a coefficient key.
    /// </summary>
    private int GetEnemyComoboPerfect(MUSICSTATION_TOUCH_TEMPO_JUDGE pJudge , bool pScoreCheck = true)
    {
        var comboCnt = 0;
        if(pJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT)
            return comboCnt;
        var lastIndex = stage.musicStation.currentCHABO -1;
        // If the list is shorter than currentCHABO, it is padded with PERFECT up to that length,
        // which changes enemyChabo for later calls.
        var comboAddCnt = lastIndex + 1 - enemyChabo.Count;
        if(0 <= comboAddCnt){
            for(var i=0; i < comboAddCnt; i ++){
                enemyChabo.Add(pJudge);
            }    
        }
        
        // Counts the run of PERFECTs that ends at the current chabo. For example, G, P, P with
        // currentCHABO 3 gives 2.
        for(var i = lastIndex; 0 <= i; i --)
        {
            if(enemyChabo[i] == MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT)
            {
                comboCnt ++;
                continue;
            }
            break;
        }
        if(pScoreCheck){
            comboCnt = Mathf.Clamp(comboCnt,1,6);
        }
        return comboCnt;
    }

    /// <summary>
    /// 실질적으로 입력 성공한 경우의 수
    /// </summary>
    /// <returns></returns>
    private int GetEnemyCorrectSuccessCnt(){
        // 클라이맥스처리 : currentCHABO - 1은 peekIndex를 의미하는 정보로 보여야 함. 현재 GetChaboLev가 비동기로 처리되서인지 duration 의 경우 note개수를 넘어섬.(끝판)
        if( (stage.musicStation.currentCHABO -1) >= stage.musicStation.keynoteParams.Count)
            return stage.musicStation.keynoteParams[0].note.Length;
        else
            return stage.musicStation.keynoteParams[stage.musicStation.currentCHABO - 1].note.Length;
    }

    /// <summary>
    /// 적 판정 생성기
    /// </summary>
    /// <returns></returns>
    private MUSICSTATION_TOUCH_TEMPO_JUDGE GetEnemyJudge( bool pEnemyMiss = false){
        var index = Mathf.Max(0, stage.musicStation.currentCHABO -1);
        
        // Inside the pre-rolled list, a penalty overwrites the stored entry with MISS, so later
        // combo counts see the break.
        if(index < enemyChabo.Count){
            if(pEnemyMiss){
                enemyChabo[index] = MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS;
            }
            return enemyChabo[index];
        }

        // Past the end of the list, a penalty still yields MISS; otherwise a fresh draw is
        // returned and is not stored.
        if(pEnemyMiss){
            return MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS;
        }

        //임시 적 판정
        return randomizerJudgement.GetResult();
    }

    /// <summary>
    /// Returns the avatar's percentage bonus for the judge, or 0 for MISS and NONE. For the enemy
    /// only, it also shows the judge effect.
    /// </summary>
    private float GetJudgeInc(GameLib.AvatarController pController, MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge , bool pIsEnemy , bool pisBomb)
    {
        float judgeInc = 0;
        switch (pResultJudge) {
        case MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT:
            judgeInc = pController.avatarBase.PERFECT_INC;
            break;
        case MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT:
            judgeInc =  pController.avatarBase.GREAT_INC;
            break;
        case MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL:
            judgeInc =  pController.avatarBase.COOL_INC;
            break;
        case MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD:
            judgeInc =  pController.avatarBase.BAD_INC;
            break;
        default:
            judgeInc = 0;
            break;
        }       
        // The effect takes the combo count only for a PERFECT run longer than 1. The cast to
        // JUDGE_INDEX relies on both enums sharing numeric values.
        if(pIsEnemy && pResultJudge == MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT && GetEnemyComoboPerfect(pResultJudge , false) > 1)
        {
            this.stage.avatar_eff_judge_dic[pController].Show((Avatar_Judge_Effect.JUDGE_INDEX)pResultJudge , GetEnemyComoboPerfect(pResultJudge , false) , pisBomb);
        }
        else if(pIsEnemy)
        {
            this.stage.avatar_eff_judge_dic[pController].Show((Avatar_Judge_Effect.JUDGE_INDEX)pResultJudge, pisBomb);    
        }
        return judgeInc;
    }

    /// <summary>
    /// The dictionary is rebuilt on each call from the parameter's p, g, c and b weights, and it
    /// becomes the input for the randomizer.
    /// </summary>
    private Dictionary<MUSICSTATION_TOUCH_TEMPO_JUDGE, int> GetJudgementRatioDic(GameLib.EventStoryParam pParam){
        Dictionary<MUSICSTATION_TOUCH_TEMPO_JUDGE, int> ret = new Dictionary<MUSICSTATION_TOUCH_TEMPO_JUDGE, int>();
        ret.Add(MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT, pParam.p);
        ret.Add(MUSICSTATION_TOUCH_TEMPO_JUDGE.GREAT, pParam.g);
        ret.Add(MUSICSTATION_TOUCH_TEMPO_JUDGE.COOL, pParam.c);
        ret.Add(MUSICSTATION_TOUCH_TEMPO_JUDGE.BAD, pParam.b);
        return ret;
    }
    #endregion
}
