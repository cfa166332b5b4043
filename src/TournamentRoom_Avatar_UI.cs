using UnityEngine;
using System.Security.Cryptography;
using UnityEngine.UI;
using WClientDataModel;
using ClientLogReport;
using ClientLogReport.OccurLocation;
using ClientLogReport.ContentDesc;
using ClientLogReport.RoomContent;
using WCommonData;
using SimpleJson;
using WebCommon;
using ExtentionsModel;
/// <summary>
/// Tournament avatar UI typed to BaseRoom.PlayerInfo, matching the controller's type argument; adds
/// no members of its own.
/// </summary>
public class TournamentRoom_Avatar_UI : BaseRoomAvatar_UI<BaseRoom.PlayerInfo>
{
}
