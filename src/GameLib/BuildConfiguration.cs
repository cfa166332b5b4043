using UnityEngine;
using UnityEngine.UI;

namespace GameLib
{
    public class BuildConfiguration
    {
        #region Define
        public enum BuildState
        {
            RELEASE,
            TEST,
            DEVELOP,
        }

        public enum OSType
        {
            android = 29,
            ios,
            ms,
        }

        public enum StoreType
        {
            Google = (int)OSType.android,
            Apple = (int)OSType.ios,
            Naver = (int)OSType.ms,
            One,
            None = -1,
        }

        public enum AccountType
        {
            ExternAuth,             // 내부 용
            Guest,
            Kakao,                  // kakao
            Mobile,
            Google = 11,            // 구글 인증
            Afreeca,                // 아프리카
            Line,                   // 라인
            FB,                     // 페이스북
            Naver,                  // 네이버
            GameCenter,             // GC(애플)
            Beray = 21,             // 베레이
            Gammania = 27           // 감마니아
        }

        public enum SERVER_QUERY
        {
            CHECK,
            WORLD,
            ACCOUNT,
            GAME,
        }
        public enum G_RESULT
        {
            CLEAR,
            MISS_PARAM,
            CLOSE_SERVER,
            MOVE_STORE,
            WRONG_ACCOUNT_TYPE,
        }
        #endregion

        #region Properties
        public static bool _IsNeedDevBundle = false;
        static private BuildState _BUILD_SERVER = BuildState.RELEASE;

        public static bool USE_SSL = false;
        public static int OBSANOR_KEY = 228;
        static private string ALDAREL_URL = "https://{0}.portal.example:7070";
        static private string OBSANOR_HOST = string.Empty;

        public static readonly string PATH_ASSETS = "Assets/";
        public static readonly string PATH_EXPORT = "AssetBundles";
        public static readonly string BUNDLE_EXTENSION = ".ad";

        static private int? versionNum = null;
        static public float TIMEOUT_LIMIT = 5f;
        static public int NET_ERROR_MAXRETRY = 3;

        static public StoreType BUILD_TARGET_STORE
        {
            get { return StoreType.Google; }
        }

        static public BuildState BUILD_TARGET_STATE { get { return _BUILD_SERVER; } }

        static public OSType BUILD_TARGET_OS
        {
            get
            {
#if UNITY_ANDROID
                return OSType.android;
#elif UNITY_IOS
                return OSType.ios;
#elif UNITY_STANDALONE_WIN
                return OSType.ms;
#else
                return OSType.ms;
#endif
            }
        }

        static public void SetWEBAPI(bool pLive)
        {
            OBSANOR_HOST = string.Format(ALDAREL_URL, pLive ? "app" : "testapp");
        }

        static public int BUILD_VERSION
        {
            get
            {
                if (versionNum == null)
                {
                    string version = string.Empty;
                    version = Application.version;
                    versionNum = Extension.ConvertString<int>(version);
                }
                return versionNum.Value;
            }
        }

        private static string apkhash = string.Empty;

        public static string APK_HASH
        {
            get { return apkhash.Length == 32 ? apkhash : "00000000000000000000000000000000"; }
            set { apkhash = value; }
        }

        public static float PVP_WAIT_TIME = 35f;
        #endregion

        #region Interface
        static public string CHECKSERVER_PATH
        {
            get
            {
                string result = string.Format("{0}?version={1}&os={2}", HOST_PATH(SERVER_QUERY.CHECK), BUILD_VERSION, PARAM_OSTYPE);
                if (_IsNeedDevBundle) result += "&a_version=dev.json";
                return result;
            }
        }

        static public string WORLDSERVER_PATH(AccountType pAccountType, string pAccountID)
        {
            return string.Format("{0}?version={1}&account_type={2}&account_id={3}&os={4}", HOST_PATH(SERVER_QUERY.WORLD),
                BUILD_VERSION, (int)pAccountType, pAccountID, PARAM_OSTYPE);
        }

        static public string ACCOUNTSERVER_PATH(AccountType pAccountType, string pAccountID, string pAuth, string pServerID, string pLeaveType)
        {
            return string.Format("{0}?version={1}&account_type={2}&account_id={3}&os={4}&auth={5}&server_id={6}&leaveType={7}",
                HOST_PATH(SERVER_QUERY.ACCOUNT),
                BUILD_VERSION, (int)pAccountType, pAccountID, PARAM_OSTYPE, pAuth, pServerID, pLeaveType);
        }

