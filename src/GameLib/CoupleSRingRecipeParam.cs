/*
 * Reads an S-ring recipe whose material types are ':'-separated and whose requirements are
 * ','-separated "id:qty" pairs matched to the types by index. The pair at index 0 goes out through
 * pRevalueData and the rest go into the returned list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace GameLib
{
	[Serializable]
	public class CoupleSRingRecipeParam
	{
		// 마스터 셀 정보
		public string ring_id;			// S반지 인덱스
		public string material_type;	// 대표 재료, 재료들의 타입
		public string require_material;	// 인피니티링, 재료들의 아이디  + 수량


		public List<NetData.ObtainObj> GetNeedMaterials( out NetData.ObtainObj pRevalueData )
		{
			string[] aMatType = material_type.Split(':');
			string[] aMatReq = require_material.Split(',');
			pRevalueData = null;

            List<NetData.ObtainObj> aList = new List<NetData.ObtainObj>();
            // On a count mismatch the result is an empty list and pRevalueData stays null.
            if (aMatType.Length != aMatReq.Length)
                return aList;

			for ( int i = 0; i < aMatReq.Length; ++i )
			{
				string[] aid_qty = aMatReq[i].Split(':');
				// For example, "A:1,B,C:3" skips "B"; if index 0 is skipped, pRevalueData stays
				// null.
				if ( aid_qty.Length != 2 ) continue;

				NetData.ObtainObj aMat = new NetData.ObtainObj();
				aMat.type = aMatType[ i ];
				aMat.id = aid_qty[0];
				aMat.qty_days = int.Parse( aid_qty[1] );

				if ( i == 0 )
					pRevalueData = aMat;
				else
                    aList.Add( aMat );
			}
			return aList;
		}
	}
}
