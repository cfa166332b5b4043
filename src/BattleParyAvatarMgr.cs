/*
 * Stages avatar choreography for a party battle: spawning a boss NPC, placing avatars, playing
 * dance or miss reactions each beat, and swapping who stands at the front. Ready must run first,
 * because every other method reads the stored stage, its inPlayers list and its
 * multiStageForm.players list. The boss is a NetPlayer whose user_seq is BOSS_SEQ, and the loops
 * use that value to leave it out of scoring, sync marks and scaling. The dance coroutines trigger
 * the position swaps, the avatar scaling and the sync check. Those three run as separate
 * coroutines, and some of them hide or reparent pooled mark objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameLib;

public class BattleParyAvatarMgr : MonoBehaviour
{
    #region Defines
    public enum POSITION
    {
        INIT = 1,
    }

    /// <summary>
    /// Formatted with (POSITION, group, slot) to name a scene object. For example, INIT, group 0
    /// and slot 2 give "position 1_0_2".
    /// </summary>
    public static readonly string BASE_POSITION = "position {0}_{1}_{2}";
    /// <summary>
    /// user_seq given to the spawned boss NetPlayer. Other methods compare against it to tell the
    /// boss apart from real players.
    /// </summary>
    public static readonly long BOSS_SEQ = -1000L;
    #endregion

    #region Members
    public UnityEngine.GameObject[] underCircles;
    public UnityEngine.GameObject arrowMe;
    public UnityEngine.GameObject finishShow;
    public UnityEngine.GameObject resultSceneEffect;

    BattlePartyStage stage;

    /// <summary>
    /// Indexed [slot - 1, mark index]. Filled in SPWAN_NPC with one inactive copy of fxMark[0..2]
    /// for each of 4 slots, then borrowed by SHOW_COOP_MARK.
    /// </summary>
    public UnityEngine.GameObject[,] markPool = new UnityEngine.GameObject[4, 3]; // 사인, 사인과 이펙트
	/// <summary>
	/// Indexed by sync amount (matching players minus 2) in CHECK_SYNC_JUDGEMENT.
	/// </summary>
	public UnityEngine.GameObject[] fxSync;
	public UnityEngine.GameObject[] fxMark;

    public Avatar_Judge_Effect avatar_eff_judge;

    public UnityEngine.GameObject	fx_battleparty_hidden;

    // 히든보스전 사용될 보스 정보 저장
    public GameLib.BattlePartyParam bossParam = null;
    #endregion //Members

    #region Property

    // 히든보스전 여부
    public bool IsHiddenBoss
    {
        get
        {
            // False while no boss has been spawned. Otherwise true only when the table row's crew
            // is above 5.
            return bossParam != null ? bossParam.crew > 5 : false;
        }
    }
    #endregion //Property

    #region Methods

    /// <summary>
    /// Must be called before any other method, since they all dereference stage without a null
    /// check, apart from DELETE_ANIMS and ENFORCE_DELETE_ANIMS.
    /// </summary>
    public void Ready(BattlePartyStage pStage)
    {
        stage = pStage;
    }

    /// <summary>
    /// Needs Ready first and stage.myPlayer set. Each call adds another boss to inPlayers and
    /// creates a new set of 12 mark objects.
    /// </summary>
    public void SPWAN_NPC( int pCrewGroup, int pCrew)
    {
        // 테이블에서 정보 가져 옴.
        bossParam = NetTable.GetBattlePartyParam(BaseStageForm<NetStageForm>.EnterTo.ConvertBattlePartyMode(), pCrewGroup, pCrew);

        // 보스 역할의 가짜 플레이어 하나 추가함.
        {
            GameLib.NPCParam param = NetTable.GetNPCParam(bossParam.npc_key);
            GameLib.AvatarBase ava = new GameLib.AvatarBase(param);
            ava.grade = bossParam.grade;

            // The boss shares the local player's ep value and joins TEAM_A.
            stage.bossNPC = new GameLib.NetPlayer(BOSS_SEQ, AvatarFactory.CreateAvatar(ava, true), stage.myPlayer.ep, 5, false, 0, NET_PLAYER_GROUP.TEAM_A);
            stage.inPlayers.Add(stage.bossNPC);
        }

        for (int slot = 0; slot < 4; slot++)
        {
			for (int i = 0; i < 3; i++)
			{
				// fxMark needs at least 3 entries. Every slot gets its own copy so that up to 4
				// avatars can carry the same mark at once.
				markPool[slot, i] = Instantiate(fxMark[i]) as GameObject;
				markPool[slot, i].name = string.Format("MARK_{0}_{1}", 2, i);
				markPool[slot, i].SetActive(false);
			}
        }
    }

    /// <summary>
    /// Snaps each avatar to its named start marker. The boss uses group 0 and players use group 1.
    /// The scene must contain a marker for every slot, or target is null and the transform access
    /// throws.
    /// </summary>
    public void MOVE_INIT_POSITION(List<GameLib.NetPlayer> pInPlayer)
    {
        bool isBoss = false;

        for (int i = 0; i < pInPlayer.Count; i++)
        {
            isBoss = (pInPlayer[i].user_seq == BOSS_SEQ);

            GameObject target = GameObject.Find(string.Format(BASE_POSITION, (int)POSITION.INIT, isBoss ? 0 : 1, pInPlayer[i].slot));

            pInPlayer[i].avatarController.transform.position = target.transform.position;
            pInPlayer[i].avatarController.transform.rotation = target.transform.rotation;
            // Detaching after the world pose is set leaves the avatar unparented, so the
            // localScale copied next acts as its world scale.
            pInPlayer[i].avatarController.transform.SetParent(null);
            pInPlayer[i].avatarController.transform.localScale = target.transform.localScale;
            pInPlayer[i].avatarController.HideVehicle();
            pInPlayer[i].avatarController.Idle(false);   
        }
    }

    /// <summary>
    /// Moves the non-observer player in pMoveToFrontSlot to index 0 of multiStageForm.players. The
    /// player who was at index 0 takes the old index, and the two avatars tween into each other's
    /// place over 0.25 s.
    /// </summary>
    IEnumerator UPDATE_ACEDANCE_POSITION(List<GameLib.NetPlayer> pInPlayer, int pMoveToFrontSlot)
    {
        GameLib.NetPlayer targetPlayer = null;
        GameLib.NetPlayer backPlayer = null;

        // 센터에 주목될놈.
        for (int i = 0; i < stage.multiStageForm.players.Count; i++)
        {
            if (stage.multiStageForm.players[i].slot == pMoveToFrontSlot && stage.multiStageForm.players[i].isObserver == false)
            {
                targetPlayer = stage.multiStageForm.players[i];
                break;
            }
        }

        // The current front player, whose place the target takes.
        backPlayer = stage.multiStageForm.players[0];

        int backPlayerIndex = -1;

        // Finds the target's index. The name backPlayerIndex refers to where the back player will
        // be written.
        for (int i = 0; i < stage.multiStageForm.players.Count; i++)
        {
            if (stage.multiStageForm.players[i] == targetPlayer && stage.multiStageForm.players[i].isObserver == false)
            {
                backPlayerIndex = i;
                break;
            }
        }

        // 칼세이브와 스왑.
        if (targetPlayer != null && backPlayer != null && targetPlayer != backPlayer && backPlayerIndex >= 0)
        {
            Transform newtransform = targetPlayer.avatarController.transform;
            Transform backtransform = backPlayer.avatarController.transform;

            stage.multiStageForm.players[backPlayerIndex] = backPlayer;
            stage.multiStageForm.players[0] = targetPlayer;

            // Positions and rotations are passed as values when each tween is created, so each
            // avatar heads to the other's starting pose.
            LeanTween.move(targetPlayer.avatarController.transform.gameObject, backtransform.position, 0.25f);
            LeanTween.rotate(targetPlayer.avatarController.transform.gameObject, backtransform.rotation.eulerAngles, 0.25f);

            LeanTween.move(backPlayer.avatarController.transform.gameObject, newtransform.position, 0.25f);
            LeanTween.rotate(backPlayer.avatarController.transform.gameObject, newtransform.rotation.eulerAngles, 0.25f);
        }

        yield return WaitSecond.EndOfFrame;
    }

	/// <summary>
	/// Tweens players[1] back to the start marker "position 1_1_2" over 0.25 s.
	/// </summary>
	public IEnumerator COUPLE_REVERT_ACE_POSITION(List<GameLib.NetPlayer> pInPlayer)
	{
		GameLib.NetPlayer targetPlayer = stage.multiStageForm.players[1];
        GameObject initPosition = GameObject.Find(string.Format(BattleParyAvatarMgr.BASE_POSITION, (int)BattleParyAvatarMgr.POSITION.INIT, 1, 2));

        // 칼세이브의 원래 위치와 반짝이한테 갱신된 위치.
        Transform newtransform = initPosition.transform;

        LeanTween.move(targetPlayer.avatarController.transform.gameObject, newtransform.position, 0.25f);
        LeanTween.rotate(targetPlayer.avatarController.transform.gameObject, newtransform.rotation.eulerAngles, 0.25f);

		yield return WaitSecond.EndOfFrame;
	}

	/// <summary>
	/// Two-player variant. players[1] copies the front player's rotation and moves to its position
	/// passed through Extension.SetX with -2.375, all over 0.25 s.
	/// </summary>
	IEnumerator COUPLE_UPDATE_PERFECTDANCE_POSITION(List<GameLib.NetPlayer> pInPlayer)
	{
		GameLib.NetPlayer FirstPlayer = stage.multiStageForm.players[0];
		GameLib.NetPlayer BackPlayer = stage.multiStageForm.players[1];

		Transform firstTransform = FirstPlayer.avatarController.transform;

		LeanTween.move(BackPlayer.avatarController.transform.gameObject, Extension.SetX(firstTransform.position, -2.375f), 0.25f);
		LeanTween.rotate(BackPlayer.avatarController.transform.gameObject, firstTransform.rotation.eulerAngles, 0.25f);

		yield return WaitSecond.EndOfFrame;
	}

    /// <summary>
    /// Four-player variant. The highest scorer from GetNetPlayer swaps list index and place with
    /// players[0]. When the local avatar is the one moved forward, sound 6 plays.
    /// </summary>
    IEnumerator UPDATE_PERFECTDANCE_POSITION(List<GameLib.NetPlayer> pInPlayer)
    {
        GameLib.NetPlayer targetPlayer = GetNetPlayer(pInPlayer);
        int targetPlayerIndex = -1;

        for (int i = 0; i < stage.multiStageForm.players.Count; i++)
        {
            if (stage.multiStageForm.players[i] == targetPlayer && stage.multiStageForm.players[i].isObserver == false)
            {
                targetPlayerIndex = i;
                break;
            }
        }

        GameLib.NetPlayer backPlayer = stage.multiStageForm.players[0];

        // 센터자리 치우고 칼.
        if (targetPlayerIndex > -1 && backPlayer != null && targetPlayer.user_seq != backPlayer.user_seq)
        {
            Transform newtransform = targetPlayer.avatarController.transform;
            Transform backtransform = backPlayer.avatarController.transform;

            stage.multiStageForm.players[targetPlayerIndex] = backPlayer;
            stage.multiStageForm.players[0] = targetPlayer;

            LeanTween.move(targetPlayer.avatarController.transform.gameObject, backtransform.position, 0.25f);
            LeanTween.rotate(targetPlayer.avatarController.transform.gameObject, backtransform.rotation.eulerAngles, 0.25f);

            LeanTween.move(backPlayer.avatarController.transform.gameObject, newtransform.position, 0.25f);
            LeanTween.rotate(backPlayer.avatarController.transform.gameObject, newtransform.rotation.eulerAngles, 0.25f);

            if (targetPlayer.avatarController.isMyAvatar)
                stage.PlaySFX(6);
        }

        yield return WaitSecond.EndOfFrame;
    }

    /// <summary>
    /// Tints the background toward blue over 0.5 s when showing, and back to white over 1 s when
    /// hiding.
    /// </summary>
    public void SHOW_FINISH_FX(bool pShow)
    {
        if (pShow)
        {
            LeanTween.color(stage.uiCtrl.stageBackground, new Color(0.3f, 0.3f, 0.9f, 1), 0.5f);
        }
        else
        {
            LeanTween.color(stage.uiCtrl.stageBackground, Color.white, 1);
        }

        // finishShow changes only when the quality check returns false. Otherwise it keeps its
        // current active state.
        if( !DynamicEnvironment.isQualityTypeCheck() )
        {
            finishShow.SetActive(pShow);
        }

        // Scans the whole scene, so avatars outside inPlayers are affected too.
        GameLib.AvatarController[] avatars = FindObjectsOfType<GameLib.AvatarController>();

        int visible = pShow ? 1 : 0;

        for (int i = 0; i < avatars.Length; i++)
        {
            avatars[i].NewShowHandTail(visible);
        }
    }

    /// <summary>
    /// Runs one beat. First the player in pSlot idles and moves to the front. Then every avatar
    /// reacts to its state. The routine ends 0.8 s later.
    /// </summary>
    public IEnumerator DO_ACE_DANCE(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, int pSlot, int pCurrentChabo, bool pIsFinish)
    {
        float speed = stage.musicStation.musicInfo.danceSpeed;
        // Finish beats pick their clip by currentFinishChabo - 1, clamped to 0..100. For example,
        // 0 gives index 0 and 3 gives index 2.
        string anime = !pIsFinish ? stage.normalDanceAnis[pCurrentChabo] : stage.finishDanceAnis[Mathf.Clamp(stage.musicStation.currentFinishChabo - 1, 0, 100)];

        // 큐 현재 타이밍에 의해 캐릭 액션.
        {
            for (int i = 0; i < stage.inPlayers.Count; i++)
            {
				var targetAvatar = stage.inPlayers[i].avatarController;

				// True for a non-boss player whose own beat is more than 4 away from the current
				// one. For example, current 10 and player 5 give 5 > 4, so that avatar is left
				// alone. The boss always gets false.
				bool isDancing =(Mathf.Abs(pCurrentChabo - stage.inPlayers[i].currentChabo)) > 4 && stage.inPlayers[i].user_seq != BOSS_SEQ ;

                // 1승
                if (!isDancing && stage.inPlayers[i].user_seq != BOSS_SEQ && stage.inPlayers[i].state != GameLib.NET_PLAYER_STATE.NONE) 
                {
                    if( stage.inPlayers[i].slot == pSlot)
                    {
                        targetAvatar.ToIdle(true);
                        stage.inPlayers[i].missCombo = 0;
                    }
                }
            }

            // Waits for the swap coroutine, which itself yields one frame.
            yield return StartCoroutine(UPDATE_ACEDANCE_POSITION(stage.inPlayers, pSlot));
        }

        {
            for (int i = 0; i < stage.inPlayers.Count; i++)
            {
				var targetAvatar = stage.inPlayers[i].avatarController;

				bool isDancing =(Mathf.Abs(pCurrentChabo - stage.inPlayers[i].currentChabo)) > 4 && stage.inPlayers[i].user_seq != BOSS_SEQ ;

                // 미 터치의 경우.
                if (stage.inPlayers[i].state == GameLib.NET_PLAYER_STATE.FAIL && isDancing == false)
                {
                    // 터치 하지 않았으면 
                    {
                        // missCombo alternates on consecutive failures. The first FAIL plays Miss
                        // and sets it to 1, and the next FAIL only resets it to 0, so Miss plays
                        // every other failed beat.
                        if (stage.inPlayers[i].missCombo == 0)
                        {
                            stage.inPlayers[i].avatarController.Miss();
                            stage.inPlayers[i].missCombo = 1;
                        }
                        else
                        {
                            stage.inPlayers[i].missCombo = 0;
                        }
                    }
                }
                // 터치 했을 경우.
                else if(isDancing == false)
                {
                    // Reached by every non-FAIL state, including NONE, and by the boss unless its
                    // state is FAIL.
                    targetAvatar.Dance(anime, speed);
                }

                if (stage.inPlayers[i].state == GameLib.NET_PLAYER_STATE.SUCCESS)
                {
                    stage.inPlayers[i].missCombo = 0;
                }
            }
        }

        yield return WaitSecond.Get(0.8f);
    }

    /// <summary>
    /// Waits 0.8 s, applies the same dance and miss pass as DO_ACE_DANCE, then starts the
    /// reposition, scaling and sync coroutines without waiting for them.
    /// </summary>
    public IEnumerator DO_PERFECT_DANCE(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, int pCurrentChabo, bool pIsFinish)
    {
        yield return WaitSecond.Get(0.8f);

        float speed = stage.musicStation.musicInfo.danceSpeed;
        string anime = !pIsFinish ? stage.normalDanceAnis[pCurrentChabo] : stage.finishDanceAnis[Mathf.Clamp(stage.musicStation.currentFinishChabo - 1, 0, 100)];

        // 큐 현재 타이밍에 의해 캐릭 액션.
        {
            for (int i = 0; i < stage.inPlayers.Count; i++)
            {
                var targetAvatar = stage.inPlayers[i].avatarController;

                bool isDancing =(Mathf.Abs(pCurrentChabo - stage.inPlayers[i].currentChabo)) > 4 && stage.inPlayers[i].user_seq != BOSS_SEQ ;

                if (stage.inPlayers[i].state == GameLib.NET_PLAYER_STATE.FAIL && !isDancing)
                {
                    {
                        if (stage.inPlayers[i].missCombo == 0)
                        {
                            stage.inPlayers[i].avatarController.Miss();
                            stage.inPlayers[i].missCombo = 1;
                        }
                        else
                        {
                            stage.inPlayers[i].missCombo = 0;
                        }
                    }

                }
                else if(!isDancing)
                {
                    targetAvatar.Dance(anime, speed);
                }

                if (stage.inPlayers[i].state == GameLib.NET_PLAYER_STATE.SUCCESS)
                {
                    stage.inPlayers[i].missCombo = 0;
                }
            }
        }

        // Exactly 4 players use the top-scorer swap. Any other count uses the two-player layout,
        // which reads players[0] and players[1].
        if( stage.playerCnt == 4)
        {
		    StartCoroutine(UPDATE_PERFECTDANCE_POSITION(stage.inPlayers));
	    }
	    else
	    {
		    StartCoroutine(COUPLE_UPDATE_PERFECTDANCE_POSITION(stage.inPlayers));
	    }
        // Normal beats shrink non-PERFECT avatars. Finish beats restore every non-boss avatar to
        // full size.
        StartCoroutine(!pIsFinish ? TURN_DWARFAVATAR() : TURN_HUMANAVATAR());
        StartCoroutine(CHECK_SYNC_JUDGEMENT(pCurrentChabo));
    }

    public IEnumerator TO_WAITRESULT()
    {
        for (int i = 0; i < stage.inPlayers.Count; i++)
        {
			var targetAvatar = stage.inPlayers[i].avatarController;

            if (targetAvatar != null)
            {
				targetAvatar.ToIdle(true);
			}
        }

        yield return WaitSecond.EndOfFrame;
    }

	/// <summary>
	/// Last beat whose sync marks were shown. CHECK_SYNC_JUDGEMENT uses it to skip repeat calls for
	/// the same beat.
	/// </summary>
	int _showChabo;

    /// <summary>
    /// Counts non-boss players whose judgeResults entry for this beat is PERFECT. With 2 or more,
    /// it shows a sync effect and plays a sound, then puts marks on those avatars.
    /// </summary>
    public IEnumerator CHECK_SYNC_JUDGEMENT(int pCurrentChabo){

        if (_showChabo == pCurrentChabo)
        {
            yield break;
        }

        yield return WaitSecond.Get(0.2f);

        // Set only after the 0.2 s wait.
        _showChabo = pCurrentChabo;

		List<NetPlayer> pMarkingPlayer = new List<NetPlayer>();

		// 싱크로 판정 얻어 온다.
		for (int i = 0; i < stage.inPlayers.Count; i++)
        {
            if (stage.inPlayers[i].user_seq == BOSS_SEQ) {
                continue;
            }

            // judgeResults must hold an entry at pCurrentChabo for every non-boss player.
            if (stage.inPlayers[i].judgeResults[pCurrentChabo] == (int)MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT) {
				pMarkingPlayer.Add(stage.inPlayers[i]);
			}
		}

		// 2 matching players give 0, 3 give 1 and 4 give 2. This value indexes fxSync, the sound
		// table {3,4,5} and the mark column.
		int syncAmount = pMarkingPlayer.Count - 2;

		if( syncAmount > -1 )
		{
			// After 0.2 s the sync effect turns on, and it turns off 1.5 s after that. The lambda
			// captures syncAmount, which is not reassigned later.
			new GameTimer().Interval(this, 0.2f ,()=>{
				fxSync[syncAmount].SetActive(true);
				int[] soundIdx = {3,4,5};
				stage.PlaySFX(soundIdx[syncAmount]);

				new GameTimer().Interval(this, 1.5f ,()=>{
					fxSync[syncAmount].SetActive(false);
				});
			});

			StartCoroutine(SHOW_COOP_MARK(pMarkingPlayer, syncAmount));
		}
    }

    /// <summary>
    /// Borrows each marked player's pooled mark for pIndex, pins it near the avatar for about one
    /// second, then returns it unparented and inactive.
    /// </summary>
    IEnumerator SHOW_COOP_MARK(List<NetPlayer> pMarkingPlayer, int pIndex)
	{
		List<GameObject> markers = new List<GameObject>();
		List<AvatarController> targets = new List<AvatarController>();

        for (int j = 0; j < pMarkingPlayer.Count; ++j)
        {
            // Players for whom the quality check returns true get no mark. The argument tells the
            // check whether the player is the local user.
            if ( DynamicEnvironment.isQualityTypeCheck(NetManager.user.user_seq == pMarkingPlayer[j].user_seq) )
			{
				continue;
            }

            // Slots are 1-based. Slot 1 uses row 0 and slot 4 uses row 3.
            GameObject marker = markPool[pMarkingPlayer[j].slot-1, pIndex] ;
            marker.transform.SetParent(pMarkingPlayer[j].avatarController.transform);
            marker.SetActive(false);
            markers.Add(marker);
            targets.Add(pMarkingPlayer[j].avatarController);
        }

		float delay = 1f;

		// Runs about 1 s of frames. Each frame the mark is re-placed at x + 0.2 and z + 1.7 from
		// the animation root bone, at a fixed height of 1.2, turned 180° about the up axis.
		while(delay >= 0)
        {
            delay -= Time.deltaTime;

            yield return WaitSecond.EndOfFrame;

            for( int i=0; i < markers.Count; i++)
            {
                markers[i].SetActive(true);
                markers[i].transform.position = new Vector3( targets[i].avatarAnimator.aniRootBone.position.x + 0.2f, 1.2f, targets[i].avatarAnimator.aniRootBone.position.z + 1.7f);
                markers[i].transform.rotation = Quaternion.AngleAxis( 180, Vector3.up);
            }
        }

        // Detaching matters because the pooled mark would otherwise stay a child of the avatar and
        // could not be reused for another slot.
        for(int i=0; i< markers.Count; i++)
        {
            GameObject marker = markers[i];
            marker.SetActive(false);
            marker.transform.SetParent(null);
        }
	}

    /// <summary>
    /// After 0.4 s, non-boss avatars whose latestJudge is PERFECT bounce to full size and the
    /// others shrink to 0.7, both over 0.35 s.
    /// </summary>
    public IEnumerator TURN_DWARFAVATAR()
    {
        // 카메라 스왑 난쟁이가 중앙으로.
        {

            yield return WaitSecond.Get(0.4f);

            for (int i = 0; i < stage.inPlayers.Count; ++i)
            {
                if (stage.inPlayers[i] == null || stage.inPlayers[i].avatarController == null)
                {
                    continue;
                }

                if (stage.inPlayers[i].user_seq == BOSS_SEQ)
                {
                    continue;
                }

                if (stage.inPlayers[i].latestJudge == (int)MUSICSTATION_TOUCH_TEMPO_JUDGE.PERFECT)
                {
                    Transform targetPlayer = stage.inPlayers[i].avatarController.transform;
                    LeanTween.scale(targetPlayer.gameObject, new Vector3(1f, 1f, 1f), 0.35f).setEase(LeanTweenType.easeInBounce);

                }
                // 플레이어 인형을 작게.
                else
                {
                    Transform targetPlayer = stage.inPlayers[i].avatarController.transform;
                    LeanTween.scale(targetPlayer.gameObject, new Vector3(0.7f, 0.7f, 0.7f), 0.35f).setEase(LeanTweenType.easeOutBounce);
                }
            }
        }
    }

    /// <summary>
    /// After 0.4 s, every non-boss avatar bounces back to scale 1 over 0.3 s. The routine then
    /// holds 0.1 s.
    /// </summary>
    public IEnumerator TURN_HUMANAVATAR()
    {
        // 카메라 스왑 원상태.
        {
            yield return WaitSecond.Get(0.4f);

            // 인간 아바타.

            for (int i = 0; i < stage.inPlayers.Count; i++)
            {
                if (stage.inPlayers[i] == null || stage.inPlayers[i].avatarController == null)
                {
                    continue;
                }

                if (stage.inPlayers[i].user_seq != BOSS_SEQ)
                {
                    Transform targetPlayer = stage.inPlayers[i].avatarController.transform;
                    LeanTween.scale(targetPlayer.gameObject, new Vector3(1f, 1f, 1f), 0.3f).setEase(LeanTweenType.easeInBounce);
                }
            }

            yield return WaitSecond.Get(0.1f);
        }

    }

    /// <summary>
    /// Returns the non-boss player with the strictly highest positive score, and the earliest one
    /// on ties. For example, scores 0, 120, 120 pick index 1. When no score is above 0, index 0 is
    /// returned, whoever that is.
    /// </summary>
    private NetPlayer GetNetPlayer(List<GameLib.NetPlayer> pInPlayer)
    {
        int score = 0;
        int idx = 0;

        for (int i = 0; i < pInPlayer.Count; i++)
        {
            if (pInPlayer[i] != null)
            {
                if (pInPlayer[i].score.RawValue > score && pInPlayer[i].user_seq != BOSS_SEQ)
                {
                    score = pInPlayer[i].score.RawValue;
                    idx = i;
                }
            }
        }

        return pInPlayer[idx];
    }

    /// <summary>
    /// Removes every normal and finish dance clip present on each avatar's animation component,
    /// then idles it. Safe to call before Ready, since a null stage returns early.
    /// </summary>
    public void DELETE_ANIMS()
    {
        if (stage == null)
            return;

        if (stage.inPlayers == null)
            return;

        for (int i = 0; i < stage.inPlayers.Count; i++)
        {
            if (stage.inPlayers[i] != null)
            {
                if (stage.inPlayers[i].avatarController == null)
                {
                    continue;
                }

                GameLib.AvatarAnimator playerAnimator = stage.inPlayers[i].avatarController.avatarAnimator;

                if (playerAnimator == null)
                    continue;

                for (int j = 0; j < stage.normalDanceAnis.Count; ++j)
                {
                    if (playerAnimator.ani[stage.normalDanceAnis[j]] != null)
                    {
                        playerAnimator.ani.RemoveClip(stage.normalDanceAnis[j]);
                    }
                }

                for (int j = 0; j < stage.finishDanceAnis.Count; ++j)
                {
                    if (playerAnimator.ani[stage.finishDanceAnis[j]] != null)
                    {
                        playerAnimator.ani.RemoveClip(stage.finishDanceAnis[j]);
                    }
                }

                stage.inPlayers[i].avatarController.ToIdle(true);
            }
        }
    }

    /// <summary>
    /// Same clip removal as DELETE_ANIMS, but it also hides the vehicle and uses Idle(true) instead
    /// of ToIdle(true).
    /// </summary>
    public void ENFORCE_DELETE_ANIMS()
    {
        if (stage == null)
            return;

        if (stage.inPlayers == null)
            return;

        for (int i = 0; i < stage.inPlayers.Count; i++)
        {
            if (stage.inPlayers[i] == null)
                continue;

            if (stage.inPlayers[i].avatarController == null)
                continue;

            GameLib.AvatarAnimator playerAnimator = stage.inPlayers[i].avatarController.avatarAnimator;

            if (playerAnimator == null)
                continue;

            for (int k = 0; k < stage.normalDanceAnis.Count; ++k)
            {
                if (playerAnimator.ani[stage.normalDanceAnis[k]] != null)
                {
                    playerAnimator.ani.RemoveClip(stage.normalDanceAnis[k]);
                }
            }

            for (int j = 0; j < stage.finishDanceAnis.Count; ++j)
            {
                if (playerAnimator.ani[stage.finishDanceAnis[j]] != null)
                {
                    playerAnimator.ani.RemoveClip(stage.finishDanceAnis[j]);
                }
            }

            stage.inPlayers[i].avatarController.HideVehicle();
            stage.inPlayers[i].avatarController.Idle(true);
        }
    }

    /// <summary>
    /// pIsWin above 0 counts as a win. Players then play Win while the boss plays Lose, and the
    /// reverse on a loss.
    /// </summary>
    public void RESULT_MOTION(int pIsWin)
    {
        bool isWin = pIsWin > 0;
        for (int i = 0; i < stage.inPlayers.Count; i++)
        {
            if (stage.inPlayers[i] == null || stage.inPlayers[i].avatarController == null)
                continue;

            if (stage.inPlayers[i].user_seq == BOSS_SEQ)
            {
                if (isWin)
                {
                    stage.inPlayers[i].avatarController.Lose();
                }
                else
                {
                    stage.inPlayers[i].avatarController.Win();
                }
            }
            else
            {
                if (isWin)
                {
                    stage.inPlayers[i].avatarController.Win();
                }
                else{
                    stage.inPlayers[i].avatarController.Lose();
                }
            }
        }
    }

	#endregion //Methods
}
