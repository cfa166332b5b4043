/*
 * Builds the command blocks that go into a request's command list, one nested class per server
 * command, grouped under container classes by game feature. Most constructors copy their arguments
 * into public fields and set cmd to the name of a CMD member, so the field names and values are
 * all a block carries. Most booleans become "y"/"n" or "Y"/"N" strings, and many enums become
 * their member names. Where one block derives from another, the base constructor runs first and
 * the derived body then overwrites cmd, so a subclass reuses the base fields under another
 * command.
 */
using System.Collections.Generic;

namespace GameLib
{
    public partial class NetMsg
    {
        public partial class Request
        {
            /// <summary>
            /// Adds nothing to the request envelope, so an instance carries only the inherited
            /// payload, token and command list.
            /// </summary>
            public class Msg : NetMsgReq { }

            //수정: 원자재, 지혜, 티켓 판매 관련 흰색 카드 클라이언트 만들어주는 Json 파라미터
            public class ParamGem
            {
                public string gem;  //원자재 이름
                public int qty;     //개수

                /// <summary>
                /// Each instance is one entry of the gems list that SellGem sends. Both values are
                /// copied without checks, so a zero or negative quantity passes through unchanged.
                /// </summary>
                public ParamGem(string pGem, int pQty)
                {
                    gem = pGem;
                    qty = pQty;
                }
            }

            //수정: 스테이지 1~3 완료 멀티처리 관련 입력변수 클래스  ==> cnt는 1부터 시작!!
            public class ParamStageCnt
            {
                public int stage;
                public int cnt;     //몇번 실행

                /// <summary>
                /// Each instance is one entry of the stage_cnt list that ImmediatlyFinishAllGame
                /// sends. Both values are copied unchecked, so a cnt of 0 or below reaches the
                /// request as it is.
                /// </summary>
                public ParamStageCnt(int pStage, int pCnt)
                {
                    stage = pStage;
                    cnt = pCnt;
                }
            }

            /// <summary>
            /// Container for blocks that carry nothing but a command name, for commands that need
            /// no further fields.
            /// </summary>
            public class NoParam : NetMsgReq
            {
                /// <summary>
                /// The only state is the inherited cmd text. The two constructors differ only in
                /// how that text is produced.
                /// </summary>
                public class Command : NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary>
                    /// Stores the text as the command unchanged. The CMD overload below stores the
                    /// member's name instead, so Command(CMD.signin) and Command("signin") produce
                    /// the same cmd.
                    /// </summary>
                    public Command(string pCommad)
                    {
                        this.cmd = pCommad;
                    }

                    /// <summary>
                    /// A defined CMD member converts to its identifier. A cast number with no
                    /// matching member would come out as digits instead.
                    /// </summary>
                    public Command(CMD pCommad)
                    {
                        this.cmd = pCommad.ToString();
                    }
                }
            }

            #region ReqStructUser
            public partial class ReqStructUser : NetMsg.NetMsgReq
            {
                /// <summary>
                /// Reuses Account's type and id. Account's constructor stores them first, then this
                /// body sets cmd to account_exists, so the block carries exactly three values.
                /// </summary>
                public class AccountExists : Account
                {
                    /// <param name="pAccountType">0 :GAMECENTER,1 :GOOGLE,2:FB ,3:Twitter,4:WEIBO,5:Naver,6:Kakao,7:Vk,8:QQ,9:WX,10:APPLE,100:POPPIN,11:TIKTOK</param>
                    public AccountExists(int pAccountType, string pAccount_id) : base(pAccountType, pAccount_id)
                    {
                        // This has to sit in the derived body, because the base constructor leaves
                        // cmd alone and runs before this line.
                        cmd = CMD.account_exists.ToString();
                    }
                }

                public partial class Account : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 0 :GAMECENTER,1 :GOOGLE,2:FB ,3:Twitter,4:WEIBO,5:Naver,6:Kakao,7:Vk,8:QQ,9:WX,10:APPLE,100:POPPIN,11:TIKTOK, </summary>
                    public int account_type;

                    /// <summary>  계정 아이디(유니ity 계정) </summary>
                    public string account_id;

                    /// <summary>
                    /// Shared base of the account blocks. It stores only the type number and the
                    /// id, and leaves cmd for each derived constructor to set, since that body runs
                    /// after this one.
                    /// </summary>
                    public Account(int pAccountType, string pAccountID)
                    {
                        account_type = pAccountType;
                        account_id = pAccountID;
                    }
                }

                /// <summary>
                /// Same shape as AccountExists. The derived body sets cmd to get_block_info
                /// instead, so only the command differs between the two blocks.
                /// </summary>
                public class AccountBlockInfo : Account
                {
                    /// <param name="pAccountType">0 :GAMECENTER,1 :GOOGLE,2:FB ,3:Twitter,4:WEIBO,5:Naver,6:Kakao,7:Vk,8:QQ,9:WX,10:APPLE,100:POPPIN,11:TIKTOK</param>
                    public AccountBlockInfo(int pAccountType, string pAccount_id) : base(pAccountType, pAccount_id)
                    {
                        cmd = CMD.get_block_info.ToString();
                    }
                }               

                /// <summary>
                /// sso 계정생성
                /// </summary>
                public class AccountCreate : AccountJoin
                {
                    /// <summary> 새닉네임 </summary>
                    public string nickname;
                    /// <summary>  m : 남자, w : 여자 </summary>
                    public string sex;

                    /// <summary>
                    /// Construction runs Account, then AccountJoin, which sets cmd to signin and
                    /// fills the device fields, then this body, which replaces cmd with signup and
                    /// adds nickname and sex. A sign-up block therefore carries every sign-in field
                    /// plus these two.
                    /// </summary>
                    public AccountCreate(string pClientID, int pAccountType, string pAccountID, string pAuth, string pNickname, string pSex) : base(pClientID, pAccountType, pAccountID, pAuth)
                    {
                        cmd = CMD.signup.ToString();
                        nickname = pNickname;
                        sex = pSex;
                    }
                }

                /// <summary>
                /// Holds one nickname under set_rcmd. It does not derive from Account, so no
                /// account type, id or device data goes with it.
                /// </summary>
                public class AccountRcmd : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 추천인 닉네임 </summary>
                    public string rcmd_nick;

                    /// <summary>
                    /// The recommender's nickname is copied as given, with no check for null or
                    /// empty text.
                    /// </summary>
                    public AccountRcmd(string pRcmdNick)
                    {
                        cmd = CMD.set_rcmd.ToString();
                        rcmd_nick = pRcmdNick;
                    }
                }

                /// <summary>
                /// Sign-in block that adds device details to Account's type and id. AccountCreate
                /// derives from it, so any field added here also goes out on sign-up.
                /// </summary>
                public class AccountJoin : Account
                {
                    /// <summary> 단말기정보 </summary>
                    public string device;
                    /// <summary> OS 버전 </summary>
                    public string os_ver;
                    // <summary> OS 0 : , 1: AOS, 2 : iOS, 3: ?</summary>
                    public int os;
                    // <summary> IAP 스토어 0: , 1:애플, 2:구글, 3:원스토어, 4:삼성, 5:네이버, 6:카카오, 7:페이스북, 8:미투솔루션 </summary>
                    public int iap_store;

                    /// <summary> 고유ID-> 현재 DeviceId or IDFA </summary>
                    public string uuid;

                    public string auth;

                    public string client_id;
                    public string signature;

                    /// <summary>
                    /// Only auth and client_id come from the arguments besides the type and id. The
                    /// device model, OS text and device id are read from Unity's SystemInfo, and
                    /// the OS and store from BuildConfiguration, at construction time, so the block
                    /// describes the device that built it.
                    /// </summary>
                    public AccountJoin(string pClientID, int pAccountType, string pAccountID, string pAuth) : base(pAccountType, pAccountID)
                    {
                        cmd = CMD.signin.ToString();
                        device = UnityEngine.SystemInfo.deviceModel;
                        os_ver = UnityEngine.SystemInfo.operatingSystem;
                        // These casts store numbers, so the underlying values behind
                        // BuildConfiguration's settings, not their names, are what the block
                        // carries.
                        os = (int)BuildConfiguration.BUILD_TARGET_OS;
                        iap_store = (int)BuildConfiguration.BUILD_TARGET_STORE;
                        uuid = UnityEngine.SystemInfo.deviceUniqueIdentifier;
                        auth = pAuth;
                        client_id = pClientID;
                    }
                }

                /// <summary>
                /// Asks for the user's currency balances, with one flag per currency deciding
                /// whether that currency is included.
                /// </summary>
                public class Monetary : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    //모두 증분수치
                    public string money;    //금화
                    public string ticket;   //교환증
                    public string gem;      //보석
                    public string medal;    //메달
                    public string reform;   // life 회복권

