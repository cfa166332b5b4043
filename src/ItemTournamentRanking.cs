/*
 * Renders one row of a tournament ranking list. SetListeners stores the detail, watch and banish
 * callbacks. OnUpdate keeps the tournament parameters and rank entry that later clicks read. It
 * then either shows a broken-team notice (a couple flagged as broken, or a family entry with no
 * family name) or fills the normal layout: action button, rank and score, rank movement, rewards,
 * and the info panel for the team type. Single, couple and family entries each fill their own
 * panel and point the detail button at the matching sequence numbers.
 */
using GameLib;
using static GameLib.FamHelper;
using static GameLib.NetData;
using static GameLib.TournamentHelper;
using System;
using UnityEngine;
using UnityEngine.UI;
using Rank = GameLib.NetData.TournamentRank.Rank;

public class ItemTournamentRanking : ScrollItem
{
	public Sprite sprServer1;
	public Sprite sprServer2;

	public Image[] imgMarks;
	public Image imgRank;
	public Image imgScore;
	public Image imgAction;
	public Image imgServer;
	public Image imgServerC1;
	public Image imgServerC2;

	public Text txtRank;
	public Text txtChangeRank;
	public Text txtNick;
	public Text txtNickC1;
	public Text txtNickC2;
	public Text txtFamName;
	public Text txtScore;
	public Text txtAction;
	public Text txtBreak;

	public Button btnDetail;
	public Button btnAction;

	public GameObject[] objChangeRank;
	public GameObject[] objInfoRects;

	public GameObject objFail;
	public GameObject objDummyMark;
	public GameObject objMark;
	public GameObject objNormalRect;

	public AvatarThumb avatarThumb;
	public AvatarThumb avatarThumbC1;
	public AvatarThumb avatarThumbC2;

	public Gradation gradationNickName;
	public Gradation gradationNickNameC1;
	public Gradation gradationNickNameC2;

	public RewardBase[] rewardBases;

	/// <summary>
	/// Each callback is checked for null before use, so a row without listeners ignores clicks.
	/// </summary>
	private TournamentUIReady.OnDetailCallback onDetailCallback;
	private TournamentUIReady.OnObserverCallback onObserverCallback;
	private TournamentUIReady.OnBanishCallback onBanishCallback;

	/// <summary>
	/// Set by OnUpdate and read later by RoomId and the action button, so OnUpdate must run before
	/// either is used.
	/// </summary>
	private TournamentHelper.TournamentParam tmParam;
	private Rank rank;

	public void SetListeners(TournamentUIReady.OnDetailCallback pDetailCallback, TournamentUIReady.OnObserverCallback pObserverCallback, TournamentUIReady.OnBanishCallback pBanishCallback)
	{
		onDetailCallback = pDetailCallback;
		onObserverCallback = pObserverCallback;
		onBanishCallback = pBanishCallback;
	}

	public int RoomId { get { return rank.room_id; } }

	public void OnUpdate(TournamentHelper.TournamentParam pTmParam, Rank pRank, Sprite sprRank, Sprite sprScore, bool pIsFail, bool pIsBanishOn)
	{
		// Each team-type branch adds its own detail listener, so old ones are cleared on every
		// refresh. The broken-team branch returns before adding one, which leaves the detail
		// button with no listener.
		btnDetail.onClick.RemoveAllListeners();

		this.tmParam = pTmParam;
		this.rank = pRank;

		// A couple counts as broken only when is_break is exactly "y". A family entry counts as
		// broken when fam_nm is null or empty.
		bool isBreak = pTmParam.teamType == TeamType.c && pRank.is_break.Equals("y");
		bool isSoloBreak = pTmParam.teamType == TeamType.f ? string.IsNullOrEmpty(pRank.fam_nm) : false;

		if (isBreak || isSoloBreak)
		{
			objNormalRect.SetActive(false);

			txtBreak.text = isBreak ? NetTable.GetUITxt("tournament_out_couple") : NetTable.GetUITxt("tournament_out_fam");

			// Broken rows always show the fail marker, whatever pIsFail is, and skip interaction,
			// movement and reward updates.
			UpdateRankInfo(sprRank, sprScore, true);

			return;
		}

		objNormalRect.SetActive(true);
		txtBreak.text = string.Empty;
		SetInteraction(pIsBanishOn);

		UpdateRankInfo(sprRank, sprScore, pIsFail);
		UpdateRankChangeValue();
		UpdateReward();
		// The team type's numeric value indexes objInfoRects, so that array must follow the enum
		// order.
		UpdateInfoRectActivity((int)pTmParam.teamType);

		switch (pTmParam.teamType)
		{
			case TeamType.s:
			case TeamType.t:
				UpdateSingleInfo(pRank, pIsFail);
				break;
			case TeamType.c:
				UpdateCoupleInfo(pRank, pIsFail);
				break;
			case TeamType.f:
				UpdateFamInfo(pRank);
				break;
		}
	}

