using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using GameLib;
using static GameLib.UIHelper;

#if CombineChatSystemDef
using ChatSystem;
#endif

public partial class PVPRoom : BaseRoom
{
    private IEnumerator ChangeCostumeProcess(bool pIsSelf, PVP_PlayerInfo pUserInfo)
    {
        if (pIsSelf)
            UISceneController.Instance.UDPLoader(true);

        var _curtain = SingletonWithMono<PoolManager>.Instance.PopObject(pref_Curtain.name) as Curtain;

        if (pUserInfo.GetAvatar() != null)
        {
            Vector3 _mWorldPos = pUserInfo.GetAvatar().transform.localPosition;
            yield return StartCoroutine(_curtain.OnChangePlayerCostumeStart(pUserInfo, _mWorldPos));

            changeCpstumePool.RemoveAt(0);

            if (pUserInfo.GetAvatar() != null)
            {
                RefreshALLCostumes(pUserInfo.Slot, pUserInfo.Seq, pUserInfo.updateCostume);

                NetData.Costume _vehicle = null;

                for (int i = 0; i < pUserInfo.updateCostume.Count; i++)
                {
                    //改變載具
                    if (pUserInfo.updateCostume[i].PARTS == UIHelper.PartsCostume.v)
                    {
                        _vehicle = pUserInfo.updateCostume[i];
                        break;
                    }
                }

                if (_vehicle != null)
                {
                    pUserInfo.vehicleId = _vehicle.ID;
                }

                if (pIsSelf)
                {
                    NetManager.SetUpdateCostume(pUserInfo.GetAvatar().avatarBase.costume);
                    NetManager.SetUpdateAvatar();
                }
                else
                {
                    var _p = PVPRoomHelper.GetPlayerInfo<PVP_PlayerInfo>(playerList, NetManager.user.user_seq, true);
                    if (_p != null)
                        pvpNet.RequestHideP2PCompleteCostume(_p.Slot, _p.Seq);
                }

                if (!string.IsNullOrEmpty(pUserInfo.GetAvatar().avatarBase.costume.v))
                    pUserInfo.GetAvatar().ShowVehicle();
                else
                    pUserInfo.GetAvatar().HideVehicle();

                yield return StartCoroutine(_curtain.OnChangePlayerCostumeEnd());
            }
        }

        if(!changeCpstumePool.Contains(pUserInfo))
        {
            pUserInfo.updateCostume.Clear();
            pUserInfo.updateCostume = null;
        }

        SingletonWithMono<PoolManager>.Instance.Push(_curtain);
        if (pIsSelf)
            UISceneController.Instance.UDPLoader(false);

        yield break;
    }
}
