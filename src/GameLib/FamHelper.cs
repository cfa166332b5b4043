using System.Collections.Generic;
using System.Text;
using GameLib;
using UnityEngine;

namespace GameLib
{
    public static class FamHelper
	{
		/// <summary>
		/// DEN으로 구매 가능한 최대 서포트 레벨
		/// </summary>
		public static int MAX_SUPPORT_BY_DEN = 5;
		/// <summary>
		/// 서포트 레벨당 DEN 비용
		/// </summary>
		public static int SUPPORT_COST_DEN = 10000;
		/// <summary>
		/// MAX_SUPPORT_BY_DEN 초과 후에 RB를 통해 지불하는 레벨당 비용
		/// </summary>
		public static int SUPPORT_COST_RB = 15;
		/// <summary>
		/// 서포트 보상 F포인트
		/// </summary>
		public static int SUPPORT_REWARD_FPOINT = 200;
		/// <summary>
		/// 최고 BPM
		/// </summary>
		public static int MAX_BPM = 999;
		/// <summary>
		/// 최저 BPM
		/// </summary>
		public static int MIN_BPM = 0;
		/// <summary>
		/// 버프 효과
		/// </summary>
		public static float[] BUFF_RATE = { 0.08f, 0.12f, 0.16f, 0.2f };
		/// <summary>
		/// 증감량
		/// </summary>
		public static float[] INCREASE_RATE = { 0.01f, 0.015f, 0.02f, 0.025f };

        /// <summary>
        /// 팸 배틀 보상 DN 수량
        /// </summary>
        public static int FAM_BATTLE_REWARD_DN_AMOUNT = 2000;
        /// <summary>
        /// 팸 배틀 보상 FC 수량
        /// </summary>
        public static int FAM_BATTLE_REWARD_FC_AMOUNT = 10;
        /// <summary>
        /// 팸 배틀 보상 CON 수량
        /// </summary>
        public static int FAM_BATTLE_REWARD_CON_AMOUNT = 1;

        /// <summary>
        /// 서포트 경험치
        /// </summary>
        public static int SUPPORT_EXP = 100;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static float[] GetBuffRate(int pBuffLv)
		{
			// One slot per BuffType value; BUFF_RATE and INCREASE_RATE must each hold at least
			// four entries or the lookup throws.
			var result = new float[4];
			for (int i = 0; i < result.Length; i++)
			{
				BuffType type = (BuffType)i;
				result[i] = GetBuffRateByBuffType(type, pBuffLv);
			}
			return result;
		}