	private void SetInteraction(bool pIsBanishOn)
	{
		// Watching is offered only while the entry is in a room and the round has not passed ROUND_START.
		bool isShowObserver = rank.room_id > 0 && tmParam.roundState <= RoundState.ROUND_START;
		if (pIsBanishOn)
		{
			// Banishing is withheld from the viewer's own entry. In family mode it compares family
			// sequences, otherwise user sequences.
			pIsBanishOn = tmParam.teamType == TeamType.f ? !(rank.fam_seq == NetManager.user.fam_seq) : !(rank.user_seq == NetManager.user.GetSeq());
		}

		bool pBtnActionActive = isShowObserver || pIsBanishOn;
		// When both watching and banishing apply, the label and purple background are the watch
		// ones.
		txtAction.text = isShowObserver ? NetTable.GetUITxt("watch_room") : (pIsBanishOn ? NetTable.GetUITxt("user_tournament_information_78") : string.Empty);
		imgAction.sprite = isShowObserver ? SprRefer.Instance.GetButtonBg(SprRefer.BUTTON_BG.PUPPLE) : (pIsBanishOn ? SprRefer.Instance.GetButtonBg(SprRefer.BUTTON_BG.RED) : null);
		btnAction.gameObject.SetActive(pBtnActionActive);
		btnAction.onClick.RemoveAllListeners();
		// The handler tests the banish flag first. It reads the rank field when clicked, so it
		// acts on whatever entry the row showed last.
		btnAction.onClick.AddListener(
			() =>
			{
				if (pIsBanishOn)
				{
					string pContents = string.Format(NetTable.GetUITxt("user_tournament_information_81"), rank.nickname);
					// Banishing needs confirmation, and the callback runs only when OK is chosen.
					UISceneController.Instance.AlertBox(AlertBox.AlertParam.alertParam_selectable_700_400.SetContents(pContents),
						pSelect =>
						{
							if (pSelect == AlertBox.UserSelect.OK && onBanishCallback != null)
							{
								onBanishCallback(tmParam.teamType == TeamType.f ? rank.fam_seq : rank.user_seq);
							}
						});
				}
				else
				{
					if (onObserverCallback != null)
					{
						onObserverCallback(rank.room_id);
					}
				}
			}
		);
	}

	private void UpdateRankInfo(Sprite sprRank, Sprite sprScore, bool pIsFail)
	{
		objFail.SetActive(pIsFail);

		// A null rank sprite hides the rank image and blanks the text. Otherwise point-type
		// tournaments show the formatted placing and other types show "-".
		bool isEmptyRank = sprRank == null;
		imgRank.gameObject.SetActive(!isEmptyRank);
		if (!isEmptyRank)
		{
			imgRank.sprite = sprRank;
		}
		txtRank.text = isEmptyRank ? string.Empty : (tmParam.IsPointType ? string.Format(NetTable.GetUITxt("ranking_placing1"), rank.rank) : "-");

		imgScore.sprite = sprScore;
		txtScore.text = string.Format(NetTable.GetUITxt("common_number3"), rank.score);
	}

	private void UpdateRankChangeValue()
	{
		// During calculation and rest time rank movement is hidden by forcing the change to 0.
		int pRankCalValue = (tmParam.roundState == RoundState.CALCULATE || tmParam.roundState == RoundState.REST_TIME) ? 0 : (rank.prev_rank - rank.rank);
		ExtendScrollTournamentRanking.RankChangeState pRankChageState = pRankCalValue > 0 ? ExtendScrollTournamentRanking.RankChangeState.UP : (pRankCalValue < 0 ? ExtendScrollTournamentRanking.RankChangeState.DOWN : ExtendScrollTournamentRanking.RankChangeState.EQUAL);
		for (int i = 0; i < objChangeRank.Length; i++)
		{
			// RankChangeState's numeric value indexes objChangeRank, so only the matching
			// indicator stays active.
			objChangeRank[i].SetActive((int)pRankChageState == i);
		}

		txtChangeRank.text = pRankChageState == ExtendScrollTournamentRanking.RankChangeState.EQUAL ? string.Empty : string.Format(NetTable.GetUITxt("common_number3"), Mathf.Abs(pRankCalValue));
		if (pRankChageState == ExtendScrollTournamentRanking.RankChangeState.EQUAL)
		{
			return;
		}

		// The text takes the indicator image's color. On EQUAL the old color is kept, but the text
		// is empty.
		txtChangeRank.color = objChangeRank[(int)pRankChageState].GetComponent<Image>().color;
	}

	private void UpdateReward()
	{
		for (int i = 0; i < this.rewardBases.Length; i++)
		{
			// With 3 slots and 2 rewards, the first two slots are filled and the third is hidden.
			// Any rewards beyond the slot count are not shown.
			bool pIsActive = i < rank.reward_list.Count;
			rewardBases[i].gameObject.SetActive(pIsActive);
			if (pIsActive)
			{
				rewardBases[i].UpdateReward(rank.reward_list[i]);
			}
		}
	}

