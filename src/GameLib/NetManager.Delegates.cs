/*
 * Declares the callback signatures nested inside the partial NetManager class, each one naming
 * exactly what a handler of that delegate receives and in what order. All but three of them take a
 * NetManager.ErrorCode as their first parameter; delegete_callback takes a NetManager.NetResult,
 * and OnResultGetDecoItem and OnResultSetSpecialDecoItem take no status at all. Every delegate
 * here returns void. Because they are nested types, code outside the class refers to them as
 * NetManager.OnResultConfig and so on. Each delegate is its own type, so a signature that recurs
 * under several names still yields types that do not convert into one another.
 */
using GameLib;
using static GameLib.NetMsg.NetMsgRes;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace GameLib
{
	public partial class NetManager : SingletonWithMono<NetManager>
	{
		/// <summary>
		/// delegete_callback is the only signature here whose single parameter is a
		/// NetManager.NetResult rather than an ErrorCode, so a method written for it cannot be
		/// bound to the OnResult delegates below, nor the reverse. Since every delegate in this
		/// class returns void, several handlers can be combined into one instance with +=, and they
		/// run in subscription order. If one of them throws, the handlers after it do not run.
		/// </summary>
		public delegate void delegete_callback(NetManager.NetResult pResult);

		/// <summary>
		/// A handler gets the status and one NetData.GameConfig. A lambda such as (code, config)
		/// =&gt; ... takes its parameter types from this declaration, so changing the signature
		/// breaks every lambda and method bound to it at compile time.
		/// </summary>
		public delegate void OnResultConfig(NetManager.ErrorCode errorCode, NetData.GameConfig config);

		/// <summary>
		/// pPlaySeq and pmRewardQty are both int and sit on either side of the string pmReward. If
		/// a call site swaps them, it still compiles, so arguments must be matched by position
		/// against this declaration.
		/// </summary>
		public delegate void OnResultGameBegin(NetManager.ErrorCode errorCode, int pPlaySeq, string pmReward, int pmRewardQty);

		public delegate void OnResultGameFinish(NetManager.ErrorCode errorCode, NetData.GameResult pGameResult);

		public delegate void OnResultGameImmediatlyFinish(NetManager.ErrorCode errorCode, NetData.ImmediateGameResult pGameResult);

		public delegate void OnResultAllGameImmediatlyFinish(NetManager.ErrorCode errorCode, NetData.ImmediateAllGameResult pGameResult);

		public delegate void OnResultBlock(NetManager.ErrorCode errorCode, NetData.AccountBlock result);

		public delegate void OnResultAttend(NetManager.ErrorCode errorCode, NetData.AttendObj attend);

		public delegate void OnResultNewAttend(NetManager.ErrorCode errorCode, NetData.NewAttendObj newAttend);

		/// <summary>
		/// The handler receives only an int named pFriendRemoveCount next to the status, not a list
		/// of friends.
		/// </summary>
		public delegate void OnResultFriendList(NetManager.ErrorCode errorCode, int pFriendRemoveCount);

		public delegate void OnResultFriendRecommendList(NetManager.ErrorCode errorCode, List<NetData.FriendRecommend> playerList, int pTotal);

		public delegate void OnResultPlatformFriends(NetManager.ErrorCode errorCode, List<NetData.PlatformFriends> pResult);

		public delegate void OnResultSendMail(NetManager.ErrorCode errorCode, NetData.MailSendResult pResult);

		/// <summary>
		/// OnResultMailBox and OnResultGiftBox both pair a list with a trailing int total. Their
		/// element types differ (MailMsg versus MailObtainObj), so a handler for one does not fit
		/// the other.
		/// </summary>
		public delegate void OnResultMailBox(NetManager.ErrorCode errorCode, List<NetData.MailMsg> msgs, int pTotalAmount);

		public delegate void OnResultGiftBox(NetManager.ErrorCode errorCode, List<NetData.MailObtainObj> msgs, int pTotalAmount);

		/// <summary>
		/// (ErrorCode, List&lt;NetData.ObtainObj&gt;) is the whole signature here and recurs in
		/// GardenHarvest, GardenHarvestFunc, GardenItemSell, MissionEvtReward, VehicleDisassemble,
		/// GetRecommendReward, ScoreBattleReward, SpercialReward and SecreatBox. One method group
		/// can be bound to any of them. A variable of one of these types still cannot be assigned
		/// to another without wrapping, because C# delegate types with equal signatures remain
		/// distinct.
		/// </summary>
		public delegate void OnResultObtain(NetManager.ErrorCode errorCode, List<NetData.ObtainObj> obtains);

		public delegate void OnResultGardenEnter(NetManager.ErrorCode errorCode, NetData.GardenInfo gardenInfo);

		/// <summary>
		/// Five consecutive int parameters run from pStatusTime to pRbTreeTime. The compiler does
		/// not check their order, so a call that passes them shifted by one still builds, and each
		/// handler then reads the wrong value.
		/// </summary>
		public delegate void OnResultGardenTimeInfo(NetManager.ErrorCode errorCode, int pStatusTime, int pWaterTime, int pFertTime, int pDnTreeTime, int pRbTreeTime);

		public delegate void OnResultGardenOpenArea(NetManager.ErrorCode errorCode, List<NetData.OpenGardenInfo> resultList);

		/// <summary>
		/// Both lists have the element type FlowerBox, so resultFlower must come first and
		/// resultAcc second. The same positional rule holds for the two List&lt;NetData.Friend&gt;
		/// parameters of OnResultGardenFriends.
		/// </summary>
		public delegate void OnResultGardenFlower(NetManager.ErrorCode errorCode, List<NetData.FlowerBox> resultFlower, List<NetData.FlowerBox> resultAcc);

		public delegate void OnResultGardenFriends(NetManager.ErrorCode errorCode, List<NetData.Friend> resultFam, List<NetData.Friend> resultHelper);

		public delegate void OnResultGardenProduct(NetManager.ErrorCode errorCode, List<NetData.GardenProduct> resultList);

		public delegate void OnResultGardenHarvest(NetManager.ErrorCode errorCode, List<NetData.ObtainObj> resultList);

		public delegate void OnResultGardenHarvestFunc(NetManager.ErrorCode errorCode, List<NetData.ObtainObj> resultList);

		public delegate void OnResultGardenItemSell(NetManager.ErrorCode errorCode, List<NetData.ObtainObj> pObtain);

		public delegate void OnResultItItem(NetManager.ErrorCode errorCode, List<string> result);

		public delegate void OnResultPlayerList(NetManager.ErrorCode errorCode, List<NetData.Friend> playerList);

		/// <summary>
		/// The three results here have different NetData types, so misplaced arguments fail to
		/// compile, unlike OnResultInQueryTopRanker below.
		/// </summary>
		public delegate void OnResultInQueryRank(NetManager.ErrorCode errorCode, NetData.InQueryRank pRankResult, NetData.InQueryRankCP pRankCpResult, NetData.InQueryRankFam pRankFamResult);

		/// <summary>
		/// The first parameter is spelled errorCdoe here and in several other delegates in this
		/// class. C# lets a delegate be invoked with named arguments taken from its declaration, so
		/// a call written as errorCdoe: value depends on this exact spelling, and renaming the
		/// parameter breaks such calls.
		/// </summary>
		public delegate void OnResultInQueryOwnRank(NetManager.ErrorCode errorCdoe, NetData.InQueryOwnRank pRankResult);

		/// <summary>
		/// All three results share the type NetData.InQueryRankingInfo, so only position separates
		/// pWeekReult, pSeasonResult and pHonorResult.
		/// </summary>
		public delegate void OnResultInQueryTopRanker(NetManager.ErrorCode errorCdoe, NetData.InQueryRankingInfo pWeekReult, NetData.InQueryRankingInfo pSeasonResult, NetData.InQueryRankingInfo pHonorResult);

		/// <summary>
		/// RewardPermanent and RewardPeriod pass the same List&lt;ObtainObj&gt; first but differ in
		/// the element type of the update list (AchievePermanent versus AchievePeriod). A handler
		/// for one therefore cannot be bound to the other.
		/// </summary>
		public delegate void OnResultRewardPermanent(NetManager.ErrorCode errorCode, List<NetData.ObtainObj> obtains, List<NetData.AchievePermanent> updates);

		public delegate void OnResultRewardPeriod(NetManager.ErrorCode errorCode, List<NetData.ObtainObj> obtains, List<NetData.AchievePeriod> updates);

		public delegate void OnResultPeriodStatus(NetManager.ErrorCode errorCode, List<NetData.AchievePeriod> pPermenents);

		public delegate void OnResultPermanentStatus(NetManager.ErrorCode errorCode, List<NetData.AchievePermanent> pPermenents);

		public delegate void OnResultAchieveCompleteAlert(NetManager.ErrorCode errorCode, List<NetData.QuestPeriodAlert> pPeriodAlert, List<NetData.QuestPermanentAlert> pPermanentAlert);

		public delegate void OnResultMissionEvtReward(NetManager.ErrorCode errorCode, List<NetData.ObtainObj> pRewards);

		public delegate void OnResultMissionEvtStatus(NetManager.ErrorCode errorCode, List<NetData.MissionEvtStatus> pMissionList, NetData.MissionEvtClearStatus pMissionClearList);

		public delegate void OnResultNewbieQuest(NetManager.ErrorCode errorCode, List<NetData.NewbieQuestInfo> pQeustList, List<NetData.RecommendObj> pRecommender);

		public delegate void OnResultGrowthStatus(NetManager.ErrorCode errorCode, NetData.GrowthStatus growthStatus);

		public delegate void OnResultGachaGoolTime(NetManager.ErrorCode errorCode, NetData.CoolTimeGacha cooltimes);

		public delegate void OnResultGachaExcute(NetManager.ErrorCode errorCode, List<NetData.ObtainGacha> obtains);

		public delegate void OnResultObtainGacha(NetManager.ErrorCode errorCode, List<NetData.ObtainGacha> obtains);

		public delegate void OnResultVehicleDisassemble(NetManager.ErrorCode errorCode, List<NetData.ObtainObj> pObtain);

		public delegate void OnResultFamRecommand(NetManager.ErrorCode errorCode, List<NetData.Fam> recommandFams);

		public delegate void OnResultFam_Info(NetManager.ErrorCode errorCode, List<NetData.FamInfo> information);

		public delegate void OnResultFam_Member(NetManager.ErrorCode errorCode, List<NetData.Friend> members, List<NetData.FamWeekUserInfo> todayInfo);

		/// <summary>
		/// This delegate repeats both lists of OnResultFam_Member and inserts a
		/// List&lt;NetData.FamInfo&gt; in front of them. A Fam_Member handler can only be reused
		/// here through an adapter lambda that drops the extra argument.
		/// </summary>
		public delegate void OnResultFam_MemberWithInfo(NetManager.ErrorCode errorcode, List<NetData.FamInfo> info, List<NetData.Friend> members, List<NetData.FamWeekUserInfo> todayInfo);

		public delegate void OnResultFamTodayUserInfo(NetManager.ErrorCode errorCode, List<NetData.FamWeekUserInfo> pResults);

		public delegate void OnResultFam_Attend(NetManager.ErrorCode errorCode, NetData.FamAttend attend);

		public delegate void OnResultFamHistory(NetManager.ErrorCode errorCode, List<NetData.FamHistory> history);

		public delegate void OnResultFamSupply(NetManager.ErrorCode errorCode, int pObtainFC);

		public delegate void OnResultFamSendJoin(NetManager.ErrorCode errorCdoe, string result);

		public delegate void OnResultFamQuerySupply(NetManager.ErrorCode errorCode, List<NetData.FamSupply> supplys);

		public delegate void OnResultFamBoardNotices(NetManager.ErrorCode errorCode, List<NetData.FamBoardNotice> pResults);

		public delegate void OnResultFamBoardPosts(NetManager.ErrorCode errorCode, List<NetData.FamBoardPost> pResults);

		public delegate void OnResultFamCampStatus(NetManager.ErrorCode errorCode, NetData.FamCamp pCampStatus);

		public delegate void OnResultFamDonateRank(NetManager.ErrorCode errorCode, NetData.FamDonateRanker pResult);

		/// <summary>
		/// NetMsgResBlock appears unqualified. It resolves through the usings at the top of the
		/// file, including the static using of GameLib.NetMsg.NetMsgRes, which brings that type's
		/// nested types into scope.
		/// </summary>
		public delegate void OnInvalidCheckCompleteList(NetManager.ErrorCode errorCode, List<NetMsgResBlock> cmdList);

		/// <summary>
		/// pAccumulate is the only long in this signature. An int argument converts to it
		/// implicitly, but the surrounding int parameters reject a long without an explicit cast,
		/// which would truncate values above int.MaxValue.
		/// </summary>
		public delegate void OnResultOwnNice(NetManager.ErrorCode errorCode, int pRank, long pAccumulate, int pToday, int pFsEnableAmount);

		public delegate void OnResultNiceFans(NetManager.ErrorCode errorCode, NetData.InQueryNiceFans pRankings);

		public delegate void OnResultNiceRanking(NetManager.ErrorCode errorCode, NetData.InQueryNiceRanking pRankings);

		public delegate void OnResultNiceRankSeason(NetManager.ErrorCode errorCode, List<string> pSeasons);

		public delegate void OnResultNiceRankTOP5(NetManager.ErrorCode errorCode, NetData.InQueryNiceTop5 pRankers);

		public delegate void OnResultFamEffectInfo(NetManager.ErrorCode errorCode, NetData.FamEffectInfo pResult, List<NetData.FamMission> pResults);

		public delegate void OnResultGetRecommendReward(NetManager.ErrorCode errorCode, List<NetData.ObtainObj> rewardList);

		/// <summary>
		/// Neither this delegate nor OnResultSetSpecialDecoItem carries an ErrorCode, so a handler
		/// receives only the payload and has no status parameter to branch on.
		/// </summary>
		public delegate void OnResultGetDecoItem(List<NetData.DecoItemProduct> pResultList, List<string> pNickRanksList, NetData.DecoScoreMarkRank pScoreMarkRank);

		public delegate void OnResultSetSpecialDecoItem(NetData.Deco pResultDeco);

		/// <summary>
		/// OnResultBuyDecoItem and OnResultSetScoreMarkItem deliver a NetData.Deco like
		/// OnResultSetSpecialDecoItem, but with a leading ErrorCode. Handlers written for these two
		/// cannot be bound to OnResultSetSpecialDecoItem.
		/// </summary>
		public delegate void OnResultBuyDecoItem(NetManager.ErrorCode errorCode, NetData.Deco pResultDeco);

		public delegate void OnResultSetScoreMarkItem(NetManager.ErrorCode errorCode, NetData.Deco pResult);

		/// <summary>
		/// CostumeProducts, CostumeEnter and MailProducts all start with NetData.BadgeSaleInfo
		/// after the status. The latter two append a list: Codi for CostumeEnter and
		/// CostumeItemProduct for MailProducts.
		/// </summary>
		public delegate void OnResultCostumeProducts(NetManager.ErrorCode errorCode, NetData.BadgeSaleInfo pResult);

		public delegate void OnResultCostumeEnter(NetManager.ErrorCode errorCode, NetData.BadgeSaleInfo pResult, List<NetData.Codi> codyProducts);

		public delegate void OnResultMailProducts(NetManager.ErrorCode errorCode, NetData.BadgeSaleInfo pResult, List<NetData.CostumeItemProduct> itemProducts);

		public delegate void OnResultCostumeItem(NetManager.ErrorCode errorCode, List<NetData.CostumeItemProduct> costumeItemProducts);

		public delegate void OnResultCostumePurchase(NetManager.ErrorCode errorCode, List<NetData.CostumeItem> CostumeItem);

		public delegate void OnResultCodyProducts(NetManager.ErrorCode errorCode, List<NetData.Codi> codyProducts);

		/// <summary>
		/// pReal and pBonus are both int, so the compiler does not catch them being passed in the
		/// wrong order.
		/// </summary>
		public delegate void OnResultRubyInformation(NetManager.ErrorCode errorCode, int pReal, int pBonus);

		public delegate void OnResultPlusListProduct(NetManager.ErrorCode errorCode, List<NetData.PlusProduct> pList);

		public delegate void OnResultPlusProduct(NetManager.ErrorCode errorCode, NetData.PlusStoreInfo pInfo, NetData.ObtainObj pBasicProudct, List<NetData.PlusProduct> pList);

		/// <summary>
		/// List&lt;long&gt; is a reference type, so a handler that changes the list it receives
		/// changes the same object the invoker holds. The same is true for every List and array
		/// parameter in this class. By contrast, int, long and bool arguments arrive as copies.
		/// </summary>
		public delegate void OnResultConnectPeerList(NetManager.ErrorCode errorCode, List<long> pResult);

		public delegate void OnResultScoreBattleAble(NetManager.ErrorCode errorCode, NetData.ScoreBattleAble pResult);

		public delegate void OnResultScoreBattleEnter(NetManager.ErrorCode errorCode, NetData.ScoreBattleAble battleAble, NetData.TodayScoreBattle todayBattle);

		public delegate void OnResultScoreBattleChargeInfo(NetManager.ErrorCode errorCode, NetData.ScoreBattleChargeStatus pResult);

		public delegate void OnResultScoreBattleCnt(NetManager.ErrorCode errorCode, NetData.ScoreBattleCount pResult);

		public delegate void OnResultScoreBattleReady(NetManager.ErrorCode errorCode, NetData.ScoreBattleReady readyResult);

		public delegate void OnResultScoreBattleDone(NetManager.ErrorCode errorCode, NetData.ScoreBattleDone pResult);

		public delegate void OnResultScoreBattleRankers(NetManager.ErrorCode errorCode, NetData.ScoreBattleRankers pList);

		public delegate void OnResultScoreBattleRewardStatus(NetManager.ErrorCode errorCode, NetData.ScoreBattleRewardStatus pResult);

		public delegate void OnResultScoreBattleReward(NetManager.ErrorCode errorCode, List<NetData.ObtainObj> pRewards);

		public delegate void OnResultCoupleRingList(NetManager.ErrorCode errorCode, List<NetData.CoupleRing> pResultList, List<NetData.CoupleInQuery> pCoupleResult);

		public delegate void OnResultSellCoupleItemInfo(NetManager.ErrorCode errorCode, NetData.SellCoupleItemInfo pSellCpItemInfo);

		public delegate void OnResultUpgradeCoupleItemInfo(NetManager.ErrorCode errorCode, NetData.UpgradeCoupleItemInfo pSellCpItemInfo);

		/// <summary>
		/// The signature is the status plus a single bool, the same shape as OnAccountExists at the
		/// end of the class. One method can serve both, yet instances of the two types do not
		/// convert into each other.
		/// </summary>
		public delegate void OnResultCoupleBreakNotice(NetManager.ErrorCode errorCode, bool pBreak);

		public delegate void OnResultInQueryCouple(NetManager.ErrorCode errorCode, List<NetData.CoupleInQuery> pResult);

		public delegate void OnResultCoupleMissionStatus(NetManager.ErrorCode errorCode, NetData.CoupleMissionStatus pMissionStatus);

		public delegate void OnResultCoupleMissionReward(NetManager.ErrorCode errorCode, List<NetData.ObtainObj> pRewards, NetData.CoupleMissionStatus pMissionStatus);

		public delegate void OnResultRankReward(NetManager.ErrorCode errorCode, NetData.InQueryOwnRewardRank pRank);

		public delegate void OnResultCoupleRingEnchant(NetManager.ErrorCode errorCode, bool success, int enchant);

		public delegate void OnResultGetCoupleBankBookHistory(NetManager.ErrorCode errorCode, NetData.CoupleBankBookData pBankBookList);

		public delegate void OnResultCoupleStorageList(NetManager.ErrorCode errorCode, List<NetData.CoupleStorageData> pStorageDatas);

		public delegate void OnResultDivorce(NetManager.ErrorCode errorCode, NetData.DivorceResult pResult);

		public delegate void OnResultEventStoryRecommandList(NetManager.ErrorCode errorCode, List<NetData.EstoryFriend> playerList, NetData.EventStoryCooldown pCooldown);

		public delegate void OnResultEventStoryReady(NetManager.ErrorCode errorCode, NetData.EventStoryReady readyResult);

		public delegate void OnResultEventStoryDone(NetManager.ErrorCode errorCode, NetData.EventStoryDone pResult);

		public delegate void OnResultEventStoryStore(NetManager.ErrorCode errorCode, List<NetData.EventStoryStoreProduct> pResult);

		public delegate void OnResultEventStoryRecord(NetManager.ErrorCode errorCode, NetData.EventStoryRecord pResult);

		public delegate void OnResultFamAttendStatus(NetManager.ErrorCode errorCode, NetData.FamAttendStatus result);

		public delegate void OnResultFamEventStore(NetManager.ErrorCode errorCode, List<NetData.FamEventStoreProduct> pResults);

		public delegate void OnResultFamBattleReady(NetManager.ErrorCode errorCode, int pGameSeq, List<NetData.FamSupply> pBuff);

		public delegate void OnResultFamBattleResetPrice(NetManager.ErrorCode errorCode, NetData.FamBattleResetPrice pResult);

		public delegate void OnResultFamGameResult(NetManager.ErrorCode errorCode, NetData.FamGameResult pResult);

		public delegate void OnResultInQueryTournamentOwnRank(NetManager.ErrorCode errorCdoe, List<NetData.OwnTournamentRank> pRankResult);

		/// <summary>
		/// Five parameters share the type NetData.TournamentRankingInfo. The order pUserOpens,
		/// pUserPersons, pGmPersons, pGmCouples, pGmFams is kept only by position, as with
		/// OnResultInQueryTopRanker.
		/// </summary>
		public delegate void OnResultInQueryTournamentTopRanker(NetManager.ErrorCode errorCdoe, NetData.TournamentRankingInfo pUserOpens, NetData.TournamentRankingInfo pUserPersons, NetData.TournamentRankingInfo pGmPersons, NetData.TournamentRankingInfo pGmCouples, NetData.TournamentRankingInfo pGmFams);

		public delegate void OnResultUserTournamentList(NetManager.ErrorCode errorCode, NetData.UserTournamentInfo pUserTorunamentInfo);

		public delegate void OnReultFanServiceAll(NetManager.ErrorCode errorCode, int pConsumeDn, List<long> pToUsers);

		public delegate void OnResultCreateUserTournament(NetManager.ErrorCode errorCode, string[] messages, int pUtournId);

		public delegate void OnResultChangePhoto(NetManager.ErrorCode errorCode, string[] messages, string url);

		/// <summary>
		/// OnCompleteResult carries the status alone. OnCompleteResultIncludeMessages adds a
		/// string[] messages, and OnResultCreateUserTournament and OnResultChangePhoto put that
		/// same array second, followed by their own extra value.
		/// </summary>
		public delegate void OnCompleteResult(NetManager.ErrorCode errorCode);

		public delegate void OnCompleteResultIncludeMessages(NetManager.ErrorCode errorCode, string[] messages);

		/// <summary>
		/// Three List&lt;string&gt; parameters in a row, resetList, reset_fbtList and
		/// reset_cbtList, are told apart only by position.
		/// </summary>
		public delegate void OnResultBattlePartyResetInfo(NetManager.ErrorCode errorCode, List<string> resetList, List<string> reset_fbtList, List<string> reset_cbtList);

		public delegate void OnResultSurpriseProduct(NetManager.ErrorCode errorCode, NetData.SurpriseProduct surpriseProduct);

		/// <summary>
		/// Two int counts come before the product list, with pSurpriseBuyCnt first and
		/// pSurpriseNowCnt second. Swapping them still compiles.
		/// </summary>
		public delegate void OnResultSupriseProducts(NetManager.ErrorCode errorCode, int pSurpriseBuyCnt, int pSurpriseNowCnt, List<NetData.SurpriseShopProduct> surpriseProducts);

		public delegate void OnResultJoinTournament(NetManager.ErrorCode errorCode, int pOrderNum, NetData.TournamentInfo pTorunamentInfo, NetData.TournamentRank pTournamentRank);

		public delegate void OnResultTournamentEnter(NetManager.ErrorCode errorCode, NetData.TournamentInfo pTorunamentInfo, NetData.TournamentRank pTournamentRank);

		public delegate void OnResultTournamentRank(NetManager.ErrorCode errorCode, NetData.TournamentRank pTournamentRank);

		public delegate void OnResultJoinFashion(NetManager.ErrorCode errorCode, List<NetData.User> pResult, int pFashion);

		public delegate void OnResultFashionRanker(NetManager.ErrorCode errorCode, NetData.FashionRanker pResult);

		public delegate void OnResultPrevFashionRanker(NetManager.ErrorCode errorCode, NetData.FashionInfo pResult);

		/// <summary>
		/// OnResultValidFashion and OnResultCoupleRingEnchant share the shape (ErrorCode, bool,
		/// int) but remain separate delegate types.
		/// </summary>
		public delegate void OnResultValidFashion(NetManager.ErrorCode errorCode, bool isOpen, int remainSec);

		/// <summary>
		/// winUserVoteCnt and loseUserVoteCnt are both int. Passing the losing count first compiles
		/// and reverses the two values for the handler.
		/// </summary>
		public delegate void OnResultFashionVote(NetManager.ErrorCode errorCode, int winUserVoteCnt, int loseUserVoteCnt);

		/// <summary>
		/// pFirstUser and pSecondUser are both List&lt;NetData.User&gt;, so the order between them
		/// is again set by position alone.
		/// </summary>
		public delegate void OnResultFashionVoteInfo(NetManager.ErrorCode errorCode, NetData.FashionVoteInfo pResult, List<NetData.User> pFirstUser, List<NetData.User> pSecondUser);

		public delegate void OnResultFashionEnter(NetManager.ErrorCode errorCode, NetData.FashionInfo pFashionInfo, NetData.FashionRanker pRankerInfo, List<NetData.User> pUserInfo);

		public delegate void OnResultFashionTopic(NetManager.ErrorCode errorCode, NetData.FashionTopic pResult);

		public delegate void OnResultFashionReward(NetManager.ErrorCode errorCode, int nextReward);

		public delegate void OnResultFashionistas(NetManager.ErrorCode errorCode, NetData.Fashionistas result);

		public delegate void OnResultTsProductList(NetManager.ErrorCode errorCode, List<NetData.TS_Product> tsProducts);

		public delegate void OnResultSpercialReward(NetManager.ErrorCode errorCode, List<NetData.ObtainObj> pRewards);

		public delegate void OnResultRecommendStatus(NetManager.ErrorCode errorCode, List<NetData.RecommendStatus> statusList);

		public delegate void OnResultSpecialStatus(NetManager.ErrorCode errorCode, List<NetData.SpecialInQuery> pSpecialList);

		public delegate void OnResultSecreatBox(NetManager.ErrorCode errorCode, List<NetData.ObtainObj> pRewards);

		public delegate void OnResultSecretCubeStore(NetManager.ErrorCode errorCode, List<NetData.CubeStoreProduct> pResult);

		/// <summary>
		/// pCount and pRewardCount are two ints in a row. Their order is fixed only by this
		/// declaration.
		/// </summary>
		public delegate void OnResultMagicGachaReward(NetManager.ErrorCode errorCode, int pCount, int pRewardCount);

		public delegate void OnResultPlansPermission(NetManager.ErrorCode errorCdoe, NetData.PlansPermission result);

		public delegate void OnResultPlansVoteInquery(NetManager.ErrorCode errorCdoe, NetData.PlansVoteInquery result);

		public delegate void OnResultBoardRegister(NetManager.ErrorCode errorCode, int pQeueOrder);

		public delegate void OnResultBoardHistory(NetManager.ErrorCode errorCode, List<NetData.GlobalBoardObj> boardHistorys);

		public delegate void OnResultPayEvent(NetManager.ErrorCode errorCode, NetData.PayEventStatus pPayDatas);

		/// <summary>
		/// OnAccountExists, like every delegate here, returns void, so a result reaches the handler
		/// only through its parameters. Code holding a variable of any of these types should call
		/// it as handler?.Invoke(...), because invoking a null delegate throws a
		/// NullReferenceException.
		/// </summary>
		public delegate void OnAccountExists(NetManager.ErrorCode errorCode, bool pExists);
	}
}
