/*
 * Shows a ranking popup with one tab per rank type and one button per reward period (daily, week,
 * season, all), listing the player's rank, rank change, season time left and the rewards they can
 * claim. InitData must run first: it stores the tab, season string and the player's rank data,
 * works out the previous season, and draws everything through UpdateTab. Tab and period clicks
 * redraw through UpdateTab and UpdateRewardGrid. The Get and Get All handlers claim rewards from
 * the server, then clear the claimed flags in the cached ownRank and lower the NetManager.checkNew
 * counters before redrawing the alerts and buttons.
 */
using GameLib;
using System;
using UnityEngine;
using UnityEngine.UI;

public class PopMyRank : UIBasePopup
{
	/// <summary>
	/// Run from OnLeave before the base class handles the close.
	/// </summary>
	private Action onCloseCallback;
	private readonly int SEASON_REWARD_LIMIT;
	private readonly int SEASON_REWARD_LIMIT_FAM;

	public Sprite sprNoReward;
	public Button[] btnTabs;
	public Button[] btnRewards;
	public Button btnGetAll;
	public Button btnGet;
	public Button btnClose;

    public ExtendScrollRankingReward grid;

    public GameObject[] objTabAlerts;
	public GameObject[] objRewardAlerts;

	public GameObject objSRewardSlot;
	public GameObject objSReward;
	public GameObject objSReward_Fam;

	public RectTransform lightRectTrans;
	public Image[] imgTabRewards;
	public Image[] imgTabBtms;
	public Image imgSeasonReward;
	public Image imgSeasonTab;
	public Text txtRank;
	public Text txtVariation;
	public Text txtReamainTime;
	public Text txtRankInfo;
	public Text txtEnableReward;
	public Text txtRewardDesc;

	[SerializeField]
	private RewardBase[]	nRewardBases;

	/// <summary>
	/// Selected rank-type tab; its enum name is the key for ownRank.GetMyRank and part of the
	/// reward table key.
	/// </summary>
	private UIHelper.RankType		nowTab;
	/// <summary>
	/// Selected reward period; UpdateRewardGrid only redraws when this changes or a redraw is
	/// forced.
	/// </summary>
	private UIHelper.RankSeason     nowGridType;
	/// <summary>
	/// Cached rank data from InitData; the reward handlers change its enable flags so the view
	/// updates without another query.
	/// </summary>
	private NetData.InQueryOwnRank	ownRank;

	/// <summary>
	/// Expected as "year_index", for example "10_3"; CalcPrevSeason and UpdateSeasonRemain split it
	/// on '_'.
	/// </summary>
	private string	currSeason;
	/// <summary>
	/// Empty when currSeason can't be parsed; otherwise used to load the season reward icon once
	/// that reward can be claimed.
	/// </summary>
	private string  prevSeason;

	public override void OnEnter()
	{
		SetInteraction ();	
	}

	public override void OnLeave()
	{
		// Runs the caller's callback before base.OnLeave.
		if (onCloseCallback != null) 
		{
			onCloseCallback();
		}

		base.OnLeave ();
	}

	/// <summary>
	/// Listeners are removed before they are added so that entering again doesn't stack duplicate
	/// handlers on each button.
	/// </summary>
	private void SetInteraction()
	{
		for (int i = 0; i < btnTabs.Length; i++) 
		{
			// Copies the loop counter so each lambda keeps its own value; otherwise every lambda
			// would share the one loop variable and read its final value.
			int index = i;
			// Tab button i maps directly to RankType value i, so the button order in the scene
			// must match the enum order.
			UIHelper.RankType type = (UIHelper.RankType)index;

			btnTabs [index].onClick.RemoveAllListeners ();
			btnTabs [index].onClick.AddListener (() => { UpdateTab(type); });
		}

		for ( int i = 0; i < btnRewards.Length; i ++ ) 
		{
			int index = i;
			// Reward button i maps to RankSeason value i, so button order must match that enum as
			// well.
			UIHelper.RankSeason tsason = (UIHelper.RankSeason)index;

			btnRewards[index].onClick.RemoveAllListeners();
			btnRewards[index].onClick.AddListener(() => {UpdateRewardGrid(tsason);});
		}
		
		btnGet.onClick.RemoveAllListeners();
        btnGet.onClick.AddListener(OnGet);

		btnGetAll.onClick.RemoveAllListeners();
		btnGetAll.onClick.AddListener(OnGetAll);

		btnClose.onClick.RemoveAllListeners();
		btnClose.onClick.AddListener(PopupManager.Instance.ClosePopup);
	}

