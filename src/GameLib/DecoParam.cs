using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace GameLib
{
    /// <summary>
    /// 신규 숏컷 마스터 스펙 관련 테이블
    /// </summary>
    /// 파라미터 정보
    [Serializable]
    public class DecoParam
    {
        /// <summary>
        /// 숏컷 아이템 코드
        /// </summary>
        public string deco_id;

        /// <summary>
        /// 그라데이션 타입
        /// </summary>
        public string gradation;

        /// <summary>
        /// 컬러 정보 color1|color2,color1|color2|color3
        /// </summary>
        public string color;

        /// <summary>
        /// 숏컷 효과 프리팹
        /// </summary>
        public string effect_prefab;

        /// <summary>
        /// 그라데이션 변경 효과 속도
        /// </summary>
        public float gradation_speed;

        /// <summary>
        /// 숏컷 변경 효과 속도
        /// </summary>
        public float switching_speed;

        /// <summary>
        /// 숏컷 변경효과 지점
        /// </summary>
        public float switching_intact;

        public int effect_Rotation;

        // 색상 리스트
        // Color List ( Line or hit )
        private List<List<Color>> color_list;

        // 그라데이션 패턴 타입
        // Gradation pattern type
        private GradationPattern? gradation_type;

        //#FirstChallenge 색상 리스트
        //#FirstChallenge Color List
        public List<List<Color>> GetColors
        {
            get
            {
                // Rebuilt when the cache is missing or empty. A string with no usable entries
                // keeps retrying on every read.
                if (color_list == null || color_list.Count == 0)
                {
                    // Groups are separated by ',' and colours inside a group by '|', so
                    // "A|B,C|D|E" gives two lists of two and three colours.
                    List<string> col_list = color.Split<string>(new char[] { ',' });
                    if (col_list.Count > 0)
                    {
                        color_list = new List<List<Color>>();
                        col_list.ListEvent(AddColors);
                    }
                }
                return color_list;
            }
        }

        //#FirstChallenge 그라데이션 패턴 타입
        //#FirstChallenge Gradation pattern type
        public GradationPattern GetGradation
        {
            get
            {
                // Cached on first read; the enum name in gradation must match a member exactly, or
                // the fallback is None.
                if (gradation_type == null)
                    gradation_type = gradation.ConvertEnum(GradationPattern.None);
                return gradation_type.Value;
            }
        }
        //#FirstChallenge 이펙트 타입
        //#FirstChallenge Effect Type
        public EffectPatternType GetEffectPatternType
        {
            get
            {
                // A raw cast from effect_Rotation. Values outside 0 to 4 produce an enum value
                // that has no name.
                return (EffectPatternType)effect_Rotation;
            }
        }

        //#FirstChallenge 색상 리스트에 추가(클로져)
        //#FirstChallenge Add color list
        void AddColors(string str_color)
        {
            Color out_color;
            var crl = str_color.Split<string>(new char[] { '|' });
            var list = new List<Color>();
            //#FirstChallenge 색상 리스트에 추가(클로져)
            //#FirstChallenge Add color list(Closer)
            crl.ListEvent((string string_color) =>
            {
                // If parsing fails, out_color still gets added, so every token keeps its slot and
                // the list positions stay in step with the string.
                ColorUtility.TryParseHtmlString(string_color, out out_color);
                list.Add(out_color);
            });
            // AddColors appends to color_list, so it must only run after GetColors has created the
            // list.
            color_list.Add(list);
        }
        /// <summary>
        /// 그라데이션 패턴 타입
        /// </summary>
        public enum GradationPattern
        {
            /// <summary>
            /// 선택 않함.
            /// </summary>
            None,

            /// <summary>
            /// 너비 그라데이션
            /// </summary>
            w,

            /// <summary>
            /// 높이 그라데이션
            /// </summary>
            h,

            /// <summary>
            /// 대각선 그라데이션
            /// </summary>
            d1,

            /// <summary>
            /// 대각선 그라데이션
            /// </summary>
            d2,

            /// <summary>
            /// 방사형 그라데이션
            /// </summary>
            s,

            /// <summary>
            ///펄스 그라데이션
            /// </summary>
            p

        }

        #region
        /// <summary>
        /// 숏킷 이펙트 라달 타입.
        /// </summary>
        public enum EffectPatternType
        {
            /// <summary>
            /// Order matters: table values 0 to 4 map to these members by position.
            /// </summary>
            None,

            // 이펙트 좌->우
            LeftToRight,

            // 이펙트 우->좌
            RightToLeft,

            // 이펙트 좌->우, 우->좌 핑퐁 현상.
            PingPongLTR,

            // 이펙트 우->좌. 좌->우 핑퐁 현상.
            PingPongRTL
        }
        #endregion
    }
}
