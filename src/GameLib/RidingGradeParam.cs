using UnityEngine;
using System;

namespace GameLib
{
    /// <summary>
    /// 라이딩 등급 파라미터
    /// </summary>
    [Serializable]
    public class RidingGradeParam
    {
        public class NeedMaterial
        {
            public string matType;
            public int matQty;
        }
        /// <summary>
        /// 라이딩 재료 코드 (라이딩아이템코드_등급 = 051501001_전설)
        /// </summary>
        public string key;

        /// <summary>
        /// 조건
        /// </summary>
        public string require;

        /// <summary>
        /// 작업 타입 (1: 등급X, 2: 최상위 X, 3: 오퍼레이터 border X)
        /// </summary>
        public int set_type;

        /// <summary>
        /// 라이딩 등급
        /// </summary>
        public int grade;

        /// <summary>
        /// 라이딩 재료 수량
        /// </summary>
        public int den_qty;



        public NeedMaterial[] GetMaterialList()
        {
            // Entries split on '|' and each one on ','. For example "ore,3|gem,1" gives two
            // materials. Split always returns at least one element, so the null return is never
            // reached.
            string[] need_mat_list = require.Split('|');
            string[] need_data;
            NeedMaterial[] segLst;
            if (need_mat_list.Length > 0)
            {
                segLst = new NeedMaterial[need_mat_list.Length];
                for (int i = 0; i < segLst.Length; ++i)
                {
                    need_data = need_mat_list[i].Split(',');
                    // Each entry needs a ',' followed by a number, or this throws.
                    segLst[i] = new NeedMaterial { matType = need_data[0], matQty = int.Parse(need_data[1]) };
                }
                return segLst;
            }
            return null;
        }
    }
}