	/// <summary>
	/// Sets nowTab before UpdateTab, so UpdateTab is forced with pEnforce, because the tab-changed
	/// check alone would skip the first draw.
	/// </summary>
	public void InitData(UIHelper.RankType pType, string pCurrSeason, NetData.InQueryOwnRank pOwnRank, Action pCallback)
	{
		nowTab = pType;
		onCloseCallback = pCallback;
		currSeason = pCurrSeason;
		ownRank = pOwnRank;

		CalcPrevSeason ();

		UpdateTab (pType, true);
		UpdateTabSprite ();
		UpdateTabAlert();
		UpdateSeasonRemain ();
	}

	/// <summary>
	/// Steps back one season index and wraps from 1 to 6 of the year before. For example, "10_3"
	/// gives "10_2" and "10_1" gives "9_6". Any null, empty or badly formed input leaves prevSeason
	/// empty.
	/// </summary>
	private void CalcPrevSeason()
	{
		if (string.IsNullOrEmpty (currSeason) ) 
		{
			prevSeason = string.Empty;
			return;
		}

		string[] season = currSeason.Split('_');

		if (season == null) 
		{
			prevSeason = string.Empty;
			return;
		}
		else if(season.Length != 2)
		{
			prevSeason = string.Empty;
			return;
		}

		int month;
		int year;

		if(!int.TryParse(season[1], out month) || !int.TryParse(season[0], out year))
		{
			prevSeason = string.Empty;
			return;
		}

		// An index of 0 or less also wraps, so "10_0" gives "9_6".
		month -= 1;

		if(month <= 0)
		{
			year -= 1;
			month = 6;
		}
		
		prevSeason = string.Format("{0}_{1}", year, month);
	}
	
	/// <summary>
	/// Builds the remaining-time line from ownRank.season_remain in seconds, choosing the largest
	/// unit that is above one. For example, 93784 seconds is about 1.09 days and shows 1 day, and
	/// 5400 seconds is 1.5 hours and shows 1 hour 30 minutes. Anything up to one hour shows whole
	/// minutes.
	/// </summary>
	private void UpdateSeasonRemain()
	{
		int seasonRemain = ownRank.season_remain;
		// Adding the seconds to server time and subtracting it again gives back the same span; the
		// TimeSpan is what the unit choice uses.
		DateTime sDt = NetManager.ServerTime.AddSeconds (seasonRemain);
		TimeSpan ts = sDt - NetManager.ServerTime;

		string timeText = NetTable.GetUITxt ("ranking_title_time");

		string timeSTR = string.Empty;

		if (ts.TotalDays > 1) 
		{
			timeSTR = string.Format (NetTable.GetUITxt ("ranking_time_1"), (int)ts.TotalDays);
		} else 
		{
			if(ts.TotalHours > 1)
			{
				timeSTR = string.Format(NetTable.GetUITxt("ranking_time_2"), (int)ts.TotalHours, ts.Minutes);
			}
			else
			{
				timeSTR = string.Format(NetTable.GetUITxt("ranking_time_3"), (int)ts.TotalMinutes);
			}
		}

		// These stay 0 when currSeason doesn't have exactly two parts, so the text then shows
		// zeros.
		int year = 0;
		int startMonth = 0;
		int month = 0;

		string[] split = currSeason.Split ('_');
		if (split.Length == 2) 
		{
			int.TryParse(split[0], out year);
			int.TryParse(split[1], out month);

			// Each season index covers two months: index 3 ends at month 6 and starts at month 5,
			// so the text shows 5 to 6.
			month = month * 2;
			startMonth = month - 1;
		}

		txtReamainTime.text = string.Format (timeText, year, startMonth, month, timeSTR);
	}

	/// <summary>
	/// Loads one reward icon per tab, named "season_ranktype", for five rank types, so
	/// imgTabRewards needs at least five entries.
	/// </summary>
	private void UpdateTabSprite()
	{
		for (int i = 0; i < 5; i++) 
		{
			string iconName = string.Format("{0}_{1}", currSeason, (UIHelper.RankType)i);
            string path     = UIHelper.GetIconPath(UIHelper.ICO.rankReward, iconName);
			Sprite sprite   = ResourceManager.LoadSpriteICO(path);
			imgTabRewards[i].sprite = sprite;
		}
	}

