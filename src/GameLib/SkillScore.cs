/*
 * Returns null unless TypeCheck passes; otherwise with efficacy_2 at 50 the result is 0.5 when
 * effect_number is at least 5, and 1.5 otherwise.
 */
namespace GameLib
{
   public class SkillScore : InGameSkillParent
   {
      public SkillScore(SkillParam pParam, MusicStation pMusicStation) : base(pParam, pMusicStation)
      {
      }

      public override float? ActiveSkill(CrownHelper.CrownEffect pCheckMainType, int pSubType, params object[] pParam)
      {
         if (!TypeCheck(pCheckMainType, pSubType))
            return null;
         return (int) effect_number >= 5 ? (float?) (double) efficacy_2 * 0.01f : 1f + (float) (double) efficacy_2 * 0.01f;
      }
   }
}
