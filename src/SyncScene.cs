/*
 * Runs the loading screen shown between scenes. When enabled, it picks a random entry from
 * NetTable.loadinSceneList, chosen by viewer type or by flag. It shows the container for that
 * entry's SyncType and fills its texts and textures, spawning avatars when needed. A coroutine
 * then moves the slider in phases while the scene named by UISceneController.Instance.MoveToScne
 * loads. Stage scenes first cache their BGM, then load additively and raise the partial-load
 * callback. The owner then reports progress through SetOnProgressCalcaulte and finally calls
 * Delete. winnerList, avatar, EnforceArriveRatio and bAvatarRankingMode are shared across these
 * steps.
 */
using GameLib;
using static GameLib.NetData;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class SyncScene : UIBehaviour
{
	/// <summary>
	/// Local scale and position presets for spawned avatars. CreateWinnerAvatars picks one set by
	/// whether the scene is fam, tournament or couple; the NORMAL values serve the single player
	/// avatar.
	/// </summary>
	private static readonly Vector3		AVATAR_SCALE_NORMAL				= new Vector3(360f, 360f, 360f);
	private static readonly Vector3		AVATAR_SCALE_RANK				= new Vector3(235f, 235f, 235f);
	private static readonly Vector3		AVATAR_SCALE_RANK_COUPLE		= new Vector3(210f, 210f, 210f);
	private static readonly Vector3		AVATAR_SCALE_TOURNAMENT			= new Vector3(290f, 290f, 290f);
	private static readonly Vector3		AVATAR_POSITION_NORMAL			= new Vector3(-353f, -295f, -200f);
	private static readonly Vector3		AVATAR_POSITION_RANK			= new Vector3(   0f, -311f, -200f);
	private static readonly Vector3		AVATAR_POSITION_RANK_COUPLE		= new Vector3(   0f, -255f, -200f);
	private static readonly Vector3		AVATAR_POSITION_TOURNAMENT		= new Vector3( 400f, -255f, -200f);
	private static readonly Quaternion	AVATAR_ROTATION					= Quaternion.Euler(new Vector3(0, -180, 0));
	private static readonly Vector3		FAM_CHAR_POSITION_RANK			= new Vector3(   0f, -245f, -300f);
	private static readonly Vector3		FAM_CHAR_POSITION_TOURNAMENT	= new Vector3( 396f, -245f, -300f);
	private static readonly Vector3		FAM_CHAR_SCALE_RANK				= new Vector3(220f, 220f, 220f);
	private static readonly Vector3		FAM_CHAR_SCALE_TOURNAMENT		= new Vector3(240f, 240f, 240f);
	private static readonly float		RANK_LOAD_TEXT_POS_Y			= -33.0f;

	/// <summary>
	/// The integer value of each member matters. It indexes objContainers and is cast from
	/// LoadingSceneParam.flag. Members from story onward show winners, and members from tourn_solo
	/// (9) onward are tournaments. Reordering would break all three uses.
	/// </summary>
	public enum SyncType
	{
		Avatar,
		Texture,
		TIP,
		STAR_2,
		story,
		level,
		battle,
		couple,
		fam,
		tourn_solo,
		tourn_team,
		tourn_couple,
		tourn_fam,
	}

	/// <summary>
	/// NONE skips the viewer-based selection. Any other value is matched, as an int, against each
	/// entry's viewer indexes.
	/// </summary>
	public enum ViewerType
	{
		NONE = -1,
		STORY = 0,
		DANCE,
		SCORE_BATTLE,
		EVENT_STORY,
		COUPLE,
		TOURNAMENT,
		INGAME,
		INGAME_COUPLE,
		INGAME_FAM
	}

	public Camera		cam;
	public Slider		slider;
	public RawImage		textureBG;
	public RawImage		textureICO;
	public RawImage		textureAvatar;
	public RawImage		sprTipOnlySpr;
	public RawImage		textureWinner;
	public RawImage		textureWinnerTop;
	/// <summary>
	/// Indexed by (int)SyncType, so it needs one container per SyncType, in enum order.
	/// </summary>
	public GameObject[]	objContainers;
	public GameObject	commonElement;
	public GameObject	winnerCommonElement;

	/// <summary>
	/// One parent per fam winner. Fam avatars at index i are attached to element i.
	/// </summary>
	public Transform[]		parentFamChars;
	public Transform		transFamChar;
	public RectTransform	rectTransProgressbar;
	public RectTransform	rectTransLoadText;

	public LocaleTextFiled		loadTxt;
	public LocaleTextFiled		loadMusicTxt;
	/// <summary>
	/// Filled in step with txtTmLvls by UpdateTournamentInfo, so both arrays are read with the same
	/// index.
	/// </summary>
	public Text[]		txtTmNicks;
	public Text[]		txtTmLvls;
	public Text			txtTip;
	public Text			txtLev;
	public Text			txtNick;
	public Text			txtMent;
	public Text			txtTipOnly;
	public Text			txtTipDesc;
	public Text			txtTmMent;
	public Text			txtTmTip;


	public Text			txtRankNickname;		// Rank Nickname
	public Text			txtRankCoupleNick;		// Couple Rank Nickname
	public Text			txtRankFamInfo;			// FAM Rank Info

	/// <summary>
	/// Randomised to 0.1–0.25 on each show. It is the slider target of the first phase and the base
	/// of every later progress formula.
	/// </summary>
	private float		EnforceArriveRatio = 0f;

	public delegate void OnCallbackPatialLoadComplete();
	/// <summary>
	/// Invoked by OnAddtiveGameScene once the additive load finishes, before that scene becomes
	/// active.
	/// </summary>
	OnCallbackPatialLoadComplete onCallback;

	/// <summary>
	/// Either the single player avatar or one avatar per winner, in winnerList order. Index 0
	/// always carries the ranking or couple mode setup.
	/// </summary>
	List<AvatarController>	avatar = new List<AvatarController>();
	List<SyncWinner>		winnerList = new List<SyncWinner>();

	GameObject				objnowContainer = null;
	/// <summary>
	/// True unless the winners were set up in couple mode. Delete reads it to choose which mode to
	/// exit on avatar[0].
	/// </summary>
	bool					bAvatarRankingMode;

	protected override void OnEnable()
	{
		// Kept hidden until ShowSyncSceneElement has chosen content, then switched on there.
		commonElement.SetActive(false);

		UISceneController.Instance.SetIPhoneXCamRect(false);
		// Registers this instance so other code can reach it; Delete clears the reference again.
		UISceneController.Instance.compSynScene = this;
		UISceneController.Instance.HideAlert();
		UISceneController.Instance.chatRefer.HideChatWindow();

		ShowSyncSceneElement();

		// The pool is cleared only if the popup manager already exists, so the singleton is not
		// created just to empty it.
		if (SingletonWithMono<PopupManager>.IsCreate == true)
			SingletonWithMono<PopupManager>.Instance.ClearPool();
	}

	public void SetOnCallbackPartialLoadAllComplete(OnCallbackPatialLoadComplete callback)
	{
		onCallback = callback;
	}

	/// <summary>
	/// Maps an external 0–1 ratio onto the slider range left after the first two phases. With
	/// EnforceArriveRatio 0.2, the base is 0.45 and remain is 0.55, so ratio 0 gives 0.45 and ratio
	/// 1 gives 1.0.
	/// </summary>
	public void SetOnProgressCalcaulte(float ratio)
	{
		float remain = 1.0f - (EnforceArriveRatio + 0.25f);

		slider.value = EnforceArriveRatio + 0.25f + (ratio * remain);
	}

	public void Delete()
	{
		// The mode set up on avatar[0] is undone first, then every created avatar is destroyed.
		// bAvatarRankingMode is set when the winner avatars enter ranking mode, and selects which
		// mode is exited here.
		if (avatar.Count > 0)
		{
			if (bAvatarRankingMode == true)
			{
				avatar[0].ExitRankingMode();
			}
			else
			{
				avatar[0].ExitCoupleMode();
			}
			for (int i = 0; i < avatar.Count; i++)
			{
				DestroyImmediate(avatar[i]);
			}
		}
		avatar.Clear();
		winnerList.Clear();

		// Cleared before the GameObject is destroyed, so the controller no longer points at a dead
		// component.
		UISceneController.Instance.compSynScene = null;

		if (gameObject != null)
		{
			DestroyImmediate(gameObject);
		}

		// The scene unload is asynchronous; the field clears and the unused-asset sweep below run
		// right away, without waiting for it.
		SceneManager.UnloadSceneAsync(UISceneController.GetSceneName(UISceneController.Scene.Sync));

		textureBG = null;
		textureICO = null;
		textureAvatar = null;
		sprTipOnlySpr = null;
		textureWinner = null;
		objContainers = null;

		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Chooses the LoadingSceneParam and the SyncType, builds the matching display, and starts the
	/// progress coroutine.
	/// </summary>
	void ShowSyncSceneElement()
	{
		SingletonWithMono<SoundManager>.Instance.PauseBgm(true, false);

		LoadingSceneParam param = null;
		int wantedFlag = 0;
		int otherWantedFlag = 0;
		int index = 0;
		SyncType syncType = SyncType.Avatar;
		List<LoadingSceneParam> paramList = new List<LoadingSceneParam>();
		ViewerType viewerType = DynamicEnvironment.SyncViewerType;

		// STAR_2 only considers entries whose flag is 3 and skips the winner lookup entirely.
		if (DynamicEnvironment.SyncType == SyncType.STAR_2)
		{
			wantedFlag = 3;
			for (int i = 0; i < NetTable.loadinSceneList.Count; i++)
			{
				LoadingSceneParam loadingSceneParam = NetTable.loadinSceneList[i];
				if (loadingSceneParam.flag == wantedFlag)
				{
					paramList.Add(loadingSceneParam);
				}
			}
			index = UnityEngine.Random.Range(0, paramList.Count);
			param = paramList[index];
			syncType = SyncType.STAR_2;
		}
		else
		{
			if (viewerType != ViewerType.NONE)
			{
				int iViewerType = (int) viewerType;
				int iMax = NetTable.loadinSceneList.Count;

				for ( int i = 0 ; i < iMax ; ++i )
				{
					// Entries with an empty loca are never candidates for viewer-based selection.
					if (String.IsNullOrEmpty(NetTable.loadinSceneList[i].loca))
						continue;

					int[] viewerIndex = NetTable.loadinSceneList[i].GetViewerIndexs();
					if (viewerIndex != null && viewerIndex.Exists(iViewerType))
					{
						paramList.Add(NetTable.loadinSceneList[i]);
					}
				}

				if (paramList.Count > 0)
				{
					index = UnityEngine.Random.Range(0, paramList.Count);
					param = paramList[index];
					// The entry's flag becomes the SyncType. Winners are fetched by the type's
					// name, with the couple flag set for couple and tourn_couple.
					syncType = (SyncType)param.flag;
					List<SyncWinner> syncWinners = NetManager.GetSyncWinner(syncType.ToString(), syncType == SyncType.couple || syncType == SyncType.tourn_couple);
					syncWinners.ListEvent(syncWinner => { winnerList.Add(syncWinner); });
				}
			}

			// Fallback whenever no winners were gathered, whether the viewer type was NONE,
			// nothing matched, or the server returned none. Any param chosen above is replaced by
			// a random flag 1 or 2 entry, that is Texture or TIP.
			if (winnerList.Count == 0)
			{
				wantedFlag = 1;
				otherWantedFlag = 2;

				paramList.Clear();
				for (int i = 0; i < NetTable.loadinSceneList.Count; i++)
				{
					LoadingSceneParam loadingSceneParam = NetTable.loadinSceneList[i];
					if (loadingSceneParam.flag == wantedFlag || loadingSceneParam.flag == otherWantedFlag)
					{
						paramList.Add(loadingSceneParam);
					}
				}

				index = UnityEngine.Random.Range(0, paramList.Count);
				param = paramList[index];
				syncType = (SyncType)param.flag;
			}
		}

		commonElement.SetActive(true);

		bool bShowWinner = syncType >= SyncType.story;
		winnerCommonElement.SetActive(bShowWinner);

		// objContainers must hold an element at this index.
		objnowContainer = objContainers[(int)syncType];
		objnowContainer.SetActive(true);

		slider.value = 0.0f;

		switch (syncType)
		{
			case SyncType.story:
			case SyncType.level:
			case SyncType.battle:
				UpdateRankInfo(syncType, param);
				SetRankCommonElementPosition();
				break;

			case SyncType.tourn_solo:
			case SyncType.tourn_team:
			case SyncType.tourn_couple:
			case SyncType.tourn_fam:
				// Tournament SyncTypes start at 9, so subtracting 9 maps tourn_solo to TeamType
				// value 0 and tourn_fam to value 3.
				TournamentHelper.TeamType teamType = (TournamentHelper.TeamType)((int)syncType - 9);
				UpdateTournamentInfo(teamType, param);
				break;

			case SyncType.couple:
				UpdateCoupleRankInfo(param);
				SetRankCommonElementPosition();
				break;

			case SyncType.fam:
				UpdateFamRankInfo(param);
				SetRankCommonElementPosition();
				break;

			case SyncType.Avatar:
				{
					// The displayed avatar is built from the avatarBase of member[1] of the team
					// in BaseStageForm<StageForm>.EnterTo.
					avatar.Add(AvatarFactory.CreateAvatar(BaseStageForm<StageForm>.EnterTo.myTeam.member[1].avatarBase, true));
					avatar[0].transform.SetParent(objnowContainer.transform);
					avatar[0].transform.localScale = AVATAR_SCALE_NORMAL;
					avatar[0].transform.localPosition = AVATAR_POSITION_NORMAL;
					avatar[0].transform.localRotation = AVATAR_ROTATION;

					// Moved onto the SyncScene layer, presumably so the scene's own camera renders
					// it.
					UIHelper.ChangeLayer(avatar[0].transform, LayerMask.NameToLayer("SyncScene"));

					txtMent.text = param.GetMent();
					txtTip.text = param.GetTip();
					txtLev.text = string.Format(NetTable.GetUITxt("myinfo_level"), avatar[0].avatarBase.GetLevel());
					txtNick.text = avatar[0].avatarBase.GetNickname();
					textureICO.texture = ResourceManager.LoadSyncTexture(param.imgs);

					avatar[0].HideVehicle();
					avatar[0].Show();

					if (string.IsNullOrEmpty(param.anim) == false)
					{
						avatar[0].avatarAnimator.Play(AvatarAnimationType.Basic, param.anim, 1.0f, WrapMode.Once, false, false);

						if(avatar[0].avatarAnimator != null)
							DestroyImmediate(avatar[0].avatarAnimator);
					}
				}
				break;

			case SyncType.Texture:
				textureBG.texture = ResourceManager.LoadSyncTexture(param.imgs);
				break;

			case SyncType.TIP:
			case SyncType.STAR_2:
				{
					// Integer Random.Range excludes its maximum, so tipBG is 1, 2 or 3, selecting
					// "avatar1" to "avatar3".
					int tipBG = UnityEngine.Random.Range(1, 4);
					txtTipOnly.text = param.GetMent();
					txtTipDesc.text = param.GetTip();
					sprTipOnlySpr.texture = ResourceManager.LoadSyncTexture(param.imgs);
					textureAvatar.texture = ResourceManager.LoadSyncTexture(string.Format("avatar{0}", tipBG));
				}
				break;
		}

		if (bShowWinner)
		{
			// Loaded for every winner type. UpdateTournamentInfo already loads the same image for
			// tournaments.
			textureWinner.texture = ResourceManager.LoadSyncTexture(param.imgs);

			if (winnerList.Count > 0)
			{
				CreateWinnerAvatars(syncType, param);
			}
		}
		EnforceArriveRatio = UnityEngine.Random.Range(0.1f, 0.25f);

		// StartCoroutine needs an active object, so an inactive scene shows its content without
		// running the progress.
		if (isActiveAndEnabled == false)
			return;

		StartCoroutine(OnProgessView(EnforceArriveRatio));
	}

	/// <summary>
	/// First phase: raises the slider by 0.003 per frame until it reaches ploadRatio. It then loads
	/// the target scene.
	/// </summary>
	IEnumerator OnProgessView(float ploadRatio)
	{
		float loadedRatio;

		while(slider.value < ploadRatio)
		{
			slider.value += 0.003f;
			yield return WaitSecond.EndOfFrame;
		}

		UISceneController.Scene pScene = UISceneController.Instance.MoveToScne;
		// A negative MoveToScne value means there is no target, so progress stops after the first
		// phase.
		if ((int) pScene < 0)
			yield break;

		string toSceneName = UISceneController.GetSceneName(pScene);
		loadedRatio = 1.0f - ploadRatio; // rest remain curret(loaded) status

		AsyncOperation async = null;

		// The five stage scenes clear sound and cache their BGM before loading additively. Every
		// other scene is loaded in single mode, which replaces the loaded scenes.
		switch (pScene)
		{
			case UISceneController.Scene.StoryStage:
				SingletonWithMono<SoundManager>.Instance.ClearAllSound();
				StoryParam param = NetTable.GetStoryParam(DynamicEnvironment.EpisodeIndex, DynamicEnvironment.StageIndex);
				StartCoroutine(OnCachingBGM(pScene, param.music, ploadRatio));
				break;
			case UISceneController.Scene.FamStage:
				SingletonWithMono<SoundManager>.Instance.ClearAllSound();
				StartCoroutine(OnCachingBGM(pScene, FamStageForm.EnterTo.musicID, ploadRatio));
				break;
			case UISceneController.Scene.PVPCombineStage:
				SingletonWithMono<SoundManager>.Instance.ClearAllSound();
				StartCoroutine(OnCachingBGM(pScene, BaseStageForm<NetStageForm>.EnterTo.musicID, ploadRatio));
				break;
			case UISceneController.Scene.ScoreBattleStage:
				SingletonWithMono<SoundManager>.Instance.ClearAllSound();
				StartCoroutine(OnCachingBGM(pScene, BaseStageForm<ScoreBattleStageForm>.EnterTo.musicID, ploadRatio));
				break;
			case UISceneController.Scene.EventStoryStage:
				SingletonWithMono<SoundManager>.Instance.ClearAllSound();
				StartCoroutine(OnCachingBGM(pScene, EventStoryForm.EnterTo.musicID, ploadRatio));
				break;
			default:
				try
				{
					async = SceneManager.LoadSceneAsync(toSceneName);
				}
				catch(Exception)
				{
				}

				while(async.isDone == false)
				{
					// Spreads load progress over the remaining range. With ploadRatio 0.2 and
					// progress 0.5, the slider shows 0.2 + 0.5 × 0.8 = 0.6.
					slider.value = ploadRatio + (async.progress * loadedRatio);
					yield return WaitSecond.EndOfFrame;
				}
				break;
		}
	}

	/// <summary>
	/// Second phase for stage scenes, used when bundles are enabled. Caching progress fills 0.25 of
	/// the slider above pLoadedRatio, and the completion callback starts the additive load.
	/// </summary>
	IEnumerator OnCachingBGM(UISceneController.Scene pScene, string pMusicID, float pLoadedRatio)
	{
		string toSceneName = UISceneController.GetSceneName(pScene);

		if (SingletonWithMono<BundleManager>.Instance.useBundle == true)
		{
			loadMusicTxt.gameObject.SetActive(true);
			yield return StartCoroutine(SingletonWithMono<BundleManager>.Instance.BeginCachingMusic(
																										BundleManager.Audio.BGM,
																										pMusicID,
																										() =>	{
																													loadMusicTxt.gameObject.SetActive(false);
																													StartCoroutine(OnAddtiveGameScene(toSceneName));
																												},
																										ratio =>	{
																														// With pLoadedRatio 0.2 and ratio 1, the slider
																														// reaches 0.45, exactly where SetOnProgressCalcaulte
																														// starts.
																														float calcRatio = pLoadedRatio + (ratio * 0.25f);
																														slider.value = (calcRatio);
																													}
																									)
										);
		}
		else
		{
			// Without bundles there is no caching step, and the slider stays at the first-phase
			// value until the owner reports progress.
			StartCoroutine(OnAddtiveGameScene(toSceneName));
		}
	}

	/// <summary>
	/// Loads the stage additively, so this loading scene stays up. It then fires the partial-load
	/// callback and makes the new scene active once it is loaded and valid.
	/// </summary>
	IEnumerator OnAddtiveGameScene(string toSceneName)
	{
		AsyncOperation async = null;
		Scene nowScene = new Scene();
		try
		{
			async = SceneManager.LoadSceneAsync(toSceneName, LoadSceneMode.Additive);
		}
		catch (System.Exception)
		{
		}

		while (async.isDone == false)
		{
			yield return WaitSecond.EndOfFrame;
		}

		if (onCallback != null)
		{
			onCallback.Invoke();
		}

		nowScene = SceneManager.GetSceneByName(toSceneName);

		while (nowScene.isLoaded == false)
		{
			yield return WaitSecond.EndOfFrame;
		}

		while (nowScene.IsValid() == false)
		{
			yield return WaitSecond.EndOfFrame;
		}

		SceneManager.SetActiveScene(nowScene);
	}

	void SetRankCommonElementPosition()
	{
		rectTransProgressbar.anchoredPosition = Vector2.zero;
		// Vector2.one with Y replaced gives (1, -33) for the load text in rank layouts.
		rectTransLoadText.anchoredPosition = Vector2.one.SetY(RANK_LOAD_TEXT_POS_Y);
	}

	private void UpdateRankInfo(SyncType pSyncType, LoadingSceneParam pParam)
	{
		// Loads the image by the entry's imgs plus the SyncType name. The ment format receives the
		// first winner's nickname as {0}.
		textureWinnerTop.texture = ResourceManager.LoadSyncTexture(pParam.imgs, pSyncType.ToString());

		if(winnerList.Count > 0)
		{
			txtRankNickname.text = string.Format(pParam.GetMent(), winnerList[0].nickname);
		}
	}

	private void UpdateCoupleRankInfo(LoadingSceneParam pParam)
	{
		if (winnerList.Count > 0)
		{
			// Fills {0} and {1} with the first two winners' nicknames, so a couple entry needs two
			// winners.
			txtRankCoupleNick.text = string.Format(pParam.GetMent(), winnerList[0].nickname, winnerList[1].nickname);
		}
	}

	private void UpdateFamRankInfo(LoadingSceneParam pParam)
	{
		if (winnerList.Count > 0)
		{
			// Fills {0} with the first winner's fam level and {1} with the fam name.
			txtRankFamInfo.text = string.Format(pParam.GetMent(), winnerList[0].fam_lvl, winnerList[0].fam_nm);
		}
	}

	private void UpdateTournamentInfo(TournamentHelper.TeamType pTeamType, LoadingSceneParam param)
	{
		bool		bIsCouple = pTeamType == TournamentHelper.TeamType.c;
		bool		bIsFam = pTeamType == TournamentHelper.TeamType.f;

		// The ment format receives the first winner's tournament number, the tournament type text
		// and the team text.
		txtTmMent.text = string.Format(param.GetMent(), winnerList[0].tourn_num, TournamentHelper.GetTournamentTypeToString(winnerList[0].tourn_type), TournamentHelper.GetTeamToString(pTeamType));
		txtTmTip.text = param.GetTip();

		textureWinner.texture = ResourceManager.LoadSyncTexture(param.imgs);

		for(int i = 0; i < txtTmLvls.Length; ++i)
		{
			// Fam tournaments show the fam level and fam name; other tournaments show the player's
			// level and nickname.
			txtTmLvls[i].text = string.Format(NetTable.GetUITxt("common_level"), (bIsFam == true) ? (winnerList[i].fam_lvl) : (winnerList[i].lvl));
			txtTmNicks[i].text = (bIsFam == true) ? (winnerList[i].fam_nm) : (winnerList[i].nickname);

			// Only couples fill every slot. Other team types fill slot 0 and return.
			if(bIsCouple == false)
			{
				return;
			}
		}
	}

	/// <summary>
	/// Orders the winners, spawns one avatar per winner, places each by display mode, readies the
	/// ranking or couple mode on avatar[0], and plays the entry's animations.
	/// </summary>
	void CreateWinnerAvatars(SyncType pSyncType, LoadingSceneParam param)
	{
		bool		bIsCouple = (pSyncType == SyncType.couple) || (pSyncType == SyncType.tourn_couple);
		bool		bIsFam = (pSyncType == SyncType.fam) || (pSyncType == SyncType.tourn_fam);
		bool		bIsTournament = pSyncType >= SyncType.tourn_solo;
		int			nSyncSceneLayer = LayerMask.NameToLayer("SyncScene");

		if (bIsCouple == true)
		{
			// Couples are reordered so that a winner whose sex is "m" comes first whenever the
			// first winner is not "m". With two winners, the reversal swaps them.
			if (winnerList[0].sex.Equals(UIHelper.Gender.m.ToString()) == false)
			{
				winnerList.Reverse();
			}
		}
		else if(bIsFam == true)
		{
			// Fam winners are sorted by ascending auth, but only when the first one's auth is
			// nonzero.
			if(winnerList[0].auth != 0)
			{
				winnerList.Sort(delegate(SyncWinner x, SyncWinner y) { return x.auth.CompareTo(y.auth); });
			}
		}

		transFamChar.gameObject.SetActive(bIsFam);
		if (bIsFam == true)
		{
			transFamChar.localPosition = (bIsTournament == true) ? (FAM_CHAR_POSITION_TOURNAMENT) : (FAM_CHAR_POSITION_RANK);
			transFamChar.localScale = (bIsTournament == true) ? (FAM_CHAR_SCALE_TOURNAMENT) : (FAM_CHAR_SCALE_RANK);
		}

		for (int i = 0; i < winnerList.Count; ++i)
		{
			// Avatar i is built from winner i, which is why the avatar and winnerList indexes line
			// up.
			avatar.Add(AvatarFactory.CreateAvatar(new AvatarBase(winnerList[i]), true));
			// Fam avatars go under their own parentFamChars slot with an identity transform. The
			// others share the container and use the rank, couple or tournament presets.
			avatar[i].transform.SetParent((bIsFam == false) ? (objnowContainer.transform) : (parentFamChars[i]));
			avatar[i].transform.localScale = ( (bIsFam == false) ? ( (bIsTournament == false) ? ((bIsCouple == false) ? (AVATAR_SCALE_RANK) : (AVATAR_SCALE_RANK_COUPLE)) : (AVATAR_SCALE_TOURNAMENT) ) : (Vector3.one) );
			avatar[i].transform.localPosition = ( (bIsFam == false) ? ( (bIsTournament == false) ? ((bIsCouple == false) ? (AVATAR_POSITION_RANK) : (AVATAR_POSITION_RANK_COUPLE)) : (AVATAR_POSITION_TOURNAMENT) ) : (Vector3.zero) );
			avatar[i].transform.localRotation = ((bIsFam == false) ? (AVATAR_ROTATION) : (Quaternion.identity));
			avatar[i].HideVehicle();

			UIHelper.ChangeLayer(avatar[i].transform, nSyncSceneLayer);
		}

		// Every case except couple uses ranking mode. The flag tells Delete to call ExitCoupleMode
		// instead of ExitRankingMode.
		bAvatarRankingMode = true;
		switch (pSyncType)
		{
			case SyncType.story:
			case SyncType.level:
			case SyncType.battle:
				avatar[0].ReadyRankingMode(RANKING_MODE.DANING_HALL, null, 0, string.Empty, true);
				break;

			case SyncType.couple:
				bAvatarRankingMode = false;
				avatar[0].ReadyCoupleMode(avatar[1], true, true);
				break;

			case SyncType.fam:
				avatar[0].ReadyRankingMode(RANKING_MODE.FAM, avatar.ToArray(), 0, string.Empty, true);
				break;

			case SyncType.tourn_solo:
			case SyncType.tourn_team:
				avatar[0].ReadyRankingMode(RANKING_MODE.DANING_HALL, null, 0, string.Empty, false);
				break;

			case SyncType.tourn_couple:
				avatar[0].ReadyRankingMode(RANKING_MODE.COUPLE, new AvatarController[] { avatar[1] }, 0, string.Empty, false);
				break;

			case SyncType.tourn_fam:
				avatar[0].ReadyRankingMode(RANKING_MODE.FAM, avatar.ToArray(), 0, string.Empty, false);
				break;
		}

		// GetAnims supplies one clip per avatar in order. Clips beyond the number of avatars are
		// ignored.
		if (string.IsNullOrEmpty(param.anim) == false)
		{
			string[] animArr = param.GetAnims();
			for (int i = 0; i < animArr.Length; ++i)
			{
				if (avatar.Count <= i)
				{
					break;
				}

				avatar[i].avatarAnimator.Play(AvatarAnimationType.Basic, animArr[i], 1.0f, WrapMode.Once, false, false);
			}
		}
	}
}
