/*
 * Wraps server requests for quests, achievements, special and mission events, beginner quests and
 * rankings. Each method builds a message with NetMsg.Instance and hands it to
 * NetDirector.Instance.FreeGetCommand with a lambda, and that lambda turns the returned command
 * list into NetData objects for the caller's callback. The lambda reads pCmdList entries by fixed
 * position, so where each response sits in the reply is part of every method's contract.
 * Reward-granting requests also feed the obtained items to CustomApplyObtain and pass further
 * entries to ApplyReciveResultByGetCMD. The lambda calls the callback whether or not the error
 * code is None; on failure it mostly passes empty lists or default objects, though a few arguments
 * stay null.
 */
using System;
using System.Collections.Generic;
using static GameLib.NetData;
using System.Text;
using UnityEngine;
namespace GameLib
{
    public partial class NetManager : SingletonWithMono<NetManager>
    {
        #region リスポンスを返す結果から、必要な

        //--------------------------------------------------------------
        public void RequestBuyCost(NetManager.OnResultObtain pCallback)
        {
            // Response layout: entry 0 holds the obtained items under the key "obtain", and
            // entries 1 and 2 are whole results handed to ApplyReciveResultByGetCMD. On any error
            // code other than None nothing is applied and the callback gets an empty list.
            NetDirector.Instance.FreeGetCommand(NetMsg.Instance.Post_Buy_Cost(),
            (pErCode, pCmdList)
            => {

                var obtainObjArray = new List<NetData.ObtainObj>();

                if (pErCode == NetManager.ErrorCode.None)
                {
                    // The two applied entries are processed before the obtain list is read and
                    // applied, so CustomApplyObtain runs after them.
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                    ApplyReciveResultByGetCMD(pCmdList[2]);
                    // The List constructor copies the converted array and throws if it is null, so
                    // a successful reply must carry the "obtain" array.
                    obtainObjArray = new List<NetData.ObtainObj>(pCmdList[0].ConvertToInData<NetData.ObtainObj[]>("obtain"));
                    CustomApplyObtain(obtainObjArray);
                }
                obtainObjArray = obtainObjArray ?? new List<NetData.ObtainObj>();
                pCallback(pErCode, obtainObjArray);
            });
        }


        //--------------------------------------------------------
        public void RequestPermanentStatus(int pGetTypeId, int?[] pIdList, NetManager.OnResultPermanentStatus pCallback)
        {
            // Sends the type id and the nullable id array through Post_Achieve_Status_Permanent
            // and returns the list found under "achiev_status" in the first response entry. No
            // local state is changed by this method.
            NetDirector.Instance.FreeGetCommand(NetMsg.Instance.Post_Achieve_Status_Permanent(pGetTypeId, pIdList),
            (pErCode, pCmdList)
            => {
                // Starts empty so that a failed request still passes a non-null list to the
                // callback.
                var questObjArray = new List<NetData.AchievePermanent>();

                if (pErCode == NetManager.ErrorCode.None)
                {
                    questObjArray = new List<NetData.AchievePermanent>(pCmdList[0].ConvertToInData<NetData.AchievePermanent[]>("achiev_status"));

                }

                pCallback(pErCode, questObjArray);
            });
        }


        //--------------------------------------------------------
        public void RequestPeriodStatus(int pGetTypeId, int?[] pIdList, NetManager.OnResultPeriodStatus pCallback)
        {


            // Same shape as the permanent status query, but reads the period list under
            // "achiev_dur_status", the same key RequestPeriodReward uses for its refreshed list.
            NetDirector.Instance.FreeGetCommand(NetMsg.Instance.Post_Achieve_Status_Period(pGetTypeId, pIdList),
            (pErCode, pCmdList)
            => {


                var questObjArray = new List<NetData.AchievePeriod>();

                if (pErCode == NetManager.ErrorCode.None)
                {
                    questObjArray = new List<NetData.AchievePeriod>(pCmdList[0].ConvertToInData<NetData.AchievePeriod[]>("achiev_dur_status"));

                }

                pCallback(pErCode, questObjArray);


            });
        }



