/*
 * Applies decoded server responses to the static client caches and handles error results, retries
 * and alerts. ApplyReciveResultByGetCMD turns each response block's command name into a CMD value
 * and, for that command, replaces, merges or derives cached data such as the user, monetary
 * balances, costume inventory, garden info and timers. The CustomApply methods change those same
 * caches directly from known values or reward lists. CheckValidMsgBlock decodes a raw result into
 * blocks and picks out the error code, NetException decides which codes count as success, and
 * SendAndRecieve runs Send as a coroutine and reports its NetResult. The error helpers show alert
 * boxes that either hand the error back to a caller or quit the application.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using UnityEngine.Networking;
using System;
using UnityEngine.UI;
using System.Linq;

namespace GameLib
{
    public partial class NetManager : SingletonWithMono<NetManager>
    {
        #region 정보 갱신 함수

        /// <summary>
        /// Updates the cached state for a single response block, chosen by its command name. Blocks
        /// whose data is null mostly return early and leave the previous cache in place. Some
        /// commands replace a whole list, falling back to an empty list. Others merge entries by
        /// key: an existing entry is overwritten and a new one is appended.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = false)]
        static void ApplyReciveResultByGetCMD(NetMsg.NetMsgRes.NetMsgResBlock block)
        {
            // Commands that are not listed below fall through the switch, so no state changes for
            // them.
            switch (ConvertStringToEnum(block.cmd))
            {
                case CMD.get_user_account:
                    user = block.Convert<NetData.User>();
                    if (user == null)
                        return;
                    // The user's seq, token and ka are copied into DynamicEnvironment, the same
                    // way sign-up and sign-in do below.
                    DynamicEnvironment.OriginUserSeq = user.user_seq;
                    DynamicEnvironment.OriginToken = user.token;
                    DynamicEnvironment.OriginKa = user.ka;
                    break;

                // A missing friend_list leaves an empty list instead of null, so readers can
                // iterate without a null check.
                case CMD.get_friend_list:
                    invenFriends = block.ConvertToInData<NetData.Friend[]>("friend_list")?.ToList();
                    invenFriends = invenFriends ?? new List<NetData.Friend>();
                    break;

                case CMD.get_story_record_list:
                    {
                        // Records are merged into the existing invenSotryRecord rather than
                        // replacing it, so records received earlier for other stages stay.
                        List<NetData.SenarioRecord> invenSotryTemp = block.ConvertToInData<NetData.SenarioRecord[]>("record_list")?.ToList();
                        if (invenSotryTemp == null)
                            return;
                        for (int i = 0; i < invenSotryTemp.Count; i++)
                        {
                            // The key is the episode, stage and mode triple; -1 means no record
                            // with that key exists yet, so the record is appended, otherwise it
                            // overwrites the old one in place.
                            int recordIdx = GetSenarioRecordIdx(invenSotryTemp[i].episode, invenSotryTemp[i].stage, invenSotryTemp[i].mode);
                            if (recordIdx > -1)
                                invenSotryRecord[recordIdx] = invenSotryTemp[i];
                            else
                                invenSotryRecord.Add(invenSotryTemp[i]);
                        }
                        break;
                    }

                case CMD.get_story_rating_status:
                    invenStarClear = block.ConvertToInData<NetData.AchieveSenarioClear[]>("rating_status")?.ToList();
                    invenStarClear = invenStarClear ?? new List<NetData.AchieveSenarioClear>();
                    break;

                // The raw status string is passed through unparsed, and GameConfiguration decides
                // what it means.
                case CMD.get_tutorial_status:
                    GameConfiguration.Instance.SetTutoProgress(block.ConvertToInData<string>("status"));
                    break;

                case CMD.get_config:
                    {
                        // All seven settings flags from the block are pushed into
                        // GameConfiguration in one call.
                        NetData.GameConfig config = block.Convert<NetData.GameConfig>();
                        GameConfiguration.Instance.UpdateSetting(config.whisp, config.note, config.invite, config.notice, config.night, config.energy, config.profile);
                        break;
                    }

                case CMD.get_item_list:
                    // The item list is fully replaced by the received item_list array.
                    invenCostume.ItemsList.Clear();
                    invenCostume.ItemsList = new List<NetData.CostumeItem>(block.ConvertToInData<NetData.CostumeItem[]>("item_list"));
                    break;

                case CMD.get_garden_product_list:
                    {
                        NetData.GardenInfo garInfo = block.Convert<NetData.GardenInfo>();
                        // my_garden equal to "y" marks the player's own garden; any other value is
                        // stored as the garden currently being visited, so the two caches never
                        // overwrite each other.
                        if (garInfo.my_garden.Equals("y"))
                            gardenInfo = garInfo;
                        else
                            otherGardenInfo = garInfo;
                    }
                    break;

                case CMD.get_costume_list:
                    {
                        // The whole wearable inventory is cleared before the rebuild. If
                        // costume_list is missing, the early return leaves it empty rather than
                        // restoring the old contents.
                        invenCostume.Clear();
                        List<NetData.Costume> costumesAll = block.ConvertToInData<NetData.Costume[]>("costume_list")?.ToList();
                        if (costumesAll == null)
                            return;
                        for (int i = 0; costumesAll.Count > i; ++i)
                        {
                            // Each costume entry is routed by its parts code into the pet, DJ box,
                            // effect, emoticon or motion list. Every other code goes into the main
                            // costume list through FindParam.
                            switch (costumesAll[i].parts)
                            {
                                case UIHelper.PartsCostume.c:
                                    invenCostume.PetsList.Add(new NetData.Pet(costumesAll[i].costume_id, costumesAll[i].expire_dt));
                                    break;
                                case UIHelper.PartsCostume.d:
                                    invenCostume.DjBoxesList.Add(new NetData.DJBox(costumesAll[i].costume_id, costumesAll[i].expire_dt));
                                    break;
                                case UIHelper.PartsCostume.o:
                                    invenCostume.CostumeEffectsList.Add(new NetData.CostumeEffect(costumesAll[i].costume_id, costumesAll[i].expire_dt));
                                    break;
                                case UIHelper.PartsCostume.e:
                                    invenCostume.EmoticonList.Add(new NetData.Emoticon(costumesAll[i].costume_id, costumesAll[i].expire_dt));
                                    break;
                                case UIHelper.PartsCostume.m:
                                    invenCostume.MotionList.Add(new NetData.Motion(costumesAll[i].costume_id, costumesAll[i].expire_dt));
                                    break;
                                default:
                                    invenCostume.CostumesList.Add(costumesAll[i].FindParam());
                                    break;
                            }
                        }
                    }
                    break;

                case CMD.get_cody_list:
                    {
                        invenCodies = block.ConvertToInData<NetData.Codi[]>("cody_list")?.ToList();
                        invenCodies = invenCodies ?? new List<NetData.Codi>();
                        break;
                    }

                // Handles a purchase by upserting each bought item into the list for its kind,
                // keyed by that kind's id, so buying an item that is already owned replaces it,
                // for example with a new expire_dt, instead of adding a duplicate.
                case CMD.set_costume_purchase:
                    {
                        List<NetData.Costume> costumes = block.ConvertToInData<NetData.Costume[]>("costume_list")?.ToList();
                        int addAmount = block.ConvertToInData<int>("sur_dc_buy_cnt");
                        if (costumes == null)
                            return;
                        // SurpriseBuyCnt is updated only when costume_list is present, even though
                        // sur_dc_buy_cnt is read before the null check.
                        ShopHelper.SurpriseBuyCnt = addAmount;
                        int invenIdx;
                        for (int costumeIdx = 0; costumeIdx < costumes.Count; ++costumeIdx)
                        {
                            switch (costumes[costumeIdx].parts)
                            {
                                case UIHelper.PartsCostume.c:
                                    NetData.Pet pet = new NetData.Pet(costumes[costumeIdx].costume_id, costumes[costumeIdx].expire_dt);
                                    invenIdx = invenCostume.GetPetsIndexID(pet.pet_id);
                                    if (invenIdx > -1)
                                        invenCostume.PetsList[invenIdx] = pet;

                                    else
                                        invenCostume.PetsList.Add(pet);
                                    break;

                                case UIHelper.PartsCostume.d:
                                    NetData.DJBox djbox = new NetData.DJBox(costumes[costumeIdx].costume_id, costumes[costumeIdx].expire_dt);
                                    invenIdx = invenCostume.GetDjBoxesIndexID(djbox.djbox_id);
                                    if (invenIdx > -1)
                                        invenCostume.DjBoxesList[invenIdx] = djbox;
                                    else
                                        invenCostume.DjBoxesList.Add(djbox);
                                    break;

                                case UIHelper.PartsCostume.o:
                                    NetData.CostumeEffect costeffect = new NetData.CostumeEffect(costumes[costumeIdx].costume_id, costumes[costumeIdx].expire_dt);
                                    invenIdx = invenCostume.GetCostumeEffectsIndexID(costeffect.costumeeffect_id);
                                    if (invenIdx > -1)
                                        invenCostume.CostumeEffectsList[invenIdx] = costeffect;
                                    else
                                        invenCostume.CostumeEffectsList.Add(costeffect);
                                    break;

                                case UIHelper.PartsCostume.e:
                                    NetData.Emoticon emoticon = new NetData.Emoticon(costumes[costumeIdx].costume_id, costumes[costumeIdx].expire_dt);
                                    invenIdx = invenCostume.GetEmoticonIndexID(emoticon.emoticon_id);
                                    if (invenIdx > -1)
                                        invenCostume.EmoticonList[invenIdx] = emoticon;
                                    else
                                        invenCostume.EmoticonList.Add(emoticon);
                                    break;

                                case UIHelper.PartsCostume.m:
                                    NetData.Motion motion = new NetData.Motion(costumes[costumeIdx].costume_id, costumes[costumeIdx].expire_dt);
                                    invenIdx = invenCostume.GetMotionIndexID(motion.motion_id);
                                    if (invenIdx > -1)
                                        invenCostume.MotionList[invenIdx] = motion;
                                    else
                                        invenCostume.MotionList.Add(motion);
                                    break;

                                default:
                                    // Plain costumes are looked up by costume_id, and the stored
                                    // value is the result of FindParam, not the raw Costume.
                                    invenIdx = invenCostume.FindeCostumesIndexID(costumes[costumeIdx].costume_id);
                                    if (invenIdx > -1)
                                        invenCostume.CostumesList[invenIdx] = costumes[costumeIdx].FindParam();
                                    else
                                        invenCostume.CostumesList.Add(costumes[costumeIdx].FindParam());
                                    break;
                            }
                        }
                    }
                    break;

                // These commands are recognized but need no cache update here.
                case CMD.get_costume_product_list:
                case CMD.set_costume_puton:
                case CMD.set_costume_takeoff:
                    break;

                case CMD.get_costume_wearing:
                    // This needs user to be non-null already, which a prior sign-in or
                    // get_user_account provides.
                    user.costume = block.Convert<NetData.User.Costume>();
                    break;

                case CMD.get_garden_time:
                    gardenTimeInfo = block.Convert<NetData.GardenTimeInfo>();
                    break;

                case CMD.set_garden_put_tonic:
                case CMD.set_garden_acc_to_tile:
                case CMD.set_garden_put_crop_all:
                case CMD.set_garden_put_acc:
                case CMD.set_garden_acc_ex_reward:
                case CMD.set_garden_put_fertilizer:
                    {
                        // Changed garden products are merged into gardenInfo.product_list by
                        // product_seq. Only the player's own garden cache is touched, so
                        // gardenInfo must already exist.
                        List<NetData.GardenProduct> tempProdList = block.ConvertToInData<NetData.GardenProduct[]>("product_list")?.ToList();
                        if (tempProdList == null)
                            return;
                        // The product list may be absent from an earlier response, so it is
                        // created on first use before any upsert.
                        if (gardenInfo.product_list == null)
                            gardenInfo.product_list = new List<NetData.GardenProduct>();

                        for (int tempSeqeuncyIdx = 0; tempSeqeuncyIdx < tempProdList.Count; tempSeqeuncyIdx++)
                        {
                            int tempIdx = gardenInfo.GetGardenProductIdx(tempProdList[tempSeqeuncyIdx].product_seq);
                            if (tempIdx >= 0)
                                gardenInfo.product_list[tempIdx] = tempProdList[tempSeqeuncyIdx];
                            else
                                gardenInfo.product_list.Add(tempProdList[tempSeqeuncyIdx]);
                        }
                    }
                    break;

                case CMD.set_garden_harvest:
                case CMD.set_garden_help:
                case CMD.set_garden_acc_sell:
                    break;

                case CMD.set_ticket_sell:
                    break;

                case CMD.get_user_monetary:
                    monetary = block.Convert<NetData.Monetary>();
                    break;

                case CMD.get_contents_mark_info:
                    // markInfos has to be assigned before the scene marks are refreshed, because
                    // UpdateMarks runs right after.
                    markInfos = block.ConvertToInData<NetData.MarkInfo[]>("mark_list").ToList();
                    // Every ElementContentsMark currently loaded in the scene is found and told to
                    // refresh, so visible marks follow the new list at once.
                    var marks = UnityEngine.Object.FindObjectsOfType<ElementContentsMark>();
                    marks.ArrayEvent(v => v.UpdateMarks());
                    break;

                case CMD.get_user_energy:
                    energyStatus = block.Convert<NetData.StatusEnergy>();
                    // The receive moment is recorded in server time next to the energy values.
                    energyStatus.reciveTime = ServerTime;
                    break;

                case CMD.get_user_coupons:
                    invenCoupon = block.ConvertToInData<NetData.Coupon[]>("coupon_list")?.ToList();
                    invenCoupon = invenCoupon ?? new List<NetData.Coupon>();
                    break;

                case CMD.get_magic_gacha_acc_rewards:
                    magicGachaRewardInfo = block.Convert<NetData.MagicGachaRewardInfo>();
                    break;

                case CMD.set_magic_gacha_acc_rewards:
                    break;

                case CMD.get_badges:
                    checkNew = block.Convert<NetData.NewBadgeObj>();
                    break;

                // The VIP flag is copied onto the cached user and the avatar is refreshed, so user
                // must already be loaded.
                case CMD.get_vip:
                    vipStatus = block.Convert<NetData.StatusVIP>();
                    user.vip = vipStatus.vip;
                    SetUpdateAvatar();
                    break;

                case CMD.get_winners:
                    syncWinnerInfo = block.Convert<NetData.SyncWinnerInfo>();
                    break;

                case CMD.signup:
                case CMD.signin:
                    // Sign-up and sign-in share the same handling: identity values go into
                    // DynamicEnvironment, and the session values come from the user block.
                    user = block.Convert<NetData.User>();

                    if (user == null)
                        return;

                    DynamicEnvironment.OriginUserSeq = user.user_seq;
                    DynamicEnvironment.OriginToken = user.token;
                    DynamicEnvironment.OriginKa = user.ka;

                    ServerTime = user.server_time;
                    // ui_off is a comma-separated list, so "a,b" becomes the two entries "a" and
                    // "b".
                    _ui_off = user.ui_off.Split(',');
                    _s_url = user.s_url;
                    ProfileBlockTime = user.ment_block;
                    login_plus = user.login_plus;
                    // Local push setup runs last, after ServerTime and the other login values have
                    // been stored.
                    LoadLocalPush();
                    break;

                case CMD.set_cody_save:
                case CMD.set_cody_del:
                case CMD.set_cody_puton:
                    break;

                case CMD.get_couple_monetary_list:
                    // The received list is wrapped in a new CoupleMonetary object, so every update
                    // replaces the previous object.
                    coupleMonetary = new NetData.CoupleMonetary(block.ConvertToInData<NetData.CoupleMonetary.Monetary[]>("list"));
                    break;

                case CMD.get_hottime:
                    hotTimeStatus = block.Convert<NetData.HotTimeStatus>();
                    // The registration time is stamped with the current ServerTime when the
                    // hot-time status arrives.
                    hotTimeStatus.SetRegTime = ServerTime;
                    break;

                case CMD.set_surprise_dc_renew:
                    break;

                case CMD.get_fashion_sale:
                    fashionSaleInfo = block.Convert<NetData.FashionSale>();

                    if (fashionSaleInfo == null)
                        return;
                    // The remaining seconds become an absolute end moment; with remain_sec 3600,
                    // pivotTime is one hour after the current ServerTime.
                    fashionSaleInfo.pivotTime = ServerTime.AddSeconds(fashionSaleInfo.remain_sec);
                    break;

                case CMD.get_fam_buff:
                    famBuffInfo = block.Convert<NetData.FamBuff>();
                    // A null result is replaced by a default FamBuff, so famBuffInfo is never left
                    // null by this command.
                    famBuffInfo = famBuffInfo != null ? famBuffInfo : new NetData.FamBuff();
                    break;
            }
        }

        /// <summary>
        /// When the costume carries a motion, upserts a Motion built from param.set_motion_id with
        /// the costume's expiry into MotionList. An existing motion with that id is overwritten,
        /// and costumes without a motion change nothing.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = false)]
        static void UpdateCostumeMotion(NetData.Costume pCostume, bool pRemove = false)
        {
            NetData.Motion motion;
            int itemIdx;

            if (pCostume.hasMotion)
            {
                motion = new NetData.Motion(pCostume.param.set_motion_id, pCostume.expire_dt);
                itemIdx = invenCostume.GetMotionIndexID(motion.motion_id);

                if (itemIdx > -1)
                    invenCostume.MotionList[itemIdx] = motion;
                else
                    invenCostume.MotionList.Add(motion);
            }
        }

        /// <summary>
        /// Each of the following setters writes one value straight into the cached user or VIP
        /// status. Each needs that object to exist already.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = false)]
        static void CustomApplyReciveUserMent(string pMent)
        {
            user.ment = pMent;
        }

        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = false)]
        static void CustomApplyReciveUserMarkVIP(bool pShow)
        {
            // The VIP title flag is kept as the string "y" or "n", not as a bool.
            vipStatus.vip_title = pShow ? "y" : "n";
        }

        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = false)]
        static void CustomApplyReciveUserNickColor(int pColorIdx)
        {
            vipStatus.nick_color = pColorIdx;
        }

        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = false)]
        static void CustomApplyReciveUserNickName(string pNick)
        {
            user.nickname = pNick;
        }

        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = false)]
        static void CustomApplyReciveUserGrade(int pGrade)
        {
            user.grade = pGrade;
        }

        /// <summary>
        /// Removes spent gems from the cached balances by adding a negative amount: an entry with
        /// qty 3 calls SetAdd with -3 for that gem.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = false)]
        static void CustomApplyDelGems(List<NetMsg.Request.ParamGem> pDelGems)
        {
            for (int delGemIdx = 0; delGemIdx < pDelGems.Count; delGemIdx++)
            {
                monetary.SetAdd(pDelGems[delGemIdx].gem, -pDelGems[delGemIdx].qty);
            }
        }

        /// <summary>
        /// The quantity is taken from qty_days and added to the balance named by the obtain id.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = false)]
        static void CustomApplyMonetary(NetData.ObtainObj pAddObtain)
        {
            monetary.SetAdd(pAddObtain.id, pAddObtain.qty_days);
        }

        /// <summary>
        /// Adds an obtained emoticon only if its id is not owned yet, so a duplicate grant is
        /// ignored. The inventory is created first if it does not exist.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = false)]
        static void CustomApplyEmotICO(NetData.ObtainObj pAddObtain)
        {
            int itemIdx;

            invenCostume = invenCostume ?? new NetData.WearableInven();
            itemIdx = invenCostume.GetEmoticonIndexID(pAddObtain.id);

            // The single-argument constructor is used here, so no expiry from the obtain object is
            // passed in.
            if (itemIdx < 0)
                invenCostume.EmoticonList.Add(new NetData.Emoticon(pAddObtain.id));
        }

        /// <summary>
        /// Same rule as the emoticon case above: the inventory is created if needed, and the motion
        /// is added only when its id is missing.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = false)]
        static void CustomApplyMotion(NetData.ObtainObj pAddObtain)
        {
            int itemIdx;

            invenCostume = invenCostume ?? new NetData.WearableInven();
            itemIdx = invenCostume.GetMotionIndexID(pAddObtain.id);

            if (itemIdx < 0)
                invenCostume.MotionList.Add(new NetData.Motion(pAddObtain.id));
        }

        /// <summary>
        /// Adds qty_days to the cached energy, so energyStatus must already be loaded.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = false)]
        static void CustomApplyEnergy(NetData.ObtainObj paddObtain)
        {
            energyStatus.energy += paddObtain.qty_days;
        }

        /// <summary>
        /// Applies a reward list to the caches by type. Currency-like types change balances, energy
        /// adds to the energy count, and costume or set rewards only raise IsNeedCostumeRefresh so
        /// the costume data can be fetched again. Other types are ignored.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = false)]
        static void CustomApplyObtain(List<NetData.ObtainObj> pObtains)
        {
            if (pObtains == null)
                return;

            for (int obtainIdx = 0; obtainIdx < pObtains.Count; obtainIdx++)
            {
                // A null entry ends processing of the whole list, so later entries are not
                // applied.
                if (pObtains[obtainIdx] == null)
                    return;

                switch (UIHelper.ToEnumObtain(pObtains[obtainIdx].type))
                {
                    case UIHelper.ObtainType.money:
                    case UIHelper.ObtainType.ticket:
                    case UIHelper.ObtainType.gem:
                    case UIHelper.ObtainType.medal:
                    case UIHelper.ObtainType.reform:
                        CustomApplyMonetary(pObtains[obtainIdx]);
                        break;
                    // Costume and set rewards do not change the inventory here; they only set the
                    // refresh flag.
                    case UIHelper.ObtainType.costume:
                    case UIHelper.ObtainType.set:
                        IsNeedCostumeRefresh = true;
                        break;
                    case UIHelper.ObtainType.energy:
                        CustomApplyEnergy(pObtains[obtainIdx]);
                        break;
                }
            }
        }
        #endregion

        #region 결과에 따른 에러메세지

        /// <summary>
        /// Hides the TCP loading indicator, then opens a 700x500 confirm alert whose text is the
        /// system string named after the error code.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = false)]
        static void ShowMsgReciveError(NetMsg.NetMsgReq pMsgSet, NetResult pResult, OnInvalidCheckCompleteList pCallback)
        {
            UISceneController.Instance.compLoader.SetShow(PreventLoader.Type.TCP, false);
            UISceneController.Instance.compAlert.DoCommand(AlertBox.Act.OPEN, new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 500), NetTable.GetSystemTxt(((ErrorCode)pResult.resultCode).ToString()), 32, "message_btn_confirm", "message_btn_cancel"), (t =>
                  {
                      // The caller is notified only when the user picks OK, and gets the error
                      // code with an empty block list. Cancel just closes the alert.
                      if (pCallback != null && t == AlertBox.UserSelect.OK)
                          pCallback((ErrorCode)pResult.resultCode, new List<NetMsg.NetMsgRes.NetMsgResBlock>());
                  }));
        }

        /// <summary>
        /// Shows an error alert whose callback ignores the user's choice, so either button quits
        /// the application.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = false)]
        static void ShowExitError(ErrorCode pErrorCode)
        {
            UISceneController.Instance.compAlert.DoCommand(AlertBox.Act.OPEN, 
                new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(pErrorCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel"), 
                (t => UnityEngine.Application.Quit()));
        }
        #endregion

        #region 서버 응답 유효성 체크[common]

        /// <summary>
        /// Decodes result.data into response blocks and returns an error code, writing that code
        /// into result.resultCode as well.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = false)]
        public static int CheckValidMsgBlock(out List<NetMsg.NetMsgRes.NetMsgResBlock> cmdList, NetResult result)
        {
            // The whole payload is parsed as one NetMsgRes, and res_list holds one block per
            // command.
            var res = NJson.Decode<NetMsg.NetMsgRes>(result.data);
            cmdList = new List<NetMsg.NetMsgRes.NetMsgResBlock>();

            if (res.res_list != null)
            {
                for (int i = 0; i < res.res_list.Count; i++)
                {
                    // Blocks with code 0 or ERROR_PROGRESS count as success and do not change the
                    // result code.
                    if (NetException(res.res_list[i].err_cd))
                        continue;

                    // Each failing block overwrites the code, so with block codes 0, X and 0 the
                    // method returns X, and with several failures the last one wins. With no
                    // failing block, the code already on result is returned unchanged.
                    result.resultCode = res.res_list[i].err_cd;

                    switch ((ErrorCode)result.resultCode)
                    {
                        case ErrorCode.ERROR_COUPLE_MISSION_01:
                        case ErrorCode.ERROR_COUPLE_MISSION_02:
                        case ErrorCode.ERROR_COUPLE_MISSION_03:
                        case ErrorCode.ERROR_COUPLE_MISSION_04:
                        case ErrorCode.ERROR_COUPLE_MISSION_05:
                        case ErrorCode.ERROR_COUPLE_MISSION_06:
                        case ErrorCode.ERROR_COUPLE_MISSION_07:
                        case ErrorCode.ERROR_COUPLE_MISSION_08:
                        case ErrorCode.ERROR_COUPLE_MISSION_09:
                            {
                                cmdList = res.res_list;
                                break;
                            }

                        case ErrorCode.ERROR_USER_TOURNAMENT_25:
                        case ErrorCode.ERROR_PROFILE_IMAGE_BLOCK_00:
                        case ErrorCode.ERROR_CHATTING_BILLBOARD_NOTICE_01:
                            {
                                cmdList.Add(res.res_list[i]);
                                break;
                            }

                        default:
                            break;
                    }
                }

                // Whenever res_list exists, cmdList ends up as the full decoded block list,
                // failing blocks included.
                cmdList = res.res_list;
                return result.resultCode;
            }

            // A response with no res_list at all is reported as -99999.
            result.resultCode = -99999;
            return result.resultCode;
        }
        #endregion

        /// <summary>
        /// Runs Send as a coroutine and then invokes pCallback with a NetResult. That result is the
        /// one Send reported when NetException accepted its code; otherwise it is the fresh,
        /// default NetResult.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = false)]
        public IEnumerator SendAndRecieve(NetMsg.NetMsgReq pNetReqMsg, bool isRetry, delegete_callback pCallback)
        {
            bool result = false;
            NetResult resultCode = new NetResult();

            if (isRetry)
            {
                int tryCount = 0;

                // tryCount counts frames waited, not send attempts, and the inner wait loop shares
                // it. Once the wait ends, either success breaks out, or the counter has reached
                // networkTryOut and the outer loop stops too, so this branch issues one Send.
                while (tryCount < networkTryOut)
                {
                    // Send is started without being awaited, and its callback sets result only for
                    // an accepted code. The wait loop below polls that flag once per frame.
                    NetManager.Instance.StartCoroutine(Send(pNetReqMsg, x =>
                    {
                        if (NetException(x.resultCode))
                        {
                            result = true;
                            resultCode = x;
                        }
                    }));

                    while (tryCount < networkTryOut)
                    {
                        if (result == true)
                        {
                            break;
                        }

                        yield return null;

                        tryCount++;
                    }

                    // If no accepted result came within networkTryOut frames, the exit alert
                    // opens, and pCallback still runs afterwards with the default NetResult.
                    if (result == false)
                    {
                        ShowExitError(ErrorCode.ERROR_STATUS_CODE_01);
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else
            {
                // Without retry, this coroutine waits for Send to complete before calling back.
                yield return StartCoroutine(Send(pNetReqMsg, x =>
                {
                    if (NetException(x.resultCode))
                    {
                        result = true;
                        resultCode = x;
                    }
                }));
            }

            if (pCallback != null)
                pCallback(resultCode);
        }

        /// <summary>
        /// Returns true when a code means success: 0 or ERROR_PROGRESS. Every other code returns
        /// false and is treated as an error by the callers above.
        /// </summary>
        [System.Reflection.Obfuscation(Feature = "renaming", Exclude = false)]
        public static bool NetException(int pErrCode)
        {
            if (pErrCode == 0)
                return true;

            switch ((ErrorCode)pErrCode)
            {
                case ErrorCode.ERROR_PROGRESS:
                    return true;
            }
            return false;
        }
    }
}
