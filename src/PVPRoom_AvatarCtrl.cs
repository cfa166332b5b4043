using MuffinFramework.UI;
using PVPRoom;
using UnityEngine;
using XMLDefine;

/// <summary>
/// PVP房间的头像显示
/// </summary>
public class PVPRoom_AvatarCtrl : BaseRoomAvatarCtrl<PVP_PlayerInfo>
{
}