        //--------------------------------------------------------------------
        public void RequestAchieveComAlert(NetManager.OnResultAchieveCompleteAlert pCallback)
        {
            // Both alert lists come from the single first response entry under two keys. The
            // callback takes the period list first and the permanent list second, the reverse of
            // the order in which they are converted.
            NetDirector.Instance.FreeGetCommand(NetMsg.Instance.Post_Achieve_Success_Alert(),
            (pErCode, pCmdList)
            => {

                var questPeriodAlert = new List<NetData.QuestPeriodAlert>();
                var questPermanent = new List<NetData.QuestPermanentAlert>();

                if (pErCode == NetManager.ErrorCode.None)
                {

                    questPermanent = new List<NetData.QuestPermanentAlert>(pCmdList[0].
                                                                           ConvertToInData<NetData.QuestPermanentAlert[]>(
                                                                            "achiev_success"));
                    questPeriodAlert = new List<NetData.QuestPeriodAlert>(pCmdList[0].
                                                                          ConvertToInData<NetData.QuestPeriodAlert[]>(
                                                                           "achiev_dur_success")
                                                                          );

                }
                pCallback(pErCode, questPeriodAlert, questPermanent);

            });
        }


        //常設クエストの報酬請求
        //--------------------------------------------------------
        public void RequestPermanentReward(int pGetTypeId, int pAchieveId, NetManager.OnResultRewardPermanent pCallback)
        {
            // Expected entries: 0 holds "obtain", 1 holds the refreshed "achiev_status" list, and
            // 2 and 3 are passed to ApplyReciveResultByGetCMD. Unlike the period variant,
            // questObjArray starts as null, so on failure the callback gets an empty obtain list
            // and a null status list.
            NetDirector.Instance.FreeGetCommand(NetMsg.Instance.Post_Regists_Permanent(pGetTypeId, pAchieveId),
            (pErCode, pCmdList)
            => {

                List<NetData.AchievePermanent> questObjArray = null;
                var obtainObjArray = new List<NetData.ObtainObj>();

                if (pErCode == NetManager.ErrorCode.None)
                {
                    obtainObjArray = new List<NetData.ObtainObj>(pCmdList[0].
                                                                       ConvertToInData<NetData.ObtainObj[]>(
                                                                        "obtain"));

                        // Both lists are converted before any state is applied; if either
                        // conversion throws, CustomApplyObtain and the later apply steps do not
                        // run.
                        questObjArray = new List<NetData.AchievePermanent>(pCmdList[1].
                                                                           ConvertToInData<NetData.AchievePermanent[]>(
                                                                            "achiev_status"));
                    CustomApplyObtain(obtainObjArray);

                    // Entries 2 and 3 are applied after the obtained items, the opposite order to
                    // RequestBuyCost.
                    ApplyReciveResultByGetCMD(pCmdList[2]);
                    ApplyReciveResultByGetCMD(pCmdList[3]);

                    // Runs only on success and after every apply step, passing
                    // NetManager.monetary.to and GameConfiguration's prevTicket to
                    // GameUtil.PopRouletteTicket.
                    GameUtil.PopRouletteTicket(NetManager.monetary.to, GameConfiguration.Instance.prevTicket);
                }
                pCallback(pErCode, obtainObjArray, questObjArray);
            });
        }



