/*
 * Builds and sends the client's fam management and fam battle requests. Every method takes a
 * message holder from GetMsgHolder(true), appends one or two commands to its cmd_list, and starts
 * the exchange. BeginNResultApply reports only an outcome to the callback. BeginNCustomApply
 * instead runs an adapter lambda that receives the error code and the per-command result list,
 * converts entries into typed objects when the code is ErrorCode.CLEAR, and passes null or 0
 * otherwise. Several methods append ReqStructUser.Monetary after their main command, so the main
 * command's result is read at index 0. ReqFamBattleReady reads indexes 0 and 1, so the order of
 * its two commands matters.
 */
using System.Collections.Generic;
using static GameLib.NetData;
using static GameLib.NetMsg.Request;
using System.Runtime.CompilerServices;
using static GameLib.FamHelper;

namespace GameLib
{
    public partial class NetManager : SingletonWithMono<NetManager>
    {
        // 일괄 인원 수락
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqAcceptFamMember(long[] pUsers, OnCompleteResult pCallback)
        {
            // One ReqManage command carries the whole pUsers array, so a batch of users goes out
            // in a single message. Nothing here checks the array, so an empty array still sends
            // the command.
            Msg send_msg = GetMsgHolder(true);
            send_msg.cmd_list.Add(new ReqStructFAM.ReqManage(CMD.set_fam_confirm, pUsers));
            // No response data is parsed here; pCallback only learns how the request ended.
            BeginNResultApply(send_msg, pCallback);
        }

        // 맴버 등급 변경
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqSetFamManager(long pUser, bool pDownGrade, int pType, OnCompleteResult pCallback)
        {
            Msg send_msg = GetMsgHolder(true);
            // pDownGrade and pType go into ReqSetManager unchanged; this method does not choose or
            // check the resulting grade.
            send_msg.cmd_list.Add(new ReqStructFAM.ReqSetManager(pUser, pDownGrade, pType));
            BeginNResultApply(send_msg, pCallback);

        }

        // 길드장 위임
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqSetFamMaster(long pUser, OnCompleteResult pCallback)
        {
            Msg send_msg = GetMsgHolder(true);
            send_msg.cmd_list.Add(new ReqStructFAM.ReqSetMaster(pUser));
            BeginNResultApply(send_msg, pCallback);
        }

        // 일괄 인원 거절
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqSetFamReject(long[] pUsers, OnCompleteResult pCallback)
        {
            Msg send_msg = GetMsgHolder(true);
            // Same ReqManage shape as the accept and banish requests; only the CMD value differs,
            // here set_fam_reject.
            send_msg.cmd_list.Add(new ReqStructFAM.ReqManage(CMD.set_fam_reject, pUsers));
            BeginNResultApply(send_msg, pCallback);
        }

        // 일괄 인원 쳐내기
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqSetFamBanish(long[] pUsers, OnCompleteResult pCallback)
        {
            Msg send_msg = GetMsgHolder(true);
            // The batch banish reuses ReqManage with set_fam_banish, so all three batch actions
            // share one request struct and one array layout.
            send_msg.cmd_list.Add(new ReqStructFAM.ReqManage(CMD.set_fam_banish, pUsers));
            BeginNResultApply(send_msg, pCallback);
        }

        // 길드 카테고리 설정
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqSetFamCtg(int[] pCtg, OnCompleteResult pCallback)
        {
            Msg send_msg = GetMsgHolder(true);
            // The category array is passed as given, with no length or value check on this side.
            send_msg.cmd_list.Add(new ReqStructFAM.ReqSetCtg(pCtg));
            BeginNResultApply(send_msg, pCallback);
        }

        // 길드 가입 방식 설정
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqSetFamAcceptProcess(bool pNeedConfirm, OnCompleteResult pCallback)
        {
            Msg send_msg = GetMsgHolder(true);
            // The join mode travels as a single flag inside ReqSetPassType.
            send_msg.cmd_list.Add(new ReqStructFAM.ReqSetPassType(pNeedConfirm));
            BeginNResultApply(send_msg, pCallback);
        }

