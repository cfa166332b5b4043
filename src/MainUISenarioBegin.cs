/*
 * Drives the screen shown before a scenario stage starts. On entry it loads the stage's story
 * parameters, shows the player's avatar and fetches random candidate users, which it hands to a
 * team-selection grid. When the grid registers or removes a friend, this screen records that
 * slot's grade and buff, recomputes the bonus display and updates the team avatars. Toggle 1
 * switches the grid to crown auto selection. The begin button requires every friend slot to be
 * filled before it requests the game start and plays the start animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using GameLib;


public class MainUISenarioBegin : MainUIBaseAuto
{
	public Button btnBegin;
	public Button btnHelp;
	public BaseTeamAvatar teamSet;
	public ExtendScrollSetTeam grid;
	public ExtendScrollBonuses bonuses_grid;

	public Animation animationStart;
	public Text txtEnergy;
	public GameObject objOverlap;
	public GameObject objPrevent;

	public Toggle[] toggleGame;

	UIHelper.Scenario mode;

	/// <summary>
	/// Indexed by grid position 0 or 1. A null entry marks an empty slot, and UpdateBonusInfo skips
	/// it.
	/// </summary>
	int?[] friendGrades = new int?[2];
	int[] friendFamNpcBuff = new int[2];

	bool bStartStory;

	/// <summary>
	/// Stays false until the first UpdateBonusInfo run finishes. Until then, toggle changes snap
	/// back to toggle 0 and non-forced bonus updates are ignored.
	/// </summary>
	bool isInit;

	bool isShowAuto;

	protected override void Awake()
	{
		base.Awake();

		for(int i = 0; i < toggleGame.Length; i++)
		{
			int idx = i;
			toggleGame[idx].onValueChanged.AddListener((pOn) =>
			{
				if(pOn)
				{
					if (!isInit)
					{
						toggleGame[0].isOn = true;
						return;
					}

					// Auto selection needs at least one s crown. Without one, the screen reverts
					// to toggle 0 and shows a notice.
					if (idx == 1 && NetManager.user[CrownHelper.CrownType.s] == 0)
					{
						toggleGame[0].isOn = true;
						UISceneController.Instance.ShowAlertBox(AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey("crown_auto_notice2"));
						return;
					}

					// Turning auto on again while it is already active does nothing, so the grid
					// is not asked to auto-select twice.
					if (idx == 1 && isShowAuto)
						return;

					isShowAuto = idx == 1;

					grid.SetCrownAutoSelectNpc(isShowAuto);
					UpdateBonusInfo();
				}
			});
		}
	}

	protected override void OnDisable()
	{
		StopAllCoroutines();
	}

	public override void OnEnter()
	{
		isInit = bStartStory = isShowAuto = false;

		gameObject.SetActive(true);
		objOverlap.SetActive(true);
		objPrevent.SetActive(false);
		animationStart.gameObject.SetActive(false);

		mode = DynamicEnvironment.SenarioMode;
		Initialize();

		// Runs while isInit is still false, so the listeners above force toggle 0 on and return
		// without changing the grid.
		toggleGame.ArrayEvent((i, toggle) => { toggle.isOn = i == 0; });
	}

	public override void OnLeave()
	{
		objOverlap.SetActive(false);
		objPrevent.SetActive(false);

		// Avatars are destroyed only when the screen is left without starting the story.
		if(bStartStory)
		{
			teamSet.OnLeave();
			gameObject.SetActive(false);
		}
		else
		{
			teamSet.DestroyAvatars();
			teamSet.OnLeave();
			gameObject.SetActive(false);
		}
	}

	public override void OnPrevLeave(System.Action onCallBack = null)
	{
		base.OnPrevLeave(onCallBack);
	}

	void Initialize()
	{
		StoryParam info;

		SetBtns();

		string story_title = UIHelper.ConvertScenario(mode);
		info = NetTable.GetStoryParam(DynamicEnvironment.EpisodeIndex, DynamicEnvironment.StageIndex, story_title);

		teamSet.SetStageInfo(info);
		teamSet.SetMainAvatar(NetManager.user);

		teamSet.OnEnter();
		// The loader is hidden in the network callback on both the success and the error path.
		UISceneController.Instance.TCPLoader(true);
		NetManager.StoryRndUsersRefresh(
			(errCode, playerList) =>
			{

				if (errCode == NetManager.ErrorCode.OK)
				{
					grid.SetRegisterAvatarListenner(OnRegisterAvater);
					grid.SetUnRegisterAvatarListenner(OnUnRegisterAvatar);

					grid.SetCondition(playerList);
					grid.Init();
				}
				else
				{
					UISceneController.Instance.AlertBox(
						new AlertBox.AlertParam(
							AlertBox.AlertType.CONFIRM,
							new Vector2(700, 400),
							NetTable.GetSystemTxt(errCode.ToString()),
							32,
							"message_btn_confirm",
							"message_btn_cancel"
						)
					);
				}
				UISceneController.Instance.TCPLoader(false);

				// Must be forced because isInit is still false at this point; this call is what
				// sets it to true.
				UpdateBonusInfo(true);
			}
		);

		txtEnergy.text = string.Format(NetTable.GetUITxt("common_number1"), info.energy);
	}

	void SetBtns()
	{
		btnBegin.onClick.RemoveAllListeners();
		btnBegin.onClick.AddListener(
			() =>
			{
				if (DynamicEnvironment.CheckBundleMsgRestart() == false)
					return;

				// True when any friend slot is empty. In that case a message is shown and the
				// start is blocked.
				var isFriend = grid.SelectFriendIndexList.Contains(null);

				if(isFriend)
				{
					UISceneController.Instance.AlertBox(
						new AlertBox.AlertParam(
							AlertBox.AlertType.CONFIRM,
							new Vector2(700, 400),
							NetTable.GetUITxt("dancinghall_friend_select"),
							32,
							"message_btn_confirm",
							"message_btn_cancel"
						)
					);

					return;
				}


				SetStartButton();
			}
		);

		btnHelp.onClick.RemoveAllListeners();
		btnHelp.onClick.AddListener(
			() =>
			{
				var popup = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMainGuide>();
				popup.ChangeGuideType(TheGuide.GUIDETYPE.STORY);
			}
		);
	}

	protected override void OnActiveAutoToggle()
	{

		StageHelper.OnCrownAutoPlay(toggleAuto);

	}

	void SetStartButton()
	{
		bStartStory = true;

		if (objPrevent != null)
			objPrevent.SetActive(true);

		UISceneController.Instance.IsAllowMoveBack = false;

		// Both slots are non-null here, because the begin button returns early when either is
		// null.
		long? mainFriendID = grid.SelectFriendIndexList[0];

		// objPrevent has just been activated to block input, and StoryStart is handed over to run
		// the start animation.
		StageHelper.reqStoryGameBegin(mainFriendID.Value, grid.SelectFriendIndexList[1].Value, null, false, objPrevent, StoryStart());
	}

	IEnumerator StoryStart()
	{
		if(animationStart != null)
		{
			animationStart.gameObject.SetActive(true);
			// Polls once per frame until the animation stops, then unblocks input and back
			// navigation.
			while (animationStart.isPlaying)
				yield return WaitSecond.EndOfFrame;
		}


		if (objPrevent != null)
			objPrevent.SetActive(false);

		UISceneController.Instance.IsAllowMoveBack = true;


	}

	private void UpdateBonusInfo(bool pisCompulsion = false)
	{
		if(!pisCompulsion)
		{
			if (!isInit)
				return;
		}


		int[] incArray;
		var user = NetTable.GetAvatarGradeParam(NetManager.user.grade);
		var list = new List<AvatarGradeParam>();

		list.Add(user);

		for(int i = 0; i < friendGrades.Length; i++)
		{
			var grade = friendGrades[i];

			if (grade == null)
				continue;

			list.Add(NetTable.GetAvatarGradeParam(friendGrades[i].Value));
		}

		incArray = UIHelper.GetIncArray(list);
		// Friend buffs are added only to the first bonus entry. For example, buffs of 3 and 2 add
		// 5 to incArray[0].
		incArray[0] += friendFamNpcBuff.Sum();

		bonuses_grid.SetData(incArray, CrownHelper.CrownType.s, isShowAuto);
		isInit = true;
	}

	private void OnRegisterAvater(NetData.User friend, int position)
	{
		friendGrades[position] = friend.grade;
		friendFamNpcBuff[position] = friend.npc_buf;

		UpdateBonusInfo();
		// Grid position 0 maps to avatar slot 1 and position 1 to slot 2.
		teamSet.SetTeamMemberAvatar(friend, (UIHelper.Avatar)(position + 1));
	}

	void OnUnRegisterAvatar(int position)
	{
		friendGrades[position] = null;
		friendFamNpcBuff[position] = 0;

		UpdateBonusInfo();
		teamSet.SetEmptyAvatar((UIHelper.Avatar)(position + 1));
	}
}
