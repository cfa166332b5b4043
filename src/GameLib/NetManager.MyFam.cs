// Members of GameLib.NetManager missing from src/, written from their caller: MainUIDefault.RequestBadges
// refreshes the player's own family info with NetManager.Fam.ReqGetUserMyGuildInfo and compares
// NetManager.FamInfo.fam_seq with user.fam_seq. The request is the fam info + members batch
// (ReqFAM_MemberWithInfo: get_fam_info, get_fam_users).
namespace GameLib
{
    public partial class NetManager
    {
        // The player's family info from the last ReqGetUserMyGuildInfo (fam_seq 0 until then).
        public static NetData.FamInfo FamInfo = new NetData.FamInfo();

        public static class Fam
        {
            public static void ReqGetUserMyGuildInfo(OnCompleteResult pCallback)
            {
                ReqFAM_MemberWithInfo(user.fam_seq, false, (errCode, pInfo, pMembers, pTodayInfo) =>
                {
                    if (errCode == ErrorCode.CLEAR && pInfo != null && pInfo.Count > 0)
                        FamInfo = pInfo[0];

                    if (pCallback != null)
                        pCallback(errCode);
                });
            }
        }
    }
}