        // 길드 공지사항 설정
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqSetFamNotic(string pNotice, OnCompleteResult pCallback)
        {
            Msg send_msg = GetMsgHolder(true);
            // The notice text is forwarded as is; nothing here limits its length or content.
            send_msg.cmd_list.Add(new ReqStructFAM.ReqSetNotice(pNotice));
            BeginNResultApply(send_msg, pCallback);
        }

        // 길드 출석 체크
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqSetAttend(OnResultFam_Attend pCallback)
        {
            // The anonymous object only holds the adapter delegate. On CLEAR the first result is
            // converted to FamAttend; on any other code the callback gets null, so callers must
            // test the error code before using the object.
            var net = new
            {
                cso = (OnInvalidCheckCompleteList)((pErCode, pCmdList) => pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].Convert<FamAttend>() : null))
            };

            Msg send_msg = GetMsgHolder(true);
            // The command name is the CMD member's ToString(), so the string sent is exactly the
            // enum member's name.
            send_msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.set_fam_attend.ToString()));
            BeginNCustomApply(send_msg, net.cso);
        }

        // 당일 출석 정보
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqInqueryAttendFam(OnResultFamAttendStatus pCallback)
        {
            var net = new
            {
                csp = (OnInvalidCheckCompleteList)((pErCode, pCmdList) => pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].Convert<FamAttendStatus>() : null))
            };

            Msg send_msg = GetMsgHolder(true);
            send_msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_fam_attend.ToString()));
            BeginNCustomApply(send_msg, net.csp);
        }

        // 길드 출석체크 안한 유저 정보 (파라미터는 몇일 동안 체크 안한지)
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqInqueryAttendMissingMemFam(int pDay, OnResultFam_Member pCallback)
        {
            // On CLEAR the "not_att_list" field of the first result becomes a List<Friend>,
            // otherwise null. The third argument is always a new empty FamWeekUserInfo list, on
            // success and failure alike.
            var net = new
            {
                csq = (OnInvalidCheckCompleteList)((pErCode, pCmdList) => pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<Friend>>("not_att_list") : null, new List<FamWeekUserInfo>()))
            };

            Msg send_msg = GetMsgHolder(true);
            // Unlike the no-parameter queries, this one needs ReqInqueryStatus to carry the day
            // count alongside the command.
            send_msg.cmd_list.Add(new ReqStructFAM.ReqInqueryStatus(CMD.get_fam_non_attend_member, pDay));
            BeginNCustomApply(send_msg, net.csq);
        }

        // 길드 명예의 전당
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqInqueryHistoryFam(OnResultFamHistory pCallback)
        {
            // The list is read from the "history" field of the first result; a failed request
            // yields null rather than an empty list.
            var net = new
            {
                csr = (OnInvalidCheckCompleteList)((pErCode, pCmdList) => pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<FamHistory>>("history") : null))
            };

            Msg send_msg = GetMsgHolder(true);
            send_msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_fam_history.ToString()));
            BeginNCustomApply(send_msg, net.csr);

        }

        // 길드 마크 변경
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqUpdateFamMark(string pMark, OnCompleteResult pCallback)
        {
            Msg send_msg = GetMsgHolder(true);
            send_msg.cmd_list.Add(new ReqStructFAM.ReqUpdateMark(pMark));
            // This is the only request in this group that starts through
            // BeginNResultApplyOnBackground instead of BeginNResultApply; the callback still
            // receives only the outcome.
            BeginNResultApplyOnBackground(send_msg, pCallback);
        }

        // 길드 이름 변경
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqUpdateFamName(string pName, OnCompleteResult pCallback)
        {
            // The adapter ignores pCmdList and forwards just the error code, so pCallback keeps
            // the plain OnCompleteResult shape even though a custom apply is used.
            var net = new
            {
                css = (OnInvalidCheckCompleteList)((pErCode, pCmdList) => pCallback(pErCode))
            };

            Msg send_msg = GetMsgHolder(true);
            send_msg.cmd_list.Add(new ReqStructFAM.ReqUpdateName(pName));
            // A second command, Monetary with all five flags set, rides in the same message after
            // the rename. The rename stays first in cmd_list.
            send_msg.cmd_list.Add(new ReqStructUser.Monetary(true, true, true, true, true));

            BeginNCustomApply(send_msg, net.css);
        }

        // 길드 코인샵 구입
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqPurchaseFromFamStore(string pType, string pId, int pAmount, List<SelectSbox> pSboxList, OnResultObtain pCallback)
        {
            // On CLEAR the purchase result's "obtain_list" field becomes a List<ObtainObj>;
            // otherwise pCallback gets null.
            var net = new
            {
                cst = (OnInvalidCheckCompleteList)((pErCode, pCmdList) => pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<ObtainObj>>("obtain_list") : null))
            };

            Msg send_msg = GetMsgHolder(true);
            // Type, id, amount and the selection list all go into one ReqPurchaseFamStore command,
            // followed by a Monetary command in the same message.
            send_msg.cmd_list.Add(new ReqStructFAM.ReqPurchaseFamStore(pType, pId, pAmount, pSboxList));
            send_msg.cmd_list.Add(new ReqStructUser.Monetary(true, true, true, true, true));
            BeginNCustomApply(send_msg, net.cst);
        }

        // 동맹 지원전
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqInQuerySupplyFam(SupportType pType, OnResultFamQuerySupply pCallback)
        {
            // The result list is read from the "famLvlExpList" field. ReqFamBattleReady reads the
            // same field from its second command.
            var net = new
            {
                csu = (OnInvalidCheckCompleteList)((pErCode, pCmdList) => pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<FamSupply>>("famLvlExpList") : null))
            };

            Msg send_msg = GetMsgHolder(true);
            // The SupportType is sent as its enum member name, not its numeric value.
            send_msg.cmd_list.Add(new ReqStructFAM.ReqInQuerySupply(pType.ToString()));
            BeginNCustomApply(send_msg, net.csu);
        }

        // 동맹지원전
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqSupplyFam(SupportType pType, OnResultFamSupply pCallback)
        {
            // On failure the callback gets 0 for "obtain_fc". A real zero and a failure look the
            // same in that argument, so the error code must decide.
            var net = new
            {
                csv = (OnInvalidCheckCompleteList)((pErCode, pCmdList) => pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<int>("obtain_fc") : 0))
            };

            Msg send_msg = GetMsgHolder(true);
            send_msg.cmd_list.Add(new ReqStructFAM.ReqSupply(pType.ToString()));
            send_msg.cmd_list.Add(new ReqStructUser.Monetary(true, true, true, true, true));
            BeginNCustomApply(send_msg, net.csv);

        }

        /// <summary>
        /// Sends get_fam_battle_camp without parameters and converts the first result to FamCamp on
        /// CLEAR, or passes null otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqInQueryFamCampStatus(OnResultFamCampStatus pCallback)
        {
            var net = new
            {
                csw = (OnInvalidCheckCompleteList)((pErCode, pCmdList) => pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].Convert<FamCamp>() : null))
            };

            Msg send_msg = GetMsgHolder(true);
            send_msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_fam_battle_camp.ToString()));
            BeginNCustomApply(send_msg, net.csw);
        }

        // 전쟁 레디 요청
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqFamBattleReady(int pCamp, string pMusicKey, SupportType pType, OnResultFamBattleReady pCallback)
        {
            // This adapter reads two results: "fbattle_seq" from index 0 and "famLvlExpList" from
            // index 1. On any non-CLEAR code it passes 0 and null instead.
            var net = new
            {
                csx = (OnInvalidCheckCompleteList)((pErCode, pCmdList) => pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<int>("fbattle_seq") : 0, pErCode == ErrorCode.CLEAR ? pCmdList[1].ConvertToInData<List<FamSupply>>("famLvlExpList") : null))
            };

            Msg send_msg = GetMsgHolder(true);
            // The ready command must be added first and the supply query second, matching the
            // indexes the adapter reads. Swapping these two lines would mismatch both values.
            send_msg.cmd_list.Add(new ReqStructFAM.ReqInQueryReady(pCamp, pMusicKey));
            send_msg.cmd_list.Add(new ReqStructFAM.ReqInQuerySupply(pType.ToString()));
            BeginNCustomApply(send_msg, net.csx);
        }

        // 전쟁 결과 보고 요청
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqFamBattleFinish(int pSeq,int pCamp, int pClearNPC, int pScore, OnResultFamGameResult pCallback)
        {
            // On CLEAR the first result, from ReqBattleFinish, becomes FamGameResult; the Monetary
            // command's result is not read here.
            var net = new
            {
                csy = (OnInvalidCheckCompleteList)((pErCode, pCmdList) => pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].Convert<FamGameResult>() : null))
            };

            Msg send_msg = GetMsgHolder(true);
            // Sequence, camp, cleared NPC count and score travel together in one ReqBattleFinish
            // command.
            send_msg.cmd_list.Add(new ReqStructFAM.ReqBattleFinish(pSeq, pCamp, pClearNPC, pScore));
            send_msg.cmd_list.Add(new ReqStructUser.Monetary(true, true, true, true, true));
            BeginNCustomApply(send_msg, net.csy);
        }

        // 동맹 전 리젯 비용 가져오기
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqResetFamBattlePrice(OnResultFamBattleResetPrice pCallback)
        {
            // Only the price is queried here. ReqPurchaseResetFamBattleCnt, further down, carries
            // out the reset.
            var net = new
            {
                csz = (OnInvalidCheckCompleteList)((pErCode, pCmdList) => pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].Convert<FamBattleResetPrice>() : null))
            };

            Msg send_msg = GetMsgHolder(true);
            send_msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_fam_battle_reset_price.ToString()));
            BeginNCustomApply(send_msg, net.csz);
        }

        // 동맹전 리젯
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqPurchaseResetFamBattleCnt(OnCompleteResult pCallback)
        {
            // As with the rename, the adapter drops all result data and reports only the error
            // code.
            var net = new
            {
                cta = (OnInvalidCheckCompleteList)((pErCode, pCmdList) => pCallback(pErCode))
            };

            Msg send_msg = GetMsgHolder(true);
            // The reset command goes first and the Monetary command second, in the same message.
            send_msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.set_fam_battle_cnt_reset.ToString()));
            send_msg.cmd_list.Add(new ReqStructUser.Monetary(true, true, true, true, true));
            BeginNCustomApply(send_msg, net.cta);
        }

        // 동맹 유저 환영인사~!
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqFamTodayUserInfo(OnResultFamTodayUserInfo pCallback)
        {
            // The user list comes from the "list" field of the get_fam_today_cnt result; a failure
            // yields null.
            var net = new
            {
                ctb = (OnInvalidCheckCompleteList)((pErCode, pCmdList) => pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<FamWeekUserInfo>>("list") : null))
            };

            Msg send_msg = GetMsgHolder(true);
            send_msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_fam_today_cnt.ToString()));
            BeginNCustomApply(send_msg, net.ctb);
        }

        // 동맹 공지
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqFamMessageBoardNotice(OnResultFamBoardNotices pCallback)
        {
            // Notices are read from the "notice" field; on failure the callback gets null rather
            // than an empty list.
            var net = new
            {
                ctc = (OnInvalidCheckCompleteList)((pErCode, pCmdList) => pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<FamBoardNotice>>("notice") : null))
            };

            Msg send_msg = GetMsgHolder(true);
            send_msg.cmd_list.Add(new NetMsg.Request.NoParam.Command(CMD.get_fam_notice_board.ToString()));
            BeginNCustomApply(send_msg, net.ctc);
        }

        // 동맹 자유 게시판
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReqFamMessageBoardPost(int pLastSeq, OnResultFamBoardPosts pCallback)
        {
            // On CLEAR the posts come from the "board" field of the first result, otherwise null.
            var net = new
            {
                ctd = (OnInvalidCheckCompleteList)((pErCode, pCmdList) => pCallback(pErCode, pErCode == ErrorCode.CLEAR ? pCmdList[0].ConvertToInData<List<FamBoardPost>>("board") : null))
            };

            Msg send_msg = GetMsgHolder(true);
            // pLastSeq is the only value ReqFamPost carries; it is passed through without a range
            // check.
            send_msg.cmd_list.Add(new ReqStructFAM.ReqFamPost(pLastSeq));
            BeginNCustomApply(send_msg, net.ctd);
        }
    }
}