        public static Dictionary<BuffType, float> GetBuffRateDic(int pBuffLv)
        {
            Dictionary<BuffType, float> returnDic = new Dictionary<BuffType, float>();
            // Sized by BUFF_RATE, so every index must also exist in INCREASE_RATE and map to a
            // BuffType.
            for (int i = 0; i < BUFF_RATE.Length; i++)
            {
                BuffType type = (BuffType)i;
                returnDic.Add(type, GetBuffRateByBuffType(type, pBuffLv));
            }

            return returnDic;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static float GetBuffRateByBuffType(BuffType pType, int pBuffLv)
		{
			int index = (int)pType;

			float result = 0;
			float rate = BUFF_RATE[index];
			float plusRate = INCREASE_RATE[index];

			// Level 1 gives the base rate and each further level adds one step, as a percentage.
			// Perfect at level 3: (0.08 + 0.01 * 2) * 100 = 10. Level 0 or below drops under the
			// base rate; nothing here clamps it.
			result = (rate + plusRate * (pBuffLv - 1)) * 100.0f;

			return result;
		}

		/// <summary>
		/// 서포트 레벨 제한 테이블의 상한(to) + 1 반환 (없으면 0)
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int GetReleaseFamLv(SupportType pType, int pSupportLv)
		{
			FamSupportLimitParam limit = null;

			int maxLv = -1;

			// SupportType.a has no limit table and always ends up returning 0.
			if (pType == SupportType.m)
			{
				limit = NetTable.GetFamSupportLimitParamMarkLevel(pSupportLv);
			}
			else if (pType == SupportType.b)
			{
				limit = NetTable.GetFamSupportLimitParamBuffLevel(pSupportLv);
			}
			else if (pType == SupportType.s)
			{
				limit = NetTable.GetFamSupportLimitParamStoreLevel(pSupportLv);
			}

			if (limit != null)
			{
				maxLv = limit.to;
			}
			// With no matching limit row, maxLv stays -1 and the result is 0. Otherwise it is the
			// row's upper bound plus one.
			return maxLv + 1;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static SupportType GetSupportTypeFromString(string pType)
		{
			// Any string other than "s", "m" or "b", including null, yields a. The match is
			// case-sensitive.
			SupportType result = SupportType.a;

			switch (pType)
			{
				case "s":
					result = SupportType.s;
					break;
				case "m":
					result = SupportType.m;
					break;
				case "b":
					result = SupportType.b;
					break;
				default:
					break;
			}

			return result;
		}

		/// <summary>
		/// 다음 서포트 레벨 구매 가격 표출 RB/DEN
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static int GetSupportPrice(int pNowSupport)
		{
			// Price is for the next level, so it uses pNowSupport + 1. Below 5 it is DEN: level 2
			// to 3 costs 10000 * 3 = 30000. From 5 on it switches to RB: level 5 to 6 costs 15 * 6
			// = 90.
			return pNowSupport >= MAX_SUPPORT_BY_DEN ? SUPPORT_COST_RB * (pNowSupport + 1) : SUPPORT_COST_DEN * (pNowSupport + 1); ;
		}

		/// <summary>
		/// 팸 마크 이름 (예: pt_001)
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetFamMarkName(MarkType pMarkType, int markIdx)
		{
			// The enum name gives the prefix and the index is zero-padded to three digits: pt with
			// 1 gives "pt_001". Indexes above 999 are not truncated.
			return string.Format("{0}_{1:D3}", pMarkType, markIdx);
		}

		/// <summary>
		/// 팸의 성향 카테고리 텍스트를 '/'로 이어서 반환 (음수 카테고리는 제외)
		/// </summary>
		/// <param name="bBracket">대괄호 씌우는 거 할지 말지 체크<br />디폴트 True</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetFamCategoryText(int pCtg1, int pCtg2, int pCtg3, bool bBracket = true)
		{
			int[] ctgs =
			{
				pCtg1,
				pCtg2,
				pCtg3
			};
			List<int> ctgList = new List<int>();

			for (int i = 0; i < ctgs.Length; i++)
			{
				// A negative value marks an unused slot and is skipped. Values above 15 still pass
				// here and fall through to a bare number in the enum name.
				if (ctgs[i] >= 0)
				{
					ctgList.Add(ctgs[i]);
				}
			}
			StringBuilder textBuilder = new StringBuilder();

			for (int i = 0; i < ctgList.Count; i++)
			{
				// The enum member name is the UI text key, so the member names must match the
				// table keys.
				textBuilder.Append(NetTable.GetUITxt(((FamCategories)ctgList[i]).ToString()));
				if (i < ctgList.Count - 1)
				{
					textBuilder.Append("/");
				}
			}

			// When every category is negative, the result is "[]" with brackets on, or an empty
			// string with them off.
			if (bBracket)
			{
				textBuilder.Insert(0, "[");
				textBuilder.Append("]");
			}

			string result = textBuilder.ToString();

			return result;
		}

        /// <summary>
        /// 팸 히스토리 타입
        /// </summary>
        public enum HistoryType
        {
            /// <summary>
            /// 팸 생성 = 1
            /// </summary>
            FamCreate = 1,
            /// <summary>
            /// 팸 가입 = 2
            /// </summary>
            FamJoin = 2,
            /// <summary>
            /// 탈퇴 = 3
            /// </summary>
            Secession = 3,
            /// <summary>
            /// 추방 = 4
            /// </summary>
            Exile = 4,
            /// <summary>
            /// 기부 = 5
            /// </summary>
            Donate = 5,
            /// <summary>
            /// 마스터임명 = 6
            /// </summary>
            MasterSet = 6,
            /// <summary>
            /// 부마스임명 = 7
            /// </summary>
            CoMasterSet = 7,
            /// <summary>
            /// 부마스제명 = 8
            /// </summary>
            CoMasterDemote = 8,
            /// <summary>
            /// 공지사항작성 = 9
            /// </summary>
            Notice = 9,
            /// <summary>
            /// 서포트 획득 = 10
            /// </summary>
            SupportLv = 10,
            /// <summary>
            /// 배틀 = 11
            /// </summary>
            Battle = 11,
            /// <summary>
            /// 시즌 역사(랭킹) 12
            /// </summary>
            SeasonRank = 12,
            /// <summary>
            /// 매니저임명 = 13
            /// </summary>
            ManagerSet = 13,
            /// <summary>
            /// 매니저해지 = 14
            /// </summary>
            ManagerDemote = 14
        }

        /// <summary>
        /// 팸 서포트 종류 (마크 / 버프 / 스토어)
        /// </summary>
        /// <see cref="FamSupportLimitParam"/>
        /// <seealso cref="FamHelper.MarkType"/>
        /// <seealso cref="FamHelper.BuffType"/>
        public enum SupportType
		{
			/// <summary>
			/// MARK
			/// </summary>
			m = 0,
			/// <summary>
			/// BUFF
			/// </summary>
			b = 1,
			/// <summary>
			/// STORE
			/// </summary>
			s = 2,
			/// <summary>
			/// ALL (기본값)
			/// </summary>
			a = 3
		}

        /// <summary>
        /// 팸 마크는 ac, bg, pt 이렇게 3종류가 존재
        /// </summary>
        /// <seealso cref="SupportType"/>
        public enum MarkType
		{
			/// <summary>
			/// Numeric values are not used to build the mark name; only the member names pt, bg and
			/// ac are.
			/// </summary>
			pt = 0,
			bg = 1,
			ac = 2,
		}

        /// <summary>
        /// 팸 버프 효과 타입 enum
        /// </summary>
        /// <seealso cref="FamHelper.SupportType"/>
        public enum BuffType
		{
			/// <summary>
			/// 퍼펙트 이펙트 증가율
			/// </summary>
			Perfect = 0,
			/// <summary>
			/// 그레이트 이펙트 증가율
			/// </summary>
			Great = 1,
			/// <summary>
			/// 쿨 이펙트 증가율
			/// </summary>
			Cool = 2,
			/// <summary>
			/// 배드 이펙트 증가율
			/// </summary>
			Bad = 3
		}


		/// <summary>
		/// 팸 성향 카테고리 (UI 텍스트 키)
		/// </summary>
		public enum FamCategories
		{
			fam_info_set_category_1 = 0,
			fam_info_set_category_2 = 1,
			fam_info_set_category_3 = 2,
			fam_info_set_category_4 = 3,
			fam_info_set_category_5 = 4,
			fam_info_set_category_6 = 5,
			fam_info_set_category_7 = 6,
			fam_info_set_category_8 = 7,
			fam_info_set_category_9 = 8,
			fam_info_set_category_10 = 9,
			fam_info_set_category_11 = 10,
			fam_info_set_category_12 = 11,
			fam_info_set_category_13 = 12,
			fam_info_set_category_14 = 13,
			fam_info_set_category_15 = 14,
			fam_info_set_category_16 = 15
		}

		public class FamStoreItem
		{
			/// <summary>
			/// 스토어 타입
			/// </summary>
			public string type;

			/// <summary>
			/// 스토어 id
			/// </summary>
			public string id;

            /// <summary>
            /// 성별
            /// </summary>
			public string gender;

            /// <summary>
            /// 스토어 레벨
            /// </summary>
			public int storeLv;

			/// <summary>
			/// 리밸류 값
			/// </summary>
			public int revalue;
		}
	}
}
