/*
 * Runs a character-creation flow as a UI state. It waits for a push token, then has the player
 * pick a sex and enter a nickname, asks the server to create the account, optionally takes a
 * recommender name, and finally loads user data and changes scene or page. Progress is kept in
 * _nowPhase, which the Escape handler in OnUpdate reads to decide how to step back. Panels slide
 * with LeanTween, and button listeners are cleared and re-added each time a panel is shown. Server
 * requests show a loader and clear _isUseAbleBack until their callbacks set it again.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

using GameLib;

public class IntroMakeCharacter : UIBaseState
{
	public IntroMain introCtrl;
	public UnityEngine.UI.Button btnSetSex;
	public UnityEngine.UI.Button btnSetNick;
	public UnityEngine.UI.Button btnSetRecommender;
    public UnityEngine.UI.Button btnBackToSex;
    public UnityEngine.UI.Button btnBackToNick;

    public Button[] btnSexTypes;
	public GameObject[] dimSexs;
	public GameObject spotLight;
	public GameObject footCircle;
	public GameObject singup3d;
	public RectTransform rootSex;
	public RectTransform rootNick;
	public RectTransform rootRecommender;
	public NInputFieldCtrl inputNick;
	public NInputFieldCtrl inputRecommender;
	/// <summary>
	/// x is the horizontal target for every panel tween. y is the off-center distance: panels leave
	/// to y=650, or to y=-650 when pToBottom is true, and arrive at y=0.
	/// </summary>
	static readonly Vector2 MOVE_POS = new Vector2(228,650);
	private GameLib.AvatarController	dummyAvatar;
	/// <summary>
	/// While true, clicks on the sex buttons and the sex confirm button are ignored.
	/// UpdateDummyAvatar sets it and SpwanDummyAvatar clears it.
	/// </summary>
	private bool                        isSpwaning;

	/// <summary>
	/// 0 means no sex chosen yet. Button i stores i+1. SpwanDummyAvatar uses the male avatar for 1
	/// and the female one for any other value, and OnRequestServerCreate sends it cast to
	/// UIHelper.Gender.
	/// </summary>
	private int							selectSex;
	private string						selectNick;
	private string						selectRecommender;

    /// <summary>
    /// NONE is used only as the starting value of a local in OnUpdate.
    /// </summary>
    enum Phase
    {
        NONE = -1,
        SetSex = 0,
        SetNick = 1,
        SetConfirm1 = 2,
        SetRecommender = 3,
        SetConfirm2 = 4,
        Finish =5,
    }

    /// <summary>
    /// Before OnUpdate sets it, this holds the enum's default value 0, which is SetSex.
    /// </summary>
    Phase _nowPhase;
    /// <summary>
    /// Gates Escape handling in OnUpdate. It is false while a server request is pending.
    /// </summary>
    bool _isUseAbleBack;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void OnEnter()
	{
		_isUseAbleBack = true;
		base.gameObject.SetActive(true);
		introCtrl.SetActive3dCam(true);
		introCtrl.SetActivateDefault(false);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override IEnumerator OnUpdate()
	{
		bool b_IsShowAlert = false;
		Phase pNowPhase = Phase.NONE;
		// Token registration must finish before any UI is shown, because GCM_TOKEN is later passed
		// to AccountCreate.
		SingletonWithMono<NPluginController>.Instance.RegisterToken();
		while (!SingletonWithMono<NPluginController>.Instance.IsTokenComplete)
		{
			yield return WaitSecond.EndOfFrame;
		}
		AccountConfiguration.Instance.GCM_TOKEN = SingletonWithMono<NPluginController>.Instance.Token;
		this.UpdateNextShowPhase(Phase.SetSex);
		while (true)
		{
			yield return (null);
			// Escape does nothing while _isUseAbleBack is false, so no back step can run during a
			// server request.
			if (this._isUseAbleBack && Input.GetKeyUp(KeyCode.Escape))
			{
				// Counts an alert only if it is shown and not still opening, so a key release
				// during the opening animation does not close it.
				b_IsShowAlert = (UISceneController.Instance.IsShowAlert() && UISceneController.Instance.compAlert.STATEPOP != AlertBox.State.OPENNING);
				pNowPhase = this._nowPhase;
				switch (pNowPhase)
				{
				// The creation confirmation is closed and the nickname panel slides back in with
				// fresh listeners.
				case Phase.SetConfirm1:
                    {
                        if (b_IsShowAlert)
                        {
                            UISceneController.Instance.HideAlert();
                            this.UpdateSetNickShowPhase();
                        }
                        break;
                    }
				// With no alert up, Escape submits the recommender field like the buttons do. An
				// empty field therefore leads to the skip-recommender prompt.
				case Phase.SetRecommender:
                    {
                        if (!b_IsShowAlert)
                        {
                            this.RecommenderBtnEvent();
                        }
                        else
                        {
                            UISceneController.Instance.HideAlert();
                        }
                        break;
                    }
				// Closes the recommender prompt and returns to recommender input, which also
				// resets _nowPhase to SetRecommender.
				case Phase.SetConfirm2:
                    {
                        if (b_IsShowAlert)
                        {
                            UISceneController.Instance.HideAlert();
                            this.ShowUIRecommender();
                        }
                        break;
                    }
				// The exit prompt is awaited, so no further Escape presses are handled by this
				// loop until it closes.
				case Phase.SetSex:
                    {
                        if (!UISceneController.Instance.IsShowAlert())
                        {
                            yield return StartCoroutine(this.OnShowExitPop());
                        }
                        break;
                    }
				// Without an alert, Escape goes back from nickname entry to sex selection.
				case Phase.SetNick:
                    {
                        if (b_IsShowAlert)
                        {
                            UISceneController.Instance.HideAlert();
                        }
                        else
                        {
                            this.UpdateSetSextShowPhase();
                        }
                        break;
                    }
				}
				// Waits one more frame so the same key release is not handled twice.
				yield return WaitSecond.EndOfFrame;
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private IEnumerator OnShowExitPop()
	{
		bool _isWait = true;
		// Gives the key release that opened this prompt a frame to pass before the alert is
		// created.
		yield return (WaitSecond.EndOfFrame);
		// Confirm quits the application. Cancel only ends the wait below.
		AlertBox.AlertParam paramAlert = new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(700,500), NetTable.GetSystemTxt("app_exit_confirm"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
		UISceneController.Instance.AlertBox(paramAlert, delegate(AlertBox.UserSelect pResult)
		{
			_isWait = false;
			if (pResult == AlertBox.UserSelect.CONFIRM)
			{
				Application.Quit();
			}
		});
		// The wait ends either through the alert callback or when Escape hides the alert once it
		// is past its opening state.
		while (_isWait)
		{
			if (Input.GetKeyUp(KeyCode.Escape) && UISceneController.Instance.compAlert.STATEPOP != AlertBox.State.OPENNING)
			{
				UISceneController.Instance.HideAlert();
				break;
			}
			yield return (null);
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public override void OnLeave()
	{
		base.gameObject.SetActive(false);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
    void UpdateNextShowPhase(Phase pProcessPhase)
    {
		// The phase is recorded before the switch, so SetRecommender is stored even though it
		// triggers nothing here.
		this._nowPhase = pProcessPhase;
		switch (pProcessPhase)
		{
		case Phase.SetSex:
			// Sex selection slides in after a 0.2 s delay, and its buttons are wired only when the
			// tween completes.
			this.MoveCenterFromAny(this.rootSex, MOVE_POS, 0.6f, 0.2f, delegate
			{
				this.ShowUISex();
			});
			break;
		case Phase.SetNick:
			this.MoveCenterFromAny(this.rootNick, MOVE_POS, 0.6f, 0, delegate
			{
				this.ShowUINick();
			});
			// The sex panel leaves downward (y=-650) while the nickname panel enters.
			this.MoveOutFromCenter(true, this.rootSex, MOVE_POS, 0.3f, 0.05f, delegate
			{
				this.rootSex.gameObject.SetActive(false);
			});
			break;
		case Phase.SetConfirm1:
			{
				// A confirm answer to this prompt triggers the account-create request. Cancel
				// returns to nickname entry.
				AlertBox.AlertParam conAlertPram = new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(800, 400), NetTable.GetUITxt("creat_char_finish"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
				UISceneController.Instance.AlertBox(conAlertPram, new AlertBox.OnCallbackUserSelected(this.OnEncoreOKMessageResponse));
				break;
			}
		case Phase.SetRecommender:
			break;
		case Phase.SetConfirm2:
			// An empty recommender goes to the skip prompt instead of asking to confirm a name.
			if (string.IsNullOrEmpty(this.selectRecommender))
			{
				this.NotRecommenderNextAlert();
			}
			else
			{
				AlertBox.AlertParam conAlertPram = new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(800, 400), string.Format(NetTable.GetUITxt("creat_char_recommender_msg_01"), this.selectRecommender), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
				UISceneController.Instance.AlertBox(conAlertPram, new AlertBox.OnCallbackUserSelected(this.RecommenderMessageResponse));
			}
			break;
		// Finish is reached after a recommender is accepted by the server or skipped.
		case Phase.Finish:
			this.OnLoadGameDataFromServer();
			break;
		}
    }

	[MethodImpl(MethodImplOptions.NoInlining)]
    void NotRecommenderNextAlert()
    {
        AlertBox.AlertParam conAlertPram = new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE, new Vector2(800, 400), NetTable.GetUITxt("creat_char_recommender_msg_00"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
        UISceneController.Instance.AlertBox(conAlertPram, new AlertBox.OnCallbackUserSelected(this.OnNotRecommenderMessageResponse));
    }

	[MethodImpl(MethodImplOptions.NoInlining)]
    void UpdateSetSextShowPhase()
	{
		// Back step to sex selection. The nickname and recommender panels leave upward (y=650) and
		// the phase is set directly, with no entry delay.
		this.MoveCenterFromAny(this.rootSex, MOVE_POS, 0.6f, 0, delegate
		{
			this.ShowUISex();
		});
		this.MoveOutFromCenter(false, this.rootNick, MOVE_POS, 0.3f, 0.05f, delegate
		{
			this.rootNick.gameObject.SetActive(false);
		});
		this.MoveOutFromCenter(false, this.rootRecommender, MOVE_POS, 0.3f, 0.05f, delegate
		{
			this.rootRecommender.gameObject.SetActive(false);
		});
		this._nowPhase = Phase.SetSex;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	void UpdateSetNickShowPhase()
    {
        // Back step to nickname entry. The sex and recommender panels leave upward and the phase
        // is set to SetNick.
        MoveCenterFromAny(this.rootNick, MOVE_POS, 0.6f, 0f, delegate
        {
            this.ShowUINick();
        });
        MoveOutFromCenter(false, this.rootSex, MOVE_POS, 0.3f, 0.05f, delegate
        {
            this.rootSex.gameObject.SetActive(false);
        });
        MoveOutFromCenter(false, this.rootRecommender, MOVE_POS, 0.3f, 0.05f, delegate
        {
            this.rootRecommender.gameObject.SetActive(false);
        });
		this._nowPhase = Phase.SetNick;
	}
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	void MoveOutFromCenter(bool pToBottom, RectTransform target, Vector2 to, float duration = 0.3f, float delay = 0.1f, System.Action onTweenComplete = null)
	{
		// With pToBottom the target y is negated; for example, MOVE_POS gives (228,-650) instead
		// of (228,650). Every caller in this class passes a completion callback.
		LeanTween.move(target, new Vector3(to.x, (!pToBottom) ? to.y : -to.y, 0), duration).setEase(LeanTweenType.easeSpring).setDelay(delay).setOnComplete(delegate
		{
			onTweenComplete();
		});
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	void MoveCenterFromAny(RectTransform target, Vector2 to, float duration = 0.6f, float delay = 0.1f, System.Action onTweenComplete = null) 
	{
		// The target is activated first so it is visible while it moves to (to.x, 0).
		target.gameObject.SetActive(true);
		LeanTween.move(target, new Vector3(to.x, 0, 0), duration).setDelay(delay).setEase(LeanTweenType.easeOutBack).setOnComplete(delegate
		{
			onTweenComplete();
		});
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	void ShowUISex()
	{
		// Clears any leftover spawn flag so the buttons respond once the panel is shown.
		this.isSpwaning = false;
		this.btnSetSex.onClick.RemoveAllListeners();
		this.btnSetSex.onClick.AddListener(delegate
		{
			// The confirm button does nothing until a sex has been picked.
			if (this.selectSex == 0)
			{
				return;
			}
			if (this.isSpwaning)
			{
				return;
			}
			// Listeners are removed before advancing, so a second click cannot start the nickname
			// phase twice.
			this.btnSetSex.onClick.RemoveAllListeners();
			this.UpdateNextShowPhase(Phase.SetNick);
		});
		for (int i = 0; i < this.btnSexTypes.Length; i++)
		{
			// A per-iteration copy is captured because every lambda would otherwise share the
			// single loop variable and see its final value.
			int captrue = i;
			this.btnSexTypes[captrue].onClick.RemoveAllListeners();
			this.btnSexTypes[captrue].onClick.AddListener(delegate
			{
				if (this.isSpwaning)
				{
					return;
				}
				// Button index 0 maps to sex 1, index 1 to sex 2.
				this.UpdateDummyAvatar(captrue + 1);
				this.ShowUISexBtnUpdate();
			});
		}
		ShowUISexBtnUpdate();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	void ShowUISexBtnUpdate()
	{
		// With nothing chosen, every dim overlay is on. With selectSex=2, only dimSexs[1] is
		// turned off.
		for (int i = 0; i < this.dimSexs.Length; i++)
		{
			bool noneSelected = this.selectSex == 0;
			if (noneSelected)
			{
				this.dimSexs[i].SetActive(true);
			}
			else
			{
				this.dimSexs[i].SetActive(i + 1 != this.selectSex);
			}
		}
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	void ShowUINick()
	{
		this.btnBackToSex.onClick.RemoveAllListeners();
		this.btnBackToSex.onClick.AddListener(delegate
		{
			this.btnBackToSex.onClick.RemoveAllListeners();
			this.UpdateSetSextShowPhase();
		});
		// Activates the 3D root that the dummy avatar is parented to.
		this.singup3d.SetActive(true);
		this.btnSetNick.onClick.RemoveAllListeners();
		this.btnSetNick.onClick.AddListener(delegate
		{
			// An empty nickname, a banned word, or a failed blank check all show the same failure
			// message.
			if (string.IsNullOrEmpty(this.inputNick.text) || FilterHelper.IsBanword(this.inputNick.text, FilterHelper.FilterType.LOGIN) || FilterHelper.IsInBlank(this.inputNick.text))
			{
				AlertBox.AlertParam conAlertPram2 = new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 400), NetTable.GetUITxt("creat_char_fail_01"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
				UISceneController.Instance.AlertBox(conAlertPram2, null);
				return;
			}
			// The length limit applies after trimming. For example, " abcdefghi " trims to 9
			// characters and is rejected, while 8 characters pass.
			if (this.inputNick.text.Trim().Length > 8)
			{
				AlertBox.AlertParam paramAlert = new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 400), NetTable.GetUITxt("creat_char_fail_03"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
				UISceneController.Instance.AlertBox(paramAlert, null);
				return;
			}
			this.selectNick = this.inputNick.text.Trim();
			// The listener is removed before the confirmation prompt opens. Cancelling that prompt
			// re-wires it through ShowUINick.
			this.btnSetNick.onClick.RemoveAllListeners();
			this.UpdateNextShowPhase(Phase.SetConfirm1);
		});
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void RecommenderBtnEvent()
	{
		AlertBox.AlertParam paramAlert;
		// An empty recommender skips the banned-word check but still goes through the blank check.
		// If it passes, it is stored as empty, which leads to the skip prompt.
		if ((!string.IsNullOrEmpty(this.inputRecommender.text) && FilterHelper.IsBanword(this.inputRecommender.text, FilterHelper.FilterType.LOGIN)) || FilterHelper.IsInBlank(this.inputRecommender.text))
		{
			paramAlert = new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 400), NetTable.GetUITxt("creat_char_fail_01"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
			UISceneController.Instance.AlertBox(paramAlert, null);
			return;
		}
		// Uses the same 8-character trimmed limit as the nickname.
		if (this.inputRecommender.text.Trim().Length > 8)
		{
			paramAlert = new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 400), NetTable.GetUITxt("creat_char_fail_03"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
			UISceneController.Instance.AlertBox(paramAlert, null);
			return;
		}
		this.selectRecommender = this.inputRecommender.text.Trim();
		this.btnSetRecommender.onClick.RemoveAllListeners();
		this.UpdateNextShowPhase(Phase.SetConfirm2);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void ShowUIRecommender()
    {
        // Sets the phase here because the prompt responses return to this input without going
        // through UpdateNextShowPhase.
        this._nowPhase = Phase.SetRecommender;
        this.btnBackToNick.onClick.RemoveAllListeners();
        // Both the back-to-nick button and the confirm button are wired to RecommenderBtnEvent.
        this.btnBackToNick.onClick.AddListener(this.RecommenderBtnEvent);
        this.btnSetRecommender.onClick.RemoveAllListeners();
        this.btnSetRecommender.onClick.AddListener(this.RecommenderBtnEvent);
    }

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void UpdateDummyAvatar(int pSex)
	{
		// Picking the already selected sex does not respawn the avatar. A value of 0 is ignored,
		// so the selection never returns to none.
		if (this.selectSex == pSex)
		{
			return;
		}
		if (pSex == 0)
		{
			return;
		}
		this.selectSex = pSex;
		this.isSpwaning = true;
		this.SpwanDummyAvatar();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void SpwanDummyAvatar()
	{
		this.footCircle.SetActive(false);
		this.spotLight.SetActive(false);
		if (this.dummyAvatar != null)
		{
			// The previous avatar is destroyed immediately, so only one dummy avatar exists under
			// singup3d.
			UnityEngine.Object.DestroyImmediate(this.dummyAvatar.gameObject);
		}
		this.footCircle.SetActive(true);
		this.spotLight.SetActive(true);
		// selectSex 1 gives the male default NPC. Any other value gives the female one.
		string npcCodeID = (this.selectSex != 1) ? "default_female" : "default_male";
		AvatarBase pAvatarInfo = new AvatarBase(NetTable.GetNPCParam(npcCodeID));
		this.dummyAvatar = AvatarFactory.CreateAvatar(pAvatarInfo, true);
		// The avatar is hidden while it is reparented and placed at its fixed local pose, then
		// shown and made to play its jump-down.
		this.dummyAvatar.Hide();
		this.dummyAvatar.transform.parent = this.singup3d.transform;
		this.dummyAvatar.transform.localRotation = Quaternion.Euler(new Vector3(5f, 165f, 1f));
		this.dummyAvatar.transform.localPosition = new Vector3(-1.3f, -0.8f, 5.5f);
		this.dummyAvatar.Show();
		this.dummyAvatar.JumpDown(true);
		this.isSpwaning = false;
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
	private void OnRequestServerCreate()
    {
        // Back is disabled until WhileRequestServerCreateComplete runs.
        _isUseAbleBack= false;
        UISceneController.Instance.TCPLoader(true);
        // Sends the push token, the account credentials, the trimmed nickname, and the gender enum
        // name derived from selectSex.
        NetManager.AccountCreate(GameLib.AccountConfiguration.Instance.GCM_TOKEN , AccountConfiguration.Instance.ServerAccountType, AccountConfiguration.Instance.AccountID, AccountConfiguration.Instance.AccountAuth, this.selectNick, ((UIHelper.Gender)this.selectSex).ToString(), new NetManager.OnCompleteResult(this.WhileRequestServerCreateComplete));
    }
	
	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnRequestServerRecommender()
	{
		_isUseAbleBack= false;
		// A recommender equal to the player's own nickname (ordinal, case-sensitive) is rejected
		// locally without a request, and back is re-enabled.
		if (string.Equals(selectNick, selectRecommender))
		{
			AlertBox.AlertParam paramAlert = new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 300), NetTable.GetUITxt("creat_char_recommender_msg_03"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
			UISceneController.Instance.AlertBox(paramAlert, null);
			_isUseAbleBack = true;
			ShowUIRecommender();
			return;
		}
		UISceneController.Instance.TCPLoader(true);
		NetManager.AccountRcmd(this.selectRecommender, new NetManager.OnCompleteResult(this.WhileRequestServerRecommendComplete));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
    void OnEncoreOKMessageResponse(AlertBox.UserSelect pInputResult)
    {
        // Confirm sends the create request. Cancel returns to nickname entry with its listeners
        // re-wired.
        if (pInputResult == AlertBox.UserSelect.CONFIRM)
        {
            this.OnRequestServerCreate();
            return;
        }
        this._nowPhase = Phase.SetNick;
        this.ShowUINick();
    }

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void RecommenderMessageResponse(AlertBox.UserSelect pInputResult)
	{
		// Confirm sends the recommender request. Cancel returns to recommender input.
		if (pInputResult == AlertBox.UserSelect.CONFIRM)
		{
			this.OnRequestServerRecommender();
			return;
		}
		this.ShowUIRecommender();
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void OnNotRecommenderMessageResponse(AlertBox.UserSelect pInputResult)
	{
		// Cancel returns to recommender input. Confirm logs the skip and loads game data.
		if (pInputResult != AlertBox.UserSelect.CONFIRM)
		{
			this.ShowUIRecommender();
			return;
		}
		FirebaseLogEvnet.Instance.FirebaseLogEvent("FRIEND_RECOMMEND_SKIP");
		this.UpdateNextShowPhase(Phase.Finish);
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void WhileRequestServerCreateComplete(NetManager.ErrorCode pResultSinUpErrorcode)
    {
        AlertBox.AlertParam paramAlert;
        // The loader is turned off before any result alert is shown.
        UISceneController.Instance.TCPLoader(false);
        switch (pResultSinUpErrorcode)
        {
            // On success the game configuration is cleared and the method returns early, skipping
            // the reset below. The recommender panel appears only after the success alert closes.
            case NetManager.ErrorCode.CLEAR:
                {
                    paramAlert = new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 300), NetTable.GetUITxt("creat_char_succ"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
                    GameLib.GameConfiguration.Instance.Clear(true);
                    UISceneController.Instance.AlertBox(paramAlert, new AlertBox.OnCallbackUserSelected(this.CreateSucceededAlertResponse));
                    return;
                }
            // A duplicate nickname reshows the nickname panel and then also falls through to the
            // reset below.
            case NetManager.ErrorCode.ERROR_NICKNAME_DUPLICATE_0:
                {
                    paramAlert = new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 300), NetTable.GetSystemTxt(pResultSinUpErrorcode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
                    UISceneController.Instance.AlertBox(paramAlert, null);
                    this.UpdateSetNickShowPhase();
                    break;
                }
            default:
                {
                    // For any other error, confirming the alert quits the application.
                    paramAlert = new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 400), NetTable.GetSystemTxt(pResultSinUpErrorcode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
                    UISceneController.Instance.AlertBox(paramAlert, new AlertBox.OnCallbackUserSelected(CreateAlertResponse));
                    break;
                }
        }
        // Every non-success path re-enables back and returns to nickname entry.
        _isUseAbleBack = true;
        this._nowPhase = Phase.SetNick;
        this.ShowUINick();
    }
	
	[MethodImpl(MethodImplOptions.NoInlining)]
    private void WhileRequestServerRecommendComplete(NetManager.ErrorCode pResultRcmdErrorcode)
    {
		AlertBox.AlertParam paramAlert;
		UISceneController.Instance.TCPLoader(false);
		switch (pResultRcmdErrorcode)
		{
		// Both recommender-not-found codes show a message, then fall through to return to
		// recommender input.
		case NetManager.ErrorCode.ERROR_RECOMMENDER_NOT_FOUND:
			paramAlert = new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 300), NetTable.GetUITxt("creat_char_recommender_msg_02"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
			UISceneController.Instance.AlertBox(paramAlert, null);
			break;
		case NetManager.ErrorCode.ERROR_RECOMMENDER_NOT_FOUND1:
			paramAlert = new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 300), NetTable.GetUITxt("creat_char_recommender_msg_03"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
			UISceneController.Instance.AlertBox(paramAlert, null);
			break;
		// On success the method returns early, so _isUseAbleBack stays false while game data
		// loads.
		case NetManager.ErrorCode.CLEAR:
			FirebaseLogEvnet.Instance.FirebaseLogEvent("FRIEND_RECOMMEND_DONE");
			this.UpdateNextShowPhase(Phase.Finish);
			return;
		default:
			paramAlert = new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800, 400), NetTable.GetSystemTxt(pResultRcmdErrorcode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
			UISceneController.Instance.AlertBox(paramAlert, new AlertBox.OnCallbackUserSelected(RecommendAlertResponse));
			break;
		}
		// Every failure path re-enables back and reshows recommender input.
		_isUseAbleBack = true;
		ShowUIRecommender();
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
	private void OnLoadGameDataFromServer()
	{
		// The loader stays on until WhileReceviedGameData handles the result.
		UISceneController.Instance.TCPLoader(true);
		NetManager.InqueryUserInformation(new NetManager.OnCompleteResult(this.WhileReceviedGameData));
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private void WhileReceviedGameData(NetManager.ErrorCode pResultBasicErrorCode)
	{
		if (pResultBasicErrorCode == NetManager.ErrorCode.CLEAR)
		{
			// On success the 3D avatar root is hidden and the network is marked complete. The
			// loader stays on for the 1 s delay before navigation.
			this.singup3d.SetActive(false);
			UISceneController.Instance.IsCompleteNet = true;
			float delayTime = 1f;
			LeanTween.delayedCall(delayTime, delegate
			{
				UISceneController.Instance.TCPLoader(false);
				// The first tutorial scene is chosen only when tutorial A1 is incomplete and the
				// last progress is episode 1, stage 0. Otherwise the main page opens.
				if (!GameConfiguration.Instance.IsTutoComplete(TutorialMgr.Phase.A1) && GameConfiguration.Instance.LastEpi == 1 && GameConfiguration.Instance.LastStage == 0)
				{
					UISceneController.Instance.ChangeScene(UISceneController.Scene.Tutorial_1th, false, null, false);
				}
				else
				{
					UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_DEFAULT, true, true, false);
				}
				UISceneController.Instance.isRestartAble = true;
			});
			return;
		}
		// On failure the loader is turned off and an alert is shown. Confirming it quits the
		// application.
		UISceneController.Instance.TCPLoader(false);
		AlertBox.AlertParam paramAlert = new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), NetTable.GetSystemTxt(pResultBasicErrorCode.ToString()), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty);
		UISceneController.Instance.AlertBox(paramAlert, delegate (AlertBox.UserSelect res) {
			if (res == AlertBox.UserSelect.CONFIRM)
			{
				UnityEngine.Application.Quit();
			}
		});
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private static void CreateAlertResponse(AlertBox.UserSelect res)
	{
		// Cancel leaves the player at nickname entry, where WhileRequestServerCreateComplete
		// already placed them.
		if (res == AlertBox.UserSelect.CONFIRM)
		{
			UnityEngine.Application.Quit();
		}
	}

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void CreateSucceededAlertResponse(AlertBox.UserSelect res)
    {
        // The user's selection is ignored, so closing the success alert in any way continues to
        // the recommender step.
        this._isUseAbleBack = true;
        MoveOutFromCenter(true, this.rootNick, MOVE_POS, 0.3f, 0.05f, delegate
        {
            this.rootNick.gameObject.SetActive(false);
            // The recommender panel slides in only after the nickname panel has finished leaving
            // downward.
            MoveCenterFromAny(this.rootRecommender, MOVE_POS, 0.6f, 0, delegate
            {
                this.ShowUIRecommender();
            });
            FirebaseLogEvnet.Instance.FirebaseLogEvent("CHARACTOER_CREATE_DONE");
            // The PlayerPrefs key makes the AppsFlyer event fire at most once per stored
            // preference set, while the Firebase event fires every time.
            if (AppsFlyerLogEvent.Instance.HasPlayerPrefs("CHARACTOER_CREATE"))
            {
                return;
            }
            AppsFlyerLogEvent.Instance.AppsFlyerEventLog("CHARACTOER_CREATE", "CHARACTOER_CREATE_DONE");
            AppsFlyerLogEvent.Instance.SavePlayerPrefs("CHARACTOER_CREATE");
        });
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void RecommendAlertResponse(AlertBox.UserSelect res)
    {
        // Cancel leaves the player at recommender input, which WhileRequestServerRecommendComplete
        // has already reshown.
        if (res == AlertBox.UserSelect.CONFIRM)
        {
            UnityEngine.Application.Quit();
        }
    }
}