        //期間限定クエストの報酬請求
        //--------------------------------------------------------
        public void RequestPeriodReward(int pGetTypeId, int pAchieveId, NetManager.OnResultRewardPeriod pCallback)
        {
            // Counterpart of RequestPermanentReward with the same four-entry layout, except that
            // the status list comes from "achiev_dur_status". Both lists start empty, so neither
            // callback argument is null on failure.
            NetDirector.Instance.FreeGetCommand(NetMsg.Instance.Post_Regists_Period(pGetTypeId, pAchieveId),
            (pErCode, pCmdList)
            => {

                var questObjArray = new List<NetData.AchievePeriod>();
                var obtainObjArray = new List<NetData.ObtainObj>();

                if (pErCode == NetManager.ErrorCode.None)
                {
                    obtainObjArray = new List<NetData.ObtainObj>(pCmdList[0].
                                                                 ConvertToInData<NetData.ObtainObj[]>(
                                                                  "obtain"));

                    questObjArray = new List<NetData.AchievePeriod>(pCmdList[1].
                                                                       ConvertToInData<NetData.AchievePeriod[]>(
                                                                        "achiev_dur_status"));

                    // Obtained items are applied before entries 2 and 3, the same order as in
                    // RequestPermanentReward.
                    CustomApplyObtain(obtainObjArray);

                    ApplyReciveResultByGetCMD(pCmdList[2]);
                    ApplyReciveResultByGetCMD(pCmdList[3]);

                    GameUtil.PopRouletteTicket(NetManager.monetary.to, GameConfiguration.Instance.prevTicket);
                }
                pCallback(pErCode, obtainObjArray, questObjArray);
            });
        }





        //--------------------------------------------------------------------
        public void RequestSpecialStatus(int pGetTypeId, NetManager.OnResultSpecialStatus pCallback)
        {
            
            // Reads the list under "bm_mission_status" in the first entry. Nothing is applied to
            // local state, and a failed request yields an empty list.
            NetDirector.Instance.FreeGetCommand(NetMsg.Instance.Post_Special_Status(pGetTypeId),
            (pErCode, pCmdList)
            => {

                var ObjArray = new List<NetData.SpecialInQuery>();
                if (pErCode == NetManager.ErrorCode.None)
                {
                        ObjArray = new List<NetData.SpecialInQuery>(pCmdList[0].ConvertToInData<NetData.SpecialInQuery[]>("bm_mission_status"));
                }
                 

                ObjArray = ObjArray ?? new List<NetData.SpecialInQuery>();
                pCallback(pErCode, ObjArray);
            });
        }


        //--------------------------------------------------------
        public void RequestSpecialReward( int pGetTypeId, NetManager.OnResultSpercialReward pCallback)
        {
            // Unlike RequestBuyCost and the quest rewards, the obtained items sit under
            // "obtain_list", and only one further entry, index 1, is applied.
            NetDirector.Instance.FreeGetCommand(NetMsg.Instance.Post_Special_Event(pGetTypeId),
            (pErCode, pCmdList)
            => {

                var obtainObjArray = new List<NetData.ObtainObj>();

                if (pErCode == NetManager.ErrorCode.None)
                {
                    obtainObjArray = new List<NetData.ObtainObj>(pCmdList[0].
                                                                 ConvertToInData<NetData.ObtainObj[]>("obtain_list"));
                    CustomApplyObtain(obtainObjArray);
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                }
                obtainObjArray = obtainObjArray ?? new List<NetData.ObtainObj>();
                pCallback(pErCode, obtainObjArray);
            });
        }
     

        //--------------------------------------------------------------
        public void RequestNewbieQuest(int pGetTypeId,NetManager.OnResultNewbieQuest pCallback)
        {
            // Both lists come from the first entry, under "quest_status" and "rcmd". On failure
            // both callback arguments are empty lists.
            NetDirector.Instance.FreeGetCommand(NetMsg.Instance.Post_Beginner_Quest_Status(pGetTypeId),
            (pErCode, pCmdList)
            => {
                var loginData = new List<NetData.NewbieQuestInfo>();
                var recommendData = new List<NetData.RecommendObj>();
                if (pErCode == NetManager.ErrorCode.None)
                {
                    loginData = new List<NetData.NewbieQuestInfo>(pCmdList[0].ConvertToInData<NetData.NewbieQuestInfo[]>("quest_status"));
                    recommendData = new List<NetData.RecommendObj>(pCmdList[0].ConvertToInData<NetData.RecommendObj[]>("rcmd"));
                }
                loginData = loginData ?? new List<NetData.NewbieQuestInfo>();
                pCallback(pErCode, loginData, recommendData);
            });
        }



