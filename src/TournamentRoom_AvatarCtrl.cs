/*
 * Closes the generic room avatar controller over BaseRoom.PlayerInfo, adding no members of its
 * own.
 */
using UnityEngine;
using System.Security.Cryptography;
using UnityEngine.UI;

public class TournamentRoom_AvatarCtrl : BaseRoomAvatarCtrl<BaseRoom.PlayerInfo>
{
}
