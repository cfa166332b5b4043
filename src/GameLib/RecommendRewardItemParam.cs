/*
 * One recommendation reward row that stores type, id and quantity as parallel '|'-separated
 * strings, which GetObtainList pairs by index into Obtain objects.
 */
using UnityEngine;
using System;

namespace GameLib
{
    /// <summary>
    /// 추천정보 아이템 리스트 파라미터.
    /// </summary>
    [Serializable]
    public class RecommendRewardItemParam
    {
        public class Obtain
        {
            public string rewardType;
            public string rewardID;
            public int rewardQty;
        }
        /// <summary>
        /// 보상 타입.
        /// </summary>
        public string reward_type;

        /// <summary>
        /// 아이템ID.
        /// </summary>
        public string reward_id;

        /// <summary>
        /// 수량.
        /// </summary>
        public string reward_qty;
        public int rcm_no;

        public Obtain[] GetObtainList()
        {
            string[] type_list = reward_type.Split(new char[] { '|' });
            string[] id_list = reward_id.Split(new char[] { '|' });
            string[] num_list = reward_qty.Split(new char[] { '|' });

            // Any count mismatch returns null; for example, types "a|b" with ids "1" gives null.
            if (type_list.Length != id_list.Length || id_list.Length != num_list.Length)
                return null;

            Obtain[] segLst = new Obtain[type_list.Length];
            for (int i = 0; i < segLst.Length; ++i)
                segLst[i] = new Obtain { rewardType = type_list[i], rewardID = id_list[i], rewardQty = int.Parse(num_list[i]) };
            return segLst;
        }
    }
}