        //--------------------------------------------------------------
        //初心者クエストの報酬を戻さない
        public void RequestBeginnerReward(int pGetTypeId,int pQuestId,int pMissionId,NetManager.OnResultNewbieQuest pCallback)
        {
            //必ずレスポンスが２つでる
            NetDirector.Instance.FreeGetCommand(NetMsg.Instance.Post_Beginner_Quest_Reward(pGetTypeId,pQuestId,pMissionId),
            (pErCode, pCmdList)
            => {
                // Passes the same kind of data as RequestNewbieQuest through the same callback
                // type, but reads the status and recommendation lists from the second entry, index
                // 1. The first entry is not read, and nothing here reaches CustomApplyObtain or
                // ApplyReciveResultByGetCMD.
                var loginData = new List<NetData.NewbieQuestInfo>();
                var recommendData = new List<NetData.RecommendObj>();
                if (pErCode == NetManager.ErrorCode.None)
                {
                    loginData = new List<NetData.NewbieQuestInfo>(pCmdList[1].ConvertToInData<NetData.NewbieQuestInfo[]>("quest_status"));
                    recommendData = new List<NetData.RecommendObj>(pCmdList[1].ConvertToInData<NetData.RecommendObj[]>("rcmd"));
                }
                loginData = loginData ?? new List<NetData.NewbieQuestInfo>();
                pCallback(pErCode, loginData, recommendData);
            });

        }


        //--------------------------------------------------------------
        public void RequestMissionEvtStatus(int pGetTypeId,int _mission_id,NetManager.OnResultMissionEvtStatus pCallback)
        {
            // Reads two entries: entry 0 holds the list under "mission_status", and entry 1 is
            // converted whole into a MissionEvtClearStatus.
            NetDirector.Instance.FreeGetCommand(NetMsg.Instance.Get_Mission_Event_Status(pGetTypeId,_mission_id),
            (pErCode, pCmdList)
            => {
                var missionEvtStatus = new List<NetData.MissionEvtStatus>();
                // Built in advance so the callback gets an object rather than null when the
                // request fails; on success the converted entry 1 replaces it.
                NetData.MissionEvtClearStatus evtClearStatus = new NetData.MissionEvtClearStatus();//初期化しておく

                if (pErCode == NetManager.ErrorCode.None)
                {
                    missionEvtStatus = new List<NetData.MissionEvtStatus>(pCmdList[0].ConvertToInData<NetData.MissionEvtStatus[]>("mission_status"));
                    evtClearStatus = pCmdList[1].Convert<NetData.MissionEvtClearStatus>();
                }
                pCallback(pErCode, missionEvtStatus, evtClearStatus);
            });
        }



        //--------------------------------------------------------
        public void RequestMissionEvtReward(int pGetTypeId,OnResultMissionEvtReward pCallback)
        {
            // Same layout as RequestSpecialReward: the items under "obtain_list" in entry 0 are
            // applied first, then entry 1 is applied.
            NetDirector.Instance.FreeGetCommand(NetMsg.Instance.Post_Mission_Event_Reward(pGetTypeId),
            (pErCode, pCmdList)
            => {

                var obtainObjArray = new List<NetData.ObtainObj>();

                if (pErCode == NetManager.ErrorCode.None)
                {
                    obtainObjArray = new List<NetData.ObtainObj>(pCmdList[0].ConvertToInData<NetData.ObtainObj[]>("obtain_list"));
                    CustomApplyObtain(obtainObjArray);
                    ApplyReciveResultByGetCMD(pCmdList[1]);
                }
                obtainObjArray = obtainObjArray ?? new List<NetData.ObtainObj>();


                pCallback(pErCode, obtainObjArray);
            });
          
        }




