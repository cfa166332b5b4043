/*
 * Drives the story map screen, where the player picks a scenario mode (normal, elite or master),
 * pages through episodes and chooses a stage. Static helpers cache the episode range from the
 * story table and the set of episodes whose clear records have been fetched. They also work out
 * each mode's highest episode and stage from server records. IsPlayable combines these values with
 * the user level and daily clear counts to gate a stage. OnEnter wires the buttons, then InitData
 * restores the last mode and episode, recomputes progress and builds the episode grid and
 * background. Paging, flipping and mode switches fetch missing episode records on demand, then
 * refresh the title, lock overlay, grid and quest panel from that shared state.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;

using NetData = GameLib.NetData;
using NetManager = GameLib.NetManager;
using NetTable = GameLib.NetTable;
using UIHelper = GameLib.UIHelper;

public class MainUISenarioSelect : UIBaseState
{
	public delegate void OnCompleteRatingCallBack();

	public delegate void OnCompleteRecordCallBack();

	public delegate void OnRefreshUseClearTicket();

	/// <summary>
	/// Outcome of IsPlayable; only CLEAR lets OnSelectStage open the ready page. NORMAL_EPISODE and
	/// ELITE_EPISODE mean the same episode is not yet fully cleared in the mode one step below.
	/// </summary>
	public enum Playable
	{
		CLEAR,
		BEFORE_STAGE,
		NORMAL_EPISODE,
		TODAY_LIMIT,
		NOT_ENOUGH_LV,
		ELITE_EPISODE
	}

	private readonly string MAP_PREFIX_PATH = "Image/World/bg_episode_";

	/// <summary>
	/// First slot takes the mode string, second the background group index; with strMode "n" and
	/// group 1 the key is "world_n_1".
	/// </summary>
	private readonly string BG_PREFIX_KEY = "world_{0}_{1}";

	/// <summary>
	/// Number of episodes that share one background: the group is (episode - 1) / 5, so episodes
	/// 1-5 map to 0 and episodes 6-10 map to 1.
	/// </summary>
	private readonly int ITEMS_IN_BG = 5;
	/// <summary>
	/// Episode 0 is left out of the episode range and the highest-episode progress.
	/// </summary>
	private static readonly int TUTORIAL_EPISODE = 0;
	private Color colorNormal = new Color(0.333f, 0.333f, 0.333f);
	private Color colorElite = new Color(0.114f, 0.114f, 0.333f);
	private Color colorMaster = new Color(0.333f, 0.192f, 0.192f);
	private Color colorDefaultFont = new Color(0.333f, 0.333f, 0.333f);
	private Color colorMasterFont = new Color(1f, 0.4f, 0.4f);

	public Sprite sprArrowEnable;
	public Sprite sprArrowDisable;
	public ScrollRectWithBg bgRect;
	public ExtendScrollEpisodeMap grid;
	public OverlapMainUISenario overlapSenario;

	/// <summary>
	/// One effect object per background group; ActivateBgEffect keeps only the current group's
	/// object active.
	/// </summary>
	public GameObject[] objEpiSfxs;

	/// <summary>
	/// Records of the current mode, sorted by episode then stage in UpdateRecord; the clear-ticket
	/// popup draws from it.
	/// </summary>
	private System.Collections.Generic.List<NetData.SenarioRecord> nowRecordList;
	private UIHelper.Scenario mode = UIHelper.Scenario.NORMAL;
	
	private string strMode;
	/// <summary>
	/// Episode numbers here are 1-based, while the grid and CheckSpawnMap use 0-based indices,
	/// hence the frequent "- 1".
	/// </summary>
	private int nowEpisodeIdx = 1;
	private int higestEpisodeIdx = 1;
	/// <summary>
	/// A value of 0 means the highest episode exists but cannot be entered yet in this mode (see
	/// CalulateHighestStage).
	/// </summary>
	private int higestStageIdx = 1;
	private NetData.AchieveSenarioClear questInfo;
	private int MAX_EPISODE;
	private int MIN_EPISODE = 1;
	/// <summary>
	/// False while a RequestRecord call is in flight; ShowComputeLoader keeps its loader up until
	/// it is true again.
	/// </summary>
	private bool bCompleteReqRecord;
	/// <summary>
	/// Begin positions are restored after the open-episode animation and in OnDisable; end
	/// positions are the tween targets.
	/// </summary>
	private Vector2 sfxBeginPosName;
	private Vector2 sfxEndPosName;
	private Vector2 sfxBeginPosNum;
	private Vector2 sfxEndPosNum;

	/// <summary>
	/// Episodes whose records were already fetched, shared by every instance; AddRecordData keeps
	/// it free of duplicates.
	/// </summary>
	private static System.Collections.Generic.List<int> recordList = new System.Collections.Generic.List<int>();
	/// <summary>
	/// -1 and 999 are "not computed yet" markers checked by GetMaxEpisode and GetMinEpisode.
	/// </summary>
	private static int maxEpisode = -1;
	private static int minEpisode = 999;
	/// <summary>
	/// Stay -1 until UpdateHighestEpisode runs.
	/// </summary>
	private static int normalHighEpisode = -1;
	private static int eliteHighEpisde = -1;
	private static int masterHighEpisde = -1;
	public static int NormalHighEpisode { get { return normalHighEpisode; } }
	public static int EliteHighEpisode { get { return eliteHighEpisde; } }
	public static int MasterHighEpisode { get { return masterHighEpisde; } }

	/// <summary>
	/// Reads the cached per-mode value and does not recompute it; any other mode value falls back
	/// to the normal value.
	/// </summary>
	public static int GetHighEpisode(UIHelper.Scenario pSenario)
	{
		switch (pSenario)
		{
		case UIHelper.Scenario.NORMAL:
			return NormalHighEpisode;
		case UIHelper.Scenario.ELITE:
			return EliteHighEpisode;
		case UIHelper.Scenario.MASTER:
			return MasterHighEpisode;
		}

		// default
		return NormalHighEpisode;
	}

	/// <summary>
	/// Computed lazily; if the story table holds no non-tutorial episode the result stays -1 and is
	/// recomputed on each call.
	/// </summary>
	public static int GetMaxEpisode()
	{
		if (maxEpisode == -1)
			CalcMaxEpisode();
		return maxEpisode;
	}

	public static int GetMinEpisode()
	{
		if (minEpisode == 999)
			CalcMinEpisode();
		return minEpisode;
	}
	
	/// <summary>
	/// The tutorial check sits inside the comparison, so episode 0 can never become the maximum;
	/// for table episodes 0 to 12 the result is 12.
	/// </summary>
	private static void CalcMaxEpisode()
	{
		int tempMaxEpisode = -1;
		System.Collections.Generic.List<StoryParam> list = NetTable.GetStoryList();
		for ( int i=0; i<list.Count; ++i )
		{
			if ( list[i].episode > tempMaxEpisode )
			{
				if ( list[i].episode == TUTORIAL_EPISODE ) continue;
				tempMaxEpisode = list[i].episode;
			}
		}
		maxEpisode = tempMaxEpisode;
	}
	
	/// <summary>
	/// Mirror of CalcMaxEpisode: for table episodes 0 to 12 the tutorial is skipped and the result
	/// is 1.
	/// </summary>
	private static void CalcMinEpisode()
	{
		int tempMinEpisode = 999;
		System.Collections.Generic.List<StoryParam> list = NetTable.GetStoryList();
		for ( int i=0; i<list.Count; ++i )
		{
			if ( list[i].episode < tempMinEpisode )
			{
				if ( list[i].episode == TUTORIAL_EPISODE ) continue;
				tempMinEpisode = list[i].episode;
			}
		}
		minEpisode = tempMinEpisode;
	}

	public static void ClearRecordList()
	{
		recordList.Clear();
	}

	public static void AddRecordData(int epiNum)
	{
		if (recordList.Contains(epiNum))
			return;

		recordList.Add(epiNum);
	}

	public static bool IsExistRecord(int epiNum)
	{
		return recordList.Contains(epiNum);
	}

	/// <summary>
	/// Must run before GetHighEpisode returns real values; UpdateRecord and RequestRecordWithRating
	/// both call it after records change.
	/// </summary>
	public static void UpdateHighestEpisode()
	{
		normalHighEpisode = CalculateHighestEpisde(UIHelper.Scenario.NORMAL);
		eliteHighEpisde = CalculateHighestEpisde(UIHelper.Scenario.ELITE);
		masterHighEpisde = CalculateHighestEpisde(UIHelper.Scenario.MASTER);
	}

	/// <summary>
	/// Finds the furthest episode with any clear record in this mode, then moves to the next
	/// episode only when every stage of that episode is cleared.
	/// </summary>
	private static int CalculateHighestEpisde(UIHelper.Scenario mode)
	{
		string scenarioMode = UIHelper.ConvertScenario(mode);

		// 해당 모드의 valid(튜토 제외) 에피소드 리스트
		System.Collections.Generic.List<NetData.SenarioRecord> list =
			NetManager.GetSenarioRecordExceptEpisodeList(TUTORIAL_EPISODE, scenarioMode);

                // Starting at 1 makes a mode with no records report episode 1.
                int episode = 1;
		for (int i = 0; i < list.Count; ++i)
		{
			if (episode < list[i].episode)
				episode = list[i].episode;
		}

        // The first counter gathers the stages the story table lists, the second the clear
        // records, both for the furthest episode.
        int tempClearStageCount = 0;
		int tempClearSstageCount = 0;
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i].episode != episode)
				continue;

			++tempClearSstageCount;
		}

		System.Collections.Generic.List<StoryParam> storyList = NetTable.GetStoryList();
		for (int i = 0; i < storyList.Count; ++i)
		{
			StoryParam sp = storyList[i];
			if (!sp.episode.Equals(episode))
				continue;
			if (!sp.storytype.Equals(scenarioMode))
				continue;
			if (sp.episode == TUTORIAL_EPISODE)
				continue;

			++tempClearStageCount;
		}

		// Example: 5 records in episode 3 against 5 table stages of this mode gives episode 4; 4
		// records would keep episode 3.
		if (tempClearSstageCount == tempClearStageCount)
			++episode;

		// Keeps a fully cleared last episode from pointing past the table.
		if (episode > GetMaxEpisode())
			episode = GetMaxEpisode();

		return episode;
	}

	/// <summary>
	/// Returns the highest stage number that can be entered in the episode, or 0 when the highest
	/// episode is still locked.
	/// </summary>
	public static int CalulateHighestStage(UIHelper.Scenario mode, int episode)
	{
		string str_scenarioMode = UIHelper.ConvertScenario(mode);

		int nowHighestEpi = GetHighEpisode(mode);

		int nowCount = 0;
		System.Collections.Generic.List<NetData.SenarioRecord> records = NetManager.GetSenarioRecordList(episode, str_scenarioMode);

		// Sorting by stage lets the last element carry the furthest cleared stage.
		records.Sort((x, y) => { return x.stage.CompareTo(y.stage); });

		if (episode == nowHighestEpi)
		{
			// With no records the count is 1; with cleared stages 1, 2 and 3 it becomes 4.
			int lastIndex = records.Count - 1;
			if (-1 == lastIndex)
				nowCount = 1;

			else if (-1 != lastIndex)
				nowCount = records[lastIndex].stage + 1;

			// A count of 1 means nothing is cleared yet, so entry rules decide whether stage 1
			// opens at all.
			if (nowCount == 1)
			{
				// 해당 마스터 혹은 엘리트의 모드를 클리어해야 다음 모드에 도전해볼 수 있는 스테이지가 주어짐
				// 클리어 기록이 없다면, 아직 해당 모드로 들어갈 수 없는 상태
				if (mode.ContainEqualss(UIHelper.Scenario.ELITE, UIHelper.Scenario.MASTER))
				{
					// Elite and master open only after the mode one step below has every stage of
					// this episode cleared.
					if (!IsClearEpisode(mode, nowHighestEpi))
						return 0;
				}

				else if (UIHelper.Scenario.NORMAL == mode)
				{
					// Normal opens stage 1 only when the table has it and the user level reaches
					// its required level.
					StoryParam storyParam = NetTable.GetStoryParam(episode, 1, str_scenarioMode);
					if (null == storyParam)
						return 0;

					if (NetManager.user.lvl < storyParam.level)
						return 0;
				}
			}

			return nowCount;
		}

		// Episodes other than the highest count as fully open: the result is the table's stage
		// count plus one, so 5 stages give 6.
		nowCount = 1;
		System.Collections.Generic.List<StoryParam> list = NetTable.GetStoryList();
		for (int i = 0; i < list.Count; ++i)
		{
			StoryParam sp = list[i];
			if (sp.episode.Equals(episode) && sp.storytype.Equals(str_scenarioMode))
				++nowCount;
		}

		return nowCount;
	}

	/// <summary>
	/// Checks run in a fixed order: level, then episode progress, then the stage within the highest
	/// episode, then daily clear limits.
	/// </summary>
	public static Playable IsPlayable(UIHelper.Scenario mode, int pEpisode, int pStage)
	{
		string str_scenarioMode = UIHelper.ConvertScenario(mode);
		StoryParam storyParam = NetTable.GetStoryParam(pEpisode, pStage, str_scenarioMode);
		// A lacking level wins over every other reason.
		int needLevel = storyParam.level;

		// 해금레벨이 되었는지 체크
		if (NetManager.user.lvl < needLevel)
		{
			return Playable.NOT_ENOUGH_LV;
		}

		// Computed before the episode check, though only the highest-episode branch uses it.
		int highestStage = CalulateHighestStage(mode, pEpisode);
		int nowHighestEpi = GetHighEpisode(mode);

		// 해당 에피소드가 내가 플레이했던 곳보다 높은가?
		if (pEpisode > nowHighestEpi)
		{
			return Playable.BEFORE_STAGE;
		}
		// 이전 에피소드중 젤 높은 에피소드인가?
		else if (pEpisode == nowHighestEpi && highestStage < pStage)
		{
			// In elite or master, a highest stage of 0 means the lower mode has not cleared this
			// episode; the reason names the mode to finish first.
			if (mode.ContainEqualss(UIHelper.Scenario.ELITE, UIHelper.Scenario.MASTER))
			{
				// 해당 시나리오의 클리어 에피소드가 없는 경우
				if (0 == highestStage)
				{
					if (IsClearEpisode(mode, pEpisode))
						return Playable.BEFORE_STAGE;

					else if (UIHelper.Scenario.ELITE == mode)
						return Playable.NORMAL_EPISODE;

					return Playable.ELITE_EPISODE;
				}
			}

			// 하루에 최대한 계산할 수 있는 량보다 더한 경우
			if (mode.ContainEqualss(UIHelper.Scenario.ELITE, UIHelper.Scenario.MASTER) &&
				0 != highestStage)
			{
				// When the episode is already open, a stage beyond the highest can still report
				// the daily limit if a record with enough clears exists.
				NetData.SenarioRecord sr = NetManager.GetSenarioRecord(pEpisode, pStage, str_scenarioMode);
				if (null != sr)
				{
					if (sr.today_clear >= UIHelper.ScenarioMaxClearCount(mode))
					{
						return Playable.TODAY_LIMIT;
					}
				}
			}

			// Any other stage past the highest is treated as needing earlier stages first.
			return Playable.BEFORE_STAGE;
		}

		// 하루에 최대한 계산할 수 있는 량보다 더한 경우
		if (mode.ContainEqualss(UIHelper.Scenario.ELITE, UIHelper.Scenario.MASTER))
		{
			// Stages in open range are still blocked in elite or master once today's clears reach
			// the mode's maximum.
			NetData.SenarioRecord clearRecord = NetManager.GetSenarioRecord(pEpisode, pStage, str_scenarioMode);
			if (null != clearRecord && clearRecord.today_clear >= UIHelper.ScenarioMaxClearCount(mode))
				return Playable.TODAY_LIMIT;
		}

		return Playable.CLEAR;
	}

	/// <summary>
	/// Fetches clear records for the given episodes, marks them cached and runs the callback only
	/// on success; errors show an alert.
	/// </summary>
	public void RequestRecord(int[] reqArr, OnCompleteRecordCallBack callback = null)
	{
		bCompleteReqRecord = false;
		UISceneController.Instance.TCPLoader(true);
		NetManager.StoryRecordRefresh(
			new System.Collections.Generic.List<int>(reqArr),
			(errCode) =>
			{
				if (errCode == NetManager.ErrorCode.NONE)
				{
					// Caching before the callback lets callers test IsExistRecord inside it.
					for (int i = 0; i < reqArr.Length; ++i)
						AddRecordData(reqArr[i]);

					if (callback != null)
						callback();
				}
				else
				{
					string errMessage = NetTable.GetSystemTxt(errCode.ToString());
					UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
						new Vector2(700, 400), errMessage, 32), null);
				}

				// Runs on success and on failure, so ShowComputeLoader and the TCP loader never
				// stay waiting.
				bCompleteReqRecord = true;
				UISceneController.Instance.TCPLoader(false);
			}
		);
	}

	/// <summary>
	/// Static variant that also refreshes star status and recomputes the highest episodes before
	/// calling back; the TCP loader is hidden on every path.
	/// </summary>
	public static void RequestRecordWithRating(int[] reqArr, System.Action callback = null)
	{
		UISceneController.Instance.TCPLoader(true);
		NetManager.StoryRecordRefresh(
			new System.Collections.Generic.List<int>(reqArr),
			(errCode) =>
			{
				if (errCode == NetManager.ErrorCode.NONE)
				{
					for (int i = 0; i < reqArr.Length; ++i)
						AddRecordData(reqArr[i]);

					// Chained after the record refresh so star data is read only when records
					// arrived.
					NetManager.StoryClearStarStatusRefresh(
						(err) =>
						{
							if (err != NetManager.ErrorCode.NONE)
							{
								string errMessage = NetTable.GetSystemTxt(err.ToString());
								UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, 
									new Vector2(700, 400), errMessage, 32), null);
								UISceneController.Instance.TCPLoader(false);
								return;
							}

							// Recomputed only after both requests succeed; on either failure the
							// callback is skipped.
							UpdateHighestEpisode();

							if (callback != null)
								callback();

							UISceneController.Instance.TCPLoader(false);
						}
					);
				}
				else
				{
					string errMessage = NetTable.GetSystemTxt(errCode.ToString());
					UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
						new Vector2(700, 400), errMessage, 32), null);
					UISceneController.Instance.TCPLoader(false);
				}
			}
		);
	}

	/// <summary>
	/// Compares the episode's clear-record count in the mode one step below pMode with that mode's
	/// stage count in the story table. In this class it is only called for elite or master.
	/// </summary>
	public static bool IsClearEpisode( UIHelper.Scenario pMode, int epiIdx )
	{
		// Enum arithmetic: pMode - 1 selects the previous mode, whose short name is the storytype
		// string used by the records and the table.
		UIHelper.ScenarioShort checkMode = UIHelper.ConvertScenarioShort( pMode - 1 );
		string checkModeStr = checkMode.ToString();

		// 해당 에피소드에 대한 클리어된 스테이지 카운트
		int epiClearStageCount = NetManager.GetSenarioRecordList(epiIdx, checkModeStr).Count;

		// 해당 에피소드 데이터의 모든 스테이지 카운트
		int epiAllStageCount = 0;

		System.Collections.Generic.List<StoryParam> list = NetTable.GetStoryList();
		for ( int i=0; i<list.Count; ++i )
		{
			StoryParam sp = list[i];
			if ( sp.episode.Equals( epiIdx ) && sp.storytype == checkModeStr )
				++epiAllStageCount;
		}
		// An episode with no table stages and no records counts as cleared, since 0 equals 0.
		return (epiAllStageCount == epiClearStageCount);
	}

	#region Unity Callback
	/// <summary>
	/// Cancels the open-episode tweens and puts the number and name back at their begin positions,
	/// hiding the panel so the next open starts from rest.
	/// </summary>
	protected override void OnDisable()
	{
		if (overlapSenario.txtSfxEpiNum != null)
			LeanTween.cancel(overlapSenario.txtSfxEpiNum.gameObject);

		if (overlapSenario.txtSfxEpiName != null)
		{
			LeanTween.cancel(overlapSenario.txtSfxEpiName.gameObject);
			overlapSenario.txtSfxEpiName.rectTransform.anchoredPosition = sfxBeginPosName;
		}

		StopCoroutine("EpisodeOpenSfx");

		StopCoroutine("ShowComputeLoader");

		if (overlapSenario.rtOpenEpiTop != null)
			overlapSenario.rtOpenEpiTop.anchoredPosition = sfxBeginPosNum;

		if (overlapSenario.objOpenEpisode != null)
			overlapSenario.objOpenEpisode.SetActive(false);
	}

	/// <summary>
	/// InitData must run before the tutorial check because it sets higestEpisodeIdx and
	/// higestStageIdx.
	/// </summary>
	public override void OnEnter()
	{
		gameObject.SetActive(true);

		overlapSenario.gameObject.SetActive(true);
		SetInteraction();
		InitData();

		// The world-map tutorial shows only on a fresh start: tutorial step 2 not done, last play
		// at episode 1 stage 0, and progress still at episode 1 stage 1.
		if ( 
			!GameConfiguration.Instance.IsTutoComplete( 2 ) &&
			GameConfiguration.Instance.LastEpi == 1 &&
			GameConfiguration.Instance.LastStage == 0 &&
			higestStageIdx == 1 &&
			higestEpisodeIdx == 1
		)
		{
			UISceneController.Instance.Tutorial.ShowA2WorldMap();
		}
		else
		{
			// Any other state marks step 2 complete, so the tutorial is not offered on later
			// entries.
			GameConfiguration.Instance.SetTutoProgress(2, true);
			if (null != UISceneController.Instance.tutorialMgr)
				UISceneController.Instance.Tutorial.Done();
		}
	}

	public override void OnLeave()
	{
		overlapSenario.gameObject.SetActive(false);
		gameObject.SetActive(false);
	}
	#endregion

	#region Logic
	/// <summary>
	/// Each button's listeners are removed before adding, so repeated OnEnter calls do not stack
	/// handlers.
	/// </summary>
	private void SetInteraction()
	{
		overlapSenario.btnNormal.onClick.RemoveAllListeners();
		overlapSenario.btnNormal.onClick.AddListener(() => { UpdateMode(UIHelper.Scenario.NORMAL); });

		overlapSenario.btnElite.onClick.RemoveAllListeners();
		overlapSenario.btnElite.onClick.AddListener(() => { UpdateMode(UIHelper.Scenario.ELITE); });

		overlapSenario.btnMaster.onClick.RemoveAllListeners();
		overlapSenario.btnMaster.onClick.AddListener(() => { UpdateMode(UIHelper.Scenario.MASTER); });

		overlapSenario.btnPrev.onClick.RemoveAllListeners();
		overlapSenario.btnPrev.onClick.AddListener(() => { MovePage(false); });

		overlapSenario.btnNext.onClick.RemoveAllListeners();
		overlapSenario.btnNext.onClick.AddListener(() => { MovePage(true); });

		overlapSenario.btnGet.onClick.RemoveAllListeners();
		overlapSenario.btnGet.onClick.AddListener( () => { SendQuestReward(); } );

		overlapSenario.btnTutorial.onClick.RemoveAllListeners();
		overlapSenario.btnTutorial.onClick.AddListener( () =>
		{
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.SELECTABLE,
				new Vector2(700, 400), NetTable.GetUITxt("tuto_restart"), 32), 
					( pUserSelect ) =>
					{
						if ( pUserSelect == AlertBox.UserSelect.OK )
							UISceneController.Instance.ChangeScene( UISceneController.Scene.Tutorial_1th, false );
					}
			);
		} );

		overlapSenario.btnClearTicket.onClick.RemoveAllListeners();
		overlapSenario.btnClearTicket.onClick.AddListener(() =>
		{
			// The popup reads nowRecordList, so when the episode's records are not cached they are
			// fetched and the view is refreshed first.
			if (IsExistRecord(nowEpisodeIdx))
			{
				OpenPopupUseClearTicket();
			}
			else
			{
				RequestRecord(new int[] { nowEpisodeIdx }, () =>
					{
						UpdateUseClearTicket();
						OpenPopupUseClearTicket();
					});	
			}
		});
	}

	/// <summary>
	/// Passes only the current episode's records with rating 3, and UpdateUseClearTicket as the
	/// refresh to run when the popup finishes.
	/// </summary>
	private void OpenPopupUseClearTicket()
	{
		PopUseClearTicket popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopUseClearTicket>();

		System.Collections.Generic.List<NetData.SenarioRecord> records = new System.Collections.Generic.List<NetData.SenarioRecord>();
		for (int i=0; i<nowRecordList.Count; ++i)
		{
			if (nowRecordList[i].episode != nowEpisodeIdx)
				continue;

			else if (nowRecordList[i].rating != 3)
				continue;

			records.Add(nowRecordList[i]);
		}

		popup.InitData(records, mode, nowEpisodeIdx, UpdateUseClearTicket);		
	}

	private void UpdateUseClearTicket()
	{
		UpdateRecord();
		UpdateEpisodeInfo(nowEpisodeIdx);
		RefreshGrid();
	}

	/// <summary>
	/// A user with no scenario records at all starts in normal mode on episode 1; otherwise the
	/// last mode and episode are restored from GameConfiguration.
	/// </summary>
	private void InitData()
	{
		MAX_EPISODE = GetMaxEpisode();
		MIN_EPISODE = GetMinEpisode();

        // Marked complete so a compute loader started before any request does not wait.
        bCompleteReqRecord = true;

		bool is_first_map_enter = NetManager.GetSenarioRecordList().Count <= 0 ? true : false;
		strMode = is_first_map_enter ? "n" : GameConfiguration.Instance.LastScenerioMode;

		// An empty stored mode also falls back to normal.
		if (string.IsNullOrEmpty(strMode))
			strMode = "n";

		nowEpisodeIdx = is_first_map_enter ? 1 : GameConfiguration.Instance.LastEpi;

		// UpdateMode needs nowEpisodeIdx for the background, so the episode is set first; InitGrid
		// follows UpdateRecord so the grid gets current progress.
		UpdateMode(UIHelper.ConvertScenario(strMode));
		UpdateMoveBtns();
		UpdateRecord();
		InitGrid();
		UpdateEpisodeInfo(nowEpisodeIdx);
		UpdateModeBtns();
		UpdateQuestInfo();
	}

	private void InitGrid()
	{
		grid.SetFlipBeginListener(OnFlipBegin);
		grid.SetSelectListener(OnSelectStage);
		grid.SetCondition(mode, higestEpisodeIdx, higestStageIdx);

		// 0-based indices of the maps spawned first around the current episode: episode 1 gives
		// {0, 1}, episode 4 gives {2, 3, 4}, and the last episode (10 of 10) gives {8, 9}.
		int[] arrInitEpi;
		if (nowEpisodeIdx == 1)
			arrInitEpi = new int[] { (nowEpisodeIdx - 1), nowEpisodeIdx };
		else if (nowEpisodeIdx >= MAX_EPISODE)
			arrInitEpi = new int[] { (nowEpisodeIdx - 2), (nowEpisodeIdx - 1) };
		else
			arrInitEpi = new int[] { (nowEpisodeIdx - 2), (nowEpisodeIdx - 1), nowEpisodeIdx };

		// The grid starts at the first spawned index and centres on the current episode's index.
		grid.Init(arrInitEpi.Length, GetMaxEpisode(), MAP_PREFIX_PATH, arrInitEpi[0], (nowEpisodeIdx - 1), ScrollRectFlip.Flip.Horizontal);

		bgRect.SetItemsInBg(ITEMS_IN_BG);
		bgRect.SetChangeBgListener((idx) => { ChangeMapBg(idx); });

		ChangeMapBg((nowEpisodeIdx - 1) / ITEMS_IN_BG);
	}

	/// <summary>
	/// Swaps the background texture for the mode and group, then re-syncs the group effect.
	/// </summary>
	private void ChangeMapBg(int bgIdx)
	{
		string key = string.Format(BG_PREFIX_KEY, strMode, bgIdx);

		bgRect.ChangeBg(ResourceManager.LoadEpisodeBgTexture(key));

		ActivateBgEffect();
	}

	private void ActivateBgEffect()
	{
		// Uses the current episode, not bgIdx, so episode 7 activates effect 1; an index beyond
		// the array leaves every effect off.
		int activatedEffIdx = (nowEpisodeIdx - 1) / ITEMS_IN_BG;

		for (int i = 0; i < objEpiSfxs.Length; ++i)
		{
			objEpiSfxs[i].SetActive(i == activatedEffIdx);
		}
	}

	private void RefreshGrid()
	{
		grid.SetCondition(mode, higestEpisodeIdx, higestStageIdx);
		grid.RefreshMapData();
	}

	/// <summary>
	/// Master uses its own number color; normal, elite and any other value share the default.
	/// </summary>
	private Color GetTitleNumColor()
	{
		switch (mode)
		{
		case UIHelper.Scenario.MASTER:
			return colorMasterFont;
		case UIHelper.Scenario.NORMAL:
		case UIHelper.Scenario.ELITE:
		default:
			return colorDefaultFont;
		}
	}

	private Color GetTitleBGColor()
	{
		switch (mode)
		{
		case UIHelper.Scenario.NORMAL:
			return colorNormal;
		case UIHelper.Scenario.ELITE:
			return colorElite;
		case UIHelper.Scenario.MASTER:
			return colorMaster;
		}

		// default
		return colorNormal;
	}

	/// <summary>
	/// Mode change order matters: records and highest indices are refreshed before the quest panel,
	/// lock overlay and grid read them.
	/// </summary>
	private void UpdateMode(UIHelper.Scenario mode)
	{
		this.mode = mode;
		strMode = UIHelper.ConvertScenario(this.mode);
		overlapSenario.imgTitleBg.color = GetTitleBGColor();
		overlapSenario.txtEpisodeNum.color = GetTitleNumColor();

		ChangeMapBg((nowEpisodeIdx - 1) / ITEMS_IN_BG);

		UpdateRecord();

		UpdateTutoBtn();

		UpdateModeBtns();
		UpdateQuestInfo();
		UpdatePrevent();
		RefreshGrid();
	}

	/// <summary>
	/// Active buttons get the blue background and their highlight image; inactive ones get the gray
	/// background with the highlight hidden.
	/// </summary>
	private void SetScenarioBtn(Button pBtn, Image pImg, bool isOn)
	{
		Image img = pBtn.GetComponent<Image>();

		img.sprite = SprRefer.Instance.GetButtonBg(isOn ? SprRefer.BUTTON_BG.BLUE : SprRefer.BUTTON_BG.GRAY);
		pImg.gameObject.SetActive(isOn);
	}

	private void UpdateModeBtns()
	{
		SetScenarioBtn(overlapSenario.btnNormal, overlapSenario.imgNormalHighLight, mode == UIHelper.Scenario.NORMAL);
		SetScenarioBtn(overlapSenario.btnElite, overlapSenario.imgEliteHighLight, mode == UIHelper.Scenario.ELITE);
		SetScenarioBtn(overlapSenario.btnMaster, overlapSenario.imgMasterHighLight, mode == UIHelper.Scenario.MASTER);
	}

	/// <summary>
	/// Sets the current episode and refreshes every view that depends on it; CheckEpisodeOpened
	/// runs last so it sees the updated episode.
	/// </summary>
	private void UpdateEpisodeInfo(int episode)
	{
		nowEpisodeIdx = episode;
		overlapSenario.txtEpisodeNum.text = string.Format(NetTable.GetUITxt("story_ep_title"), nowEpisodeIdx);
		overlapSenario.txtEpisodeName.text = NetTable.GetObjTxtTitle(UIHelper.EPISODE_KEY(nowEpisodeIdx));

		ActivateBgEffect();
		UpdateTutoBtn();
		UpdatePrevent();
		UpdateMoveBtns();

		CheckEpisodeOpened();
	}

	/// <summary>
	/// Judges the whole episode by its stage 1: CLEAR or TODAY_LIMIT leave it open and show the
	/// clear-ticket button; any other result shows the lock overlay with its reason.
	/// </summary>
	private void UpdatePrevent()
	{
		var playable = IsPlayable(mode, nowEpisodeIdx, 1);
		bool isRestrict = playable != Playable.CLEAR && playable != Playable.TODAY_LIMIT;
		overlapSenario.btnClearTicket.gameObject.SetActive(!isRestrict);
		overlapSenario.objPreventLevel.SetActive(isRestrict);
		grid.UpdatePreventEpisode(isRestrict, nowEpisodeIdx);

		if (!isRestrict)
			return;

		switch (playable)
		{
		case Playable.BEFORE_STAGE:
			overlapSenario.txtPrevent.text = NetTable.GetUITxt("dancinghall_stageselect_previous");
			break;

		case Playable.ELITE_EPISODE:
			overlapSenario.txtPrevent.text = NetTable.GetUITxt("eventstory_stage_error");
			break;

		case Playable.NORMAL_EPISODE:
			overlapSenario.txtPrevent.text = NetTable.GetUITxt("dancinghall_stageselect_normal");
			break;

		// The level message reads the required level of stage 1 in the current mode.
		case Playable.NOT_ENOUGH_LV:
			StoryParam storyParam = NetTable.GetStoryParam(nowEpisodeIdx, 1, strMode);
			overlapSenario.txtPrevent.text = string.Format(NetTable.GetUITxt("story_next_level"), storyParam.level);
			break;
		}
	}

	/// <summary>
	/// Reloads the current mode's records, sorts them by episode then stage, then recomputes
	/// progress.
	/// </summary>
	private void UpdateRecord()
	{
		nowRecordList = NetManager.GetSenarioRecordList(strMode);
		nowRecordList.Sort((x, y) =>
		{
			int result = x.episode.CompareTo(y.episode);
			if (result != 0)
				return result;

			return x.stage.CompareTo(y.stage);
		});

		CalcHighestEpisode();
	}

	/// <summary>
	/// Updates all three static highs first, because CalulateHighestStage reads the current mode's
	/// high episode through GetHighEpisode.
	/// </summary>
	private void CalcHighestEpisode()
	{
		UpdateHighestEpisode();
		higestEpisodeIdx = GetHighEpisode(mode);
		higestStageIdx = CalulateHighestStage(mode, higestEpisodeIdx);
	}

	/// <summary>
	/// Uses the first star-clear entry whose mode matches strMode; without one the quest panel
	/// keeps its previous content.
	/// </summary>
	private void UpdateQuestInfo()
	{
		questInfo = null;

		for (int i = 0; i < NetManager.invenStarClear.Count; ++i)
		{
			if (NetManager.invenStarClear[i].mode.Equals(strMode))
			{
				questInfo = NetManager.invenStarClear[i];
				break;
			}
		}

		if (questInfo == null)
			return;

		// The quest key is "sr" plus the two-digit mode value plus one, so an enum value of 0
		// gives "sr01".
		var quest = string.Format("sr{0:D2}", (int)mode+1);
		var toRating = (int)questInfo.to_rating;

		var reward = NetTable.GetQuestParam(quest, toRating);
		var quest_desc = NetTable.GetMissionTxtParam(quest);

		// The slider shows user_rating as a fraction of to_rating, e.g. 12 of 30 gives 0.4.
		overlapSenario.sliderQuestProress.value = (float)questInfo.user_rating / (float)questInfo.to_rating;
		overlapSenario.txtQuest.text = string.Format(quest_desc.des, toRating);
		overlapSenario.txtQuestValue.text = string.Format(NetTable.GetUITxt("myinfo_energy"), questInfo.user_rating, questInfo.to_rating);
		// The reward can be claimed only when complete is "n" and the rating has reached the
		// target.
		var completed = questInfo.complete.Equals("n") && questInfo.user_rating >= questInfo.to_rating;

		overlapSenario.btnGet.interactable = completed;
		overlapSenario.txtGetReward.color = !completed ? Color.gray : Color.white;

		UpdateQuestReward(reward);
	}

	/// <summary>
	/// Picks the reward icon by obtain type; types without a case, or a costume with no found
	/// param, keep the previous sprite.
	/// </summary>
	private void UpdateQuestReward(QuestParam rewardParam)
	{
		var obtainType = UIHelper.ObtainType.money;
		obtainType = UIHelper.ToEnumObtain(rewardParam.rewar_type);
		var path = "";
		switch (obtainType)
		{
		case UIHelper.ObtainType.money:
			overlapSenario.imgQuestReward.sprite = SprRefer.Instance.GetMoneySprite(rewardParam.reward_id);
			break;
		case UIHelper.ObtainType.energy:
			overlapSenario.imgQuestReward.sprite = SprRefer.Instance.GetEnergySprite();
			break;
		case UIHelper.ObtainType.ticket:
			var ico = UIHelper.ICO.ticket;
			path = UIHelper.GetIconPath(ico.ToString(), rewardParam.reward_id);
			overlapSenario.imgQuestReward.sprite = ResourceManager.LoadSpriteICO(path);
			break;
		case UIHelper.ObtainType.costume:
			UIHelper.PartsCostume partsType;
			var costumeKey = UIHelper.GetCostumeID(rewardParam.reward_id, out partsType);
			BaseCostumeParam costumeParam = BaseCostumeParam.GetCostumeParam(partsType, costumeKey);
			if (costumeParam != null)
				overlapSenario.imgQuestReward.sprite = ResourceManager.LoadSpriteICO(costumeParam.iconPath);
			break;
		}

		overlapSenario.txtRewardAmount.text = string.Format(NetTable.GetUITxt("myinfo_payment"), rewardParam.reward_qty);
	}

	/// <summary>
	/// Claims the star reward for the current mode at the current target rating.
	/// </summary>
	private void SendQuestReward()
	{
		if (questInfo == null)
			return;

		UISceneController.Instance.TCPLoader(true);

		NetManager.StoryClearStarRewardObtain(UIHelper.ConvertScenario(mode), (int)questInfo.to_rating,
			(errCode, pReward) =>
			{
				// The loader is hidden before branching, so it closes on both success and error.
				UISceneController.Instance.TCPLoader(false);

				if (errCode == NetManager.ErrorCode.NONE)
				{
					CustomEventManager.DispatchEvent(CustomEvt.REFRESH_PROFILE);
					// A reward popup opens only for a single reward, and the quest panel reloads
					// when that popup completes.
					if (pReward.Count == 1)
					{
						PopGetItem get = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopGetItem>();
						get.SetItem(pReward, false, false, false, null);
						get.SetCompleteListener(UpdateQuestInfo);
					}
				}
				else
				{
					string errMessage = NetTable.GetSystemTxt(errCode.ToString());
					UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
						new Vector2(700, 400), errMessage, 32), null);
				}
			});
	}

	/// <summary>
	/// Each blocked result shows its reason; CLEAR stores the selected mode, episode and stage and
	/// opens the ready page.
	/// </summary>
	private void OnSelectStage(int episode, int stage)
	{
		Playable playable = IsPlayable(mode, episode, stage);
		switch (playable)
		{
		case Playable.BEFORE_STAGE:
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
				new Vector2(700, 400), NetTable.GetUITxt("dancinghall_stageselect_previous"), 32), null);
			return;

		case Playable.NORMAL_EPISODE:
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
				new Vector2(700, 400), NetTable.GetUITxt("dancinghall_stageselect_normal"), 32), null);
			return;

		case Playable.ELITE_EPISODE:
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
				new Vector2(700, 400), NetTable.GetUITxt("eventstory_stage_error"), 32), null);
			return;

		case Playable.NOT_ENOUGH_LV:
			StoryParam storyParam = NetTable.GetStoryParam(episode, stage, strMode);
			string msg = string.Format(NetTable.GetUITxt("story_next_level"), storyParam.level);
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
				new Vector2(700, 400), msg, 32), null);
			return;

		case Playable.TODAY_LIMIT:
			UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
				new Vector2(700, 400), NetTable.GetUITxt("storymode_elite_not_number"), 32), null);
			return;

		case Playable.CLEAR:
			DynamicEnvironment.SetSelectSenarioIndex(mode, episode, stage);
			UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_STORYMODE_READY, false);
			break;
		}
	}

	/// <summary>
	/// Holds the compute loader until the grid has finished initialising and no record request is
	/// pending, checking once per frame.
	/// </summary>
	private System.Collections.IEnumerator ShowComputeLoader()
	{
		UISceneController.Instance.CompueteLoader(true);

		while (!grid.bInitComplete || !bCompleteReqRecord)
		{
			yield return WaitSecond.EndOfFrame;
		}

		UISceneController.Instance.CompueteLoader(false);
	}

	private void UpdateTutoBtn()
	{
		overlapSenario.btnTutorial.gameObject.SetActive(nowEpisodeIdx == 1 && mode == UIHelper.Scenario.NORMAL);
	}

	/// <summary>
	/// With MAX_EPISODE 10, episode 10 disables next; with MIN_EPISODE 1, episode 1 disables prev.
	/// Disabling the Button component also stops its clicks.
	/// </summary>
	private void UpdateMoveBtns()
	{
		bool isNextEnable = nowEpisodeIdx <= MAX_EPISODE - 1;
		overlapSenario.btnNext.GetComponent<Image>().sprite = isNextEnable ? sprArrowEnable : sprArrowDisable;

		bool isPrevEnable = nowEpisodeIdx >= MIN_EPISODE + 1;
		overlapSenario.btnPrev.GetComponent<Image>().sprite = isPrevEnable ? sprArrowEnable : sprArrowDisable;

		overlapSenario.btnPrev.enabled = isPrevEnable;
		overlapSenario.btnNext.enabled = isNextEnable;
	}

	/// <summary>
	/// Moves one episode and prefetches records for the episode beyond the target in the same
	/// direction.
	/// </summary>
	private void MovePage(bool isNext)
	{
		// Example: from episode 3 going next, the target is 4, records are prefetched for 5, and
		// grid index 4 is spawned.
		int tempEpisode = isNext? (nowEpisodeIdx + 1) : (nowEpisodeIdx - 1);
		int nextEpi = isNext ? (tempEpisode + 1) : (tempEpisode - 1);
		int spawnEpi = isNext ? (tempEpisode + 1) : (tempEpisode - 1);

		// The prefetch and spawn happen only when the episode beyond lies inside the range;
		// otherwise the page just moves.
		if ( (nextEpi >= MIN_EPISODE) && (nextEpi <= MAX_EPISODE) )
		{
			if (!IsExistRecord(nextEpi))
			{
				// When records must be fetched, the view update waits for the response; cached
				// episodes move at once.
				RequestRecord(new int[] { nextEpi }, () =>
					{
						CheckSpawnMap(spawnEpi - 1);
						UpdateEpisodeInfo(tempEpisode);
						UpdateRecord();
						grid.MoveGridItems(tempEpisode - 1, false);
						RefreshGrid();
					});
			}
			else
			{
				CheckSpawnMap(spawnEpi - 1);
				UpdateEpisodeInfo(tempEpisode);
				grid.MoveGridItems(tempEpisode - 1, false);
			}
		}
		else
		{
			UpdateEpisodeInfo(tempEpisode);
			grid.MoveGridItems(tempEpisode - 1, false);
		}

		StartCoroutine(ShowComputeLoader());
	}

	/// <summary>
	/// Called when the grid starts a swipe; changedIdx is the grid's 0-based index of the new
	/// episode.
	/// </summary>
	private void OnFlipBegin(int changedIdx)
	{
		// Converts to a 1-based episode; a flip back to the current episode does nothing.
		changedIdx += 1;

		if (changedIdx == nowEpisodeIdx)
			return;

		bool forward = changedIdx > nowEpisodeIdx;
		// Unlike MovePage, the flip fetches records for the target episode itself and spawns the
		// map beyond it.
		int nextEpi = changedIdx;

		// Example: from episode 3, a flip to index 3 targets episode 4, fetches it if uncached,
		// and spawns grid index 4.
		int spawnEpi = forward ? (changedIdx + 1) : (changedIdx - 1);

		if ( (nextEpi >= MIN_EPISODE) && (nextEpi <= MAX_EPISODE) )
		{
			if (!IsExistRecord(nextEpi))
			{
				RequestRecord(new int[] { nextEpi },
					() =>
					{
						UpdateRecord();
						CheckSpawnMap(spawnEpi - 1);
						UpdateEpisodeInfo(changedIdx);
						RefreshGrid();
					});
			}
			else
			{
				CheckSpawnMap(spawnEpi - 1);
				UpdateEpisodeInfo(changedIdx);
			}

			StartCoroutine(ShowComputeLoader());
		}
		else
		{
			UpdateEpisodeInfo(changedIdx);
			StartCoroutine(ShowComputeLoader());
		}
	}

	/// <summary>
	/// Takes a 0-based grid index and adds a map only when it is within the grid's slot count and
	/// not already spawned.
	/// </summary>
	private void CheckSpawnMap(int episode)
	{
		if (episode < 0)
			return;

		if (episode >= grid.InstantiateTrsCount)
			return;

		if (grid.IsSpawned(episode))
			return;

		grid.AddItem(episode);
	}

	/// <summary>
	/// Plays the "episode opened" effect once per episode: only on the highest episode, only when
	/// higher than the last one shown, and only when it can be entered.
	/// </summary>
	private void CheckEpisodeOpened()
	{
		if (nowEpisodeIdx != higestEpisodeIdx)
			return;

		if (GameConfiguration.Instance.SfxViewEpisode >= nowEpisodeIdx)
			return;

		if (higestStageIdx == 0)
			return;

		// Stored before the coroutine starts, so the effect does not play again for this episode.
		GameConfiguration.Instance.SfxViewEpisode = nowEpisodeIdx;

		StopCoroutine("EpisodeOpenSfx");
		StartCoroutine(EpisodeOpenSfx());
	}

	private System.Collections.IEnumerator EpisodeOpenSfx()
	{
		int activundEpisode = GameConfiguration.Instance.SfxViewEpisode;

		overlapSenario.txtSfxEpiNum.text = string.Format("{0:D2}", activundEpisode);
		overlapSenario.txtSfxEpiName.text = NetTable.GetObjTxtTitle(UIHelper.EPISODE_KEY(activundEpisode));

		// Waits one frame after setting the texts before the panel is shown and the tweens start.
		yield return null;

		overlapSenario.objOpenEpisode.SetActive(true);
		LeanTween.move(overlapSenario.rtOpenEpiTop, sfxEndPosNum, 1f).setEase(LeanTweenType.easeOutBounce);

		// The name follows the number after 0.2 seconds, each bouncing into place over one second.
		yield return WaitSecond.Get(0.2f);
		
		LeanTween.move(overlapSenario.txtSfxEpiName.rectTransform, sfxEndPosName, 1f).setEase(LeanTweenType.easeOutBounce);

		// After three more seconds both texts return to their begin positions and the panel hides.
		yield return WaitSecond.Get(3f);
		
		overlapSenario.txtSfxEpiName.rectTransform.anchoredPosition = sfxBeginPosName;
		overlapSenario.rtOpenEpiTop.anchoredPosition = sfxBeginPosNum;

		overlapSenario.objOpenEpisode.SetActive(false);
	}
	#endregion
}