	/// <summary>
	/// pEnforce redraws even when the tab is unchanged. The reward grid is forced too, because its
	/// data depends on the tab as well as the period.
	/// </summary>
	private void UpdateTab(UIHelper.RankType pType, bool pEnforce = false)
	{
		if (nowTab != pType || pEnforce) 
		{
			nowTab = pType;
			UpdateTabStatus ();

			UpdateRewardGrid (nowGridType, true);
			UpdateRewardAlert ();
		}
	}

	/// <summary>
	/// Shows the selected tab and its bottom image in white and the others in gray, then moves the
	/// highlight to the selected tab's x position with y fixed at 14.
	/// </summary>
	private void UpdateTabStatus()
	{
		for (int i = 0; i < imgTabRewards.Length; i++) 
		{
			bool own = i == (int)nowTab;

			imgTabRewards [i].color = own ? Color.white : Color.gray;
			imgTabBtms [i].color = own ? Color.white : Color.gray;
		}
		
		Vector2 LightVec2 = btnTabs[(int)nowTab].GetComponent<RectTransform>().anchoredPosition;
		LightVec2.y = 14;

		lightRectTrans.anchoredPosition = LightVec2;

	}

	/// <summary>
	/// Returns at once when the period hasn't changed and no redraw is forced. Otherwise it updates
	/// the button sprites and the player's rank panel first.
	/// </summary>
	private void UpdateRewardGrid( UIHelper.RankSeason pSeason, bool pEnforce = false )
	{
		if (nowGridType != pSeason || pEnforce) 
		{
			nowGridType = pSeason;

			UpdateRewardBtnSprite();
			UpdateMyRank();
		}
		else
		{
			return;
		}

		// The season period hides the scroll grid's parent and shows the season image. The grid is
		// loaded only for periods other than season and all.
		bool isExp = nowGridType == UIHelper.RankSeason.season;

		grid.transform.parent.gameObject.SetActive (!isExp);
		imgSeasonTab.gameObject.SetActive (isExp);

		if (nowGridType != UIHelper.RankSeason.season && nowGridType != UIHelper.RankSeason.all) 
		{		
			grid.SetCondition (nowGridType, nowTab.ToString ());
			grid.Init (true, null);
		}
	}

	private void UpdateRewardBtnSprite()
	{
		for (int i = 0; i < btnRewards.Length; i++) 
		{
			bool select = i == (int)nowGridType;
			btnRewards[i].GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg((select ? SprRefer.BUTTON_BG.BLUE : SprRefer.BUTTON_BG.GRAY));
		}
	}

	/// <summary>
	/// Sets a tab's alert when any of its daily, season or weekly rewards is marked "y". The array
	/// covers five rank types, so objTabAlerts must hold no more than five entries.
	/// </summary>
	private void UpdateTabAlert()
	{
		bool[] lobbyAlerts = new bool[5];

        for ( int i = 0; i <= 4; i ++ ) 
		{
			UIHelper.RankType type = (UIHelper.RankType)i;

			string tabType = type.ToString();
			NetData.InQueryOwnRank.Rank own = ownRank.GetMyRank (tabType);

			// A rank type with no entry in ownRank gets no alert.
			lobbyAlerts[i] = (own != null && (own.enable_d.Equals("y") || own.enable_s.Equals("y") || own.enable_w.Equals("y")));
		}

		for (int i = 0; i < objTabAlerts.Length; i++) 
		{
			objTabAlerts[i].SetActive(lobbyAlerts[i]);
		}
	}

	/// <summary>
	/// The array is indexed by RankSeason value and has three entries, so objRewardAlerts entries
	/// must follow the same order and number no more than three. All alerts stay off when the tab
	/// has no rank entry.
	/// </summary>
	private void UpdateRewardAlert()
	{
		bool[] alerts = new bool[3];
		string tabType = nowTab.ToString ();

		NetData.InQueryOwnRank.Rank own = ownRank.GetMyRank (tabType);

		if (own != null) 
		{
			alerts [(int)UIHelper.RankSeason.week] = own.enable_w.Equals ("y");
			alerts [(int)UIHelper.RankSeason.season] = own.enable_s.Equals ("y");
			alerts [(int)UIHelper.RankSeason.daily] = own.enable_d.Equals ("y");
		}

		if (objRewardAlerts != null) 
		{
			for (int i = 0; i < objRewardAlerts.Length; i++) 
			{
				if (objRewardAlerts [i] != null) 
				{
					objRewardAlerts [i].SetActive (alerts [i]);
				}
			}
		}
	}

