using System;

//숨겨진 기능. 공통으로..
namespace GameLib
{
    [Serializable]
    public class SkillParam
    {

        //#JUDGE 왕관 스킬 id
        //#JUDGE skill Id
        public int skill_id;
        //#JUDGE 왕관 스킬 효과 분류 선택값
        //#JUDGE Hidden skill efficacy classification selected value
        public int efficacy_1;
        //#JUDGE 왕관 스킬 효과. • 해금 1 풀콤보 보너스 1 자동개방 2 노트 스코어 3 버블 스코어 
        //#JUDGE        건반버그 간결화 4 영웅 스코어 5 글로벌 방어벽 6 자동개방 7 티켓 사용 횟수 초기화(컨티뉴) 
        //#JUDGE        8 비율 자동개방 9  복원 가능 횟수증가 10 부스터 횟수증가 11 2~5초 스킬연계 모드 12 5% 우정포인트 훔치기 13 스킬 연계 1초 증가 성공(비스트) 
        //#JUDGE        14 트로피아 포인트 지급형 개방 15 패자연계 | 마지막 무대 성공시 최종 스코어 유저(패자) 10% 증가 16 패자의 각성: 역전시4초(예시) 무지개 개방
        //#JUDGE        17 영웅 스코어

        //#Hidden skill effects.Solution ResultPop Crown Effect. 
        //#Hidden skill effects. • UnlockA Full Combo Bonus 1 Automatic Opening 2 Note Score 3 Bubble Score 
        //#Hidden skill effects.        Simplification of keyboard bug 4 Hero Score 5 Global Barrier 6 Automatic Opening 7 Ticket Usage Count Reset (Continue) 
        //#Hidden skill effects.        8 Ratio Automatic Opening 9 Restoration Count Increase 10 Increase Number of Boosters 11 2-5 Second Skill Linkage Mode 12 5% Friendship Point Theft 13 1 second increase in skill linkage success (beast)
        //#Hidden skill effects.        14 Trophyper Point Payable Open 15 Defender Linked | Final Score User (Loser) 10% Increase in Last Stage Success 16 Defender's Awakening: Rainbow Opening at 4 seconds in reverse 17 Hero Score
        public CrownHelper.CrownEffect effect_number;
        //#JUDGE 왕관 스킬 효과 수치값
        //#JUDGE Crown skill effect value
        public float efficacy_2;

        //#TwistedWheel 스킬 생성.
        //#TwistedWheel Instance skill.
        public static SkillParam CreateSkill(SkillParam pParam, MusicStation pMusicStation)
        {
            // Returns a subclass for the in-game effects; any other effect returns pParam itself,
            // so its ActiveSkill always gives null.
            switch (pParam.effect_number)
            {
                case CrownHelper.CrownEffect.Bomb:
                    return new SkillBomb(pParam, pMusicStation);
                case CrownHelper.CrownEffect.Auto:
                    return new SkillAuto(pParam, pMusicStation);
                case CrownHelper.CrownEffect.HeroScore:
                case CrownHelper.CrownEffect.TournamentModeScore:
                case CrownHelper.CrownEffect.TournamentTeamScore:
                case CrownHelper.CrownEffect.NoteScore:
                case CrownHelper.CrownEffect.BubbleScore:
                    return new SkillScore(pParam, pMusicStation);
            }
            return pParam;
        }

        //#TwistedWheel 스킬 타입 체크.
        //#TwistedWheel Check skill type.
        protected bool TypeCheck(CrownHelper.CrownEffect pCheckMainType, int pSubType)
        {
            // Both the main effect and the efficacy_1 subtype must match.
            return effect_number == pCheckMainType && efficacy_1.Equals(pSubType);
        }

        //#TwistedWheel 스킬 타입 체크.
        //#TwistedWheel Check skill type.
        protected bool TypeCheck(CrownHelper.CrownEffect pCheckMainType)
        {
            return effect_number == pCheckMainType;
        }

        //#TwistedWheel 스킬 체크용.
        //#TwistedWheel For skill checking.
        public virtual bool Checking(float pResult, ref object[] pParam) { return true; }
        //#TwistedWheel 스킬 발동.
        //#TwistedWheel Execute skill.
        public virtual Nullable<float> ActiveSkill(CrownHelper.CrownEffect pCheckMainType, int pSubType, params object[] pParam) { return null; }
    }