                    /// <summary>
                    /// Every flag defaults to true, so new Monetary() asks for all five.
                    /// Monetary(pGem: false) gives money "y", ticket "y", gem "n", medal "y" and
                    /// reform "y".
                    /// </summary>
                    public Monetary(bool pMoney = true, bool pTicket = true, bool pGem = true, bool pMedal = true, bool pReform = true)
                    {
                        cmd = CMD.get_user_monetary.ToString();
                        money = pMoney ? "y" : "n";
                        ticket = pTicket ? "y" : "n";
                        gem = pGem ? "y" : "n";
                        medal = pMedal ? "y" : "n";
                        reform = pReform ? "y" : "n";
                    }
                }

                /// <summary>
                /// Not the same class as ReqStructFriend.Comment, which holds the same ment field
                /// but sets cmd to set_couple_ment. The container named at the call site decides
                /// which command is sent.
                /// </summary>
                public class Comment : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string ment;

                    /// <summary>
                    /// The text is copied as given. Nothing here limits its length or rejects empty
                    /// text.
                    /// </summary>
                    public Comment(string pMent)
                    {
                        cmd = CMD.set_ment.ToString();
                        ment = pMent;
                    }
                }

                /// <summary>
                /// Holds a single lowercase flag for the VIP title under set_vip_title.
                /// </summary>
                public class MarkVIP : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string vip_title;

                    /// <summary>
                    /// pShow true gives "y" and false gives "n". The negated test is only another
                    /// way to write pShow ? "y" : "n".
                    /// </summary>
                    public MarkVIP(bool pShow)
                    {
                        cmd = CMD.set_vip_title.ToString();
                        vip_title = (!pShow) ? "n" : "y";
                    }
                }

                /// <summary>
                /// Holds one number for the nickname color under set_vip_nick_color.
                /// </summary>
                public class NickColor : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 닉네임 색상, 1,2,3,4 -> 블루,그린,레드,골드 </summary>
                    public int nick_color;

                    /// <summary>
                    /// The color number is copied without a range check, so values outside the
                    /// documented set reach the request unchanged.
                    /// </summary>
                    public NickColor(int pNickColor)
                    {
                        cmd = CMD.set_vip_nick_color.ToString();
                        nick_color = pNickColor;
                    }
                }

                /// <summary>
                /// Plain nickname change. NickTicket derives from this and replaces the command
                /// after this constructor has run.
                /// </summary>
                public class Nickname : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 닉네임 </summary>
                    public string nickname;

                    /// <summary>
                    /// The new nickname is copied as given. Any length or character rule is left to
                    /// whoever builds the block.
                    /// </summary>
                    public Nickname(string pNickname)
                    {
                        cmd = CMD.set_nick_modify.ToString();
                        nickname = pNickname;
                    }
                }

                /// <summary>
                /// Adds the ticket's gift sequence to the nickname field and switches the command,
                /// so a nickname change paid with a ticket keeps the same nickname field name.
                /// </summary>
                public class NickTicket : Nickname
                {
                    /// <summary> 사용할 닉네임권 식별번호 </summary>
                    public int gift_seq;

                    /// <summary>
                    /// Nickname's constructor runs first and sets cmd to set_nick_modify. This body
                    /// then overwrites it with set_gift_nick_modify_ticket, so the block carries
                    /// nickname and gift_seq under the ticket command.
                    /// </summary>
                    public NickTicket(int pGiftSeq, string pNickname) : base(pNickname)
                    {
                        cmd = CMD.set_gift_nick_modify_ticket.ToString();
                        gift_seq = pGiftSeq;
                    }
                }

                /// <summary>
                /// Sells tickets by name. The name is text and ea is an int, both set by the
                /// constructor.
                /// </summary>
                public class SellTicket : NetMsgReq.NetMsgCmdBlock
                {
                    public string ticket;
                    public int ea;

                    /// <summary>
                    /// Both values are copied unchecked. The ticket is named by text, and ea is
                    /// stored as the int passed in.
                    /// </summary>
                    public SellTicket(string pTicket, int pEa)
                    {
                        cmd = CMD.set_ticket_sell.ToString();
                        ticket = pTicket;
                        ea = pEa;
                    }
                }


                /// <summary> 매직가챠 보상획득 추가 2018.07.26 </summary>
                public class GetMagicGachaReward : NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary>
                    /// Carries no fields besides cmd, so the block only names the reward command.
                    /// </summary>
                    public GetMagicGachaReward()
                    {
                        //획득할 아이템은 클라이언트 측에서 관리
                        cmd = CMD.set_magic_gacha_acc_rewards.ToString();
                    }
                }

                /// <summary>
                /// Sells several materials in one block, each one a ParamGem entry with a name and
                /// a quantity.
                /// </summary>
                public class SellGem : NetMsgReq.NetMsgCmdBlock
                {
                    public List<ParamGem> gems;

                    /// <summary>
                    /// The list is stored by reference, not copied, so later changes to the
                    /// caller's list show up in this block, and a null list stays null.
                    /// </summary>
                    public SellGem(List<ParamGem> pGems)
                    {
                        cmd = CMD.set_gem_sell.ToString();
                        gems = pGems;
                    }
                }

                //원자재구매
                public class ExchangeGem : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary>
                    /// Names a single material. Unlike SellGem, this block takes no list.
                    /// </summary>
                    public string gem;
                    public int qty;

                    /// <summary>
                    /// Both values are copied unchecked under set_gem_exchange. A quantity of 0 or
                    /// below passes through unchanged.
                    /// </summary>
                    public ExchangeGem(string pGem, int pQty)
                    {
                        cmd = CMD.set_gem_exchange.ToString();
                        gem = pGem;
                        qty = pQty;
                    }
                }

                /// <summary>
                /// Runs a gacha by quality and count under set_gacha_exec.
                /// </summary>
                public class ExcuteGhacha : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string quality;
                    public int cnt;

                    /// <summary>
                    /// quality holds the GachaType member's name, so renaming a member changes the
                    /// text sent, while reordering members does not.
                    /// </summary>
                    public ExcuteGhacha(ShopHelper.GachaType pQuality, int pCnt)
                    {
                        cmd = CMD.set_gacha_exec.ToString();
                        quality = pQuality.ToString();
                        cnt = pCnt;
                    }
                }

                /// <summary>
                /// 코스튬 가챠
                /// </summary>
                public class ExcuteCostumeGacha : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 가챠 종류 (0:베이직 1:프리미엄 2:어드벤처 3:아우라 4:슈팅스타) </summary>
                    public int type;
                    /// <summary> 가챠 횟수 (현재 1, 10) </summary>
                    public int cnt;
                    /// <summary> 누구에게 선물하는 코스튬 인가, 0: 본인이 코스튬 획득 </summary>
                    public long friend_seq;

                    /// <summary>
                    /// All three values are copied unchecked, so a count other than the documented
                    /// ones still reaches the request.
                    /// </summary>
                    public ExcuteCostumeGacha(int pType, int pCnt, long pFriendSeq)
                    {
                        cmd = CMD.set_magic_gacha_exec.ToString();
                        type = pType;
                        cnt = pCnt;
                        friend_seq = pFriendSeq;
                    }
                }

                /// <summary>
                /// Exchanges a list of items under set_secret_exchange.
                /// </summary>
                public class ExchangeTrashBox : NetMsgReq.NetMsgCmdBlock
                {
                    //paramter name = items , class [obtainType, obtainId, qty]=object Name(ObtainQtyObj)
                    public List<NetData.ObtainQtyObj> items;

                    /// <summary>
                    /// The caller's list of ObtainQtyObj entries is stored by reference, so each
                    /// entry's own fields become part of the block.
                    /// </summary>
                    public ExchangeTrashBox(List<NetData.ObtainQtyObj> pExchangeItems)
                    {
                        cmd = CMD.set_secret_exchange.ToString();
                        items = pExchangeItems;
                    }
                }

                /// <summary>
                /// Uploads or marks a profile photo. The photo is sent as text inside the block
                /// rather than as a separate file.
                /// </summary>
                public class SetUserPhoto : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> Y: 사용중, N: 업로드 </summary>
                    public string use;

                    /// <summary> image/jpeg, image/png / gif는 무조건 일반이미지로 처리: url, octet-stream </summary>
                    public string content_type;

                    /// <summary> 파일 base64 문자열 </summary>
                    public string photo;

                    /// <summary>
                    /// use becomes uppercase "Y" or "N", and content_type is always image/jpeg
                    /// whatever pPhoto holds. pPhoto is stored as given, so any base64 encoding is
                    /// done by the caller, unlike RegisterBoard, which encodes a texture itself.
                    /// </summary>
                    public SetUserPhoto(bool pUse, string pPhoto)
                    {
                        cmd = CMD.set_photo.ToString();
                        use = pUse ? "Y" : "N";
                        content_type = "image/jpeg";
                        photo = pPhoto;
                    }
                }

                /// <summary>
                /// Sets profile visibility under set_profile_public, using an enum name as the
                /// value.
                /// </summary>
                public class SetProfilePublic : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary>
                    /// Y: 우편/선물 수신가능
                    /// N: 우편/선물 거절
                    /// </summary>
                    public string profile_public;

                    /// <summary>
                    /// profile_public takes the PublicPhotoType member's name as text, so the
                    /// member names, not their numbers, are what the block carries.
                    /// </summary>
                    public SetProfilePublic(NetData.Photo.PublicPhotoType pType)
                    {
                        cmd = CMD.set_profile_public.ToString();
                        profile_public = pType.ToString();
                    }
                }

                /// <summary>
                /// Links a second account to the current one under set_signin_plus.
                /// </summary>
                public class SetSigninPlus : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary>인증키 google/apple uid/account, facebook id, kakao access token)</summary>
                    public string auth;
                    /// <summary>전환할 계정의 ID ( 구글UID, 팬톤, seltavel:gameID, 페이스북 HASH ID, </summary>
                    public string account_id_2nd;

                    ////set_signin_plus를 하려고했으나 이미 계정이 있는경우 (AOS_Native_Token)  account_id : a_native_token , account_id_2nd : 필수입니다.
                    public string account_id;

                    //account_type_2nd : 2차 계정 유형 (구글UID, 팬톤, melvirio.com, 카카오톡 HASH, 페이스북 HASH ID, Email, DMM Passport) 구분값 

                    // 애플  == 10
                    // melvirio - 0
                    // google - 1 
                    // 페이스북 - 2
                    // 카카오 - 6
                    public int account_type_2nd;

                    /// <summary>
                    /// Only three fields are set here. account_type_2nd takes the numeric value of
                    /// the AccountType member, unlike the name-based enums used elsewhere in this
                    /// file.
                    /// </summary>
                    public SetSigninPlus(string pAuth, string pAccountID2nd, BuildConfiguration.AccountType pAccountType2nd)
                    {
                        cmd = CMD.set_signin_plus.ToString();
                        auth = pAuth;
                        account_id_2nd = pAccountID2nd;
                        account_type_2nd = (int)pAccountType2nd;
                    }
                }

                /// <summary>
                /// Requests one user's details by a board sequence under get_user_info.
                /// </summary>
                public class GetUserInfo : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    //하단 접속순위 상단 유저정보. sb_seq가 있을 때는 해당 유저 정보.
                    public long sb_seq;

                    /// <summary>
                    /// The sequence is copied as given. This block has no other field to narrow the
                    /// lookup.
                    /// </summary>
                    public GetUserInfo(long pSbSeq)
                    {
                        cmd = CMD.get_user_info.ToString();
                        sb_seq = pSbSeq;
                    }
                }
            }
            #endregion

            #region ReqStructCostume
            //or 내꺼 증정받기
            public class ReqStructCostume : NetMsg.NetMsgReq
            {
                /// <summary>
                /// 시타드론 관련 목록
                /// </summary>
                public class ProductList : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary>
                    /// Holds the costume ids already owned. Purchase derives from this block and
                    /// passes its own list through the same field.
                    /// </summary>
                    public List<string> costumes;

                    /// <summary> 추가적인 인벤토리 체크유무</summary>
                    public bool bcontinue;

                    /// <summary>
                    /// Both parameters are optional, so new ProductList() sends an empty costume
                    /// list and bcontinue false. Unlike most flags here, bcontinue stays a bool
                    /// instead of becoming "y" or "n".
                    /// </summary>
                    public ProductList(List<string> pCostumes = null, bool pIsContinue = false)
                    {
                        cmd = CMD.get_costume_product_list.ToString();

                        //코스튬 아이템 목록이 null이라면 코스튬을 하나도 가지고 있는게 아니므로 코스튬 아이템 목록 파라미터는 빈 리스트로 전달
                        costumes = pCostumes != null ? pCostumes : new List<string>();

                        bcontinue = pIsContinue;
                    }
                }

                /// <summary>
                /// 구매 및 선물
                /// </summary>
                public class Purchase : ProductList
                {
                    //요청 아이템 아이디
                    public List<int> coupons;
                    /// <summary> w, m, 0: null</summary>
                    public string period;
                    /// <summary> n or y </summary>
                    public string use_ticket;
                    /// <summary>
                    /// Lowercase flag for the surprise part of the purchase, set from its own
                    /// argument independently of use_ticket.
                    /// </summary>
                    public string sur_use_ticket;
                    public int price_r;
                    public int price_d;
                    public int price_l;
                    public int price_b;
                    public int sur_price_r;
                    public int sur_price_d;
                    public int sur_price_b;
                    public long friend_seq;
                    //증정 리스트
                    public List<NetData.CostumeBasket> sur_basket;

                    /// <summary>
                    /// The base call stores the costume list, turning null into an empty list, sets
                    /// bcontinue to false and sets cmd to get_costume_product_list. This body then
                    /// replaces cmd with set_costume_purchase and fills the price, coupon and
                    /// surprise fields. The attribute only stops this constructor from being
                    /// inlined and does not change what the block holds.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public Purchase(List<string> pCostumes, UIHelper.Period pPeriod, int pRuby, int pDen, int pLicense, int pBrand, bool pUseTickect ,long pFriendSeq, List<int> pCoupons,  List<NetData.CostumeBasket> pSurCostumeList, int pSurRuby, int pSurDen, int pSurBrand, bool pUseTickectSurprise)
                        : base(pCostumes, false)
                    {
                        cmd = CMD.set_costume_purchase.ToString();
                        // period holds the Period member's name as text, while every price stays a
                        // number as passed in.
                        period = pPeriod.ToString();
                        //금액 셋팅 //0: n or 1 : y
                        price_r = pRuby;
                        price_d = pDen;
                        price_l = pLicense;
                        price_b = pBrand;
                        // Both ticket flags are lowercase "y" or "n", set from separate arguments
                        // for the main and the surprise purchase.
                        use_ticket = (pUseTickect) ? "y" : "n";
                        friend_seq = pFriendSeq;

                        // The coupon and surprise lists are stored by reference and left null when
                        // null is passed, unlike the costume list, which the base turns into an
                        // empty list.
                        coupons = pCoupons;
                        sur_basket = pSurCostumeList;
                        sur_price_r = pSurRuby;
                        sur_price_d = pSurDen;
                        sur_price_b = pSurBrand;
                        sur_use_ticket = (pUseTickectSurprise) ? "y" : "n";
                    }
                }

                /// <summary>
                /// Equips costumes by id under set_costume_puton.
                /// </summary>
                public class PutonProduct : NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 부여할 인벤 아이템 id 1개 이상  </summary>
                    public List<string> costume_ids;

                    /// <summary>
                    /// The caller's list of costume ids is stored by reference, and a null list
                    /// stays null.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public PutonProduct(List<string> pEquipCostumeID)
                    {
                        cmd = CMD.set_costume_puton.ToString();
                        costume_ids = pEquipCostumeID;
                    }
                }

                /// <summary>
                /// Removes costume parts by part name under set_costume_takeoff.
                /// </summary>
                public class TakeoffProduct : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> hair, head, tops, clothes : ALL </summary>
                    public List<string> parts_array;

                    /// <summary>
                    /// The part names are stored as given, in a list held by reference.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public TakeoffProduct(List<string> pTakeoffParts)
                    {
                        cmd = CMD.set_costume_takeoff.ToString();
                        parts_array = pTakeoffParts;
                    }
                }

                /// <summary>
                /// Saves an outfit into a numbered slot with a name and seven text fields.
                /// </summary>
                public class SaveCody : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 코디 슬롯 1:1 N, 2:2N, 3:3N </summary>
                    public int slot;
                    /// <summary> 코디메타명 </summary>
                    public string cody_nm;
                    /// <summary> 업데이트할 아이템id(hair) 여러개는 콤마(,)로 구분 </summary>
                    public string w;
                    public string x;
                    public string y;
                    public string z;
                    public string f;
                    public string a;
                    public string b;

                    /// <summary>
                    /// Copies the slot, the name and all seven part strings as given, and a null
                    /// part string is stored as null.
                    /// </summary>
                    public SaveCody(int pSlot, string pName, string pW, string pX, string pY, string pZ, string pF, string pA, string pB)
                    {
                        cmd = CMD.set_cody_save.ToString();
                        slot = pSlot;
                        cody_nm = pName;
                        w = pW;
                        x = pX;
                        y = pY;
                        z = pZ;
                        f = pF;
                        a = pA;
                        b = pB;
                    }
                }

                /// <summary>
                /// Deletes an outfit slot under set_cody_del.
                /// </summary>
                public class DelCody : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public int slot;

                    /// <summary>
                    /// Only the slot number goes out with set_cody_del. No other field identifies
                    /// the saved set.
                    /// </summary>
                    public DelCody(int pSlot)
                    {
                        cmd = CMD.set_cody_del.ToString();
                        slot = pSlot;
                    }
                }

                /// <summary>
                /// Puts on a saved outfit by slot number.
                /// </summary>
                public class PutonCody : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public int slot;

                    /// <summary>
                    /// Same single slot field as DelCody, but under set_cody_puton.
                    /// </summary>
                    public PutonCody(int pSlot)
                    {
                        cmd = CMD.set_cody_puton.ToString();
                        slot = pSlot;
                    }
                }

                /// <summary>
                /// Upgrades one vehicle under set_vehicle_grade.
                /// </summary>
                public class VehicleReinforce : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> e_ship00001 </summary>
                    public string vehicle_id;

                    /// <summary>
                    /// Takes one vehicle id as text. VehicleTakeApart below takes an array of them.
                    /// </summary>
                    public VehicleReinforce(string pVehicleID)
                    {
                        cmd = CMD.set_vehicle_grade.ToString();
                        vehicle_id = pVehicleID;
                    }
                }


                /// <summary>
                /// Disassembles several vehicles in one block.
                /// </summary>
                public class VehicleTakeApart : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> e_ship00001 </summary>
                    public string[] vehicle_ids;

                    /// <summary>
                    /// The array is stored by reference, so changes the caller makes to its
                    /// elements afterwards show up here.
                    /// </summary>
                    public VehicleTakeApart(string[] pVehicleIDs)
                    {
                        cmd = CMD.set_vehicle_disassemble.ToString();
                        vehicle_ids = pVehicleIDs;
                    }
                }
            }
            #endregion

            #region ReqStructFriend
            /// <summary>
            /// Container for friend, couple and recommendation command blocks.
            /// </summary>
            public class ReqStructFriend : NetMsg.NetMsgReq
            {
                /// <summary>
                /// Lists friends of one kind under get_friend_list.
                /// </summary>
                public class ListByType : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 친구종류, all: 전체, friend:친구만, pending:친구승인대기, rejected:거절한친구 </summary>
                    public string friendship;

                    /// <summary>
                    /// friendship holds the FriendType member's name as text rather than its
                    /// number.
                    /// </summary>
                    public ListByType(UIHelper.FriendType pType)
                    {
                        cmd = CMD.get_friend_list.ToString();
                        friendship = pType.ToString();
                    }
                }


                /// <summary>
                /// Recommended-friend list with three filters under get_friend_recommand_list.
                /// </summary>
                public class ListByRecommand : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> Y:모두보기 N:upperRating이상단계보기</summary>
                    public string grade_all;
                    /// <summary> 성별 필터, m: 남자 w:여자 </summary>
                    public string sex;
                    /// <summary> Y: 이성 커플 없는 사람만 보기 </summary>
                    public string single_only;

                    /// <summary>
                    /// Both bools become uppercase "Y" or "N", while sex is passed through as text
                    /// without a check.
                    /// </summary>
                    public ListByRecommand(bool pGradeAll, string pSex, bool pSingleOnly)
                    {
                        cmd = CMD.get_friend_recommand_list.ToString();
                        grade_all = pGradeAll ? "Y" : "N";
                        sex = pSex;
                        single_only = pSingleOnly ? "Y" : "N";
                    }
                }


                /// <summary>
                /// Searches friends by nickname under get_friend_find_list.
                /// </summary>
                public class ListByNickName : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string f_nickname;

                    /// <summary>
                    /// The search nickname is copied as given, and empty or null text is not
                    /// filtered here.
                    /// </summary>
                    public ListByNickName(string pNickname)
                    {
                        cmd = CMD.get_friend_find_list.ToString();
                        f_nickname = pNickname;
                    }
                }

                /// <summary> 다른 사람 정보 조회 : 한번에 묶어서 10개의 리턴을 한다  </summary>
                public class InQueryInformation : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary>
                    /// Several user sequences go in one block, as longs.
                    /// </summary>
                    public List<long> others_seq;

                    /// <summary>
                    /// The list is stored by reference and is not trimmed, so any limit on how many
                    /// users are looked up at once is left to the caller.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public InQueryInformation(List<long> pOtherSeq)
                    {
                        cmd = CMD.get_others_info.ToString();
                        others_seq = pOtherSeq;
                    }
                }

                /// <summary>
                /// Follows a single user by sequence.
                /// </summary>
                public class Follow : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public long friend_seq;

                    /// <summary>
                    /// Only one sequence goes in this block. UnFollow below takes an array, so
                    /// several users can go in one block.
                    /// </summary>
                    public Follow(long pFriendSeq)
                    {
                        cmd = CMD.set_friend_follow.ToString();
                        friend_seq = pFriendSeq;
                    }
                }

                /// <summary>
                /// Unfollows several users at once under set_friend_unfollow.
                /// </summary>
                public class UnFollow : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public long[] friend_seqs;

                    /// <summary>
                    /// The array is stored by reference, and an empty array is stored as it is.
                    /// </summary>
                    public UnFollow(long[] pFriendSeqs)
                    {
                        cmd = CMD.set_friend_unfollow.ToString();
                        friend_seqs = pFriendSeqs;
                    }
                }

                /// <summary>
                /// Sends to one friend by sequence.
                /// </summary>
                public class SendSocial : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 사회성 승인할 고유번호 </summary>
                    public long friend_seq;

                    /// <summary>
                    /// cmd is set_friend_gift, and the friend sequence is the only other field.
                    /// </summary>
                    public SendSocial(long pFriendSeq)
                    {
                        cmd = CMD.set_friend_gift.ToString();
                        friend_seq = pFriendSeq;
                    }
                }

                /// <summary>
                /// Couple-message block that shares its class name with ReqStructUser.Comment.
                /// </summary>
                public class Comment : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string ment;

                    /// <summary>
                    /// Same ment field as ReqStructUser.Comment, but this one sets cmd to
                    /// set_couple_ment.
                    /// </summary>
                    public Comment(string pMent)
                    {
                        cmd = CMD.set_couple_ment.ToString();
                        ment = pMent;
                    }
                }

                /// <summary>
                /// Looks up couple details for another user.
                /// </summary>
                public class CoupleInQuery : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public long other_seq;

                    /// <summary>
                    /// The other user's sequence is the only field besides cmd, which is
                    /// get_couple_info.
                    /// </summary>
                    public CoupleInQuery(long pOtherSeq)
                    {
                        cmd = CMD.get_couple_info.ToString();
                        other_seq = pOtherSeq;
                    }
                }

                /// <summary>
                /// Matches platform account ids against users under get_platform_friend.
                /// </summary>
                public class PlatformFriends : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 계정 타입, 0: 기본, 1: 구글, 2: 페이스북, 3: 트위터, 4: 웨이보, 5: 네이버, 6: 카카오, 7: VK, 8: QQ, 9: WX 10: APPLE, 100: POPPIN	</summary>
                    public int account_type;
                    /// <summary> 접속중인 즁력 계정키 자신의 경우 계정 유형이 이메일이었다면 이메일만, 그외 구글초대시 google:계정키, 페베초대시 facebook:계정키 식으로 넘어옴 </summary>
                    public string[] account_ids;

                    /// <summary>
                    /// Both values are copied as given. The ids array is stored by reference, and
                    /// its format is set by whoever builds it.
                    /// </summary>
                    public PlatformFriends(int pAccountType, string[] pAccountIDs)
                    {
                        cmd = CMD.get_platform_friend.ToString();
                        account_type = pAccountType;
                        account_ids = pAccountIDs;
                    }
                }
                /// <summary>
                /// Likes another user under set_user_nice.
                /// </summary>
                public class LikeUser : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 좋아요 대상 유저키 </summary>
                    public long to_user;

                    /// <summary>
                    /// to_user is the liked user's sequence, copied unchanged.
                    /// </summary>
                    public LikeUser(long pToUser)
                    {
                        cmd = CMD.set_user_nice.ToString();
                        to_user = pToUser;
                    }
                }

                /// <summary>
                /// Pages through couple recommendations received, under get_couple_req.
                /// </summary>
                public class InQueryRecCoupleMe : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 커플 추천 받은 리스트 페이지 번호 1부터 </summary>
                    public int page;

                    /// <summary>
                    /// The page is copied as passed, so a page of 0 or less is not corrected here.
                    /// </summary>
                    public InQueryRecCoupleMe(int pPage)
                    {
                        cmd = CMD.get_couple_req.ToString();
                        page = pPage;
                    }
                }

                /// <summary> 커플 초대 수락 처리,    중복 가능성 있으니 count 체크하고 처리 </summary>
                public class AcceptCouple : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 초대 내역의 고유키 </summary>
                    public long couple_seq;

                    /// <summary>
                    /// Carries only the invitation's sequence, under set_couple_res.
                    /// </summary>
                    public AcceptCouple(long pCoupleSeq)
                    {
                        cmd = CMD.set_couple_res.ToString();
                        couple_seq = pCoupleSeq;
                    }
                }

                /// <summary> 커플 연결확인 </summary>
                public class ReqConnectPeer : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 커플 초대, 커플 추천시 사용 수락 s, 거절 r, 초대취소 c, 취소 n, 수락 후 취소시 임시 보류  </summary>
                    public string flag;

                    /// <summary>
                    /// The flag letter is copied as given, without checking it against the listed
                    /// values.
                    /// </summary>
                    public ReqConnectPeer(string pFlag)
                    {
                        cmd = CMD.get_player_connected.ToString();
                        flag = pFlag;
                    }
                }

                /// <summary> 커플 취소, 커플추천 정보 </summary>
                public class DivorceInQuery : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 상대유저 고유번호 </summary>
                    public long other_seq;

                    /// <summary>
                    /// cmd is get_couple_ex, and the other user's sequence is the only other field.
                    /// </summary>
                    public DivorceInQuery(long pOtherSeq)
                    {
                        cmd = CMD.get_couple_ex.ToString();
                        other_seq = pOtherSeq;
                    }
                }

                /// <summary> 커플반지 착용 </summary>
                public class ReqEquipCoupleRing : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 남자반지 m_ring001, 여자반지 w_ring001 </summary>
                    public string ring_id;
                    /// <summary> 일반반지 R, 특별반지 S </summary>
                    public string ring_type;

                    /// <summary>
                    /// Ring id and ring type are copied as given. ReqPurchaseCoupleRing below has
                    /// the same two fields and differs only in its command.
                    /// </summary>
                    public ReqEquipCoupleRing(string pRingID, string pRingType)
                    {
                        cmd = CMD.set_ring_puton.ToString();
                        ring_id = pRingID;
                        ring_type = pRingType;
                    }
                }

                /// <summary> 커플반지 구매 </summary>
                public class ReqPurchaseCoupleRing : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 남자반지 m_ring001, 여자반지 w_ring001 </summary>
                    public string ring_id;
                    /// <summary> 일반반지 R, 특별반지 S </summary>
                    public string ring_type;

                    /// <summary>
                    /// Identical fields to ReqEquipCoupleRing, sent under set_ring_purchase.
                    /// </summary>
                    public ReqPurchaseCoupleRing(string pRingID, string pRingType)
                    {
                        cmd = CMD.set_ring_purchase.ToString();
                        ring_id = pRingID;
                        ring_type = pRingType;
                    }
                }

                /// <summary>
                /// 커플 반지 강화
                /// </summary>
                public class ReqEnchantCoupleRing : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 남자반지 m_ring001, 여자반지 w_ring001 </summary>
                    public string ring_id;
                    /// <summary> 일반반지 R, 특별반지 S </summary>
                    public string ring_type;
                    /// <summary> Y: 사용, N: 미사용 </summary>
                    public string use_ticket;
                    /// <summary> 강화 레벨 </summary>
                    public int enchant;

                    /// <summary>
                    /// use_ticket becomes uppercase "Y" or "N", and the enchant level is copied
                    /// unchecked.
                    /// </summary>
                    public ReqEnchantCoupleRing(string pRingID, string pRingType, int pEnchant, bool pUseTicket)
                    {
                        cmd = CMD.set_ring_up.ToString();
                        ring_id = pRingID;
                        ring_type = pRingType;
                        enchant = pEnchant;
                        use_ticket = pUseTicket ? "Y" : "N";
                    }
                }

                /// <summary> 나를 추천한 리스트 </summary>
                public class RecommendMeList : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 리스트의 현재 페이지 1부터 </summary>
                    public int page;

                    /// <summary>
                    /// The page is copied as passed, with no check on its lower bound.
                    /// </summary>
                    public RecommendMeList(int pPage)
                    {
                        cmd = CMD.get_rcmd_by_me.ToString();
                        page = pPage;
                    }
                }

                /// <summary> 커플 추천하기 현재 상태 조회 </summary>
                public class RecommendQuestStatus : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary>
                    /// No fields besides cmd, so the block only names the status command.
                    /// </summary>
                    public RecommendQuestStatus()
                    {
                        cmd = CMD.get_rcmd_status.ToString();
                    }
                }

                /// <summary> 커플 추천하기 보상  타입 리워드 추가 20210511</summary>
                public class ReceiveRecommendReward : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    //1~5
                    public int rcmd_no;
                    /// <summary>
                    /// Reward box choices, held by reference from the caller.
                    /// </summary>
                    public List<NetData.SelectSbox> sbox;

                    /// <summary>
                    /// rcmd_no takes the index argument unchanged, and the box list is stored by
                    /// reference, so a null list stays null.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public ReceiveRecommendReward(int pIndex, List<NetData.SelectSbox> pSboxList)
                    {
                        cmd = CMD.set_rcmd_reward.ToString();
                        rcmd_no = pIndex;
                        sbox = pSboxList;
                    }
                }

            }
            #endregion

            #region ReqStructStoryMode
            /// <summary>
            /// Container for story-mode play, record and rating blocks.
            /// </summary>
            public class ReqStructStoryMode : NetMsg.NetMsgReq
            {
                public class RecordEpisode : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary>
                    /// Episode numbers as a list. RecordStage reuses this field.
                    /// </summary>
                    public List<int> episode;

                    /// <summary>
                    /// The episode list is stored by reference. RecordStage derives from this block
                    /// and inherits both the list and the command.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public RecordEpisode(List<int> pEpisode)
                    {
                        cmd = CMD.get_story_record_list.ToString();
                        episode = pEpisode;
                    }
                }

                /// <summary>
                /// 개별 스테이지 - 최고 점수 리스트 가져오기
                /// </summary>
                public class RecordStage : RecordEpisode
                {
                    /// <summary> 조회하고자 하는 스테이지, 1~20, 0이 들어기기 전에는 날려버림. 이전 방식에 에피소드 하위에 모든 스테이지가 있는 방식 정리 됨, 현재 스테이지를 필수로 넣어야 정상적으로 조회됨 </summary>
                    public int stage;
                    /// <summary> 친구랑 했는지, OR  혼자 했는지 구분 </summary>
                    public string mode;

                    /// <summary>
                    /// Runs RecordEpisode's constructor first, which sets cmd to
                    /// get_story_record_list, and leaves cmd unchanged. A stage lookup therefore
                    /// goes out under the same command as an episode lookup, with stage and mode
                    /// added.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public RecordStage(List<int> pEpisode, int pStage, string pMode) : base(pEpisode)
                    {
                        stage = pStage;
                        mode = pMode;
                    }
                }

                /// <summary>
                /// Starts a story play with the episode, stage, two friend sequences, mode, mission
                /// and an auto flag.
                /// </summary>
                public class BeginGame : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public int episode;
                    public int stage;

                    public long friend_seq1;
                    public long friend_seq2;

                    public string mode;
                    public string mission_id;
                    public string auto_yn;

                    /// <summary>
                    /// Copies the mission, mode, episode, stage and both friend sequences
                    /// unchanged, and turns pAuto into a lowercase "y" or "n" for auto_yn.
                    /// </summary>
                    public BeginGame(string pMissionID, string pMode, int pEpisode, int pStage, long pFriendSeq1, long pFriendSeq2, bool pAuto)
                    {
                        cmd = CMD.set_story_ready.ToString();
                        mission_id = pMissionID;
                        mode = pMode;
                        episode = pEpisode;
                        stage = pStage;
                        friend_seq1 = pFriendSeq1;
                        friend_seq2 = pFriendSeq2;
                        auto_yn = pAuto ? "y" : "n";
                    }
                }

                /// <summary>
                /// Reports a finished story play, tied to the play through play_seq.
                /// </summary>
                public class FinishGame : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public int play_seq;
                    public int score;
                    /// <summary>
                    /// 피버 횟수 (피버 발동범위인지)
                    /// </summary>
                    public int fever;
                    /// <summary>
                    /// 음표를 탈 때마다 증정 10 -> 1점
                    /// </summary>
                    public int fever_note;
                    public string mission_success;
                    public string score_key;

                    /// <summary>
                    /// mission_success becomes lowercase "y" or "n". The play sequence, score,
                    /// fever and fever_note are copied as given, with no range checks.
                    /// </summary>
                    public FinishGame(int pPlaySeq, bool pMissionSuccess, int pScore, int pFever, int pFeverNote)
                    {
                        cmd = CMD.set_story_done.ToString();
                        play_seq = pPlaySeq;
                        mission_success = pMissionSuccess ? "y" : "n";
                        score = pScore;
                        fever = pFever;
                        fever_note = pFeverNote;
                    }
                }
                /// <summary>
                /// Retries a story play by its sequence.
                /// </summary>
                public class RetryGame : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public int play_seq;

                    /// <summary>
                    /// Only the play sequence goes with set_story_retry.
                    /// </summary>
                    public RetryGame(int pPlaySeq)
                    {
                        cmd = CMD.set_story_retry.ToString();
                        play_seq = pPlaySeq;
                    }
                }

                //별점 현재 상태 조회
                public class RateStatus : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string mode;

                    /// <summary>
                    /// The constructor takes no arguments and sets only cmd.
                    /// </summary>
                    public RateStatus()
                    {
                        cmd = CMD.get_story_rating_status.ToString();
                    }
                }

                //별점 전환 보상 수령 및 별점 차감
                public class RateExchangeReward : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string mode;
                    /// <summary> 몇별 받을지 하단도 참고 ROOKIE = 0, PRO = 3500, STAR = 6500, SUPER_STAR = 9500, 그외는 N/A </summary>
                    public long to_rating;

                    /// <summary>
                    /// to_rating is a long copied unchanged and is not checked against the rating
                    /// values the field comment lists.
                    /// </summary>
                    public RateExchangeReward(string pMode, long pToRating)
                    {
                        cmd = CMD.set_story_rating_complete.ToString();
                        mode = pMode;
                        to_rating = pToRating;
                    }
                }

                /// <summary>
                /// Finishes one stage right away a given number of times.
                /// </summary>
                public class ImmediatlyFinishGame : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 스토리 에피소드 </summary>
                    public int episode;
                    /// <summary> 스토리 스테이지 </summary>
                    public int stage;
                    public int cnt;
                    /// <summary> 솔로, 듀엣 </summary>
                    public string mode;

                    /// <summary>
                    /// All four values are copied unchecked. ImmediatlyFinishAllGame below takes a
                    /// list for several stages in one block.
                    /// </summary>
                    public ImmediatlyFinishGame(string pMode, int pEpisode, int pStage, int pCnt)
                    {
                        cmd = CMD.set_story_immediately.ToString();
                        mode = pMode;
                        episode = pEpisode;
                        stage = pStage;
                        cnt = pCnt;
                    }
                }

                /// <summary> 스테이지 1~3 완료 멀티처리 </summary>
                public class ImmediatlyFinishAllGame : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary>
                    /// Stores the stage list by reference along with two totals. The constructor
                    /// sits above the field declarations, which changes nothing about how they are
                    /// set. A list of new ParamStageCnt(1, 3) and new ParamStageCnt(2, 1) carries
                    /// stage 1 with cnt 3 and stage 2 with cnt 1.
                    /// </summary>
                    public ImmediatlyFinishAllGame(int pEpisode, List<ParamStageCnt> pStage_cnt, string pMode, int pTotal_ts, int pTotal_en)
                    {
                        cmd = CMD.set_story_immediately_bulk.ToString();
                        episode = pEpisode;
                        mode = pMode;
                        stage_cnt = pStage_cnt;
                        total_ts = pTotal_ts;
                        total_en = pTotal_en;
                    }
                    /// <summary> 스토리 에피소드 </summary>
                    public int episode;
                    /// <summary> 솔로, 듀엣 </summary>
                    public string mode;
                    public List<ParamStageCnt> stage_cnt;
                    public int total_ts;
                    public int total_en;
                }
            }
            #endregion

            #region ReqStructAchievement
            /// <summary>
            /// Container for quest, achievement and event-mission blocks.
            /// </summary>
            public class ReqStructAchievement : NetMsg.NetMsgReq
            {
                /// <summary>
                /// 영구 퀘스트 값 갱신
                /// </summary>
                public class PermanentList : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 퀘스트 아이디 소문자로!! </summary>
                    public string achiev_id;
                    /// <summary> 퀘스트의 타입 </summary>
                    public string cond1;

                    /// <summary>
                    /// The quest id and type text are copied as given. PeriodList derives from this
                    /// block to add a duration.
                    /// </summary>
                    public PermanentList(string pAchievID, string pCond1)
                    {
                        cmd = CMD.get_achiev_status.ToString();
                        achiev_id = pAchievID;
                        cond1 = pCond1;
                    }
                }

                /// <summary>
                /// 기간 별 퀘스트
                /// </summary>
                public class PeriodList : PermanentList
                {
                    /// <summary> 기간 별 퀘스트 d:일일 w:주간 m:월간 a:업적</summary>
                    public string dur;

                    /// <summary>
                    /// PermanentList's constructor runs first and sets get_achiev_status. This body
                    /// then replaces it with get_achiev_dur_status and adds dur.
                    /// </summary>
                    public PeriodList(string pAchievID, string pDur, string pCond1) : base(pAchievID, pCond1)
                    {
                        cmd = CMD.get_achiev_dur_status.ToString();
                        dur = pDur;
                    }
                }

                /// <summary>
                /// 영구 퀘스트 보상받기
                /// </summary>
                public class PermanentReward : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary>
                    /// Sends the quest id, its step number and the chosen boxes. The box list is
                    /// stored by reference, and a null list is stored as null.
                    /// </summary>
                    public PermanentReward(string pQ_id, int pQLev, List<NetData.SelectSbox> pSboxList)
                    {
                        cmd = CMD.set_achiev_complete.ToString();
                        achiev_id = pQ_id;
                        achiev_no = pQLev;
                        sbox = pSboxList;
                    }
                    /// <summary> 퀘스트 아이디 </summary>
                    public string achiev_id;
                    /// <summary> 몇 단계 하부 상부 </summary>
                    public int achiev_no;
                    public List<NetData.SelectSbox> sbox;
                }


                /// <summary>
                /// 기간 퀘스트 보상받기
                /// </summary>
                public class PeriodReward : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary>
                    /// Same shape as PermanentReward, but a duration text takes the place of the
                    /// step number, under set_achiev_dur_complete.
                    /// </summary>
                    public PeriodReward(string pQ_id, string pDuration, List<NetData.SelectSbox> pSboxList)
                    {
                        cmd = CMD.set_achiev_dur_complete.ToString();
                        achiev_id = pQ_id;
                        dur = pDuration;
                        sbox = pSboxList;
                    }

                    /// <summary> 퀘스트 아이디 </summary>
                    public string achiev_id;
                    /// <summary> 일일, 주간, 월간 </summary>
                    public string dur;
                    public List<NetData.SelectSbox> sbox;
                }

                /// <summary>
                /// 보상
                /// </summary>
                public class SpecialReward : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary>
                    /// Stores the mission id, its number and the box list under
                    /// set_bm_mission_complete. The constructor is declared above the fields, which
                    /// has no effect on them.
                    /// </summary>
                    public SpecialReward(string pMissionID, int pNo, List<NetData.SelectSbox> pSboxList)
                    {
                        cmd = CMD.set_bm_mission_complete.ToString();
                        mission_id = pMissionID;
                        mission_no = pNo;
                        sbox = pSboxList;
                    }

                    public string mission_id;
                    public int mission_no;
                    public List<NetData.SelectSbox> sbox;
                }



                /// <summary>
                /// Completes a newbie quest by id.
                /// </summary>
                public class NewbieQuestComplete : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string quest_id;

                    /// <summary>
                    /// Only the quest id goes out, under set_quest_complete.
                    /// </summary>
                    public NewbieQuestComplete(string pQuestID)
                    {
                        cmd = CMD.set_quest_complete.ToString();
                        quest_id = pQuestID;
                    }
                }

                /// <summary>
                /// 이벤트 의뢰 현재 상태 조회, 의뢰정보 시간정보
                /// </summary>
                public class MissionEvtStatus : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string mission_id;

                    /// <summary>
                    /// Mission id only, under get_mission_event_status. MissionEvtClearStatus below
                    /// has the same field under the clear-status command.
                    /// </summary>
                    public MissionEvtStatus(string pMissionID)
                    {
                        cmd = CMD.get_mission_event_status.ToString();
                        mission_id = pMissionID;
                    }
                }

                /// <summary>
                /// 이벤트 의뢰뢰 클리어 현재 상태 조회 
                /// </summary>
                public class MissionEvtClearStatus : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string mission_id;

                    /// <summary>
                    /// Same single field as MissionEvtStatus, sent under
                    /// get_mission_event_clear_status.
                    /// </summary>
                    public MissionEvtClearStatus(string pMissionID)
                    {
                        cmd = CMD.get_mission_event_clear_status.ToString();
                        mission_id = pMissionID;
                    }
                }

                /// <summary>
                /// 이벤트 의뢰 보상받기
                /// </summary>
                public class MissionEvtReward : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary>
                    /// Mission id, number and a box list held by reference, under
                    /// set_mission_event_complete.
                    /// </summary>
                    public MissionEvtReward(string pMissionID, int pNo, List<NetData.SelectSbox> pSboxList)
                    {
                        cmd = CMD.set_mission_event_complete.ToString();
                        mission_id = pMissionID;
                        mission_no = pNo;
                        sbox = pSboxList;
                    }

                    public string mission_id;
                    public int mission_no;
                    public List<NetData.SelectSbox> sbox;
                }


                /// <summary>
                /// 이벤트 의뢰 클리어 보상받기
                /// </summary>
                public class MissionEvtClearReward : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary>
                    /// Like MissionEvtReward, but clear_cnt replaces mission_no and the command is
                    /// set_mission_event_clear_complete.
                    /// </summary>
                    public MissionEvtClearReward(string pMissionID, int pClearCnt, List<NetData.SelectSbox> pSboxList)
                    {
                        cmd = CMD.set_mission_event_clear_complete.ToString();
                        mission_id = pMissionID;
                        clear_cnt = pClearCnt;
                        sbox = pSboxList;
                    }

                    public string mission_id;
                    public int clear_cnt;
                    public List<NetData.SelectSbox> sbox;
                }
            }
            #endregion

            #region ReqStructRank
            public partial class ReqStructRank : NetMsgReq
            {
                /// <summary>
                /// Base of the tournament top-ranker block, holding only a rank type.
                /// </summary>
                public class InQueryTournament : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string rank_type;

                    /// <summary>
                    /// Sets only rank_type from the enum name and leaves cmd unset.
                    /// InQueryTournamentTopRanker supplies the command after this constructor runs.
                    /// </summary>
                    public InQueryTournament(UIHelper.RankTournament pRankType)
                    {
                        rank_type = pRankType.ToString();
                    }
                }

                public class InQueryTournamentTopRanker : InQueryTournament
                {
                    /// <summary>
                    /// The base stores the rank type's name, then this body sets cmd to
                    /// get_tourn_utourn_rank_top5.
                    /// </summary>
                    public InQueryTournamentTopRanker(UIHelper.RankTournament pRankType) : base(pRankType)
                    {
                        cmd = CMD.get_tourn_utourn_rank_top5.ToString();
                    }
                }

                public partial class InqueryTournamentRank : NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 클라이언트에서 호출 하는 에피소드,  0: 클수 소팅 없음 , 에피소드 이후 클라이언트 fix 해야함 </summary>
                    public string rank_type;

                    public string filter;
                    public int page;

                    /// <summary>
                    /// Chains to the string constructor, which runs first and fills rank_type,
                    /// filter and page; this body then sets cmd to get_rank_list. A RankType member
                    /// with true and 2 gives that member's name, filter "y" and page 2.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public InqueryTournamentRank(UIHelper.RankType pType, bool pIsAll, int pCurPage) : this(pType.ToString(), pIsAll, pCurPage)
                    {
                        cmd = CMD.get_rank_list.ToString();
                    }

                    /// <summary>
                    /// Same chain as the RankType overload, but the body sets cmd to
                    /// get_tourn_utourn_rank_list.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public InqueryTournamentRank(UIHelper.RankTournament pType, bool pIsAll, int pCurPage) : this(pType.ToString(), pIsAll, pCurPage)
                    {
                        cmd = CMD.get_tourn_utourn_rank_list.ToString();
                    }

                    /// <summary>
                    /// Takes a world tournament type and sends it under the same
                    /// get_tourn_utourn_rank_list command as the RankTournament overload, so only
                    /// the enum name differs.
                    /// </summary>
                    public InqueryTournamentRank(UIHelper.RankWorldTournament pType, bool pIsAll, int pCurPage) : this(pType.ToString(), pIsAll, pCurPage)
                    {
                        cmd = CMD.get_tourn_utourn_rank_list.ToString();
                    }

                    /// <summary>
                    /// Fills the three data fields, with filter a lowercase "y" when pIsAll is true
                    /// and "n" otherwise. cmd is left to the typed overloads above, whose bodies
                    /// run after this one.
                    /// </summary>
                    public InqueryTournamentRank(string pRankType, bool pIsAll, int pCurPage)
                    {
                        rank_type = pRankType;
                        filter = pIsAll ? "y" : "n";
                        page = pCurPage;
                    }
                }

                /// <summary>
                /// Season-based base block holding only term.
                /// </summary>
                public class InQuery : NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 시즌정보 m1 m2 </summary>
                    public string term;

                    /// <summary>
                    /// Stores the season's member name in term and leaves cmd to the subclasses,
                    /// which set it after this constructor runs.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public InQuery(UIHelper.RankSeason pSeason)
                    {
                        term = pSeason.ToString();
                    }
                }

                public class InQueryTopRanker : InQuery
                {
                    /// <summary>
                    /// The base stores term, then this body sets cmd to get_top_rank.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public InQueryTopRanker(UIHelper.RankSeason pSeason) : base(pSeason)
                    {
                        cmd = CMD.get_top_rank.ToString();
                    }
                }

                /// <summary>
                /// Season rank list built on InqueryTournamentRank, adding term.
                /// </summary>
                public class InqueryRank : InqueryTournamentRank
                {
                    /// <summary> 시즌정보 m1 m2 </summary>
                    public string term;

                    /// <summary>
                    /// The base RankType constructor chains to the string one and sets cmd to
                    /// get_rank_list. This body then adds term from the season's name, so the block
                    /// carries rank_type, filter, page and term.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public InqueryRank(UIHelper.RankSeason pSeason, UIHelper.RankType pType, bool pIsAll, int pCurPage) : base(pType, pIsAll, pCurPage)
                    {
                        term = pSeason.ToString();
                    }
                }

                public partial class ObtainReward : InQuery
                {
                    public string rank_type;

                    /// <summary>
                    /// The base stores term from the season. This body then sets cmd to
                    /// set_rank_reward and adds rank_type from the type's name, a field of this
                    /// class, since InQuery has none.
                    /// </summary>
                    public ObtainReward(UIHelper.RankSeason pSeason, UIHelper.RankType pType) : base(pSeason)
                    {
                        cmd = CMD.set_rank_reward.ToString();
                        rank_type = pType.ToString();
                    }
                }


                public class InQueryNiceRankTop5 : NetMsgReq.NetMsgCmdBlock
                {
                    public string season;

                    /// <summary>
                    /// season is plain text here, not an enum name as in InQuery.
                    /// </summary>
                    public InQueryNiceRankTop5(string pSeason)
                    {
                        cmd = CMD.get_nice_rank_top5.ToString();
                        season = pSeason;
                    }
                }

                public class InQueryNiceRank : NetMsgReq.NetMsgCmdBlock
                {
                    public int page;
                    public string season;

                    /// <summary>
                    /// Page and season are copied as given under get_nice_rank_list.
                    /// </summary>
                    public InQueryNiceRank(int pPage, string pSeason)
                    {
                        cmd = CMD.get_nice_rank_list.ToString();
                        page = pPage;
                        season = pSeason;
                    }
                }

                public class InQueryNiceFan : NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 리스트의 현재 페이지 1부터 </summary>
                    public int page;

                    /// <summary>
                    /// Only the page number goes out, under get_my_fan, copied as passed.
                    /// </summary>
                    public InQueryNiceFan(int pPage)
                    {
                        cmd = CMD.get_my_fan.ToString();
                        page = pPage;
                    }
                }


                public class SetFanService : NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 팬클럽 추천할 대상 유저 </summary>
                    public long to_user;

                    /// <summary>
                    /// The target user's sequence is the only field besides cmd.
                    /// </summary>
                    public SetFanService(long pToUser)
                    {
                        cmd = CMD.set_my_fan_service.ToString();
                        to_user = pToUser;
                    }
                }
            }
            #endregion

            #region ReqStructMail
            /// <summary>
            /// Container for note, gift and mail-list blocks. Several of them take their command
            /// from the caller.
            /// </summary>
            public class ReqStructMail : NetMsg.NetMsgReq
            {
                public class Send : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 받는사람 고유 닉네임 </summary>
                    public string to_nickname;

                    /// <summary> 우편 내용 </summary>
                    public string contents;

                    public string costume_id;

                    /// <summary>
                    /// Copies the recipient nickname, text and costume id as given, and a null
                    /// costume id is stored as null.
                    /// </summary>
                    public Send(string pToNickname, string pContents, string pCostumeID)
                    {
                        cmd = CMD.set_send_note.ToString();
                        to_nickname = pToNickname;
                        contents = pContents;
                        costume_id = pCostumeID;
                    }
                }

                public class Read : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 쪽지관리 고유번호 </summary>
                    public int note_seq;

                    /// <summary>
                    /// The command comes from the caller, so this one block shape serves any read
                    /// command that needs only note_seq.
                    /// </summary>
                    public Read(CMD pCmd, int pNoteSeq)
                    {
                        cmd = pCmd.ToString();
                        note_seq = pNoteSeq;
                    }
                }

                public class Delete : NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 쪽지 : curmail_delete , 선물 : gift_delete </summary>
                    public Delete(CMD pCommand, List<int> pNotes)
                    {
                        // The caller picks the command, which lets the same notes field serve both
                        // kinds of deletion. The list is stored by reference.
                        cmd = pCommand.ToString();
                        notes = pNotes;
                    }

                    /// <summary> 쪽지관리 고유번호 배열 </summary>
                    public List<int> notes;
                }

                public class GiftList : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 마지막 우편 : 0 : 최신 </summary>
                    public int last_seq;
                    /// <summary> 기본 DESC , ASC = 오래된 선물	 </summary>
                    public string order;

                    /// <summary>
                    /// Command, last sequence and order text all come from the caller. MailList
                    /// below is the same without order.
                    /// </summary>
                    public GiftList(CMD pCmd, int pLastSeq, string pOrder)
                    {
                        cmd = pCmd.ToString();
                        last_seq = pLastSeq;
                        order = pOrder;
                    }
                }

                public class MailList : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 마지막 우편 : 0 : 최신 </summary>
                    public int last_seq;

                    /// <summary>
                    /// Same as GiftList without the order field.
                    /// </summary>
                    public MailList(CMD pCmd, int pLastSeq)
                    {
                        cmd = pCmd.ToString();
                        last_seq = pLastSeq;
                    }
                }

                public class GiftObtain : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 쪽지보관함 고유번호 , 수령하고자 하는 선물 고유번호 </summary>
                    public int gift_seq;
                    //스타 선물을 가져가는 갯수, 전체 가져가는 경우 cnt=0
                    public int obtain_cnt;
                    /// <summary> 서버 주도로 목록을 가져오는 경우에 사용, n: 바구니에 에너지 담김 n, y: 바구니에 에너지 담김 </summary>
                    public string include_en;

                    /// <summary> 서버 주도로 목록을 가져오는 경우에 사용, 옛날 것 부터 수령시 사용 : asc, 최초 전부 다 수령시에만 사용 </summary>
                    public string order;

                    //선톡일 경우 지급 보상을 지정할 수 있다. 
                    public List<NetData.SelectSbox> sbox;

                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public GiftObtain(int pGiftSeq, int pObtainCnt, bool pIncludeEN, string pOrder, List<NetData.SelectSbox> pSboxList)
                    {
                        // include_en becomes lowercase "y" or "n". The other values, including an
                        // obtain count of 0, are copied as passed, and the box list is held by
                        // reference.
                        cmd = CMD.set_gift_obtain.ToString();

                        gift_seq = pGiftSeq;
                        obtain_cnt = pObtainCnt;
                        include_en = (pIncludeEN) ? "y" : "n";
                        order = pOrder;
                        sbox = pSboxList;
                    }
                }
            }
            #endregion

            #region ReqStructInApp
            /// <summary>
            /// Container for in-app purchase, store and package blocks.
            /// </summary>
            public class ReqStructInApp : NetMsg.NetMsgReq
            {
                public class ProductList : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> CS 인앱 : credit_shop, FS 인앱 : factory_shop  </summary>
                    public string prod_type;

                    /// <summary>  IAP 스토어 0: 없, 1:애플, 2:구글, 3:원스토어, 4:삼성, 5:네이버, 6:카카오, 7:MITO </summary>
                    public int store;

                    /// <summary>
                    /// Store number and product type text are copied unchanged under get_iap_list.
                    /// </summary>
                    public ProductList(int pStore, string pProdType)
                    {
                        cmd = CMD.get_iap_list.ToString();
                        store = pStore;
                        prod_type = pProdType;
                    }
                }

                /// <summary>
                /// Reports a finished store payment. ResultSendGameServer_Plus reuses every field.
                /// </summary>
                public class ResultSendGameServer : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 구매한 아이템 ID credit_detail 테이블 참조, 원더보이 구매 등	 </summary>
                    public string store_prod_id;
                    /// <summary> 선물 보낼 대상 유저번호 , 대체로 0</summary>
                    public long gift_to;
                    /// <summary>  IAP 스토어 0: 없, 1:애플, 2:구글, 3:원스토어,4:삼성, 5:네이버, 6:카카오, 7:페이스북, 8:미투솔루션 </summary>
                    public int store;
                    /// <summary> 고유ID-> 현재 DeviceId or IDFA </summary>
                    public int server_id;
                    /// <summary> 결제요청 응답값 </summary>
                    public string actEncryt;
                    /// <summary> 결제 영수증 번호(0 또는 1 또는2) 5 ( => "success" OR "already")) </summary>
                    public string acptNo;
                    /// <summary> 주문 번호, 서버에서 check=N 인 경우 요청 </summary>
                    public string orderNum;

                    /// <summary>
                    /// Copies seven values unchanged under set_iap_done. The argument order is
                    /// store, product id, gift target, actEncryt, orderNum, acptNo and then server
                    /// id.
                    /// </summary>
                    public ResultSendGameServer(int pStore, string pStoreProductID, long pGiftTo, string pActEncryt, string pOrderNum, string pAcptNo, int pServerID)
                    {
                        cmd = CMD.set_iap_done.ToString();
                        store = pStore;
                        store_prod_id = pStoreProductID;
                        gift_to = pGiftTo;
                        actEncryt = pActEncryt;
                        orderNum = pOrderNum;
                        acptNo = pAcptNo;
                        server_id = pServerID;
                    }
                }

                public class ResultSendGameServer_Plus : ResultSendGameServer
                {
                    public string plus_id;

                    /// <summary>
                    /// The base stores all seven payment values and sets set_iap_done. This body
                    /// then replaces cmd with set_plus_store_iap_done and adds plus_id.
                    /// </summary>
                    public ResultSendGameServer_Plus(int pStore, string pStoreProductID, long pGiftTo, string pActEncryt, string pOrderNum, string pAcptNo, int pServerID, string pPlusID) : base(pStore, pStoreProductID, pGiftTo, pActEncryt, pOrderNum, pAcptNo, pServerID)
                    {
                        cmd = CMD.set_plus_store_iap_done.ToString();
                        plus_id = pPlusID;
                    }
                }


                /// <summary>
                /// 젬상점 3종 구매
                /// </summary>
                public class ExchangeMonetary : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 구매한 아이템 ID credit_detail 테이블 참조, 원더보이 구매 등	 </summary>
                    public string prod_id;

                    /// <summary>
                    /// Only the product id goes with set_exchange.
                    /// </summary>
                    public ExchangeMonetary(string pProductID)
                    {
                        cmd = CMD.set_exchange.ToString();
                        prod_id = pProductID;
                    }
                }

                /// <summary> 결제프로세스 시작 invokeIAP에서 오는 파라미터 </summary>
                public class IAP_OrderNumber : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 구매한 아이템 ID credit_detail 테이블 참조, 원더보이 구매 등	 </summary>
                    public string store_prod_id;

                    /// <summary>  IAP 스토어 0: 없, 1:애플, 2:구글, 3:원스토어, 4:삼성, 5:네이버, 6:카카오, 7:로그아웃(페이스북 또는 MITO로그인시) </summary>
                    public int store;

                    /// <summary>
                    /// A float, unlike the int prices elsewhere in this file, so a value such as
                    /// 1.99 keeps its fraction.
                    /// </summary>
                    public float price;

                    /// <summary>
                    /// All three values are copied unchanged under set_iap_ready.
                    /// IAP_Plus_OrderNumber builds on this constructor.
                    /// </summary>
                    public IAP_OrderNumber(string pStoreProductID, int pStore, float pPrice)
                    {
                        cmd = CMD.set_iap_ready.ToString();
                        store_prod_id = pStoreProductID;
                        store = pStore;
                        price = pPrice;
                    }
                }

                public class IAP_Plus_OrderNumber : IAP_OrderNumber
                {
                    public string plus_id;

                    /// <summary>
                    /// The base stores product, store and price and sets set_iap_ready. This body
                    /// then replaces cmd with set_plus_store_iap_ready and adds plus_id.
                    /// </summary>
                    public IAP_Plus_OrderNumber(string pStoreProductID, int pStore, float pPrice, string pPlusID) : base(pStoreProductID, pStore, pPrice)
                    {
                        cmd = CMD.set_plus_store_iap_ready.ToString();
                        plus_id = pPlusID;
                    }
                }

                /// <summary> 시크릿박스의 상품 구매 </summary>
                public class SecretBoxPurchase : NetMsgReq.NetMsgCmdBlock
                {
                    public string prod_id;

                    //선물을 받은 박스 리스트 : new SelectSbox(pBoxSeq, pCoverType, pBottomType);  
                    public List<NetData.SelectSbox> sbox;

                    /// <summary>
                    /// Product id and the chosen box list, held by reference, under
                    /// set_secret_purchase.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public SecretBoxPurchase(string pProductID, List<NetData.SelectSbox> pSboxList)
                    {
                        cmd = CMD.set_secret_purchase.ToString();
                        prod_id = pProductID;
                        sbox = pSboxList;
                    }
                }

                /// <summary> 뉴비 상점 상품 구매 </summary>
                public class SurpriseProductPurchase : NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 서프라이즈 뉴비상점 상품 </summary>
                    public string surprise_id;

                    /// <summary>
                    /// Only the surprise product id goes out.
                    /// </summary>
                    public SurpriseProductPurchase(string pSurpriseID)
                    {
                        cmd = CMD.set_surprise_purchase.ToString();
                        surprise_id = pSurpriseID;
                    }
                }


                /// <summary> 플러스 상점 - 상품조회: 미생산량 반환, 기생산량이  mature_count이상일때 리셋 </summary>
                public class InqueryPlusProduct : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> CS 인앱 : credit_shop, FS 인앱 : factory_shop  </summary>
                    public int store;

                    /// <summary>
                    /// Store number only, under get_plus_store_info. InqueryPlusProductList adds a
                    /// page.
                    /// </summary>
                    public InqueryPlusProduct(int pStore)
                    {
                        cmd = CMD.get_plus_store_info.ToString();
                        store = pStore;
                    }
                }

                /// <summary> 플러스 상점 - 상품 목록 조회 </summary>
                public class InqueryPlusProductList : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> CS 인앱 : credit_shop, FS 인앱 : factory_shop  </summary>
                    public int store;
                    /// <summary>   1부터 증가(pagesize=9), </summary>
                    public int page;

                    /// <summary>
                    /// Store and page are copied as given under get_plus_store_rewards.
                    /// </summary>
                    public InqueryPlusProductList(int pStore, int pPage)
                    {
                        cmd = CMD.get_plus_store_rewards.ToString();
                        store = pStore;
                        page = pPage;
                    }
                }

                /// <summary> 플러스 상점 - 상품 구매 </summary>
                public class PlusProductPurchase : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string plus_id;
                    public string prod_type;
                    public string prod_id;
                    public string buy_type;
                    public string buy_id;
                    public int prod_qty;
                    public int buy_qty;

                    /// <summary>
                    /// Seven values are copied unchanged. The argument order puts the product
                    /// quantity before the buy type, unlike the field order.
                    /// </summary>
                    public PlusProductPurchase(string pPlusID, string pProdType, string pProdID, int pProdQty, string pBuyType, string pBuyID, int pBuyQty)
                    {
                        cmd = CMD.set_plus_store_purchase.ToString();
                        plus_id = pPlusID;
                        prod_type = pProdType;
                        prod_id = pProdID;
                        prod_qty = pProdQty;
                        buy_type = pBuyType;
                        buy_id = pBuyID;
                        buy_qty = pBuyQty;
                    }
                }

                // 수정 : 일반 결제 상품(할인율이 적용된 상품은 사용하지 않음) 구매
                /// <summary> 프로모션 상품 구매 </summary>
                public class PromotionProductPurchase : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 구매한 아이템 ID credit_detail 테이블 참조, 원더보이 구매 등	 </summary>
                    public string store_prod_id;

                    /// <summary>  IAP 스토어 0: 없, 1:애플, 2:구글, 3:원스토어, 4:삼성, 5:네이버, 6:카카오, 7:로그아웃(페이스북 또는 MITO로그인시) </summary>
                    public int store;

                    public float price;
                    public string actEncryt;
                    public string acptNo;

                    /// <summary>
                    /// Uses set_iap_done like ResultSendGameServer but with a different set of
                    /// fields: price is included, while gift_to, orderNum and server_id are absent.
                    /// </summary>
                    public PromotionProductPurchase(int pStore, string pStoreProductID, float pPrice, string pActEncryt, string pAcptNo)
                    {
                        cmd = CMD.set_iap_done.ToString();
                        store = pStore;
                        store_prod_id = pStoreProductID;
                        price = pPrice;
                        actEncryt = pActEncryt;
                        acptNo = pAcptNo;
                    }
                }

                /// <summary> 성장패키지 조회 : 스토어에서 받은 prod_id를 요청  </summary>
                public class GrowthPackageStatus : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string prod_id;

                    /// <summary>
                    /// Product id only, under get_upgrowth_package_status.
                    /// </summary>
                    public GrowthPackageStatus(string pProductID)
                    {
                        cmd = CMD.get_upgrowth_package_status.ToString();
                        prod_id = pProductID;
                    }
                }


                /// <summary> 성장패키지 보상받기  </summary>
                public class GetGrowthPackageItem : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 패키지 종류 </summary>
                    public string prod_id;
                    /// <summary> 상품 단계 1, 2, 3 </summary>
                    public int obtain_lvl;

                    //보상 선택 박스
                    public List<NetData.SelectSbox> sbox;

                    /// <summary>
                    /// Product id, level and box list under set_upgrowth_package_obtain. The level
                    /// is copied unchecked, and the list is held by reference.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public GetGrowthPackageItem(string pProductId, int pLevel, List<NetData.SelectSbox> pSboxList)
                    {
                        cmd = CMD.set_upgrowth_package_obtain.ToString();
                        prod_id = pProductId;
                        obtain_lvl = pLevel;
                        sbox = pSboxList;
                    }
                }

                ///<summary> 결제 일반/VIP 이벤트 확인 </summary>
                public class GetPayEventDatas : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary>  IAP 스토어 0: 없, 1:애플, 2:구글, 3:원스토어, 4:삼성, 5:네이버, 6:카카오, 7:페이스북, 8:미투솔루션 </summary>
                    public int store;

                    /// <summary>
                    /// Store number only, under get_iap_acc_event.
                    /// </summary>
                    public GetPayEventDatas(int pStore)
                    {
                        cmd = CMD.get_iap_acc_event.ToString();
                        store = pStore;
                    }
                }

                ///<summary> VIP 상점 상품 구매 </summary>
                public class ReqPurchaseVipShop : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    ///<summary> UseType상품타입 jewel, gem 등 상수 참조 </summary>
                    public string prod_type;
                    ///<summary> 제품 아이디(JavaConstant 참조) </summary>
                    public string prod_id;
                    /// <summary> 제품 개수(1 고정) </summary>
                    public int prod_qty;
                    //선톡일 경우 지급 보상을 지정할 수 있다. 
                    public List<NetData.SelectSbox> sbox;

                    /// <summary> 할인권 타입 상수 UseType 상수값 참조!, rToken(루비할인권) or dToken(다이아할인권) </summary>
                    public string buy_type;
                    /// <summary> 할인권 아이디 제품 아이디(JavaConstant 참조) </summary>
                    public string buy_id;
                    /// <summary> 할인된 보석 개수 보통 1개 ex) sell_type이 jewel이면 1=파란천장보석 </summary>
                    public int buy_qty;

                    /// <summary>
                    /// Copies the product, the discount and the box list unchanged. prod_qty is not
                    /// forced to 1 here, so the caller supplies that value.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public ReqPurchaseVipShop(string pProd_type, string pProd_id, int pProd_qty, List<NetData.SelectSbox> pSboxList, string pBuy_type, string pBuy_id, int pBuy_qty)
                    {
                        cmd = CMD.set_vip_store_purchase.ToString();
                        prod_type = pProd_type;
                        prod_id = pProd_id;
                        prod_qty = pProd_qty;
                        sbox = pSboxList;
                        buy_type = pBuy_type;
                        buy_id = pBuy_id;
                        buy_qty = pBuy_qty;
                    }
                }

            }
            #endregion

            #region ReqStructConfig
            /// <summary>
            /// Container for settings, account removal, tutorial and coupon blocks.
            /// </summary>
            public class ReqStructConfig : NetMsg.NetMsgReq
            {
                public class Apply : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 너는 좌우명 Y: 정상, N: 거부 </summary>
                    public string whisp;
                    /// <summary> 쪽지 수신 Y: 정상, N: 거부 </summary>
                    public string note;
                    /// <summary> 게임방 초대 Y: 정상, N: 거부 </summary>
                    public string invite;
                    /// <summary> 공지사항 확인 Y: 정상, N: 거부 </summary>
                    public string notice;
                    /// <summary> 내마음의 밤 Y: 정상, N: 거부 </summary>
                    public string night;
                    /// <summary> 선물 수신 Y: 정상, N: 거부 </summary>
                    public string gift;
                    /// <summary> 에너지 푸시 수신 Y: 정상, N: 거부 </summary>
                    public string energy;
                    /// <summary> 프로필 수신 Y: 정상, N: 거부 </summary>
                    public string profile;

                    /// <summary>
                    /// The first three settings arrive as ready-made text and are stored as given,
                    /// so they keep whatever case the caller used. The last five are bools turned
                    /// into uppercase "Y" or "N".
                    /// </summary>
                    public Apply(string pWhisp, string pNote, string pInvite, bool pNotice, bool pNight, bool pGift, bool pEnergy, bool pProfile)
                    {
                        cmd = CMD.set_config.ToString();
                        whisp = pWhisp;
                        note = pNote;
                        invite = pInvite;
                        notice = pNotice ? "Y" : "N";
                        night = pNight ? "Y" : "N";
                        gift = pGift ? "Y" : "N";
                        energy = pEnergy ? "Y" : "N";
                        profile = pProfile ? "Y" : "N";
                    }
                }

                public class RevokeAccount : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 0 :melvirio.com, 1 :구글, 2:페이스북 </summary>
                    public string account_type;
                    /// <summary> 계정 아이디(유니password 계정) </summary>
                    public string account_id;

                    /// <summary>
                    /// account_type is text here, unlike the int account_type in Account, so the
                    /// caller formats the number.
                    /// </summary>
                    public RevokeAccount(string pAccountType, string pAccountID)
                    {
                        cmd = CMD.revoke_secede.ToString();
                        account_type = pAccountType;
                        account_id = pAccountID;
                    }
                }

                public class ApplyTuto : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> Y: 튜토리얼 종료, N: 새로 시작 </summary>
                    public string status;

                    /// <summary>
                    /// The status text is copied as given under set_tutorial_status.
                    /// </summary>
                    public ApplyTuto(string pStatus)
                    {
                        cmd = CMD.set_tutorial_status.ToString();
                        status = pStatus;
                    }
                }

                public class Cupon : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string couponNum;

                    /// <summary>
                    /// The coupon code is copied as given under set_use_coupon.
                    /// </summary>
                    public Cupon(string pCouponNum)
                    {
                        cmd = CMD.set_use_coupon.ToString();
                        couponNum = pCouponNum;
                    }
                }
            }
            #endregion

            #region ReqStructDancingHall
            /// <summary>
            /// Container for signboard posting and reporting.
            /// </summary>
            public class ReqStructDancingHall : NetMsgReq
            {
                public class RegisterBoard : NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 보내는 쪽지 </summary>
                    public string message;
                    /// <summary> 함께찍은 사진 1차서버 URL </summary>
                    public string photo;
                    /// <summary> 예쁜글 색상, 1,2,3,4 -&gt; 블루,그린,레드,골드 </summary>
                    public int color;

                    /// <summary>
                    /// message and color are copied as given. A null texture leaves photo null;
                    /// otherwise the texture is JPEG-encoded with EncodeToJPG and the bytes are
                    /// turned into base64 text.
                    /// </summary>
                    public RegisterBoard(string pMessage, int pColor, UnityEngine.Texture2D pPhoto)
                    {
                        cmd = CMD.set_signboard.ToString();
                        message = pMessage;
                        color = pColor;
                        photo = pPhoto != null ? System.Convert.ToBase64String(pPhoto.EncodeToJPG()) : null;
                    }
                }
                public class ReportBoard : NetMsgReq.NetMsgCmdBlock
                {
                    public long sb_seq;
                    public int reason;

                    /// <summary>
                    /// Board sequence and reason number, both copied unchecked.
                    /// </summary>
                    public ReportBoard(long pSbSeq, int pReason)
                    {
                        cmd = CMD.set_signboard_report.ToString();
                        sb_seq = pSbSeq;
                        reason = pReason;
                    }
                }
            }
            #endregion

            #region ReqStructFAM
            /// <summary>
            /// Container for family blocks covering creation, membership, roles, store, battle,
            /// board and donation.
            /// </summary>
            public class ReqStructFAM : NetMsg.NetMsgReq
            {
                /// <summary> e_fam_create_fee. </summary>
                public class Create : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 3자이상 16자이하로 , 영어 숫자 특수문자(-!) 만 허용-하이픈은 하이픈끼리, 느낌표는 느낌표끼리 단 두번가능 </summary>
                    public string fam_nm;
                    /// <summary> 가입 여부, n:바로 가입 가능, y:승인 필요 </summary>
                    public string confirm;
                    /// <summary> 마스터가 선택한 카테고리 설정 값 </summary>
                    public int[] ctg;

                    /// <summary>
                    /// Name, join rule and category array are copied unchecked, so the name rules
                    /// in the field comment are not applied here.
                    /// </summary>
                    public Create(string pFamName, string pConfirm, int[] pCtg)
                    {
                        cmd = CMD.set_fam_establish.ToString();
                        fam_nm = pFamName;
                        confirm = pConfirm;
                        ctg = pCtg;
                    }
                }

                public class Recommand : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 패밀리 검색 명 미입력시 조건 만으로 추천 </summary>
                    public string fam_nm;
                    /// <summary> 패밀리 카테고리 10,20,30,40,50 </summary>
                    public int[] ctg;

                    /// <summary>
                    /// The name text and category array are copied as given, and a null or empty
                    /// name is stored as it is.
                    /// </summary>
                    public Recommand(string pFamName, int[] pCtg)
                    {
                        cmd = CMD.get_fam_recommand.ToString();
                        fam_nm = pFamName;
                        ctg = pCtg;
                    }
                }

                public class ReqFamCommand : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 가입/탈퇴는 자기seq는 body에 넣지 않습니다. 재가입 대기 기간 동안은 fam이 정상 있음 </summary>
                    public int fam_seq;

                    /// <summary>
                    /// Takes its command from the caller, so one block shape serves several family
                    /// commands that need only a family sequence.
                    /// </summary>
                    public ReqFamCommand(CMD pCmd, int pFamSeq)
                    {
                        cmd = pCmd.ToString();
                        fam_seq = pFamSeq;
                    }
                }

                public class ReqSetManager : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 매니저 지정/해임할 user_seq, 가입/탈퇴는 자기seq는 body에 넣지 않습니다. </summary>
                    public long manager;
                    /// <summary> y:해임, n:지정 </summary>
                    public string revoke;
                    /// <summary> 0:마스터, 1:운영보조, 2:운영자, 3:공격대, 4:방어대 </summary>
                    public int type;

                    /// <summary>
                    /// revoke becomes lowercase "y" when pRevoke is true and "n" otherwise. The
                    /// role number is copied unchecked.
                    /// </summary>
                    public ReqSetManager(long pManager, bool pRevoke, int pType)
                    {
                        cmd = CMD.set_fam_manager.ToString();
                        manager = pManager;
                        revoke = pRevoke ? "y" : "n";
                        type = pType;
                    }
                }

                public class ReqSetMaster : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 마스터 위임할 user_seq, 로그인 유저가 마스터여야 함. </summary>
                    public long new_master;

                    /// <summary>
                    /// Only the new master's sequence goes out, under set_fam_master.
                    /// </summary>
                    public ReqSetMaster(long pNewMaster)
                    {
                        cmd = CMD.set_fam_master.ToString();
                        new_master = pNewMaster;
                    }
                }

                public class ReqManage : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 가입/탈퇴는 자기seq는 body에 넣지 않습니다. </summary>
                    public long[] user_seqs;

                    /// <summary>
                    /// A caller-chosen command with a user sequence array held by reference.
                    /// </summary>
                    public ReqManage(CMD pCmd, long[] pUserSeqs)
                    {
                        cmd = pCmd.ToString();
                        user_seqs = pUserSeqs;
                    }
                }

                public class ReqSetCtg : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 마스터가 선택한 카테고리 설정 값 </summary>
                    public int[] ctg;

                    /// <summary>
                    /// The category array is stored by reference under set_fam_ctg.
                    /// </summary>
                    public ReqSetCtg(int[] pCtg)
                    {
                        cmd = CMD.set_fam_ctg.ToString();
                        ctg = pCtg;
                    }
                }

                public class ReqSetPassType : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> n:바로 가입 가능, y:승인 필요 </summary>
                    public string confirm;

                    /// <summary>
                    /// pNeedConfirm true gives "y" and false gives "n", the same mapping that the
                    /// negated test spells in reverse.
                    /// </summary>
                    public ReqSetPassType(bool pNeedConfirm)
                    {
                        cmd = CMD.set_fam_confirm_type.ToString();
                        confirm = (!pNeedConfirm) ? "n" : "y";
                    }
                }

                public class ReqSetNotice : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string notice;

                    /// <summary>
                    /// The notice text is copied as given under set_fam_notice.
                    /// </summary>
                    public ReqSetNotice(string pNotice)
                    {
                        cmd = CMD.set_fam_notice.ToString();
                        notice = pNotice;
                    }
                }

                public class ReqInqueryStatus : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public int day;

                    /// <summary>
                    /// A caller-chosen command with a day number, copied unchecked.
                    /// </summary>
                    public ReqInqueryStatus(CMD pCmd, int pDay)
                    {
                        cmd = pCmd.ToString();
                        day = pDay;
                    }
                }

                public class ReqPurchaseFamStore : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    //0:? ,1:?, 2: 스타 선물
                    public string stock_type;
                    public string stock_id;
                    public int amount;
                    //선톡일 경우 지급 보상을 지정할 수 있다. 
                    public List<NetData.SelectSbox> sbox;

                    /// <summary>
                    /// Type, id, amount and box list are copied as given, with the box list held by
                    /// reference.
                    /// </summary>
                    public ReqPurchaseFamStore(string pType, string pID, int pAmount, List<NetData.SelectSbox> pSboxList)
                    {
                        cmd = CMD.set_fam_store_purchase.ToString();
                        stock_type = pType;
                        stock_id = pID;
                        amount = pAmount;
                        sbox = pSboxList;
                    }
                }

                public class ReqSupply : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string type;

                    /// <summary>
                    /// ReqSupply and ReqInQuerySupply share one type field and differ only in
                    /// command: set_fam_supply here, get_fam_supply there.
                    /// </summary>
                    public ReqSupply(string pType)
                    {
                        cmd = CMD.set_fam_supply.ToString();
                        type = pType;
                    }
                }

                public class ReqInQuerySupply : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string type;

                    /// <summary>
                    /// Same field as ReqSupply, under get_fam_supply.
                    /// </summary>
                    public ReqInQuerySupply(string pType)
                    {
                        cmd = CMD.get_fam_supply.ToString();
                        type = pType;
                    }
                }

                public class ReqInQueryReady : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public int camp;
                    /// <summary> fam2fam 에서는 y 에서는 editor, ios, aos 등은 n로 </summary>
                    public string played;

                    /// <summary>
                    /// Camp number and played text are copied as given under set_fam_battle_ready.
                    /// </summary>
                    public ReqInQueryReady(int pCamp, string pPlayed)
                    {
                        cmd = CMD.set_fam_battle_ready.ToString();
                        camp = pCamp;
                        played = pPlayed;
                    }
                }

                public class ReqBattleFinish : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public int fbattle_seq;
                    /// <summary> 1: 공격 2:방어 </summary>
                    public int camp;
                    /// <summary> 몬스터의 수 1이상 </summary>
                    public int xnpc;
                    /// <summary> 득점수 단위는 셀수 있는 최소 단위</summary>
                    public int score;

                    /// <summary>
                    /// All four numbers are copied unchecked under set_fam_battle_done.
                    /// </summary>
                    public ReqBattleFinish(int pFBattleSeq, int pCamp, int pXNpc, int pScore)
                    {
                        cmd = CMD.set_fam_battle_done.ToString();
                        fbattle_seq = pFBattleSeq;
                        camp = pCamp;
                        xnpc = pXNpc;
                        score = pScore;
                    }
                }

                public class ReqUpdateMark : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 변경할 마크 m1~m3 </summary>
                    public string mark;

                    /// <summary>
                    /// The mark text is copied as given, and values outside the listed marks are
                    /// not rejected here.
                    /// </summary>
                    public ReqUpdateMark(string pMark)
                    {
                        cmd = CMD.set_fam_mark.ToString();
                        mark = pMark;
                    }
                }

                public class ReqUpdateName : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string newFamName;

                    /// <summary>
                    /// The new family name is copied as given under set_fam_name_modify.
                    /// </summary>
                    public ReqUpdateName(string pNewFamName)
                    {
                        cmd = CMD.set_fam_name_modify.ToString();
                        newFamName = pNewFamName;
                    }
                }

                public class ReqFamPost : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public int last_seq;

                    /// <summary>
                    /// last_seq is copied as given under get_fam_board.
                    /// </summary>
                    public ReqFamPost(int pLastSeq)
                    {
                        cmd = CMD.get_fam_board.ToString();
                        last_seq = pLastSeq;
                    }
                }


                /// <summary> 게시판 공지사항 등록 수정 </summary>
                public class ReqUpdateBoardNotice : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 슬롯, 1~5 기존 내용을 수정하려면 변경할 슬롯번호를, 새로 등록이면 공지사항 갯수+1 </summary>
                    public int slot;
                    /// <summary> 하고자 하는 말 1000바이트 5 </summary>
                    public string notice;

                    /// <summary>
                    /// Slot and text are copied unchecked, so the slot rule in the field comment is
                    /// left to the caller.
                    /// </summary>
                    public ReqUpdateBoardNotice(int pSlot, string pNotice)
                    {
                        cmd = CMD.set_fam_notice_board.ToString();
                        slot = pSlot;
                        notice = pNotice;
                    }
                }
                /// <summary> 게시판 글 더하기 </summary>
                public class ReqUpdateBoardPost : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 글 내용, 1000바이트 </summary>
                    public string content;

                    /// <summary>
                    /// The post text is copied as given, and its length is not checked here.
                    /// </summary>
                    public ReqUpdateBoardPost(string pContent)
                    {
                        cmd = CMD.set_fam_post_reg.ToString();
                        content = pContent;
                    }
                }
                /// <summary> 게시판 글 지우기 </summary>
                public class ReqDeleteBoardPost : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 지우고자 하는 글 seq </summary>
                    public int post_seq;

                    /// <summary>
                    /// Post sequence only, under set_fam_post_del.
                    /// </summary>
                    public ReqDeleteBoardPost(int pPostSeq)
                    {
                        cmd = CMD.set_fam_post_del.ToString();
                        post_seq = pPostSeq;
                    }
                }

                //기부스타수
                public class ReqSetDonate : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public int donation_fc;

                    /// <summary>
                    /// The donation amount is copied unchecked under set_fam_donate.
                    /// </summary>
                    public ReqSetDonate(int pDonationFC)
                    {
                        cmd = CMD.set_fam_donate.ToString();
                        donation_fc = pDonationFC;
                    }
                }

                public class ReqInQueryDonateRanker : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    //해당페이지
                    public int page;

                    /// <summary>
                    /// Page only, under get_fam_donate.
                    /// </summary>
                    public ReqInQueryDonateRanker(int pPage)
                    {
                        cmd = CMD.get_fam_donate.ToString();
                        page = pPage;
                    }
                }


                public class ReqPurchaseFamEventStore : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    //0:? ,1:?, 2: 스타 선물
                    public string stock_id;
                    public string monetary;
                    public int price;

                    /// <summary>
                    /// Stock id, currency text and price are copied as given under
                    /// set_fam_event_store_purchase.
                    /// </summary>
                    public ReqPurchaseFamEventStore(string pStockID, string pMonetary, int pPrice)
                    {
                        cmd = CMD.set_fam_event_store_purchase.ToString();
                        stock_id = pStockID;
                        monetary = pMonetary;
                        price = pPrice;
                    }
                }

                /// <summary> 패밀리 버프 업그레이드 </summary>
                public class ReqUpgradeFamBuff : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 군비(e_fam_buff_weapon), 대응 훈련(e_fam_buff_manner), 지도층 관리(e_fam_buff_management), 엔진 개발(e_fam_buff_engine), 우주전함 도입(e_fam_buff_ship) </summary>
                    public string buff;

                    /// <summary>
                    /// The buff id text is copied as given under set_fam_buff_up.
                    /// </summary>
                    public ReqUpgradeFamBuff(string pBuff)
                    {
                        cmd = CMD.set_fam_buff_up.ToString();
                        buff = pBuff;
                    }
                }
            }
            #endregion

            #region ReqStructItem
            /// <summary>
            /// Container for item list, purchase, reset and ticket blocks.
            /// </summary>
            public class ReqStructItem : NetMsg.NetMsgReq
            {
                /// <summary> 언리얼에서 호출, 보유 여부 확인 : use </summary>
                public class LIST : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 조회하고자 하는 프로덕트 id로 콤마로 구분된 값 -> 조회 혹은 파싱을 하도록 필요한경우 스크립트 수정해둠(Function.item_mgmt.php) </summary>
                    public List<string> items;

                    /// <summary> 0:팝스타 정원,1:에너지 응원, 2:스킨, 3:캡슐, 4:사일런스볼, 5:배틀파티 리셋 6: 생산라인 상자 </summary>
                    public int item_type;

                    /// <summary>
                    /// Item ids as a list held by reference, plus the item type number, under
                    /// get_item_product_list.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public LIST(int pItemType, List<string> pItems)
                    {
                        cmd = CMD.get_item_product_list.ToString();
                        items = pItems;
                        item_type = pItemType;
                    }
                }

                public class BUY : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 대상 친구 시퀀스 </summary>
                    public long friend_seq;
                    /// <summary> rating 결제 금액, 0인 경우 무료 </summary>
                    public int price_r;
                    /// <summary>  , 0인 경우 무료, e포인트 결제(레어 스킨) </summary>
                    public int price_d;
                    /// <summary> 0:팝스타 정원,1:에너지 응원, 2:스킨, 3:캡슐, 4:사일런스볼, 5:무제, 6: 생산라인 상자  </summary>
                    public int item_type;
                    /// <summary> 아이템의 기간 (지급되지 않음)  m: 월간, w: 주간, d: 일일 </summary>
                    public string period;
                    /// <summary> 아이템 메타 테이블 생성 방식으로 아이디 정함, 배틀파티 리셋: x2</summary>
                    public string item_id;

                    /// <summary>
                    /// Six values are copied as given. The argument order starts with the item id
                    /// and ends with the friend sequence, the reverse of the field order.
                    /// </summary>
                    public BUY(string pItemID, string pPeriod, int pItemType, int pPriceR, int pPriceD, long pFriendSeq)
                    {
                        cmd = CMD.set_item_purchase.ToString();
                        item_id = pItemID;
                        period = pPeriod;
                        item_type = pItemType;
                        price_r = pPriceR;
                        price_d = pPriceD;
                        friend_seq = pFriendSeq;
                    }
                }


                /// <summary>배틀파티의 리셋 - 추가 테스트는 진행하지 않았음.</summary>
                public class ReqBattlePartyReset : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public List<string> items;

                    ///<summary> rating 결제 금액, 0인 경우 무료 </summary>
                    public int price_r;

                    /// <summary>
                    /// The reset list is held by reference, with a price, under
                    /// set_item_battleparty_reset.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public ReqBattlePartyReset(List<string> pResetList, int pResetPrice)
                    {
                        cmd = CMD.set_item_battleparty_reset.ToString();
                        items = pResetList;
                        price_r = pResetPrice;
                    }
                }

                //멜로디카드에 에너지를 사용
                public class PurchaseTicket : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 구매하고자 하는 아이템 ID, parameter가 없으면 오류 </summary>
                    public string prod_id;
                    /// <summary> 구매한 수량을 서버로 돌려줌  </summary>
                    public int qty;

                    /// <summary>
                    /// Product id and quantity are copied unchecked under set_ticket_purchase.
                    /// </summary>
                    public PurchaseTicket(string pProductID, int pQty)
                    {
                        cmd = CMD.set_ticket_purchase.ToString();
                        prod_id = pProductID;
                        qty = pQty;
                    }
                }
            }
            #endregion

            #region ReqStructScoreBattle
            /// <summary>
            /// Container for score battle info, ranking, play, charge and reward blocks.
            /// </summary>
            public class ReqStructScoreBattle : NetMsg.NetMsgReq
            {
                public class ReqScoreInfo : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string mode;

                    /// <summary>
                    /// Mode text only, under get_score_info.
                    /// </summary>
                    public ReqScoreInfo(string pMode)
                    {
                        cmd = CMD.get_score_info.ToString();
                        mode = pMode;
                    }
                }

                public class ReqTopRankers : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string mode;
                    public string flag;
                    public int page;

                    /// <summary>
                    /// page is the middle argument but the last field set. All three values are
                    /// copied as given.
                    /// </summary>
                    public ReqTopRankers(string pMode, int pPage, string pFlag)
                    {
                        cmd = CMD.get_score_list.ToString();
                        mode = pMode;
                        page = pPage;
                        flag = pFlag;
                    }
                }

                public class ReqScoreBattleReady : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string played;
                    public string gem;
                    public string grade_yn;

                    /// <summary>
                    /// Three text values are copied as given. grade_yn is taken as text, not built
                    /// from a bool.
                    /// </summary>
                    public ReqScoreBattleReady(string pPlayed, string pGem, string pGradeYN)
                    {
                        cmd = CMD.set_score_ready.ToString();
                        played = pPlayed;
                        gem = pGem;
                        grade_yn = pGradeYN;
                    }
                }

                public class ReqScoreBattleDone : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public int score;
                    public string played;
                    public string hero_yn;
                    /// <summary>
                    /// A long here, while the story-mode blocks hold their play sequence as an int.
                    /// </summary>
                    public long play_seq;

                    /// <summary>
                    /// Sequence, played text, score and hero flag text are copied as given under
                    /// set_score_done.
                    /// </summary>
                    public ReqScoreBattleDone(long pPlaySeq, string pPlayed, int pScore, string pHeroYN)
                    {
                        cmd = CMD.set_score_done.ToString();
                        play_seq = pPlaySeq;
                        played = pPlayed;
                        score = pScore;
                        hero_yn = pHeroYN;
                    }
                }

                public class ReqScoreBattleCharge : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public int charge_cnt;

                    /// <summary>
                    /// The charge count is copied unchecked under set_score_charge.
                    /// </summary>
                    public ReqScoreBattleCharge(int pChargeCnt)
                    {
                        cmd = CMD.set_score_charge.ToString();
                        charge_cnt = pChargeCnt;
                    }
                }

                public class ReqScoreBattleRewardInfo : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string mode;

                    /// <summary>
                    /// Mode only, under get_score_week_reward.
                    /// </summary>
                    public ReqScoreBattleRewardInfo(string pMode)
                    {
                        cmd = CMD.get_score_week_reward.ToString();
                        mode = pMode;
                    }
                }

                public class ReqScoreBattleReward : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string mode;
                    public int reward_no;
                    public List<NetData.SelectSbox> sbox;

                    /// <summary>
                    /// Mode, reward number and a box list held by reference, under
                    /// set_score_week_reward.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public ReqScoreBattleReward(string pMode, int pRewardNo, List<NetData.SelectSbox> pSboxList)
                    {
                        cmd = CMD.set_score_week_reward.ToString();
                        mode = pMode;
                        reward_no = pRewardNo;
                        sbox = pSboxList;
                    }
                }
            }
            #endregion

            #region ReqStructLocalize
            public class ReqLocalizePlanS : NetMsg.NetMsgReq
            {
                public class VOTE : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 현재 진행중인 빙고게임 후보의 seq </summary>
                    public int member_seq;

                    /// <summary>
                    /// Candidate sequence only, under set_plans_vote.
                    /// </summary>
                    public VOTE(int pMemberSeq)
                    {
                        cmd = CMD.set_plans_vote.ToString();
                        member_seq = pMemberSeq;
                    }
                }
            }
            #endregion

            #region ReqStructFashion
            /// <summary>
            /// Container for fashion ranking, entry, vote and reward blocks.
            /// </summary>
            public class ReqStructFashion : NetMsg.NetMsgReq
            {
                //플래쉬몹 랭킹 가져오기
                public class InqueryFashionRanker : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 검색 조건 페이지   </summary>
                    public int page;
                    /// <summary> fashionmob, fashionknight 조회 종류  </summary>
                    public string flag;

                    /// <summary>
                    /// Page and flag text are copied as given under get_fashion_list.
                    /// </summary>
                    public InqueryFashionRanker(int pPage, string pFlag)
                    {
                        cmd = CMD.get_fashion_list.ToString();
                        page = pPage;
                        flag = pFlag;
                    }
                }

                /// <summary> 플래시몹 참여 </summary>
                public class ReqFashionEnter : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    ///<summary> 현재 착용중인 모두의 코스튬 </summary>
                    public string[] costume_ids;

                    /// <summary>
                    /// The costume id array is held by reference under set_fashion_enter.
                    /// </summary>
                    public ReqFashionEnter(string[] pCostumeIDs)
                    {
                        cmd = CMD.set_fashion_enter.ToString();
                        costume_ids = pCostumeIDs;
                    }
                }

                /// <summary> 유저 투표 </summary>
                public class ReqVoteUser : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    //해당 유저 고유번호
                    public long to_user;
                    public long no_user;

                    /// <summary>
                    /// Two user sequences, both longs, copied as given under set_fashion_vote.
                    /// </summary>
                    public ReqVoteUser(long pToUser, long pNoUser)
                    {
                        cmd = CMD.set_fashion_vote.ToString();
                        to_user = pToUser;
                        no_user = pNoUser;
                    }
                }


                public class InqueryFashionistas : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 연속으로 몇번연속 달성했는지 before 1주일전, 2주일전 </summary>
                    public int week;

                    /// <summary>
                    /// The week number is copied unchecked under get_fashion_best_costume.
                    /// </summary>
                    public InqueryFashionistas(int pWeek)
                    {
                        cmd = CMD.get_fashion_best_costume.ToString();
                        week = pWeek;
                    }
                }

                /// <summary> 플래시몹 참여자정보 조회 </summary>
                public class InqueryJoinedFashion : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 참여한 정보를 확인할 user seq </summary>
                    public long to_user_seq;

                    /// <summary>
                    /// Target user sequence only, under get_fashion_dress.
                    /// </summary>
                    public InqueryJoinedFashion(long pToUserSeq)
                    {
                        cmd = CMD.get_fashion_dress.ToString();
                        to_user_seq = pToUserSeq;
                    }
                }

                public class ReqGetFashionReward : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary>보상번호  1, 2, 3 중에 하나</summary>
                    public int reward_num;

                    /// <summary>
                    /// The reward number is copied without limiting it to the listed values.
                    /// </summary>
                    public ReqGetFashionReward(int pRewardNum)
                    {
                        cmd = CMD.set_fashion_reward.ToString();
                        reward_num = pRewardNum;
                    }
                }
            }
            #endregion

            #region ReqStructGarden

            /// <summary>
            /// Container for garden and couple-garden blocks. Coordinates travel as separate x and
            /// y ints.
            /// </summary>
            public class ReqStructGarden : NetMsg.NetMsgReq
            {
                public class InqueryGardenStatus : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public long to_user_seq;
                    public int loc_x;
                    public int loc_y;

                    /// <summary>
                    /// Both coordinates default to -1, so new InqueryGardenStatus(seq) sends loc_x
                    /// and loc_y as -1, while passed coordinates are sent as given.
                    /// </summary>
                    public InqueryGardenStatus(long pToUserSeq, int pX = -1, int pY = -1)
                    {
                        cmd = CMD.get_garden_product_list.ToString();
                        to_user_seq = pToUserSeq;
                        loc_x = pX;
                        loc_y = pY;
                    }
                }

                public class InqueryGardenFriends : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    //mentor
                    public string flag;

                    /// <summary>
                    /// Flag text is copied as given under get_garden_friend_list.
                    /// </summary>
                    public InqueryGardenFriends(string pFlag)
                    {
                        cmd = CMD.get_garden_friend_list.ToString();
                        flag = pFlag;
                    }
                }

                /// <summary> 악세사리 구매 </summary>
                public class ReqBuyAccessory : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> rating 결제 금액 </summary>
                    public int price_r;
                    /// <summary> e포인트 금액 </summary>
                    public int price_d;
                    /// <summary> 구매한 아이템을 배치하고자 하는 지점 x</summary>
                    public int loc_x;
                    /// <summary> 구매한 아이템을 배치하고자 하는 지점 y</summary>
                    public int loc_y;
                    /// <summary> 1: 9칸을 차지, 2: 25칸을 차지 총 배치 가능수는 5*5 = 25칸 최대 1: 25개, 2: 십 단 7: 35 십오단 15  삼십단 30 n은 배치 실패(프리특산품) </summary>
                    public int width;
                    /// <summary> 1: 9칸을 차지, 2: 25칸을 차지 총 배치 가능수는 5*5 = 25칸 최대 1: 25개, 2: 십 단 7: 35 십오단 15  삼십단 30 n은 배치 실패(프리특산품) </summary>
                    public int height;
                    /// <summary> 현재 요청한 악세사리 아이템 ID </summary>
                    public string acc_id;

                    /// <summary>
                    /// Seven values are copied unchecked. The footprint goes out as a separate
                    /// width and height rather than being derived from the item id.
                    /// </summary>
                    public ReqBuyAccessory(string pAccID, int pPriceR, int pPriceD, int pX, int pY, int pWidth, int pHeight)
                    {
                        cmd = CMD.set_garden_put_acc.ToString();
                        acc_id = pAccID;
                        price_r = pPriceR;
                        price_d = pPriceD;
                        loc_x = pX;
                        loc_y = pY;
                        width = pWidth;
                        height = pHeight;
                    }
                }

                /// <summary> 수확하기 -> 단품 수확 </summary>
                public class ReqGardenHarvest : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 수확할 품목 seq </summary>
                    public int product_seq;

                    /// <summary>
                    /// A single product sequence under set_garden_harvest. ReqGardenHarvestFunc
                    /// below sends the same field under set_garden_acc_ex_reward.
                    /// </summary>
                    public ReqGardenHarvest(int pProductSeq)
                    {
                        cmd = CMD.set_garden_harvest.ToString();
                        product_seq = pProductSeq;
                    }
                }

                /// <summary> 수확하기 -> 3단 수확 </summary>
                public class ReqGardenHarvestFunc : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 수확할 품목 seq </summary>
                    public int product_seq;

                    /// <summary>
                    /// Same field as ReqGardenHarvest, with a different command.
                    /// </summary>
                    public ReqGardenHarvestFunc(int pProductSeq)
                    {
                        cmd = CMD.set_garden_acc_ex_reward.ToString();
                        product_seq = pProductSeq;
                    }
                }

                /// <summary> 일손돕기! </summary>
                public class ReqGardenHelp : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 도와주는 친구 시퀀스 </summary>
                    public long friend_seq;
                    /// <summary> 수확할 품목 seq </summary>
                    public int product_seq;


                    /// <summary>
                    /// Friend sequence and product sequence are copied as given under
                    /// set_garden_help.
                    /// </summary>
                    public ReqGardenHelp(long pFriendSeq, int pProductSeq)
                    {
                        cmd = CMD.set_garden_help.ToString();
                        friend_seq = pFriendSeq;
                        product_seq = pProductSeq;
                    }
                }

                /// <summary> 꽃 판매하기 </summary>
                public class ReqSellFlower : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 꽃 악세서리 식별번호, 핀아이디 </summary>
                    public string acc_id;
                    /// <summary> 판매할 수량 </summary>
                    public int amount;

                    /// <summary>
                    /// Accessory id and amount are copied unchecked under set_garden_acc_sell.
                    /// </summary>
                    public ReqSellFlower(string pAccID, int pAmount)
                    {
                        cmd = CMD.set_garden_acc_sell.ToString();
                        acc_id = pAccID;
                        amount = pAmount;
                    }
                }

                /// <summary> 품목에 비료주기( 단품 일반 비료주기) </summary>
                public class ReqSetFertilizer : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    //1:일반 비료, 2:e포인트 비료 
                    public int fertilizer;

                    /// <summary> 보상의 정원 아이템 seq, array </summary>
                    public int[] product_seqs;

                    /// <summary>
                    /// Takes the sequence array first and the fertilizer kind second, the reverse
                    /// of ReqCoupleSetFertilizer's arguments. The array is held by reference.
                    /// </summary>
                    public ReqSetFertilizer(int[] pProductSeqs, int pFertilizer)
                    {
                        cmd = CMD.set_garden_put_fertilizer.ToString();
                        product_seqs = pProductSeqs;
                        fertilizer = pFertilizer;
                    }
                }

                /// <summary> 식재 이동 보석함으로 이동 또는 판매하기</summary>
                public class ReqRemoveItem : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 보상의 정원 아이템 seq, </summary>
                    public int product_seq;

                    /// <summary>
                    /// Product sequence only, under set_garden_product_remove.
                    /// </summary>
                    public ReqRemoveItem(int pProductSeq)
                    {
                        cmd = CMD.set_garden_product_remove.ToString();
                        product_seq = pProductSeq;
                    }
                }

                /// <summary> 정원 개간 </summary>
                public class ReqGardenOpen : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 개간할 지점 x</summary>
                    public int loc_x;
                    /// <summary> 개간할 지점 y</summary>
                    public int loc_y;

                    /// <summary>
                    /// Coordinates are copied as given, without a range check.
                    /// </summary>
                    public ReqGardenOpen(int pX, int pY)
                    {
                        cmd = CMD.set_garden_open_garden.ToString();
                        loc_x = pX;
                        loc_y = pY;
                    }
                }

                /// <summary> 품목에 양분주기 ( 다중 일반 비료주기) </summary>
                public class ReqSetNutrient : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 영양제 어떤걸 사용했는지  1, 2, 3 번이 유료 영양제(NFT) </summary>
                    public int tonic;
                    /// <summary> rating 결제 금액 </summary>
                    public int price_r;
                    /// <summary> e포인트 금액 </summary>
                    public int price_d;
                    /// <summary> 보상의 정원 아이템 seq, </summary>
                    public int[] product_seqs;

                    /// <summary>
                    /// A sequence array held by reference, plus the nutrient kind and two prices,
                    /// all copied unchecked.
                    /// </summary>
                    public ReqSetNutrient(int[] pProductSeqs, int pTonic, int pPriceR, int pPriceD)
                    {
                        cmd = CMD.set_garden_put_tonic.ToString();
                        product_seqs = pProductSeqs;
                        tonic = pTonic;
                        price_r = pPriceR;
                        price_d = pPriceD;
                    }
                }

                /// <summary> 식재 위치 변경 or 악세서리 위치 변경 </summary>
                public class ReqItemChangePosition : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 보상의 정원 아이템 seq </summary>
                    public int product_seq;
                    /// <summary> x 식재할 좌표, 1부터 </summary>
                    public int loc_x;
                    /// <summary> y 식재할 좌표, 1부터	 </summary>
                    public int loc_y;
                    //pin id(딸기, 사과... ) or accssory id(꽃, 꽃장식 ...)
                    public string acc_id;

                    /// <summary>
                    /// The argument order is sequence, accessory id, x, y, and all four are copied
                    /// as given.
                    /// </summary>
                    public ReqItemChangePosition(int pProductSeq, string pAccID, int pX, int pY)
                    {
                        cmd = CMD.set_garden_change_location.ToString();
                        product_seq = pProductSeq;
                        acc_id = pAccID;
                        loc_x = pX;
                        loc_y = pY;
                    }
                }

                /// <summary> 악세사리보관함으로  </summary>
                public class ReqAccToBox : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 보상의 정원 아이템 seq </summary>
                    public int product_seq;

                    /// <summary>
                    /// Product sequence only, under set_garden_acc_to_box.
                    /// </summary>
                    public ReqAccToBox(int pProductSeq)
                    {
                        cmd = CMD.set_garden_acc_to_box.ToString();
                        product_seq = pProductSeq;
                    }
                }

                /// <summary> 악세사리 식재([꽃] 배치해주세요) </summary>
                public class ReqAccToTile : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    ///<summary> Accessoryid</summary>
                    public string acc_id;
                    /// <summary> x 식재할 좌표, 1부터 </summary>
                    public int loc_x;
                    /// <summary> y 식재할 좌표, 1부터 </summary>
                    public int loc_y;

                    /// <summary>
                    /// Accessory id and coordinates are copied as given under
                    /// set_garden_acc_to_tile.
                    /// </summary>
                    public ReqAccToTile(string pAccID, int pX, int pY)
                    {
                        cmd = CMD.set_garden_acc_to_tile.ToString();
                        acc_id = pAccID;
                        loc_x = pX;
                        loc_y = pY;
                    }
                }

                /// <summary> 커플정원 조회하기 </summary>
                public class InqueryCoupleGardenStatus : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public int loc_x;
                    public int loc_y;

                    /// <summary>
                    /// Unlike InqueryGardenStatus, both coordinates are required here and no user
                    /// sequence goes out.
                    /// </summary>
                    public InqueryCoupleGardenStatus(int pX, int pY)
                    {
                        cmd = CMD.get_garden_couple_product_list.ToString();
                        loc_x = pX;
                        loc_y = pY;
                    }
                }

                /// <summary> 품목에 비료주기( 단품 일반 비료주기) </summary>
                public class ReqCoupleSetFertilizer : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    //1:일반 비료, 
                    public int fertilizer;

                    /// <summary> 보상의 정원 아이템 seq, array </summary>
                    public int[] product_seqs;

                    /// <summary>
                    /// Takes the fertilizer kind first and the sequence array second, the opposite
                    /// order to ReqSetFertilizer.
                    /// </summary>
                    public ReqCoupleSetFertilizer(int pFertilizer, int[] pProductSeqs)
                    {
                        cmd = CMD.set_garden_couple_put_fertilizer.ToString();
                        fertilizer = pFertilizer;
                        product_seqs = pProductSeqs;
                    }
                }

                /// <summary> 쿠폰 단품 일손돕기! (커플)</summary>
                public class ReqGardenHelped : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public int product_seq;

                    /// <summary>
                    /// Product sequence only, under set_garden_use_help.
                    /// </summary>
                    public ReqGardenHelped(int pProductSeq)
                    {
                        cmd = CMD.set_garden_use_help.ToString();
                        product_seq = pProductSeq;
                    }
                }
            }
            #endregion

            #region ReqStructDeco
            /// <summary>
            /// Container for costume exchange and decoration blocks.
            /// </summary>
            public class ReqStructDeco : NetMsg.NetMsgReq
            {
                /// <summary> 코스튬 한개 교환 </summary>
                public class InquerySetDecoChange : NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> hair, head, tops, clothes </summary>
                    public UIHelper.PartsCostume parts;
                    ///<summary>  현재 세팅된 코스튬 </summary>
                    public string deco_id;
                    ///<summary> 현재 보유한 코스튬 </summary>
                    public string owns_deco_id;
                    ///<summary> 가격 할인권 </summary>
                    public int coupon_seq;
                    /// <summary> rating 결제 금액 </summary>
                    public int price_r;
                    /// <summary> e포인트 금액 </summary>
                    public int price_d;


                    /// <summary>
                    /// pParam must not be null, since parts and deco_id are read from it. parts is
                    /// kept as an enum value rather than turned into its name.
                    /// </summary>
                    public InquerySetDecoChange(DecoShopParam pParam, string pOwnsDecoId, int pCouponSeq, int pPriceR, int pPriceD)
                    {
                        cmd = CMD.set_deco_change.ToString();
                        parts = pParam.parts;
                        deco_id = pParam.deco_id;
                        owns_deco_id = pOwnsDecoId;
                        coupon_seq = pCouponSeq;
                        price_r = pPriceR;
                        price_d = pPriceD;
                    }
                }


                /// <summary> 코스튬 다중 교환 </summary>
                public class InquerySetDecoPackChange : NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> hair, head, tops, clothes </summary>
                    public List<UIHelper.PartsCostume> parts;
                    ///<summary>  현재 보유한 코스튬 </summary>
                    public List<string> deco_ids;
                    ///<summary> 가격 할인권 </summary>
                    public List<int> coupons;
                    /// <summary> rating 결제 금액 (대다수 377) </summary>
                    public int price_r;
                    /// <summary> e포인트 금액 (빨간 악세서리 중에서만 7,000) </summary>
                    public int price_d;

                    /// <summary>
                    /// Stores three caller lists by reference and two prices. The parts, ids and
                    /// coupons lists go out side by side as given.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public InquerySetDecoPackChange(List<UIHelper.PartsCostume> pParts, List<string> pDecoIds, List<int> pCoupons, int pPrice_r, int pPrice_d)
                    {
                        cmd = CMD.set_deco_pack_change.ToString();
                        parts = pParts;
                        deco_ids = pDecoIds;
                        coupons = pCoupons;
                        price_r = pPrice_r;
                        price_d = pPrice_d;
                    }
                }

                public class InquerySetDecoSpecial : NetMsgReq.NetMsgCmdBlock
                {
                    public string nice_s;

                    /// <summary>
                    /// Text is copied as given under set_deco_special.
                    /// </summary>
                    public InquerySetDecoSpecial(string pNiceS)
                    {
                        cmd = CMD.set_deco_special.ToString();
                        nice_s = pNiceS;
                    }
                }

                public class InquerySetDecoScore : NetMsgReq.NetMsgCmdBlock
                {
                    public string score_m;

                    /// <summary>
                    /// Score mode text is copied as given under set_deco_score_mark.
                    /// </summary>
                    public InquerySetDecoScore(string pScoreMode)
                    {
                        cmd = CMD.set_deco_score_mark.ToString();
                        score_m = pScoreMode;
                    }
                }
            }
            #endregion

            #region ReqStructTrainer
            public class ReqStructTrainer : NetMsg.NetMsgReq
            {
                public class InquerySetCrownUP : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string type;
                    public int to;

                    /// <summary>
                    /// type takes the CrownType member's name, and the int argument is copied
                    /// unchanged under set_cr_up.
                    /// </summary>
                    public InquerySetCrownUP(CrownHelper.CrownType pType, int pTo)
                    {
                        cmd = CMD.set_cr_up.ToString();
                        type = pType.ToString();
                        to = pTo;
                    }
                }
            }
            #endregion

            #region ReqStructEventStory
            /// <summary>
            /// Container for event story records, friends, play, retry and store blocks.
            /// </summary>
            public class ReqStructEventStory : NetMsg.NetMsgReq
            {
                public class ReqEventStoryInfo : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public int episode;

                    /// <summary>
                    /// Episode only, under get_estory_records.
                    /// </summary>
                    public ReqEventStoryInfo(int pEpisode)
                    {
                        cmd = CMD.get_estory_records.ToString();
                        episode = pEpisode;
                    }
                }

                public class ReqEventStoryFriends : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary>
                    /// No fields besides cmd, under get_estory_friends.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public ReqEventStoryFriends()
                    {
                        cmd = CMD.get_estory_friends.ToString();
                    }
                }

                public class ReqEventStoryReady : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string mode;
                    public string played;
                    public string auto_yn;
                    public int episode;
                    public int stage;
                    public long friend_seq1;
                    public long friend_seq2;

                    /// <summary>
                    /// Seven values are copied as given. auto_yn arrives as ready-made text, unlike
                    /// BeginGame, which builds it from a bool.
                    /// </summary>
                    public ReqEventStoryReady(int pEpisode, int pStage, string pMode, string pPlayed, long pFriendSeq1, long pFriendSeq2, string pAutoYN)
                    {
                        cmd = CMD.set_estory_ready.ToString();
                        episode = pEpisode;
                        stage = pStage;
                        mode = pMode;
                        played = pPlayed;
                        friend_seq1 = pFriendSeq1;
                        friend_seq2 = pFriendSeq2;
                        auto_yn = pAutoYN;
                    }
                }

                public class ReqEventStoryClear : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string s_hash;
                    public string played;
                    public string is_done;
                    public int play_seq;
                    public int user1_s;
                    public int user2_s;
                    public int user3_s;
                    public int npc1_s;
                    public int npc2_s;
                    public int npc3_s;

                    /// <summary>
                    /// Nine values are copied as given, in order: the play sequence, two text
                    /// flags, then three user and three npc values.
                    /// </summary>
                    public ReqEventStoryClear(int pPlaySeq, string pPlayed, string pIsDone, int pUser1, int pUser2, int pUser3, int pNpc1, int pNpc2, int pNpc3)
                    {
                        cmd = CMD.set_estory_done.ToString();
                        play_seq = pPlaySeq;
                        played = pPlayed;
                        is_done = pIsDone;
                        user1_s = pUser1;
                        user2_s = pUser2;
                        user3_s = pUser3;
                        npc1_s = pNpc1;
                        npc2_s = pNpc2;
                        npc3_s = pNpc3;
                    }
                }

                public class ReqEventStoryRetry : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public int play_seq;

                    /// <summary>
                    /// Play sequence only, under set_estory_retry.
                    /// </summary>
                    public ReqEventStoryRetry(int pPlaySeq)
                    {
                        cmd = CMD.set_estory_retry.ToString();
                        play_seq = pPlaySeq;
                    }
                }

                public class ReqEventStoryFriendsReset : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public int price_r;

                    /// <summary>
                    /// The price is copied unchecked under set_estory_friends_reset.
                    /// </summary>
                    public ReqEventStoryFriendsReset(int pPriceR)
                    {
                        cmd = CMD.set_estory_friends_reset.ToString();
                        price_r = pPriceR;
                    }
                }

                public class ReqEventStoryStorePurchase : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public string prod_id;
                    public int episode;

                    /// <summary>
                    /// Takes the episode first and the product id second.
                    /// </summary>
                    public ReqEventStoryStorePurchase(int pEpisode, string pProductID)
                    {
                        cmd = CMD.set_estory_store_purchase.ToString();
                        episode = pEpisode;
                        prod_id = pProductID;
                    }
                }

                public class ReqEventStoryStoreList : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public int episode;

                    /// <summary>
                    /// Episode only, under get_estory_store_list.
                    /// </summary>
                    public ReqEventStoryStoreList(int pEpisode)
                    {
                        cmd = CMD.get_estory_store_list.ToString();
                        episode = pEpisode;
                    }
                }
            }
            #endregion

            #region ReqStructGmTournament
            public class ReqStructGmTournament : NetMsg.NetMsgReq
            {
                public class ReqGmTournamentRankList : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    public int page;

                    /// <summary>
                    /// Page only, under get_tourn_rank_list.
                    /// </summary>
                    public ReqGmTournamentRankList(int pPage)
                    {
                        cmd = CMD.get_tourn_rank_list.ToString();
                        page = pPage;
                    }
                }
            }
            #endregion

            #region ReqStructUserTournament

            /// <summary>
            /// Container for user tournament creation, entry, ranking, invitation, reward and leave
            /// blocks, most keyed by utourn_id.
            /// </summary>
            public class ReqStructUserTournament : NetMsg.NetMsgReq
            {
                /// <summary> 유저 토너먼트 생성 </summary>                
                public class Create : NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 토너먼트 이름 </summary>
                    public string utourn_name;
                    /// <summary> 팀(random, blue, red, yellow, green) </summary>
                    public string team;
                    /// <summary> 참가 조건 Max(ROOKIE, PRO, STAR, SUPER_STAR) 또는 $p-n-f-a(부(par) n등 이상), 랭크(하단 타입참조): 정상 $(결제) 스킵 $p- $n-1 $f- $a- </summary>
                    public string apply_grade;
                    /// <summary> 비밀 번호 </summary>
                    public string password;
                    /// <summary> 리워드 번호 </summary>
                    public string reward_no;
                    ///<summary> gem : 보석, ticket : </summary>
                    public string monetary;
                    /// <summary> 갯수 </summary>
                    public int price;
                    /// <summary> 모드</summary>
                    public int mode;

                    /// <summary>
                    /// Eight values are copied as given. mode is the second argument and an int,
                    /// while reward_no and apply_grade stay text.
                    /// </summary>
                    public Create(string pUtournName, int pMode, string pTeam, string pApplyGrade, string pPassword, string pRewardNo, string pMonetary, int pPrice)
                    {
                        cmd = CMD.set_utourn_create.ToString();
                        utourn_name = pUtournName;
                        mode = pMode;
                        team = pTeam;
                        apply_grade = pApplyGrade;
                        password = pPassword;
                        reward_no = pRewardNo;
                        monetary = pMonetary;
                        price = pPrice;
                    }
                }

                public class ReqUserTournamentEnter : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 유저 토너먼트 seq </summary>
                    public int utourn_id;
                    /// <summary> CreateUserTournament에서 적용했던 비밀 번호 </summary>
                    public string password;

                    /// <summary>
                    /// cmd is get_utourn_status, and the id and password are copied as given.
                    /// </summary>
                    public ReqUserTournamentEnter(int pUtournID, string pPassword)
                    {
                        cmd = CMD.get_utourn_status.ToString();
                        utourn_id = pUtournID;
                        password = pPassword;
                    }
                }

                public class ReqUserTournamentRankList : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 유저토너먼트 Seq </summary>
                    public int utourn_id;
                    /// <summary> page : 1 ( 1 : 1~10, 2 : 11~20) </summary>
                    public int page;

                    /// <summary>
                    /// Tournament id and page are copied as given under get_utourn_rank_list.
                    /// </summary>
                    public ReqUserTournamentRankList(int pUtournID, int pPage)
                    {
                        cmd = CMD.get_utourn_rank_list.ToString();
                        utourn_id = pUtournID;
                        page = pPage;
                    }
                }

                public class ReqUserTournamentForceStart : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 유저 토너먼트 Seq </summary>
                    public int utourn_id;

                    /// <summary>
                    /// Tournament id only, under set_utourn_force_start.
                    /// </summary>
                    public ReqUserTournamentForceStart(int pUtournID)
                    {
                        cmd = CMD.set_utourn_force_start.ToString();
                        utourn_id = pUtournID;
                    }
                }

                public class ReqUserTournamentRecommendList : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 유저 토너먼트 Seq </summary>
                    public int utourn_id;
                    /// <summary> 추천 탭 구분 (1: 내가 추천, 2: 나를 추천) </summary>
                    public int tab;

                    /// <summary>
                    /// Tournament id and tab number are copied unchecked.
                    /// </summary>
                    public ReqUserTournamentRecommendList(int pUtournID, int pTab)
                    {
                        cmd = CMD.get_utourn_recommend_list.ToString();
                        utourn_id = pUtournID;
                        tab = pTab;
                    }
                }

                public class ReqUserTournamentInvite : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 유저 토너먼트 Seq </summary>
                    public int utourn_id;
                    /// <summary> 초대할 유저 Seq </summary>
                    public long user_seq;

                    /// <summary>
                    /// Takes the user sequence first and the tournament id second.
                    /// </summary>
                    public ReqUserTournamentInvite(long pUserSeq, int pUtournID)
                    {
                        cmd = CMD.set_utourn_invite.ToString();
                        user_seq = pUserSeq;
                        utourn_id = pUtournID;
                    }
                }

                public class ReqUserTournamentJoin : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 유저 토너먼트 Seq </summary>
                    public int utourn_id;
                    /// <summary> 비밀 번호 </summary>
                    public string password;

                    /// <summary>
                    /// Same fields as ReqUserTournamentEnter, under set_utourn_join.
                    /// </summary>
                    public ReqUserTournamentJoin(int pUtournID, string pPassword)
                    {
                        cmd = CMD.set_utourn_join.ToString();
                        utourn_id = pUtournID;
                        password = pPassword;
                    }
                }

                public class ReqGetUserTournamentReward : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 유저 토너먼트 Seq </summary>
                    public int utourn_id;

                    /// <summary>
                    /// Tournament id only, under set_utourn_reward.
                    /// </summary>
                    public ReqGetUserTournamentReward(int pUtournID)
                    {
                        cmd = CMD.set_utourn_reward.ToString();
                        utourn_id = pUtournID;
                    }
                }

                public class ReqUserTournamentLeave : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 유저 토너먼트 Seq </summary>
                    public int utourn_id;

                    public ReqUserTournamentLeave(int pUtournID)
                    {
                        // Tournament id only, under set_utourn_leave.
                        cmd = CMD.set_utourn_leave.ToString();
                        utourn_id = pUtournID;
                    }
                }
            }
            #endregion

            #region ReqEventRoulette
            public class ReqEventRoulette : NetMsg.NetMsgReq
            {
                /// <summary> 유저 룰렛의 결과 기록 : playroulette </summary>
                public class RouletteResult : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 룰렛 구분은 이벤트에서  json에 넘어옴 </summary>
                    public string roulette_id;

                    /// <summary>
                    /// Roulette id only, under set_roulette_play.
                    /// </summary>
                    public RouletteResult(string pRouletteId)
                    {
                        cmd = CMD.set_roulette_play.ToString();
                        roulette_id = pRouletteId;
                    }
                }

                public class GetRouletteAccuReward : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 룰렛 종류 </summary>
                    public string roulette_id;
                    public int reward_no;

                    /// <summary>
                    /// Roulette id and reward number are copied as given under
                    /// set_roulette_accu_reward.
                    /// </summary>
                    public GetRouletteAccuReward(string pRouletteId, int pRewardNo)
                    {
                        cmd = CMD.set_roulette_accu_reward.ToString();
                        roulette_id = pRouletteId;
                        reward_no = pRewardNo;
                    }
                }
            }
            #endregion

            #region ReqStructCoupleMission
            public class ReqStructCoupleMission : NetMsg.NetMsgReq
            {
                public class CoupleNickName : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 기존 저장되어 있던 닉네임 </summary>
                    public string cur_nick;
                    /// <summary> 업데이트 요청하는 닉네임 </summary>
                    public string nick;

                    /// <summary>
                    /// Both the stored and the new nickname go out, copied as given.
                    /// </summary>
                    public CoupleNickName(string pCurNick, string pNick)
                    {
                        cmd = CMD.set_couple_nickname.ToString();
                        cur_nick = pCurNick;
                        nick = pNick;
                    }
                }

                public class CoupleMissionGetReward : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    //1:특별,일일,주간,월간 2: 보석굴 5개 미완료 ,3: 여우 퀘스트 완료
                    //group_id:d1 => 일일	group_id:w1 => 주간	group_id:m1 => 월간	group_id:s1 =>특별
                    public string group_id;
                    //mission_id:바뀜
                    public string mission_id;
                    //mission_no : 1, 2, 3-1, 3-2, 3-3의 숫자값 예)123343
                    // 리워드 구분은  group_id, mission_id , mission_no 3개의 scalar 값을 통해서 수행한다.
                    // 특히 recurrentkey = 1~5 , 11~15의 값은   1=특별, 2=일일, 3=주간, 4=월간, 5=새벽 순으로 되어있다.
                    // 이미 참여한 보상 예외 로직은 서버에서 최적화 해두었다.
                    public int mission_no;
                    //선톡일 경우 지급 보상을 지정할 수 있다. 
                    public List<NetData.SelectSbox> sbox;

                    /// <summary>
                    /// Group, mission and number are copied as given, with the box list held by
                    /// reference.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public CoupleMissionGetReward(string pGroup_id, string pMission_id, int pMission_num, List<NetData.SelectSbox> pSelectBoxs)
                    {
                        cmd = CMD.set_couple_mission_complete.ToString();
                        group_id = pGroup_id;
                        mission_id = pMission_id;
                        mission_no = pMission_num;
                        sbox = pSelectBoxs;
                    }
                }

                public class CMGetHeartStampReward : NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 다일, 다주, 다월, 다특, 다새 </summary>
                    public string group_id;
                    /// <summary> 스템프 num 5개 or 10개 - 25개 or 30개 갯수 </summary>
                    public int num;
                    //선톡일 경우 지급 보상을 지정할 수 있다. 
                    public List<NetData.SelectSbox> sbox;

                    /// <summary>
                    /// Group text, stamp count and a box list held by reference, under
                    /// set_couple_mission_heartstamp_complete.
                    /// </summary>
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                    public CMGetHeartStampReward(string pGroup_id, int pNum, List<NetData.SelectSbox> pSelectBoxs)
                    {
                        cmd = CMD.set_couple_mission_heartstamp_complete.ToString();
                        group_id = pGroup_id;
                        num = pNum;
                        sbox = pSelectBoxs;
                    }
                }

                public class CoupleStorage : NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 1 (꾸미기 카테고리 1번) </summary>
                    public string category;
                    /// <summary> 2 (한번에 표시하는 페이지 mobile 9 desktop 12) </summary>
                    public int page;

                    /// <summary>
                    /// Category text and page are copied as given under get_couple_inven_list.
                    /// </summary>
                    public CoupleStorage(string pCategory, int pPage)
                    {
                        cmd = CMD.get_couple_inven_list.ToString();
                        category = pCategory;
                        page = pPage;
                    }
                }

                public class CoupleItemSell : NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> m_ring002 </summary>
                    public string item_id;
                    /// <summary>   1 </summary>
                    public int cnt;

                    /// <summary>
                    /// Item id and count are copied unchecked under set_couple_item_sell.
                    /// </summary>
                    public CoupleItemSell(string pItemID, int pCnt)
                    {
                        cmd = CMD.set_couple_item_sell.ToString();
                        item_id = pItemID;
                        cnt = pCnt;
                    }
                }

                public class CoupleItemUpgrade : NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> m_ring002 </summary>
                    public string item_id;
                    ///<summary>  ticket : 교환증 etc : 기타 type : type </summary>
                    public string monetary;
                    /// <summary>  SJB: ticket 교환증, etc: p_blue_star </summary>
                    public int price;
                    /// <summary> 착용 총수, 단품 강화시 -1로 나감 </summary>
                    public int cnt;

                    /// <summary>
                    /// Four values are copied as given, and cnt is passed through even when it is
                    /// -1.
                    /// </summary>
                    public CoupleItemUpgrade(string pItemID, string pMonetary, int pPrice, int pCnt)
                    {
                        cmd = CMD.set_couple_item_upgrade.ToString();
                        item_id = pItemID;
                        monetary = pMonetary;
                        price = pPrice;
                        cnt = pCnt;
                    }
                }

                /// <summary> 제철 반지 </summary>
                public class ReqPurchaseCoupleSpecialRing : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 남자반지 m_season001, 여자반지 w_season001 </summary>
                    public string ring_id;

                    /// <summary>
                    /// Ring id only, under set_make_special_couple_ring.
                    /// </summary>
                    public ReqPurchaseCoupleSpecialRing(string pRingID)
                    {
                        cmd = CMD.set_make_special_couple_ring.ToString();
                        ring_id = pRingID;
                    }
                }



                public class ReqGetCoupleBankBookHistory : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> m,w 성별정보 </summary>
                    public string sex;
                    /// <summary> asc : 오래된 내림차순 들어온 값 최근는 desc또는 값없이 들어온 기본값 </summary>
                    public string order;
                    /// <summary> 0(최초)~ 999 순환 </summary>
                    public int page;

                    /// <summary>
                    /// Sex, order text and page are copied as given, and the page is not wrapped or
                    /// limited here.
                    /// </summary>
                    public ReqGetCoupleBankBookHistory(string pSex, string pOrder, int pPage)
                    {
                        cmd = CMD.get_couple_monetary_history.ToString();
                        sex = pSex;
                        order = pOrder;
                        page = pPage;
                    }
                }
            }
            #endregion

            #region ReqStructWorldGame
            public class ReqStructWorldGame : NetMsg.NetMsgReq
            {
                public class ReqWorldGameEnter : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary> 출입 월드 아이디 WorldGameDefine.WorldGameType_2 의 id값 </summary>
                    public int world;

                    /// <summary> 단말기정보 </summary>
                    public string device;

                    /// <summary> OS 버전 </summary>
                    public string os_ver;

                    // <summary> OS 0 : , 1: AOS, 2 : iOS, 3: ?</summary>
                    public int os;

                    // <summary> IAP 스토어 0: , 1:애플, 2:구글, 3:원스토어, 4:삼성, 5:네이버, 6:카카오, 7:페이스북, 8:미투솔루션 </summary>
                    public int iap_store;

                    /// <summary> 고유ID-> 현재 DeviceId or IDFA </summary>
                    public string uuid;

                    /// <summary> 월드게임 공통 </summary>
                    public long user_seq;

                    /// <summary>
                    /// Takes no arguments. The device model, OS text and device id come from
                    /// Unity's SystemInfo, the OS and store numbers from BuildConfiguration, and
                    /// user_seq from NetManager.user, which must be set before construction since
                    /// it is read here.
                    /// </summary>
                    public ReqWorldGameEnter()
                    {
                        cmd = CMD.wg_enter.ToString();
                        device = UnityEngine.SystemInfo.deviceModel;
                        os_ver = UnityEngine.SystemInfo.operatingSystem;
                        os = (int)BuildConfiguration.BUILD_TARGET_OS;
                        iap_store = (int)BuildConfiguration.BUILD_TARGET_STORE;
                        uuid = UnityEngine.SystemInfo.deviceUniqueIdentifier;
                        user_seq = NetManager.user.user_seq;
                    }
                }
            }
            #endregion

            #region ReqStructCheck
            // Written for NetManager.UserData.cs's Id_exist, whose reply is read for "exists".
            public class ReqStructCheck : NetMsg.NetMsgReq
            {
                public class DateUserExsist : NetMsg.NetMsgReq.NetMsgCmdBlock
                {
                    /// <summary>
                    /// Sends get_date_user_info with no other field, while
                    /// ReqStructDate.GetDateUserInfo sends the same command with a date_user_seq.
                    /// </summary>
                    public DateUserExsist()
                    {
                        cmd = CMD.get_date_user_info.ToString();
                    }
                }
            }
            #endregion

        }
    }
}