	/// <summary>
	/// With no rank entry for the tab, the panel shows placeholders, turns off Get and clears the
	/// reward view. Otherwise UpdateRankData fills in the details.
	/// </summary>
	private void UpdateMyRank()
	{
		string tabType = nowTab.ToString ();

		NetData.InQueryOwnRank.Rank rank = ownRank.GetMyRank (tabType);

		txtRankInfo.text = nowGridType != UIHelper.RankSeason.season ? NetTable.GetUITxt ("ranking_mydata") : NetTable.GetUITxt ("ranking_mydata");
		txtRewardDesc.text = nowGridType != UIHelper.RankSeason.week ? NetTable.GetUITxt ("ranking_my_notice2") : NetTable.GetUITxt ("ranking_my_notice1");

		if (rank == null) 
		{			
			UpdateNotRank (true);
			UpdateNoReward ();
		} 
        else 
		{
			UpdateRankData (rank);
		}
	}

	/// <summary>
	/// The daily period uses the season record for its current rank and percent, because only week
	/// or season is chosen here.
	/// </summary>
	private void UpdateRankData( NetData.InQueryOwnRank.Rank pRank )
	{
		NetData.InQueryOwnRank.OwnRank own = null;
		own = nowGridType == UIHelper.RankSeason.week ? pRank.week : pRank.season;

		bool enableGet = false;
		int rewardRank = 0;
		int rewardPer = 0;

		// Get All is enabled if any period of this tab can be claimed, whatever period is shown.
		// For the all period no switch case matches, so Get follows this same value.
		enableGet = pRank.enable_d.Equals ("y") || pRank.enable_w.Equals ("y") || pRank.enable_s.Equals ("y");

		btnGetAll.enabled = enableGet;
		btnGetAll.GetComponent<Image> ().sprite = SprRefer.Instance.GetButtonBg ( !enableGet ? SprRefer.BUTTON_BG.GRAY : SprRefer.BUTTON_BG.YELLOW );

		switch (nowGridType) 
		{			
		case UIHelper.RankSeason.season:			
			enableGet = pRank.enable_s.Equals ("y");
			// When the reward can be claimed, the ranks stored for the claim (r_rank_*, r_per_*)
			// are shown instead of the current rank, so the rewards listed match what will be
			// granted.
			rewardRank = enableGet ? Mathf.CeilToInt (pRank.r_rank_s) : own.rank;
			UpdateSeasonEndReward (enableGet, rewardRank);
			break;
		case UIHelper.RankSeason.week:			
			enableGet = pRank.enable_w.Equals ("y");
			rewardRank = enableGet ? (int)pRank.r_rank_w : own.rank;
			rewardPer = enableGet ? Mathf.CeilToInt (pRank.r_per_w) : own.percent;
			UpdateNormalRankReward (enableGet, rewardRank, rewardPer);
			break;
		case UIHelper.RankSeason.daily:
			enableGet = pRank.enable_d.Equals ("y");
			rewardRank = enableGet ? (int)pRank.r_rank_d : own.rank;
			rewardPer = enableGet ? Mathf.CeilToInt (pRank.r_per_d) : own.percent;
			UpdateNormalRankReward (enableGet, rewardRank, rewardPer);
			break;
		}

		btnGet.enabled = enableGet;
		btnGet.GetComponent<Image> ().sprite = SprRefer.Instance.GetButtonBg ( !enableGet ? SprRefer.BUTTON_BG.GRAY : SprRefer.BUTTON_BG.YELLOW );
		txtEnableReward.text = enableGet ? NetTable.GetUITxt("ranking_placing9") : NetTable.GetUITxt("ranking_placing8");

        // Unranked: Get keeps the state set above, and the reward view is cleared only when
        // nothing can be claimed, so a claimable reward from the switch stays visible.
        if (own.rank < 1) 
		{
			UpdateNotRank (false);

			if( ! enableGet )
			{
				UpdateNoReward();
			}

			return;
		}

        txtRank.text = string.Format(NetTable.GetUITxt("ranking_placing1"), own.rank);

        // A lower rank number is better, so a negative variation means the player moved up. For
        // example, rank 3 with a previous rank of 7 gives -4, shown as 4 with the placing2 text.
        int variation = own.rank - own.prev_rank;

        // A missing previous rank (0 or less) is shown as no change, not as a large jump.
        if (variation == 0 || own.prev_rank <= 0 || own.rank <= 0)
        {
            txtVariation.text = NetTable.GetUITxt("ranking_my_rank4");
        }
        else
            if (variation < 0)
            {
                txtVariation.text = string.Format(NetTable.GetUITxt("ranking_placing2"), -variation);
            }
            else
            {
                txtVariation.text = string.Format(NetTable.GetUITxt("ranking_placing3"), variation);
            }
	}