        //--------------------------------------------------------------
        public void InQueryTournamentTopRanker(bool bWorld,NetManager.OnResultInQueryTournamentTopRanker pCallback)
        {
            // Expects three entries when bWorld is true (character, couple, family) and five
            // otherwise, where entries 3 and 4 add the master and previous character rankings.
            // Every null result is replaced by an empty TournamentRankingInfo before the callback,
            // so with bWorld true the master and previous arguments are always empty objects.
            NetDirector.Instance.FreeGetCommand(NetMsg.Instance.Post_Tournament_Ranking_Character(bWorld),
              (pErCode, pCmdList)
             => {

                NetData.TournamentRankingInfo masterRankingInfo = null;
                NetData.TournamentRankingInfo characterPrevRankingInfo = null;
                NetData.TournamentRankingInfo characterRankingInfo = null;
                NetData.TournamentRankingInfo coupleRankingInfo = null;
                NetData.TournamentRankingInfo famRankingInfo = null;

                if (pErCode == NetManager.ErrorCode.None)
                {
                    //キャラクターランキングを更新した場合はコスチュームリストを再読み込み
                    NetManager.IsNeedCostumeRefresh = true;

                    // The costume refresh flag above is raised on every successful reply before
                    // any entry is converted, so it stays set even if a conversion throws.
                    characterRankingInfo = pCmdList[0].Convert<NetData.TournamentRankingInfo>();
                    coupleRankingInfo = pCmdList[1].Convert<NetData.TournamentRankingInfo>();
                    famRankingInfo = pCmdList[2].Convert<NetData.TournamentRankingInfo>();
                    // Example: bWorld false reads entries 0 to 4; bWorld true stops at entry 2 and
                    // leaves any later entries unread.
                    if(!bWorld)
                    {
                        masterRankingInfo = pCmdList[3].Convert<NetData.TournamentRankingInfo>();
                        characterPrevRankingInfo = pCmdList[4].Convert<NetData.TournamentRankingInfo>();

                    }
                }
                masterRankingInfo = masterRankingInfo ?? new NetData.TournamentRankingInfo();
                characterPrevRankingInfo = characterPrevRankingInfo ?? new NetData.TournamentRankingInfo();
                characterRankingInfo = characterRankingInfo ?? new NetData.TournamentRankingInfo();
                coupleRankingInfo = coupleRankingInfo ?? new NetData.TournamentRankingInfo();
                famRankingInfo = famRankingInfo ?? new NetData.TournamentRankingInfo();

                pCallback(pErCode, masterRankingInfo, characterPrevRankingInfo, characterRankingInfo, coupleRankingInfo, famRankingInfo);
             });

        }
        //Tournament ランキング検索
        //--------------------------------------------------------------
        public void InQueryTournamentOwnRank(NetManager.OnResultInQueryTournamentOwnRank pCallback)
        {
            // Returns the caller's tournament ranks, listed under "my_rank" in the first entry, or
            // an empty list on failure.
            NetDirector.Instance.FreeGetCommand(NetMsg.Instance.Post_Tournament_Sch_OwnRank(),
              (pErCode, pCmdList)
             =>{
                 List<NetData.OwnTournamentRank> ownTournamentRank = null;
                 if (pErCode == NetManager.ErrorCode.None)
                 {
                     ownTournamentRank = new List<NetData.OwnTournamentRank>(pCmdList[0].ConvertToInData<NetData.OwnTournamentRank[]>("my_rank"));
                 }
                 ownTournamentRank = ownTournamentRank ?? new List<NetData.OwnTournamentRank>();
                 pCallback(pErCode, ownTournamentRank);
             });

        }
        
