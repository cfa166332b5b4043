/*
 * Plays a hit effect on a story stage. Start builds a pool of nine balls. SetBall flies one ball
 * from each given position toward either the health-bar effect or the score effect, waits until
 * all have arrived, then shows that effect with a falling number label and a sound. The flying
 * coroutines share throwingballCount, raising it on start and lowering it on arrival, and SetBall
 * polls it to know when every ball has landed. Start must run before SetBall so that the pool
 * exists.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class Story_Prop_AttackBall : MonoBehaviour 
{
    public Text attackDamageUI;
    public Text bonusScoreUI;

    public GameObject       throwBallSrc;
    public GameObject[]     throwBalls;

    public GameObject       eff_hit_hp;
    public GameObject       eff_hit_score;

    /// <summary>
    /// Number of balls still in flight; SetBall waits for it to fall back to zero.
    /// </summary>
    private int             throwingballCount = 0;

	// Use this for initialization
	void Start () 
    {
        // Slot 0 is the source object itself, and the new array replaces any inspector array, so
        // the pool holds nine balls.
        throwBalls = new GameObject[9] { throwBallSrc, null,null,null,null,null,null,null,null };

        for(int i = 1; i < 9; i++)
        {
	        throwBalls[i] = Instantiate(throwBalls[0]);
            throwBalls[i].transform.SetParent(transform);
            throwBalls[i].transform.localScale = Vector3.one;
            throwBalls[i].transform.localPosition = Vector3.zero;
            // Copies sit 8 units apart along local x (slot 3 at x = 24); this overwrites the zero
            // position set on the line before.
            throwBalls[i].transform.localPosition = new Vector3(i * 8, 0, 0);

            throwBalls[i].name = "ThrowBall_" + (i+1);
        }
    }

  
    /// <summary>
    /// pPos may hold at most nine positions, one per pooled ball. pResultValue is shown as the
    /// label text. pIsAttack picks the health target and damage label over the score target and
    /// bonus label.
    /// </summary>
    public IEnumerator SetBall(Vector3[] pPos, int pResultValue, bool pIsAttack )
    {
        var pTarget = Vector3.zero;

        //ThrowBall  여러개 생성해서 
        for (int i = 0; i < pPos.Length; i++)
        {
            throwBalls[i].transform.position = pPos[i];

            if (pIsAttack)
            {
                pTarget = eff_hit_hp.transform.position;
                // StartCoroutine runs ThrowToTarget up to its first yield, so the counter is
                // already raised before the wait loop below checks it.
                StartCoroutine(ThrowToTarget(throwBalls[i], pTarget));
            }
            else
            {
                pTarget = eff_hit_score.transform.position;
                StartCoroutine(ThrowToTarget(throwBalls[i], pTarget));
            }
        }

        while (throwingballCount > 0) yield return WaitSecond.Get(0.01f);

        if (pIsAttack)
            eff_hit_hp.SetActive(true);
        else eff_hit_score.SetActive(true);

        // With an empty pPos no ball flies, and pTarget stays at the world origin, where the label
        // then appears.
        StartCoroutine(pIsAttack == false ? ShowBonusScore(pResultValue.ToString() , pTarget) : ShowAttackDamage(pResultValue.ToString() , pTarget));

        yield return WaitSecond.Get(1);

        if (pIsAttack)
            eff_hit_hp.SetActive(false);
        else eff_hit_score.SetActive(false);
    }


    /// <summary>
    /// 동전 날리기
    /// </summary>
    IEnumerator ThrowToScore(GameObject pThrowingBall, Vector3 pTargetPos)
    {
        throwingballCount++;

        pThrowingBall.gameObject.SetActive(true);

        //피자 바로앞
        var offset = new Vector3(0,0,-1);

        
        while (Vector3.Distance(pThrowingBall.transform.position, pTargetPos + offset) > 0.1f)
        {
            pThrowingBall.transform.position = Vector3.Lerp(pThrowingBall.transform.position,
                pTargetPos + offset, 10 * Time.deltaTime);

            yield return WaitSecond.Get(0.01f);
        }

        pThrowingBall.gameObject.SetActive(false);
       
        throwingballCount--;
    }

    /// <summary>
    /// 공을 날려보냅니다
    /// </summary>
    IEnumerator ThrowToTarget(GameObject pThrowingBall, Vector3 pTargetPos)
    {
        throwingballCount++;

        pThrowingBall.gameObject.SetActive(true);

        //체력바 앞으로
        var offset = new Vector3(0, 0, -1);

        // Each step moves the ball 5·deltaTime of the remaining gap, about 8% per frame at 60 fps.
        // The ball slows near the end and stops within 0.1 units of a point one unit nearer the
        // camera than the target.
        while (Vector3.Distance(pThrowingBall.transform.position, pTargetPos + offset) > 0.1f)
        {
            pThrowingBall.transform.position = Vector3.Lerp(pThrowingBall.transform.position,
                                            pTargetPos + offset, 5 * Time.deltaTime);

            yield return WaitSecond.Get(0.01f);
        }

        pThrowingBall.SetActive(false);

        throwingballCount--;
    }

    /// <summary>
    /// 추축 점수 보너스 보여주기
    /// </summary>
    IEnumerator ShowBonusScore(string pString, Vector3 pPos)
    { 
        FindObjectOfType<StoryStage>().PlaySFX(StoryStage.STAGE_SFX.ingame_ko_score);

        var pTargetTrans = bonusScoreUI.GetComponent<RectTransform>();
         
        float f = 0;
        //피자 근처
        bonusScoreUI.transform.position = pPos + new Vector3(0, 0, -1);

        bonusScoreUI.gameObject.SetActive(true);

        bonusScoreUI.text = pString;

        // f runs 0, 0.5 … 10.5 over 22 frames, lowering the label by a growing step each frame for
        // 115.5 units in total.
        while (f < 11 * 1)
        {
            pTargetTrans.anchoredPosition = pTargetTrans.anchoredPosition - new Vector2(0, f);

            yield return WaitSecond.EndOfFrame;

            f += 0.5f;
        }

        yield return WaitSecond.Get(1);

        bonusScoreUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// 데미지 보여주기
    /// </summary>
    IEnumerator ShowAttackDamage(string pString, Vector3 pPos)
    {
        var pTargetTrans = attackDamageUI.GetComponent<RectTransform>();
     
        FindObjectOfType<StoryStage>().PlaySFX(StoryStage.STAGE_SFX.ingame_damage);
        // Unlike the bonus label, this one gets no z offset and is placed at the target itself.
        attackDamageUI.transform.position = pPos;
        
        attackDamageUI.gameObject.SetActive(true);
        attackDamageUI.text = pString;

        float f = 0;
        while (f < 11 * 1)
        {
            pTargetTrans.anchoredPosition = pTargetTrans.anchoredPosition - new Vector2(0, f);

            yield return WaitSecond.EndOfFrame;

            f += 0.5f;
        }

        yield return WaitSecond.Get(1);

        attackDamageUI.gameObject.SetActive(false);
    }
    
}