	/// <summary>
	/// Clears whichever reward view belongs to the current period.
	/// </summary>
	private void UpdateNoReward()
	{
		if (nowGridType == UIHelper.RankSeason.season) 
		{
			UpdateSeasonEndReward (false);
		} 
        else 
		{
			UpdateNormalRankReward (false, 0, 0);
		}
	}

	/// <summary>
	/// With disableBtn false, the Get button keeps whatever state the caller set.
	/// </summary>
	private void UpdateNotRank(bool disableBtn = false)
	{
        txtRank.text = NetTable.GetUITxt ("ranking_hyphen1");
        txtVariation.text = NetTable.GetUITxt ("ranking_placing7");

        if (disableBtn)
		{
			btnGet.enabled = false;
			btnGet.GetComponent<Image> ().sprite = SprRefer.Instance.GetButtonBg (SprRefer.BUTTON_BG.GRAY);
		}
	}

	/// <summary>
	/// Hides the normal reward slots and shows the season slot in its fp variant or its standard
	/// variant. The default rank of -1, or any rank of 0 or less, shows the no-reward sprite.
	/// </summary>
	private void UpdateSeasonEndReward(bool pEnableGet, int pSeasonRank = -1)
	{
		for (int i = 0; i < nRewardBases.Length; i++) 
		{
			nRewardBases [i].gameObject.SetActive (false);
		}

		objSRewardSlot.SetActive (true);
		objSReward.SetActive (!(nowTab == UIHelper.RankType.fp));
		objSReward_Fam.SetActive (nowTab == UIHelper.RankType.fp);

		bool exist = false;

		if (nowTab == UIHelper.RankType.fp) 
		{
			exist = pSeasonRank <= SEASON_REWARD_LIMIT_FAM && pSeasonRank > 0;
		} 
        else 
		{
            exist = pSeasonRank <= SEASON_REWARD_LIMIT && pSeasonRank > 0;
        }

		if (exist) 
		{
			// A claimable season reward belongs to the season that ended, so its icon is taken
			// from prevSeason. Otherwise the current season's icon is shown.
			string tabType = string.Format("{0}_{1}", pEnableGet ? prevSeason : currSeason, nowTab);
			string path = UIHelper.GetIconPath(UIHelper.ICO.rankReward, tabType);
			
			Sprite sprite = ResourceManager.LoadSpriteICO(path);
			imgSeasonReward.sprite = sprite;			
		}
		else 
		{
			imgSeasonReward.sprite = sprNoReward;
		}
	}

	/// <summary>
	/// Default arguments of 0 make GetBaseRewardParam return null, so every slot shows the
	/// no-reward sprite.
	/// </summary>
	private void UpdateNormalRankReward(bool pEnableGet = false, int pRewardRank = 0, int pRewardPer = 0)
	{
		objSRewardSlot.SetActive (false);

		RankRewwardParam param = GetBaseRewardParam (pRewardRank, pRewardPer);

		for (int i = 0; i < nRewardBases.Length; i++) 
		{
			nRewardBases [i].gameObject.SetActive (!(nowGridType == UIHelper.RankSeason.season));

			bool exist = param != null && i < param.rewards.Count;
			if( exist )
			{
				nRewardBases[i].UpdateReward( param.rewards[i] );
			}
			else
			{
				nRewardBases[i].UpdateCustomData( sprNoReward, string.Empty );
			}
		}
	}