        //--------------------------------------------------------------
        public void InQueryTournamentRank(bool bWorld, UIHelper.RankTournament pType, int pLastRank, bool pIncludeOwn, int pBmid, NetManager.OnResultInQueryTournamentOwnRank pCallbackOwn, NetManager.OnResultInQueryRank pCallback)
        {
            // pType is cast to int for the message, which also carries the last rank, the
            // include-own flag and pBmid. The single response entry holds both the ranking and,
            // when pIncludeOwn is set, the "my_rank" list.
            NetDirector.Instance.FreeGetCommand(NetMsg.Instance.Post_Tournament_Ranking(bWorld, (int)pType, pLastRank, pIncludeOwn, pBmid),
              (pErCode, pCmdList)
             => {

                 NetData.InQueryRank characterValue = null;
                 NetData.InQueryRankCP coupleValue = null;
                 NetData.InQueryRankFam famValue = null;
                 List<NetData.OwnTournamentRank> ownRank = null;

                 if (pErCode == NetManager.ErrorCode.None)
                 {
                     // On success pType fills exactly one of the three ranking values: gm_couple
                     // fills coupleValue, gm_fam fills famValue, and any other type fills
                     // characterValue. The other two stay null, and all three are null on failure.
                     if (pType == UIHelper.RankTournament.gm_couple)
                     {
                         coupleValue = pCmdList[0].Convert<NetData.InQueryRankCP>();
                     }
                     else if (pType == UIHelper.RankTournament.gm_fam)
                     {
                         famValue = pCmdList[0].Convert<NetData.InQueryRankFam>();
                     }
                     else
                     {
                         characterValue = pCmdList[0].Convert<NetData.InQueryRank>();
                     }

                     if (pIncludeOwn)
                     {
                         ownRank = new List<NetData.OwnTournamentRank>(pCmdList[0].ConvertToInData<NetData.OwnTournamentRank[]>("my_rank"));
                     }
                 }
                 ownRank = ownRank ?? new List<NetData.OwnTournamentRank>();
                 // pCallbackOwn is optional and runs before pCallback, always with a list.
                 // pCallback has no null check and must be supplied.
                 if (pCallbackOwn != null) pCallbackOwn(pErCode, ownRank);
                 pCallback(pErCode, characterValue, coupleValue, famValue);
             });
       }

        //--------------------------------------------------------------
        public void InQueryWorldTournamentRank(bool bWorld, UIHelper.RankWorldTournament pType, int pLastRank, bool pIncludeOwn, int pBmid, NetManager.OnResultInQueryTournamentOwnRank pCallbackOwn, NetManager.OnResultInQueryRank pCallback)
        {
            // Same flow as InQueryTournamentRank, but pType comes from RankWorldTournament. Both
            // enums reach the same Post_Tournament_Ranking builder as plain ints.
            NetDirector.Instance.FreeGetCommand(NetMsg.Instance.Post_Tournament_Ranking(bWorld, (int)pType, pLastRank, pIncludeOwn, pBmid),
              (pErCode, pCmdList)
             => {

                 NetData.InQueryRank characterValue = null;
                 NetData.InQueryRankCP coupleValue = null;
                 NetData.InQueryRankFam famValue = null;
                 List<NetData.OwnTournamentRank> ownRank = null;
                 if (pErCode == NetManager.ErrorCode.None)
                 {
                     if (pType == UIHelper.RankWorldTournament.gm_couple)
                     {
                         coupleValue = pCmdList[0].Convert<NetData.InQueryRankCP>();
                     }
                     else if (pType == UIHelper.RankWorldTournament.gm_fam)
                     {
                         famValue = pCmdList[0].Convert<NetData.InQueryRankFam>();
                     }
                     else
                     {
                         characterValue = pCmdList[0].Convert<NetData.InQueryRank>();
                     }

                     if (pIncludeOwn)
                     {
                         // The own-rank list shares entry 0 with the ranking and is read under
                         // "my_rank".
                         ownRank = new List<NetData.OwnTournamentRank>(pCmdList[0].ConvertToInData<NetData.OwnTournamentRank[]>("my_rank"));
                     }
                 }
                 ownRank = ownRank ?? new List<NetData.OwnTournamentRank>();
                 if (pCallbackOwn != null) pCallbackOwn(pErCode, ownRank);

                 pCallback(pErCode, characterValue, coupleValue, famValue);
             });
        }


        //--------------------------------------------------------------

