/*
 * One tournament reward row whose rewards property builds its list of obtain objects on first
 * read, from three '|'-separated strings matched by index, and then caches it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace GameLib
{
    [System.Serializable]
    public class TournamentRewardParam
    {
        public string ut_id;
        public string reward_type;
        public string reward_id;
        public string reward_qty;
        private List<NetData.ObtainQtyObj> _rewards;
        public List<NetData.ObtainQtyObj> rewards
        {
            get
            {
                // After the first read the cached list is returned, so later changes to the string
                // fields are not reflected.
                if ( _rewards != null )
                    return _rewards;

                _rewards = new List<NetData.ObtainQtyObj>();

                string[] aTypeList = reward_type.Split( '|' );
                string[] aIdList = reward_id.Split( '|' );
                string[] aQtyList = reward_qty.Split( '|' );

                for ( int i = 0; i < aTypeList.Length; ++i )
                {
                    // Pieces with an empty type are skipped; for example, "a||b" gives two
                    // rewards, and the id and quantity at the skipped index are ignored.
                    if ( string.IsNullOrEmpty( aTypeList[i] ) )
                        continue;

                    NetData.ObtainQtyObj aObj = new NetData.ObtainQtyObj();
                    aObj.type = aTypeList[i];
                    aObj.id = aIdList[i];

                    int aQty = 0;
                    // A quantity that is empty or not numeric becomes 0 instead of throwing.
                    int.TryParse( aQtyList[i], out aQty );
                    aObj.qty = aQty;

                    _rewards.Add( aObj );
                }
                return _rewards;
            }
        }
    }
}