	/// <summary>
	/// Looks up the first row in NetTable.rankRewardParamList whose rank_type equals "period_tab",
	/// for example "week_sp". A percent of -1 with a nonzero rank matches rank ranges only, so rank
	/// 5 matches a non-percent row with from ≤ 5 ≤ to. A rank of 0 returns null. Otherwise only
	/// percent rows are checked against pRewardPer. Table order decides which row wins when ranges
	/// overlap.
	/// </summary>
	private RankRewwardParam GetBaseRewardParam(int pRewardRank, int pRewardPer)
	{
		string rewardType	= string.Format("{0}_{1}", nowGridType, nowTab);
		RankRewwardParam param = null;

		if (pRewardRank != 0 && pRewardPer == -1)
		{
			for( int i = 0; i < NetTable.rankRewardParamList.Count; ++ i )
			{
				RankRewwardParam row = NetTable.rankRewardParamList[i];

				if (row.rank_type.Equals( rewardType ) && !row.IsPercent && row.rank_fr <= pRewardRank && row.rank_to >= pRewardRank)
				{
					param = row;
					break;
				}
			}

			return param;
		}

		if (pRewardRank == 0)
		{
			return param;
		}

		for( int i = 0; i < NetTable.rankRewardParamList.Count; ++ i )
		{
			RankRewwardParam row = NetTable.rankRewardParamList[i];
			
			if( ! row.rank_type.Equals( rewardType ) )
			{
				continue;
			}

            if (row.IsPercent && row.rank_fr <= pRewardPer && row.rank_to >= pRewardPer)
            {
                param = row;
                break;
            }
		}

        return param;
	}

