/*
 * Closes the generic room avatar UI over BaseRoom.PlayerInfo, adding no members of its own.
 */
using UnityEngine;
using System.Security.Cryptography;
using UnityEngine.UI;
public class TournamentRoom_Avatar_UI : BaseRoomAvatar_UI<BaseRoom.PlayerInfo>
{
}
