/*
 * One couple-mission row whose reward fields stay raw strings until GetObtainList hands all three
 * to NetTable.GetObtainArrayList.
 */
using System;
using UnityEngine;


namespace GameLib
{
    [Serializable]
    public class CoupleMissionParam
    {
        public string group_id;
        public string mission_id;
        public int mission_no;
        public string reward_type;
        public string reward_id;
        public string reward_qty;

        public NetData.ObtainObj[] GetObtainList()
        {
            return NetTable.GetObtainArrayList( reward_type, reward_id, reward_qty );
        }
    }
}