	private void UpdateInfoRectActivity(int pActiveNum)
	{
		// Every panel is hidden first, so only the selected one remains active.
		Extension.ArrayEvent<GameObject>(this.objInfoRects, x => { x.SetActive(false); });
		objInfoRects[pActiveNum].SetActive(true);
	}

	private void UpdateSingleInfo(Rank pRank, bool pIsFail)
	{
		gradationNickName.Init(pRank.deco, null);
		avatarThumb.SetData(pRank.sex, pRank.w, pRank.f, pRank.photo, false);
		txtNick.text = pRank.nickname;

		// On a world server the badge shows sprServer1 for server 1 and sprServer2 for server 2,
		// and it is hidden for any other value.
		if (DynamicEnvironment.IsWorldServer)
		{
			long pServer = pRank.GetUser0Server();
			imgServer.sprite = pServer == 1 ? sprServer1 : (pServer == 2 ? sprServer2 : null);
			imgServer.gameObject.SetActive(imgServer.sprite != null);
		}
		else
		{
			imgServer.gameObject.SetActive(false);
		}
		// Single entries pass one user sequence, couples pass both partners' sequences, and
		// families pass the family sequence.
		btnDetail.onClick.AddListener(() => { if (onDetailCallback != null) { onDetailCallback(new long[] { pRank.user_seq }); } });
	}

	private void UpdateCoupleInfo(Rank pRank, bool pIsFail)
	{
		gradationNickNameC1.Init(pRank.deco, null);
		gradationNickNameC2.Init(pRank.deco1, null);
		avatarThumbC1.SetData(pRank.sex, pRank.w, pRank.f, pRank.photo, false);
		avatarThumbC2.SetData(pRank.sex1, pRank.w1, pRank.f1, pRank.photo1, false);
		txtNickC1.text = pRank.nickname;
		txtNickC2.text = pRank.nickname1;

		if (DynamicEnvironment.IsWorldServer)
		{
			long pServerC1 = pRank.GetUser0Server();
			imgServerC1.sprite = pServerC1 == 1 ? sprServer1 : (pServerC1 == 2 ? sprServer2 : null);
			imgServerC1.gameObject.SetActive(imgServerC1.sprite != null);

			long pServerC2 = pRank.GetUser1Server();
			imgServerC2.sprite = pServerC2 == 1 ? sprServer1 : (pServerC2 == 2 ? sprServer2 : null);
			imgServerC2.gameObject.SetActive(imgServerC2.sprite != null);
		}
		else
		{
			imgServerC1.gameObject.SetActive(false);
			imgServerC2.gameObject.SetActive(false);
		}
		btnDetail.onClick.AddListener(() => { if (onDetailCallback != null) { onDetailCallback(new long[] { pRank.user_seq, pRank.user_seq1 }); } });
	}

	private void UpdateFamInfo(Rank pRank)
	{
		txtFamName.text = pRank.fam_nm;
		UpdateFamMark(pRank.fam_mark);

		btnDetail.onClick.AddListener(() => { if (onDetailCallback != null) { onDetailCallback(new long[] { pRank.fam_seq }); } });
	}

	private void UpdateFamMark(string pStrMark)
	{
		// fam_mark is comma-separated. Part i is the icon index for MarkType i and fills
		// imgMarks[i], so there can be no more parts than imgMarks has images. For example,
		// "3,0,5" sets three images.
		string[] markList = pStrMark.Split(',');
		for (int i = 0; i < markList.Length; i++)
		{
			string index = markList[i];
			MarkType markType = (MarkType)i;

			string path = UIHelper.GetObjectKeyWithUnderLine(markType.ToString(), index);
			path = UIHelper.GetIconPath(UIHelper.ICO.famMark, path);

			imgMarks[i].sprite = ResourceManager.LoadSpriteICO(path);
		}
		UpdateMarkStatus(markList);
	}

	private void UpdateMarkStatus(string[] pStrMarks)
	{
		int emptyCnt = 0;
		for (int i = 0; i < pStrMarks.Length; i++)
		{
			int intVal = 0;
			// A part that is not an integer, or is 0 or less, counts as empty, and its image is
			// hidden.
			bool isEmpty = !int.TryParse(pStrMarks[i], out intVal) || (intVal <= 0);
			if (isEmpty)
			{
				emptyCnt++;
			}

			imgMarks[i].gameObject.SetActive(!isEmpty);
		}

		// The dummy mark appears only when the empty parts equal the image count. With "0,0" and
		// three images, 2 is not 3, so objMark stays visible.
		bool isDummyMark = emptyCnt == imgMarks.Length;
		objDummyMark.SetActive(isDummyMark);
		objMark.SetActive(!isDummyMark);
	}

	/// <summary>
	/// This hides the action button whether it offers watching or banishing. The next OnUpdate sets
	/// its visibility again.
	/// </summary>
	public void HideObserverBtn()
	{
		btnAction.gameObject.SetActive(false);
	}
}
