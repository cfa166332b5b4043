using static PVPRoom;
using UnityEngine;

/// <summary>
/// PVP房间的头像显示
/// </summary>
public class PVPRoom_AvatarCtrl : BaseRoomAvatarCtrl<PVP_PlayerInfo>
{
}