    /// <summary>
    /// 게임 플레이중에만 호출되는 기능들
    /// </summary>
    public class InGameSkillParent : SkillParam
    {
        //#TwistedWheel 뮤직스테이션.
        //#TwistedWheel Music station.
        protected MusicStation musicStation;

        public InGameSkillParent(SkillParam pParam, MusicStation pMusicStation)
        {
            skill_id = pParam.skill_id;
            efficacy_1 = pParam.efficacy_1;
            effect_number = pParam.effect_number;
            efficacy_2 = pParam.efficacy_2;
            musicStation = pMusicStation;
        }
    }
    /// <summary>
    /// 게임 플레이중에만 호출되는 기능들
    /// </summary>
    public class InGameSkillParent<T> : InGameSkillParent
    {
        //#TwistedWheel 세부 효과 분류.
        //#TwistedWheel SubType
        public T sub_efficacy;

        public InGameSkillParent(SkillParam pParam, MusicStation pMusicStation) : base(pParam, pMusicStation)
        {
            // efficacy_1 is reinterpreted as the subclass's enum; conversion failure falls back to
            // default(T).
            sub_efficacy = efficacy_1.ConvertEnum<T>(default(T));
        }
    }

    //#TwistedWheel 폭탄 스킬.
    //#TwistedWheel Bomb skill.
    public class SkillBomb : InGameSkillParent<CrownHelper.BombType>
    {
        public SkillBomb(SkillParam pParam, MusicStation pMusicStation) : base(pParam, pMusicStation) { }

        public override Nullable<float> ActiveSkill(CrownHelper.CrownEffect pCheckMainType, int pSubType, params object[] pParam)
        {
            if (!TypeCheck(pCheckMainType, pSubType))
                return null;

            switch (sub_efficacy)
            {
                //#TwistedWheel 폭탄은 건당 발생확률 부여
                //#TwistedWheel Bomb will give probability of occurrence
                case CrownHelper.BombType.prob:
                    // The raw table value is returned as the probability, unscaled.
                    return efficacy_2;

                //#TwistedWheel 폭탄의 건당 점수 추가.
                //#TwistedWheel Add the number of bombs per item.
                case CrownHelper.BombType.add_score:
                    // A percentage turned into a multiplier: efficacy_2 = 20 gives 1.2.
                    return 1 + efficacy_2 * 0.01f;
            }
            return null;
        }
    }

    //#TwistedWheel 오토터치 스킬.
    //#TwistedWheel Auto skill.
    public class SkillAuto : InGameSkillParent<MUSICSTATION_TOUCH_TEMPO_JUDGE>
    {

        public SkillAuto(SkillParam pParam, MusicStation pMusicStation) : base(pParam, pMusicStation) { }

        //#TwistedWheel 특정 노트 갯수를 추가.
        //#TwistedWheel Add the number of specific notes.
        public override bool Checking(float pResult, ref object[] pParam)
        {
            // Only a result of -1 triggers the bonus; any other result passes through unchanged
            // and returns true.
            if (pResult != -1)
                return true;

            float count = float.Parse(pParam[0].ToString());
            // Adds efficacy_2 to the count in pParam[0] in place; the caller reads it back through
            // the ref array.
            pParam[0] = count + efficacy_2;
            return false;
        }

        public override Nullable<float> ActiveSkill(CrownHelper.CrownEffect pCheckMainType, int pSubType, params object[] pParam)
        {
            if (!TypeCheck(pCheckMainType))
                return null;

            //#TwistedWheel 즉발형 [Good 만큼 내려줌]
            //#TwistedWheel Instant type [get down as much as Good]
            if (sub_efficacy == MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE && pSubType == efficacy_1)
                return efficacy_2;

            //#TwistedWheel 오토 기능이 있는지 체크해서 그것을 돌려줌.
            //#TwistedWheel Check if there is an auto function and return it.
            if (pParam.Length == 0 || sub_efficacy == MUSICSTATION_TOUCH_TEMPO_JUDGE.NONE)
                return null;
            {
                // Needs at least two params: the current count and the threshold. A single param
                // throws.
                var check = float.Parse(pParam[0].ToString());
                float max = float.Parse(pParam[1].ToString());
                // When count plus efficacy_2 reaches max, efficacy_1 is returned as the judge;
                // otherwise -1, which Checking treats as the signal to add.
                return check + efficacy_2 >= max ? efficacy_1 : -1;
            }
        }
    }
}
