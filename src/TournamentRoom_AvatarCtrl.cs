using UnityEngine;
using System.Security.Cryptography;
using UnityEngine.UI;
using WClientDataModel;

using WCommonData;
using ClientLogReport;
using ClientLogReport.OccurLocation;
using ClientLogReport.ContentDesc;
using ClientLogReport.RoomContent;
using ExtentionsModel;
using StaticModel;
using SimpleJson;
/// <summary>
/// Closes the shared room avatar controller over BaseRoom.PlayerInfo; all behaviour comes from the
/// base class, nothing is overridden.
/// </summary>
public class TournamentRoom_AvatarCtrl : BaseRoomAvatarCtrl<BaseRoom.PlayerInfo>
{
}
