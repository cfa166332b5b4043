using System;
using System.Collections.Generic;
using static GameLib.NetMsg.Request;
using static GameLib.NetMsg.NetMsgReq;
using static GameLib.NetMsg.NetMsgRes;
using static GameLib.NetData;
using static GameLib.NetMsg.Request.NoParam;
using System.Runtime.CompilerServices;

namespace GameLib {
    public partial class NetManager {
        /* -------------------------------------------------------------------------------
         97. set crown up
         ------------------------------------------------------------------------------- */
        [MethodImpl (MethodImplOptions.NoInlining)]
        public static void ReqSetCrownUP (CrownHelper.CrownType pCrown_type, int pNextStep, Action pSuccessCallback, Action pFailCallback) {
            // Shows the network loading overlay before the batch goes out; no other request in
            // these files raises it explicitly.
            UISceneController.Instance.TCPLoader (true);
            var z_Msg = GetMsgHolder (true);
            z_Msg.cmd_list.Add (new ReqStructTrainer.InquerySetCrownUP (pCrown_type, pNextStep));
            z_Msg.cmd_list.Add (new ReqStructUser.Monetary (true, true, true, true, true));
            // The crown command is queued before the Monetary refresh, so the server applies the
            // upgrade first and the currency totals that come back already reflect its cost.
            BeginNCustomApply (z_Msg, config => OnResultSetCrownUP (config, pCrown_type, pSuccessCallback, pFailCallback));
        }
        /// <summary>
        /// Stores every SetCrownUP result in Datas; when several come back, the last one wins
        /// because each assignment overwrites the previous.
        /// </summary>
        private static void OnResultSetCrownUP (TcpResult config, CrownHelper.CrownType pCrown_type,  Action pSuccessCallback, Action pFailCallback) {
#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            var z_List = config.GetResultList<ResultTrainer.SetCrownUP> ();
            foreach (var z_Data in z_List) {
                Datas.Instance().SetCrownUP = z_Data.get_info.GetResultList();
                Datas.Instance().SetCrownInfo = z_Data.next_info;
                Datas.Instance().RewardTreasure = z_Data.get_info.reward;
                // Clears the trainer upgrade flag only when at least one result arrived; with an
                // empty list the flag keeps its old value.
                DynamicEnvironment.TrainerUP = false;
            }

            // SetCrownInfo is checked for null because the loop may not have run, leaving an
            // earlier value or none at all.
            if (Datas.Instance().SetCrownInfo != null) {
                switch (Datas.Instance().SetCrownInfo.step) {
                    case 1:
                        // At step 1 the crown stone list is replaced with an empty one, so no
                        // stones carry over into the new crown.
                        Datas.Instance().CrownStone = new List<ResultTrainer.SetCrownStone> ();
                        break;
                }
            }

            // The success callback runs even when the result list was empty; pFailCallback is
            // never invoked here.
            pSuccessCallback ();
#else
            // The crown moves to the step the answer gives ("step"); a refused upgrade is told and goes to
            // pFailCallback. Either way the loader raised above comes down.
            UISceneController.Instance.TCPLoader (false);
            if (config.errorCode == ErrorCode.CLEAR)
                user[pCrown_type] = config.cmdList[0].ConvertToInData<int> ("step");
            else
                UISceneController.Instance.ErrorAlertBox (config.errorCode);
            (config.errorCode == ErrorCode.CLEAR ? pSuccessCallback : pFailCallback) ();
#endif
        }

        /* -------------------------------------------------------------------------------
        112. set deco score mark
        ------------------------------------------------------------------------------- */
        [MethodImpl (MethodImplOptions.NoInlining)]                 // 콜스텍을 조작할수 있으니 강제 인라이닝은 막아주자.
        public static void ReqSetDecoScoreMark (string pScoreMode, OnResultSetScoreMarkItem pCallback) {
            var z_Msg = GetMsgHolder(true);
            z_Msg.cmd_list.Add (new ReqStructDeco.InquerySetDecoScore(pScoreMode));

            BeginNCustomApply (z_Msg, config => OnResultSetDecoScoreMark (config, pCallback));
        }
        /// <summary>
        /// Calls pCallback once per SetScoreMark result, so it may run several times or not at all.
        /// </summary>
        private static void OnResultSetDecoScoreMark (TcpResult config, OnResultSetScoreMarkItem pCallback) {

#if FOREIGN_REQUEST_LAYER // these lines call a request layer found nowhere in src/; the #else lines go through NetManager.RequestHelpers.cs
            var z_List = config.GetResultList<ResultDeco.SetScoreMark> ();
            foreach (var z_Data in z_List) {
                pCallback (z_Data.deco);
            }
#else
            pCallback (config.errorCode, config.errorCode == ErrorCode.CLEAR ? config.cmdList[0].ConvertToInData<Deco> ("deco") : null);
#endif
        }
    }
}