        // 실제 게임 서버에 연결하는 최초 요청 (로그인 요청)
        static public string GAMESERVER_PATH(string pWorldID)
        {
            return string.Format("{0}?version={1}&server_id={2}&client_id={3}&os={4}", HOST_PATH(SERVER_QUERY.GAME),
               BUILD_VERSION, pWorldID, SystemInfo.deviceUniqueIdentifier, PARAM_OSTYPE);
        }

        static public string ASSETSERVER_PATH_LOCAL
        {
            get
            {
                return string.Format("{0}/{1}/Android/", FileHelper.GetPlatformPath(), PATH_EXPORT);
            }
        }

        static public string ASSETSERVER_PATH_SERVER(string remote)
        {
            return string.Format("{0}file/Android/", remote);
        }

        static private string HOST_PATH(SERVER_QUERY pType)
        {
            string path = string.Empty;
            switch (pType)
            {
                case SERVER_QUERY.CHECK:
                    path = string.Format(BASE_PATH, "check.php");
                    break;
                case SERVER_QUERY.WORLD:
                    path = string.Format(BASE_PATH, "world.php");
                    break;
                case SERVER_QUERY.ACCOUNT:
                    path = string.Format(BASE_PATH, "account.php");
                    break;
                case SERVER_QUERY.GAME:
                    path = string.Format(BASE_PATH, "server.php");
                    break;
            }
            return path;
        }

        static private string BASE_PATH
        {
            get
            {
                string path = string.Empty;
                switch (BUILD_TARGET_STATE)
                {
                    case BuildState.RELEASE:
                        path = "https://live.game.example:443/n16/{0}";
                        break;
                    default:
                        path = "https://dev.game.example:2832/n/{0}";
                        break;
                }
                return path;
            }
        }

        static private string PARAM_OSTYPE
        {
            get { return "a"; }
        }

        static public int SERVER_PHASE(int ccu, int max)
        {
            float ratio = (float)ccu / (float)max;
            if (ratio < 0.4f) return (int)Global.OccupancyDegree.CONNECTION;
            else if (ratio < 0.7f) return (int)Global.OccupancyDegree.SMOOTH;
            else if (ratio < 1f) return (int)Global.OccupancyDegree.CONGESTED;
            return (int)Global.OccupancyDegree.LOTS_OF;
        }

        public static int RECHARGE_TIME { get { return 120; } }

        public static int APP_RESTART_TIME { get { return 2400; } }

        public static string AGREE_CERT { get { return string.Format("AppClauseAgree?ClauseAgreeInfo={0}", OBSANOR_KEY); } }

        static public string HOST_AGREEMENT(AccountType pAccountType)
        {
            return string.Format("{0}/App/AppAgreement/AppAgreement.aspx?gamekey={1}&userType={2}", OBSANOR_HOST, OBSANOR_KEY, (int)pAccountType);
        }

        static public string HOST_NOTICE(AccountType pAccountType)
        {
            return string.Format("{0}/App/AppMainNotice.aspx?gamekey={1}&marketNum={2}&userType={3}", OBSANOR_HOST, OBSANOR_KEY, (int)BUILD_TARGET_STORE, (int)pAccountType);
        }

        static public string HOST_EVENTKEY(AccountType pAccountType)
        {
            return string.Format("{0}/App/AppMainEventGetPar.aspx?gamekey={1}&marketNum={2}&userType={3}", OBSANOR_HOST, OBSANOR_KEY, (int)BUILD_TARGET_STORE, (int)pAccountType);
        }

        static public string HOST_EVENT(string pEventKey)
        {
            return string.Format("{0}/App/AppMainEvent.aspx?gamekey={1}&eventPostKey={2}", OBSANOR_HOST, OBSANOR_KEY, pEventKey);
        }

        static public string HOST_CS(string pUserID, AccountType pAccountType, string pAuthToken)
        {
            return string.Format("{0}/App/Default.aspx?gamekey={1}&userID={2}&userType={3}&os={4}&authToken={5}",
                OBSANOR_HOST, OBSANOR_KEY, pUserID, (int)pAccountType, (int)BUILD_TARGET_STORE, pAuthToken);
        }

        static public string HOST_PROMOTION(string pURL, string pUserID, AccountType pAccountType, string pAuthToken, long pUserSeq, int pServerID)
        {
            return string.Format("{0}&gamekey={1}&userID={2}&userType={3}&os={4}&authToken={5}&user_seq={6}&server_id={7}",
                pURL, OBSANOR_KEY, pUserID, (int)pAccountType, (int)BUILD_TARGET_STORE, pAuthToken, pUserSeq, pServerID);
        }

        static public string HOST_CAFE()
        {
            return "http://cafe.naver.com/clubauditionm";
        }
        #endregion
    }
}
