using System.Collections.Generic;

namespace GameLib
{
    public partial class NetMsg
    {
        //데이트 코스 요청
        public class ReqStructDate : NetMsgReq
        {
            /// <summary> 상대 페이지 정보 조회 </summary>
            public class GetDateUserInfo : NetMsg.NetMsgReq.NetMsgCmdBlock
            {
                /// <summary> 데이트 정보를 읽어들일 리스트의 시퀀스 </summary>
                public long date_user_seq;

                public GetDateUserInfo(long pDateUserSeq)
                {
                    cmd = CMD.get_date_user_info.ToString();
                    date_user_seq = pDateUserSeq;
                }
            }

            /// <summary> 데이트 상점 아이템 구입 </summary>
            public class SetDateStorePurchase : NetMsg.NetMsgReq.NetMsgCmdBlock
            {
                /// <summary> 보상을 획득할 대상의 시퀀스 </summary>
                public long to_user_seq;
                /// <summary> 구매하고자 하는 아이템 ID</summary>
                public string prod_id;

                //선물을 받은 박스 리스트 : new SelectSbox(pBoxSeq, pCoverType, pBottomType);  
                public List<NetData.SelectSbox> sbox;

                /// <summary>
                /// NoInlining does not change the serialised fields.
                /// </summary>
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                public SetDateStorePurchase(long pToSeq, string pProductID, List<NetData.SelectSbox> pSboxList)
                {
                    // The command is fixed; the target, product and boxes vary.
                    cmd = CMD.set_date_store_purchase.ToString();
                    to_user_seq = pToSeq;
                    prod_id = pProductID;
                    // Stored by reference and may be null.
                    sbox = pSboxList;
                }
            }

            /// <summary> 데이트 명단 사진 올리기 </summary>
            public class SetDatePhoto : NetMsg.NetMsgReq.NetMsgCmdBlock
            {
                /// <summary> image/jpeg, image/png / gif는 무조건 일반이미지로 처리: url, octet-stream </summary>
                public string content_type;

                /// <summary> 파일 base64 문자열 </summary>
                public string photo;

                public SetDatePhoto(UnityEngine.Texture2D pTex)
                {
                    cmd = CMD.set_date_photo.ToString();
                    content_type = "image/jpeg";
                    photo = System.Convert.ToBase64String(pTex.EncodeToJPG());
                }
            }

            /// <summary> 유효하지 않은 데이트 명단 신고하기 </summary>
            public class SetDateReport : NetMsg.NetMsgReq.NetMsgCmdBlock
            {
                /// <summary> 신고하고자 하는 유저 시퀀스 </summary>
                public long own_user_seq;
                /// <summary> 동의를 구하고자 하는 링크 URL  </summary>
                public string url;
                /// <summary> 신고 메세지  </summary>
                public string msg;
                /// <summary> 신고 사유  </summary>
                public int reason;

                public SetDateReport(long pUserSeq, string pUrl, int pReason)
                {
                    cmd = CMD.set_date_photo_report.ToString();
                    own_user_seq = pUserSeq;
                    url = pUrl;
                    reason = pReason;
                }
            }
        }
    }
}
