/*
 * A two-contestant vote popup: it shows the vote theme, the stored vote count with a recharge
 * countdown, and progress toward a vote-count reward, and it lets the player fetch a pair of
 * users, pick one, and claim the reward. InitData fills the idle screen. The start button calls
 * RefreshVoteInfo, which loads two users, builds their avatars and switches to the voting layout.
 * A vote button calls OnVote, and its server reply runs ShowVoteResult, which plays effects,
 * removes the avatars and returns to the idle layout. The flags bStarting, bVoting and bReceiving
 * keep the three server requests from overlapping.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;
using static GameLib.NetManager;

public class PopFashionVote : GameLib.UIBasePopup
{
    #region < 사용 참조 >
    /// <summary>
    /// Avatars use this local transform under their avatarParent slot; the rotation is one degree
    /// about Y.
    /// </summary>
    private static readonly Vector3     AVATAR_SCALE    = new Vector3(230.0f, 230.0f, 230.0f);
    private static readonly Vector3     AVATAR_POSITION = new Vector3(0.0f, -235.0f, 0.0f);
    private static readonly Quaternion  AVATAR_ROTATION = Quaternion.Euler(new Vector3(0.0f, 1.0f, 0.0f));

    /// <summary>
    /// Index 0 of both effect arrays places objNiceEft under a niceParent slot, and index 1 places
    /// objWinEft under an avatarParent slot.
    /// </summary>
    private static readonly Vector3[]   EFFECT_POSITION = new Vector3[] { new Vector3(27.0f, 0.0f, -11.0f), new Vector3(-1.0f, -230.0f, -11.0f) };
    private static readonly Vector3[]   EFFECT_SCALE    = new Vector3[] { new Vector3(100.0f, 100.0f, 100.0f), new Vector3(190.0f, 190.0f, 190.0f) };

    /// <summary>
    /// VOTE_MAX_CNT caps stored votes, and the countdown stops once remain_cnt reaches it;
    /// VOTE_CHARGE_SEC is the 1800 seconds (30 minutes) that each recharge takes after the first
    /// server-given remainder.
    /// </summary>
    private static readonly int VOTE_MAX_CNT    = 10;
    private static readonly int VOTE_CHARGE_SEC = 1800;
    #endregion

    #region < 멤버 변수 >
    private System.Action       onCloseCallback;

    public Main                 mainScript;
    public Sprite               sprEnable, sprDisable, sprVoteStart;

    public Image[]              imgAvatarBg;
    public Image                imgReward;

    public Text[]               txtUserVote;
    public Text                 txtTheme, txtVoteCount, txtVoteRemain;
    public Text                 txtSliderVoteCount, txtRewardCnt;
    public Outline              outlineVoteStart;

    public Button[]             btnUserVote;
    public Button               btnClose, btnVoteStart, btnReward;
    public Slider               sliderVoteCount;

    public GameObject[]         avatarParent, objAvatarPrevent;
    public GameObject           objNiceEft, objWinEft, objVSMark;

    public Transform[]          niceParent;

    public AvatarBackground[]   avatarBackgrounds;

    /// <summary>
    /// voteInfo comes from InitData and is replaced by a full RefreshVoteInfo; the countdown and
    /// reward claim change its fields in place.
    /// </summary>
    private FashionVoteInfo     voteInfo;
    /// <summary>
    /// userList holds the two contestants in slot order (0 and 1), and avatarList holds their
    /// avatars at the same indices; AvatarExit empties both.
    /// </summary>
    private List<User>          userList = new List<User>();
    private List<AvatarController>  avatarList = new List<AvatarController>();

    /// <summary>
    /// Each flag is set when its request or animation starts and cleared when it ends, so the
    /// button handlers can ignore taps while another flow is running.
    /// </summary>
    private bool                bStarting;
    private bool                bVoting;
    private bool                bReceiving;
    #endregion

    public void                 SetCloseCallback(System.Action pCallback) { this.onCloseCallback = pCallback; }

    /// <summary>
    /// Listeners are rebound on each entry, multitouch is turned off while the popup is open, and
    /// all three flags start cleared.
    /// </summary>
    public override void        OnEnter()
    {
        SetInteraction();

        Input.multiTouchEnabled = false;
        this.mainScript = BaseMain<Main>.Instance;
        this.mainScript.SetActiveCam3dFromPopEnter(UIHelper.Cam3dDepth.OVERLAYPOP, 0.0f, 0.0f, -21.075f);

        this.bStarting = this.bVoting = this.bReceiving = false;
    }
    /// <summary>
    /// Teardown stops the countdown and destroys any avatars before the close callback runs;
    /// multitouch is restored only after base.OnLeave.
    /// </summary>
    public override void        OnLeave()
    {
        this.mainScript.SetActiveCam3dFromPopLeave(true, 0.0f, 0.0f, -8.43f);

        this.AvatarExit();
        base.StopCoroutine("RemainTimeCompute");
        if (this.onCloseCallback != null)
            this.onCloseCallback();

        base.OnLeave();
        Input.multiTouchEnabled = true;
    }

    /// <summary>
    /// RemoveAllListeners before each AddListener keeps repeated OnEnter calls from stacking
    /// duplicate handlers.
    /// </summary>
    private void                SetInteraction()
    {
        this.btnClose.onClick.RemoveAllListeners();
        this.btnClose.onClick.AddListener(() =>
        {
            if (UISceneController.Instance.IsAllowMoveBack)
                SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });

        this.btnVoteStart.onClick.RemoveAllListeners();
        this.btnVoteStart.onClick.AddListener(() =>
        {
            // The start button does nothing while a reward claim is pending, and it fires only one
            // refresh until RefreshVoteInfo clears bStarting.
            if (this.bReceiving)
                return;

            if (!this.bStarting)
            {
                this.bStarting = true;
                this.RefreshVoteInfo(true);
                return;
            }
        });

        this.btnReward.onClick.RemoveAllListeners();
        this.btnReward.onClick.AddListener(() =>
        {
            // A reward claim is refused while any other flow is active, and bReceiving blocks vote
            // and start taps until the server replies.
            if (this.bStarting || this.bVoting || this.bReceiving)
                return;

            this.bReceiving = true;
            OnVoteRewardReceive();
        });

        for (int i = 0; i < this.btnUserVote.Length; i++)
        {
            // The loop index is copied so each lambda keeps its own slot number instead of sharing
            // the final value of i.
            int captureIdx = i;
            this.btnUserVote[i].onClick.RemoveAllListeners();
            this.btnUserVote[i].onClick.AddListener(() =>
            {
                if (this.bReceiving)
                    return;

                // bVoting stays set until ShowVoteResult finishes or OnVote gets an error, so a
                // second tap cannot send another vote.
                if (!this.bVoting)
                {
                    this.bVoting = true;
                    this.OnVote(captureIdx);
                }
            });
        }
    }

    #region < 갱신 관련 >
    /// <summary>
    /// Sets up the idle, non-voting screen; userList is usually empty here, so every avatar
    /// background gets an empty value.
    /// </summary>
    public void                 InitData(string pVoteTheme, FashionVoteInfo pVoteInfo)
    {
        this.txtTheme.text      = pVoteTheme;
        this.voteInfo           = pVoteInfo;

        this.UpdateFashionVoteInfo();
        this.UpdateVoteState(false);
        this.UpdateAvatarBackground();
    }

    /// <summary>
    /// Restarts the countdown coroutine by name so that only one copy runs after voteInfo changes.
    /// </summary>
    public void                 UpdateFashionVoteInfo()
    {
        this.UpdateVoteRewardInfo();
        this.UpdateUserVoteText(false);

        base.StopCoroutine("RemainTimeCompute");
        base.StartCoroutine("RemainTimeCompute");
    }
    /// <summary>
    /// Avatars are appended and then indexed by i, so this needs avatarList to be empty on entry,
    /// or avatarList[i] would point at an old avatar.
    /// </summary>
    private void                UpdateAvatar()
    {
        for (int i = 0; i < this.userList.Count; i++)
        {
            this.avatarList.Add(AvatarFactory.CreateAvatar(new AvatarBase(this.userList[i]), true));
            this.avatarList[i].transform.SetParent(this.avatarParent[i].transform);
            this.avatarList[i].transform.localScale    = AVATAR_SCALE;

            this.avatarList[i].transform.localPosition = AVATAR_POSITION;
            this.avatarList[i].transform.localRotation = AVATAR_ROTATION;

            this.avatarList[i].JumpDownAndMyMotion(true);
            this.avatarList[i].UnsetIdoleStarEffect();
            this.avatarList[i].UnsetScoreStarEffect();
        }

        this.UpdateAvatarBackground();
    }
    private void                UpdateAvatarBackground()
    {
        for(int i = 0; i < this.avatarBackgrounds.Length; i++)
        {
            // Slots with no matching user get string.Empty; for example, with three backgrounds
            // and two users, slot 2 is given an empty value.
            this.avatarBackgrounds[i].SetData((this.userList.Count <= i) ? string.Empty : this.userList[i].deco.r, true);
        }
    }
    /// <summary>
    /// With pIsView false every vote button shows its plain label; with true each shows its count,
    /// and 0 where the array is shorter than the button list.
    /// </summary>
    private void                UpdateUserVoteText(bool pIsView, int[] pVoteCntList = null)
    {
        for (int i = 0; i < this.txtUserVote.Length; i++)
        {
            this.txtUserVote[i].text = (!pIsView) ? NetTable.GetUITxt("fashionista_audition_vote_button_00") : string.Format(NetTable.GetUITxt("common_number3"), (pVoteCntList.Length <= i) ? 0 : pVoteCntList[i]);
        }
    }
    private void                UpdateVoteRewardInfo()
    {
        // A vote_no above zero is taken as the next claimable reward step from the server;
        // otherwise one is looked up from the table using total_cnt.
        bool bimmediately   = (this.voteInfo.vote_no > 0);
        if(!bimmediately)
        {
            var param       = NetTable.GetFashionistasParamLastAndEqualOrMin(this.voteInfo.total_cnt);
            if(param != null)
                this.voteInfo.vote_no = param.vote_no;
        }

        int currentCnt      = this.voteInfo.total_cnt;
        int nextVoteCnt     = this.voteInfo.vote_no;

        this.txtSliderVoteCount.text        = string.Format(NetTable.GetUITxt("fashionista_audition_vote_giftcount"), currentCnt, nextVoteCnt);
        // Example: total_cnt 7 and vote_no 10 give a slider value of 0.7, and the reward button
        // stays disabled until total_cnt reaches 10.
        this.sliderVoteCount.value          = System.Convert.ToSingle(currentCnt) / System.Convert.ToSingle(nextVoteCnt);
        // The button is enabled only when vote_no was already positive before the table lookup and
        // total_cnt has reached it.
        this.btnReward.interactable         = bimmediately && !(nextVoteCnt > currentCnt);

        FashionistasParam param2 = NetTable.GetFashionistasParam(this.voteInfo.vote_no);
        this.UpdateVoteReward(param2);
    }
    private void                UpdateVoteReward(FashionistasParam pRewardParam)
    {
        if (pRewardParam != null)
        {
            // Energy and money use ready-made sprites; ticket, gem and box load an icon by path,
            // and box uses the gem icon name; any other type keeps the current sprite.
            UIHelper.ObtainType obtain  = UIHelper.ToEnumObtain(pRewardParam.rewar_type);

            switch (obtain)
            {
                case UIHelper.ObtainType.energy:    this.imgReward.sprite = SprRefer.Instance.GetEnergySprite();                        break;
                case UIHelper.ObtainType.money:     this.imgReward.sprite = SprRefer.Instance.GetMoneySprite(pRewardParam.reward_id);   break;
                case UIHelper.ObtainType.ticket:
                case UIHelper.ObtainType.gem:
                case UIHelper.ObtainType.box:
                    string spriteName           = (obtain == UIHelper.ObtainType.box) ? UIHelper.ICO.gem.ToString() : obtain.ToString();
                    string strtPath             = UIHelper.GetIconPath(spriteName, pRewardParam.reward_id);
                    this.imgReward.sprite       = ResourceManager.LoadSpriteICO(strtPath);
                    break;
            }

            this.txtRewardCnt.text              = string.Format(NetTable.GetUITxt("common_number3"), pRewardParam.reward_qty);
        }
        else
        {
            this.imgReward.sprite       = null;
            this.txtRewardCnt.text      = string.Format(NetTable.GetUITxt("common_number3"), 0);
        }
    }
    /// <summary>
    /// Enables or disables every vote button together; ShowVoteResult turns them off during the
    /// result animation and back on afterwards.
    /// </summary>
    private void                UpdateUserVoteBtnAble(bool pIsAble)
    {
        for (int i = 0; i < btnUserVote.Length; i++)
        {
            this.btnUserVote[i].image.sprite    = (!pIsAble) ? this.sprDisable : this.sprEnable;
            this.btnUserVote[i].interactable    = pIsAble;
        }
    }
    /// <summary>
    /// The layout toggle runs only when pIsForce is false; the countdown passes true so it
    /// refreshes only the vote count and start button without switching screens.
    /// </summary>
    private void                UpdateVoteState(bool pIsVoting, bool pIsForce = false)
    {
        if (!pIsForce)
        {
            this.objVSMark.SetActive(pIsVoting);
            this.btnVoteStart.gameObject.SetActive(!pIsVoting);

            int i;
            for (i       = 0; i < this.objAvatarPrevent.Length; i++)
            {
                this.objAvatarPrevent[i].SetActive(!pIsVoting);
            }

            for (i       = 0; i < this.btnUserVote.Length; i++)
            {
                this.btnUserVote[i].gameObject.SetActive(pIsVoting);
            }
        }

        // The start button is usable only while at least one stored vote remains.
        bool bVoteAble  = (voteInfo.remain_cnt > 0);
        this.btnVoteStart.image.sprite  = (!bVoteAble) ? this.sprDisable : this.sprVoteStart;
        this.btnVoteStart.interactable  = bVoteAble;

        this.outlineVoteStart.enabled   = bVoteAble;
        this.txtVoteCount.text          = string.Format(NetTable.GetUITxt("fashionista_audition_vote_giftcount"), this.voteInfo.remain_cnt, PopFashionVote.VOTE_MAX_CNT);
    }

    /// <summary>
    /// Counts down locally once per second from remain_sec and shows minutes and seconds.
    /// </summary>
    private IEnumerator         RemainTimeCompute()
    {
        // pAccSec is a local copy, so the countdown resumes from voteInfo.remain_sec only when the
        // coroutine is restarted.
        long pAccSec            = voteInfo.remain_sec;
        for (; ; )
        {
            if (this.voteInfo.remain_cnt >= PopFashionVote.VOTE_MAX_CNT)
            {
                this.txtVoteRemain.text         = string.Format(NetTable.GetUITxt("fashionista_audition_vote_recoverytime"), 0, 0);
                break;
            }
            else
            {
                // pSec receives the minutes and pMs the seconds: for example, 1500 gives 1500 %
                // 3600 / 60 = 25 and 1500 % 60 = 0, which shows 25 and 0.
                long pSec                       = pAccSec % 3600L / 60L;
                long pMs                        = pAccSec % 3600L % 60L;

                this.txtVoteRemain.text         = string.Format(NetTable.GetUITxt("fashionista_audition_vote_recoverytime"), pSec, pMs);
            }

            yield return new WaitForSeconds(1.0f);

            --pAccSec;
            // Each time the counter reaches zero, one vote is added and a new 1800-second cycle
            // starts; the loop ends on its next pass if that vote reaches the cap.
            if (pAccSec == 0)
            {
                pAccSec         = PopFashionVote.VOTE_CHARGE_SEC;
                this.voteInfo.remain_cnt++;
                this.UpdateVoteState(false, true);
            }
        }
    }
    #endregion

    #region < 투표 서버통신 관련 >
    private void                OnVote(int pWinerIdx)
    {
        // The loser index is the other slot, so a vote needs both contestants to be loaded.
        if (this.userList.Count == 0)
            return;

        int pLoserIdx                   = (pWinerIdx == 0) ? 1 : 0;
        // Back navigation stays locked until the result animation finishes or an error reply
        // arrives.
        UISceneController.Instance.IsAllowMoveBack  = false;

        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqVoteFashionUser(
            this.userList[pWinerIdx].user_seq, this.userList[pLoserIdx].user_seq, delegate (NetManager.ErrorCode pVoteError, int pWinUserCnt, int pLoseUserCnt)
            {
                UISceneController.Instance.TCPLoader(false);
                if (pVoteError == NetManager.ErrorCode.ERROR_NONE)
                {
                    // The server returns the winner's count first, so the counts are reordered
                    // into slot order; for example, a win in slot 1 with 12 and 5 becomes {5, 12}.
                    base.StartCoroutine(this.ShowVoteResult(pWinerIdx, pLoserIdx, (pWinerIdx == 0) ? new int[] { pWinUserCnt, pLoseUserCnt } : new int[] { pLoseUserCnt, pWinUserCnt }));
                }
                else
                {
                    UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), SingletonWithMono<FontManager>.Instance.GetText(FontManager.TableType.SYSTEM, pVoteError.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty));

                    this.bVoting                                = false;
                    UISceneController.Instance.IsAllowMoveBack  = true;

                    // This error code also closes the popup and returns to the main scene, after
                    // bVoting and back navigation have been reset.
                    if (pVoteError == NetManager.ErrorCode.ERROR_FASHIONISTA_VOTE_00)
                    {
                        SingletonWithMono<PopupManager>.Instance.ClosePopup();
                        UISceneController.Instance.BackToMain();
                    }
                }
        });
    }
    private void                RefreshVoteInfo(bool pIsAll)
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqInqueryFashionVoteInfo(
            pIsAll,
            delegate (NetManager.ErrorCode pError, FashionVoteInfo pVoteInfo, List<User> pFirstUser, List<User> pSecondUser)
            {
                UISceneController.Instance.TCPLoader(false);
                if (pError == ErrorCode.ERROR_NONE)
                {
                    if (pVoteInfo != null)
                    {
                        // Only a full refresh replaces voteInfo and loads contestants; otherwise
                        // just the countdown restarts with the existing data.
                        if (pIsAll)
                        {
                            // Both lists must be non-null, non-empty and have a non-null first
                            // entry; only the first user of each list is used.
                            if (pFirstUser != null && pSecondUser != null && pFirstUser.Count > 0 && pSecondUser.Count > 0 && pFirstUser[0] != null && pSecondUser[0] != null)
                            {
                                this.userList.Add(pFirstUser[0]);
                                this.userList.Add(pSecondUser[0]);
                                // Avatars are built before UpdateVoteState(true) shows the vote
                                // buttons, so a tap cannot reach OnVote with an empty userList.
                                this.UpdateAvatar();

                                this.voteInfo               = pVoteInfo;
                                this.UpdateFashionVoteInfo();
                                this.UpdateVoteState(true);
                            }
                            else
                            {
                                // If a contestant is missing, an alert is shown, the popup closes
                                // and the method returns before bStarting is cleared.
                                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetUITxt("fashionista_audition_vote_error_00"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty));

                                SingletonWithMono<PopupManager>.Instance.ClosePopup();
                                UISceneController.Instance.IsAllowMoveBack  = true;
                                return;
                            }
                        }

                        base.StopCoroutine("RemainTimeCompute");
                        base.StartCoroutine("RemainTimeCompute");
                    }
                }
                else
                    this.ShowErrorCode(pError);

                this.bStarting              = false;
            });
    }

    private void                OnVoteRewardReceive()
    {
        UISceneController.Instance.TCPLoader(true);
        NetManager.ReqGetFashionReward(
            this.voteInfo.vote_no,
            delegate (ErrorCode pError, int pNextVoteNum)
            {
                UISceneController.Instance.TCPLoader(false);
                if (pError == ErrorCode.ERROR_NONE)
                {
                    // The server's next step replaces vote_no, and UpdateVoteRewardInfo redraws
                    // the progress bar and reward icon for that step.
                    this.voteInfo.vote_no               = pNextVoteNum;
                    this.UpdateVoteRewardInfo();
                }
                else
                    this.ShowErrorCode(pError);

                // bReceiving is cleared on success and on error alike, so a failed claim can be
                // retried.
                this.bReceiving = false;
            });
    }
    #endregion

    #region < 투표 연출 >
    /// <summary>
    /// The result runs on a fixed timeline: effects and a 0.5-second tint of the loser's
    /// background, then counts after 1 second, then teardown after 1 more second.
    /// </summary>
    private IEnumerator         ShowVoteResult(int pWinerIdx, int pLoserIdx, int[] pUserVoteCntList)
    {
        this.ShowVoteEffect(pWinerIdx);
        UpdateUserVoteBtnAble(false);

        this.avatarList[pWinerIdx].VoteWin();
        this.avatarList[pLoserIdx].VoteLose();
        // The tint goes from white to gray with an ease-in curve, and the color is set back to
        // white directly at teardown.
        LeanTween.value(this.imgAvatarBg[pLoserIdx].gameObject, c => this.imgAvatarBg[pLoserIdx].color = c, Color.white, Color.gray, 0.5f).setEase(LeanTweenType.easeInQuad);

        yield return new WaitForSeconds(1.0f);

        this.objNiceEft.SetActive(false);
        this.UpdateUserVoteText(true, pUserVoteCntList);

        yield return new WaitForSeconds(1.0f);

        this.imgAvatarBg[pLoserIdx].color = Color.white;
        this.objWinEft.SetActive(false);

        // The avatars are destroyed and both lists are emptied, so the next start builds a new
        // pair through UpdateAvatar.
        this.AvatarExit();
        this.UpdateUserVoteBtnAble(true);

        this.UpdateVoteState(false);
        this.UpdateUserVoteText(false);

        // The flags are cleared one frame after teardown, so a tap in the same frame is still
        // blocked.
        yield return WaitSecond.EndOfFrame;

        this.bVoting    = false;
        UISceneController.Instance.IsAllowMoveBack = true;
    }
    /// <summary>
    /// Both cases differ only in the parent index; any index other than 0 or 1 shows no effect.
    /// </summary>
    private void                ShowVoteEffect(int pIdx)
    {
        switch (pIdx)
        {
            case 0:
                this.objNiceEft.transform.SetParent(niceParent[0]);
                this.objNiceEft.transform.localPosition = EFFECT_POSITION[0];
                this.objNiceEft.transform.localScale    = EFFECT_SCALE[0];
                this.objNiceEft.SetActive(true);

                this.objWinEft.transform.SetParent(this.avatarParent[0].transform);
                this.objWinEft.transform.localPosition  = EFFECT_POSITION[1];
                this.objWinEft.transform.localScale     = EFFECT_SCALE[1];
                this.objWinEft.SetActive(true);
                break;
            case 1:
                this.objNiceEft.transform.SetParent(niceParent[1]);
                this.objNiceEft.transform.localPosition = EFFECT_POSITION[0];
                this.objNiceEft.transform.localScale    = EFFECT_SCALE[0];
                this.objNiceEft.SetActive(true);

                this.objWinEft.transform.SetParent(this.avatarParent[1].transform);
                this.objWinEft.transform.localPosition  = EFFECT_POSITION[1];
                this.objWinEft.transform.localScale     = EFFECT_SCALE[1];
                this.objWinEft.SetActive(true);

                break;
        }
    }
    private void                AvatarExit()
    {
        int i = 0;
        for (; i < this.avatarList.Count; i++)
        {
            // DestroyImmediate removes the avatars in the same frame, before the lists are cleared
            // and the backgrounds are reset to empty.
            DestroyImmediate(this.avatarList[i].gameObject);
        }
        this.avatarList.Clear();
        this.userList.Clear();

        this.UpdateAvatarBackground();
    }
    #endregion

    #region < 에러 관련 >
    /// <summary>
    /// Unlike the vote error, which uses the FontManager system table, this alert takes its text
    /// from NetTable.GetSystemTxt, keyed by the error code name.
    /// </summary>
    private void                ShowErrorCode(ErrorCode errCode)
    {
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700.0f, 400.0f), NetTable.GetSystemTxt(errCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty));
    }
    #endregion
}