    /// <summary>
    /// Claims every pending reward for the current tab. The callback's ownRank parameter hides the
    /// field, so this.ownRank is used for the cached data.
    /// </summary>
    private void OnGetAll()
    {
        UISceneController.Instance.TCPLoader(true);

        // The loader is hidden on both success and error, before anything else runs.
        NetManager.ObtainRankReward(UIHelper.RankSeason.all, nowTab, (NetManager.ErrorCode errCode, NetData.InQueryOwnRewardRank ownRank) =>
        {
            UISceneController.Instance.TCPLoader(false);

            if (errCode != NetManager.ErrorCode.OK)
            {
                ShowErrorCode(errCode);
                return;
            }

            string tabText = string.Empty;

            switch (nowTab)
            {
                default:
                    break;
                case UIHelper.RankType.sp:
                    tabText = NetTable.GetUITxt("ranking_story");
                    break;
                case UIHelper.RankType.cp:
                    tabText = NetTable.GetUITxt("ranking_couple");
                    break;
                case UIHelper.RankType.bp:
                    tabText = NetTable.GetUITxt("ranking_dancinghall");
                    break;
                case UIHelper.RankType.exp:
                    tabText = NetTable.GetUITxt("ranking_level");
                    break;
                case UIHelper.RankType.fp:
                    tabText = NetTable.GetUITxt("ranking_fam");
                    break;
            }

            string _str = string.Format( NetTable.GetUITxt("ranking_reward_bt4" ) , tabText );

            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                                  new Vector2(700f, 400f),
                                      _str,
                                  32,
                                  "message_btn_confirm",
                                  "message_btn_cancel",
                                  string.Empty,
                                  string.Empty), null);

            string tabName = nowTab.ToString();
            int tabRankIdx = this.ownRank.GetMyRankIdx(tabName);

            // Each flag is cleared only if it was set, so each checkNew counter goes down at most
            // once for each claimed reward.
            if (tabRankIdx > -1)
            {
                if (this.ownRank.my_rank[tabRankIdx].enable_d.Equals("y"))
                {
                    this.ownRank.my_rank[tabRankIdx].enable_d = "n";
                    NetManager.checkNew.rank_daily--;
                }

                if (this.ownRank.my_rank[tabRankIdx].enable_s.Equals("y"))
                {
                    this.ownRank.my_rank[tabRankIdx].enable_s = "n";
                    NetManager.checkNew.rank_season--;
                }

                if (this.ownRank.my_rank[tabRankIdx].enable_w.Equals("y"))
                {
                    this.ownRank.my_rank[tabRankIdx].enable_w = "n";
                    NetManager.checkNew.rank_week--;
                }
            }

            // Redraws from the changed flags, then disables both buttons, because nothing is left
            // to claim on this tab.
            UpdateMyRank();
            UpdateRewardAlert();
            UpdateTabAlert();

            btnGet.enabled = false;
            btnGet.GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg(SprRefer.BUTTON_BG.GRAY);

            btnGetAll.enabled = false;
            btnGetAll.GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg(SprRefer.BUTTON_BG.GRAY);
        });
    }

	/// <summary>
	/// Claims only the shown period's reward and clears only that period's flag and counter. Get
	/// All stays enabled if the tab still has other claimable periods.
	/// </summary>
	private void OnGet()
	{
		UISceneController.Instance.TCPLoader (true);

        NetManager.ObtainRankReward (nowGridType, nowTab, (NetManager.ErrorCode errCode, NetData.InQueryOwnRewardRank ownRank) => {
            UISceneController.Instance.TCPLoader (false);

            if (errCode != NetManager.ErrorCode.OK) {
                ShowErrorCode (errCode);
                return;
            }

            string tabText = string.Empty;

            switch( nowTab )
            {
                default:
                    break;
                case UIHelper.RankType.sp:
                    tabText = NetTable.GetUITxt("ranking_story");
                    break;
                case UIHelper.RankType.cp:
                    tabText = NetTable.GetUITxt("ranking_couple");
                    break;
                case UIHelper.RankType.bp:
                    tabText = NetTable.GetUITxt("ranking_dancinghall");
                    break;
                case UIHelper.RankType.exp:
                    tabText = NetTable.GetUITxt("ranking_level");
                    break;
                case UIHelper.RankType.fp:
                    tabText = NetTable.GetUITxt("ranking_fam");
                    break;
            }
		
			string rewardMessage = string.Empty;
            string tabName = nowTab.ToString();
            int tabRankIdx = this.ownRank.GetMyRankIdx(tabName);

            switch (nowGridType)
            {
                default:
                    break;
                case UIHelper.RankSeason.week:
                    rewardMessage = string.Format(NetTable.GetUITxt("ranking_reward_bt1"), tabText);
                    if (tabRankIdx > -1 && this.ownRank.my_rank[tabRankIdx].enable_w.Equals("y"))
                    {
                        this.ownRank.my_rank[tabRankIdx].enable_w = "n";
                        NetManager.checkNew.rank_week--;
                    }
                    break;
                case UIHelper.RankSeason.daily:
                    rewardMessage = string.Format(NetTable.GetUITxt("ranking_reward_bt2"), tabText);
                    if (tabRankIdx > -1 && this.ownRank.my_rank[tabRankIdx].enable_d.Equals("y"))
                    {
                        this.ownRank.my_rank[tabRankIdx].enable_d = "n";
                        NetManager.checkNew.rank_daily--;
                    }
                    break;
                case UIHelper.RankSeason.season:
                    rewardMessage = string.Format(NetTable.GetUITxt("ranking_reward_bt3"), tabText);                
                    if (tabRankIdx > -1 && this.ownRank.my_rank[tabRankIdx].enable_s.Equals("y"))
                    {
                        this.ownRank.my_rank[tabRankIdx].enable_s = "n";
                        NetManager.checkNew.rank_season--;
                    }
                    break;
            }

            UpdateMyRank();
            UpdateRewardAlert();
            UpdateTabAlert();

            btnGet.enabled = false;
            btnGet.GetComponent<Image>().sprite = SprRefer.Instance.GetButtonBg(SprRefer.BUTTON_BG.GRAY);

			// Read after the flag is cleared, so it reflects only the rewards still pending.
			bool enableAll = tabRankIdx > -1 && (this.ownRank.my_rank[tabRankIdx].enable_d.Equals("y") || this.ownRank.my_rank[tabRankIdx].enable_s.Equals("y") || this.ownRank.my_rank[tabRankIdx].enable_w.Equals("y"));
			btnGetAll.enabled = enableAll;
			btnGetAll.GetComponent<Image> ().sprite = SprRefer.Instance.GetButtonBg ( !enableAll ? SprRefer.BUTTON_BG.GRAY : SprRefer.BUTTON_BG.YELLOW );

            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
                                   new Vector2(700f, 400f),
                                       rewardMessage,
                                   32,
                                   "message_btn_confirm",
                                   "message_btn_cancel",
                                   string.Empty,
                                   string.Empty), null);
        });
	}

	/// <summary>
	/// The error code's enum name is the key for the system text shown in the alert.
	/// </summary>
	private void ShowErrorCode(NetManager.ErrorCode errCode)
	{
		UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM,
		                                                            new Vector2(700f, 400f),
                                                                    NetTable.GetSystemTxt(errCode.ToString()),
		                                                            32,
		                                                            "message_btn_confirm",
		                                                            "message_btn_cancel",
		                                                            string.Empty,
		                                                            string.Empty), null);
    }
}