        public void InQueryTopRanker(NetManager.OnResultInQueryTopRanker pCallback)
        {
            // Expects three entries in this order: character top, master top and previous
            // character top.
            NetDirector.Instance.FreeGetCommand(NetMsg.Instance.Post_Ranking_Top(),
              (pErCode, pCmdList)
             => {

                 // These defaults cover the failure path. On success Convert overwrites each one,
                 // and the null checks below put back an empty object if Convert yields null.
                 NetData.InQueryRankingInfo characterTop = new NetData.InQueryRankingInfo();
                 NetData.InQueryRankingInfo masterTop = new NetData.InQueryRankingInfo();
                 NetData.InQueryRankingInfo prevCharaTop = new NetData.InQueryRankingInfo();

                 if (pErCode == NetManager.ErrorCode.None)
                 {
                     characterTop = pCmdList[0].Convert<NetData.InQueryRankingInfo>();
                     masterTop = pCmdList[1].Convert<NetData.InQueryRankingInfo>();
                     prevCharaTop = pCmdList[2].Convert<NetData.InQueryRankingInfo>();
                 }


                 characterTop = characterTop ?? new NetData.InQueryRankingInfo();
                 masterTop = masterTop ?? new NetData.InQueryRankingInfo();
                 prevCharaTop = prevCharaTop ?? new NetData.InQueryRankingInfo();

                 pCallback(pErCode, characterTop, masterTop, prevCharaTop);
             });
        }

        //--------------------------------------------------------------

        public void InQueryOwnRank(NetManager.OnResultInQueryOwnRank pCallback)
        {

            //--------------------------------------------------
            NetDirector.Instance.FreeGetCommand(NetMsg.Instance.Post_Ranking_Own(),
              (pErCode, pCmdList)
             => {

                                  
                 // Success converts entry 0 whole; failure gives null, which the next line turns
                 // into an empty object, so the callback never receives null here.
                 NetData.InQueryOwnRank ownRank = pErCode == NetManager.ErrorCode.None  ? pCmdList[0].Convert<NetData.InQueryOwnRank>() : null;


                 ownRank = ownRank ?? new  NetData.InQueryOwnRank();

                 pCallback(pErCode, ownRank);
             });

        }


        //--------------------------------------------------------------

        public void InQueryRank(UIHelper.RankType pType, int pLastRank, bool pIncludeOwn, int pBmid, NetManager.OnResultInQueryOwnRank pCallbackOwn, NetManager.OnResultInQueryRank pCallback)
        {
            // Unlike the tournament queries, the own rank here is a single InQueryOwnRank
            // converted from the whole first entry, not a "my_rank" list, and pType is passed to
            // Post_Ranking as the enum itself.
            NetDirector.Instance.FreeGetCommand(NetMsg.Instance.Post_Ranking(pType, pLastRank, pIncludeOwn, pBmid),
              (pErCode, pCmdList)
             => {

                 NetData.InQueryRank characterValue = null;
                 NetData.InQueryRankCP coupleValue = null;
                 NetData.InQueryRankFam famValue = null;
                 NetData.InQueryOwnRank ownRank = null;
                 if (pErCode == NetManager.ErrorCode.None)
                 {

                     // 2017.10.16 ランキング検索に変更
                     if (pType == UIHelper.RankType.gm_couple)
                     {
                         // Same selection rule as the tournament queries: pType decides which one
                         // of the three values is set, and the others stay null.
                         coupleValue = pCmdList[0].Convert<NetData.InQueryRankCP>();
                     }
                     else if (pType == UIHelper.RankType.gm_fam )
                     {
                         famValue = pCmdList[0].Convert<NetData.InQueryRankFam>();
                     }
                     else
                     {
                         characterValue = pCmdList[0].Convert<NetData.InQueryRank>();
                     }

                     if (pIncludeOwn)
                     {
                         ownRank = pCmdList[0].Convert<NetData.InQueryOwnRank>();
                     }
                 }
                 ownRank = ownRank ?? new NetData.InQueryOwnRank();
                 // pCallbackOwn gets an empty InQueryOwnRank when pIncludeOwn is false or the
                 // request failed.
                 if (pCallbackOwn != null) pCallbackOwn(pErCode, ownRank);
                 
                 pCallback(pErCode, characterValue, coupleValue, famValue);
             });

        }

        #endregion
    }
}
