/*
 * Drives the avatars of a club dance stage: it moves avatars between named scene slots, plays club
 * and couple motions, and shows touch buttons, light pins and effects for each phase of a round.
 * Players are seated by list index, with the first two in group 0 (team A) and the rest in group 1
 * (team B), and every slot is found by a name built from BASE_POSITION with a POSITION value, a
 * group and a slot number. The ClubStage passed to Ready supplies players, state, UI and network
 * calls, so Ready must run before anything else. Touch buttons follow avatars through coroutines
 * started by name, which the matching DEACTIVATE methods stop by name and whose buttons they
 * destroy. The group and gameCouple values set while couples form then steer DO_DANCE, sync
 * scoring and the result formation.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using GameLib;
using static GameLib.NetData;
using System.Linq;
using UnityEngine.UI;

public partial class ClubAvatarMgr : MonoBehaviour
{

  /// <summary>
  /// Each value is the first number in a slot name, so its order must match the slot objects placed
  /// in the scene.
  /// </summary>
  public enum POSITION
  {
    INIT = 0,
    DASH,
    PARTHNER,
    PROPORSE,
    ONE_COUPLE_CENTER,
    TWO_COUPLE,
    DANCE_ALL,
    RESULT
  }

  /// <summary>
  /// Phase of the dance picked from the dance index by GetDanceMode. A_COUPLE and B_COUPLE are cast
  /// to NET_PLAYER_GROUP in DO_DANCE and compared with a player's group as integers, so they must
  /// stay 0 and 1.
  /// </summary>
  private enum DANCE_MODE
  {
    A_COUPLE = 0,
    B_COUPLE,
    TOTAL,
    FINISH
  }

  /// <summary>
  /// Slot name pattern: position kind, group, slot. For example, the player at list index 2 in the
  /// INIT phase gets "position 0_1_1".
  /// </summary>
  private static readonly string BASE_POSITION = "position {0}_{1}_{2}";
  /// <summary>
  /// Club motions used by index: 0 is the greeting, 1 to 3 are the dash motions PRTIME_DANCE picks
  /// from, and 4 is the fail motion.
  /// </summary>
  private static readonly string[] CLUB_BASE = { "clubdance_greeting", "clubdance_dash_01", "clubdance_dash_02", "clubdance_dash_03", "clubdance_fail" };
  private static readonly string[] PROPORSE = { "clubdance_propose", "clubdance_propose_Suc" };
  /// <summary>
  /// Couple motion name filled with the chosen motion number and the face index (1 or 2), each two
  /// digits wide. For example, motion 3 and face 1 give "Clubdance_Pdance_03_01".
  /// </summary>
  private static readonly string COLLABO_DANCE = "Clubdance_Pdance_{0:D2}_{1:D2}";
  private static readonly string COLLABO_MISS = "clubdance_Pdance_fail";
  /// <summary>
  /// Result motion filled with 4 for the winning team and 3 for the other team in
  /// SHOW_RESULT_FORMATION.
  /// </summary>
  private static readonly string RESULT_DANCE = "animation_coupledance_result_{0:D2}";

  public UnityEngine.GameObject[] underCircles;
  /// <summary>
  /// Circle effects swapped onto an avatar when its team's sync count reaches 5, 9 and 13, in that
  /// order of index.
  /// </summary>
  public UnityEngine.GameObject[] coupleStepAvatarEffects;
  public UnityEngine.GameObject arrowMe;
  public UnityEngine.GameObject votePrefab;
  public UnityEngine.GameObject heartPrefab;
  public UnityEngine.GameObject instantiatePin;
  public UnityEngine.GameObject instantiateNice;

  public UnityEngine.GameObject finishShow;
  public UnityEngine.GameObject resultSceneEffect;
  public UnityEngine.GameObject syncroFx;
  public PVPStage_Prop_CoupleScore prefabCoupleScore;
  public Avatar_Judge_Effect avatar_eff_judge;

  private ClubStage club;
  private PVPStage_Prop_CoupleScore[] coupleScores = new PVPStage_Prop_CoupleScore[4];   // by player (these lists were never made)
  /// <summary>
  /// Light pins parented to avatars; ADD_LIGHTPIN checks this list so each avatar gets at most one
  /// pin.
  /// </summary>
  private List<UnityEngine.GameObject> _lightPins = new List<UnityEngine.GameObject>();
  /// <summary>
  /// Vote buttons kept parallel to the player list passed to ACTIVATE_VOTEBTN; a null entry marks a
  /// player who gets no button.
  /// </summary>
  private List<UnityEngine.GameObject> _touchObjects = new List<UnityEngine.GameObject>();
  private UnityEngine.GameObject _ladyTouchObject;
  private List<DashTouch> _dashManTouch = new List<DashTouch>();
  private int[] lastCollaboIdx = { -1, -1, -1, -1 };   // by DANCE_MODE, -1: pick a motion
  /// <summary>
  /// Indexed by DANCE_MODE. Holds the odd-beat decision to play the couple motion so that the
  /// following even beat repeats it.
  /// </summary>
  private bool[] doCollaboDance = new bool[4];
  /// <summary>
  /// Best sync count each team has reached. CHECK_SYNC_PERPECT only raises it, and SyncPerfect
  /// reads it.
  /// </summary>
  private int[] teamSyncroAmount = new int[2];   // teams A and B
  /// <summary>
  /// Starts as A_COUPLE, the enum default, so a first UPDATE_DANCE_POSITION call in A_COUPLE counts
  /// as no change of mode.
  /// </summary>
  private DANCE_MODE _prevMode;

	public void Ready (ClubStage pStage)
	{
		// Every other method reads the stage through this field, so this call must come first.
		club = pStage;
	}

  /// <summary>
  /// 유저들 배치
  /// </summary>
  /// <param name="pInPlayer"></param>
  public void MOVE_INIT_POSITION (List<NetPlayer> pInPlayer)
  {
    // Slot mapping: list index 0 goes to group 0 slot 1, index 1 to group 0 slot 2, index 2 to
    // group 1 slot 1, and index 3 to group 1 slot 2.
    for (int i = 0; i < pInPlayer.Count; i++) {
      int invitedIdx = i + 1;
      int invitedGroup = (invitedIdx < 3 ? 0 : 1);  // 1~2 A, 3~4 B
      int invitedTrans = (invitedIdx >= 3 ? invitedIdx - 2 : invitedIdx);
      // Each slot name must exist in the scene. GameObject.Find returns null for a missing name,
      // and reading its transform would then throw.
      UnityEngine.GameObject pos = UnityEngine.GameObject.Find(string.Format(BASE_POSITION, (int) POSITION.INIT, invitedGroup, invitedTrans));

      pInPlayer[i].avatarController.transform.position = pos.transform.position;
      pInPlayer[i].avatarController.transform.rotation = pos.transform.rotation;
      // The avatar is detached from any parent and its scale reset, so the world position set
      // above stays where it was put.
      pInPlayer[i].avatarController.transform.SetParent(null);
      pInPlayer[i].avatarController.transform.localScale = Vector3.one;
      pInPlayer[i].avatarController.HideVehicle();
      pInPlayer[i].avatarController.Idle(true);

      // Fills row i of the rank panel, so rows follow the same index order as the seats.
      club.uiCtrl.panel_PlayerRanks[i].Set(0, pInPlayer[i].avatarController.avatarBase.GetNickname(), i, pInPlayer[i].score.RawValue, pInPlayer[i].avatarController.GetPetID(), 0, pInPlayer[i].chancelevel, pInPlayer[i].avatarController.isMyAvatar, 0);
    }
  }

  /// <summary>
	/// 마음표시가 필요한 시점에 띄우는 부분
	/// </summary>
	/// <param name="pInPlayer">In player.</param>
	public IEnumerator RUN_VOTEANIM (List<NetPlayer> pInPlayer)
	{
		// Keeps the animation of the last player who has one. The wait below uses it as the clock
		// for the whole group, on the basis that all players started the same greeting together.
		Animation anim = null;

		for (int i = 0; i < pInPlayer.Count; i++) {
			if (pInPlayer [i] == null || pInPlayer [i].avatarController == null) {
				continue;
			}
			ClubDance (pInPlayer [i].avatarController.avatarAnimator, CLUB_BASE [0], 1f, WrapMode.Once);
			if (pInPlayer [i].avatarController.avatarAnimator.ani != null) {
				anim = pInPlayer [i].avatarController.avatarAnimator.ani;
			}
		}
		// If no player had an animation, the method goes straight to idle without waiting.
		if (anim != null) {
			while (anim.isPlaying) {
				yield return WaitSecond.EndOfFrame;
			}
		}
		for (int i = 0; i < pInPlayer.Count; i++) {
			if (pInPlayer [i] == null || pInPlayer [i].avatarController == null) {
				continue;
			}
			pInPlayer [i].avatarController.ToIdle (true);
		}
	}

  /// <summary>
  /// 투표기능 활성화
  /// </summary>
  /// <param name="pInPlayer">In player.</param>
  /// <param name="pOwnPlayer">Own player.</param>
  public void ACTIVATE_VOTEBTN (List<NetPlayer> pInPlayer, NetPlayer pOwnPlayer)
  {
    // Adds exactly one entry per player, null included, so that index i in _touchObjects keeps
    // lining up with pInPlayer[i] in the callbacks and in the sync loop.
    for (int i = 0; i < pInPlayer.Count; i++) {
      if (pInPlayer[i] == null || pInPlayer[i].avatarController == null || pOwnPlayer == null || pOwnPlayer.avatarController == null) {
        _touchObjects.Add(null);
        continue;
      }
      // A button appears only over players whose gender differs from the local player's.
      if (pOwnPlayer.avatarController.avatarBase.GetGender().Equals(pInPlayer[i].avatarController.avatarBase.GetGender())) {
        _touchObjects.Add(null);
        continue;
      }
      UnityEngine.GameObject touch = InstantiateTouchObject();
      _touchObjects.Add(touch);
    }

    SetVoteBtnEvt(pInPlayer, pOwnPlayer.user_seq);
    // Started by name because Unity's StopCoroutine(string), used in DEACTIVATE_VOTEBTN, stops
    // only coroutines that were started by name.
    StartCoroutine("OnSyncVoteBtnPosition", pInPlayer);
  }

  private void SetVoteBtnEvt(List<NetPlayer> pInPlayer, long pFromSeq) {
    for (int i = 0; i < _touchObjects.Count; i++) {
      // A per-iteration copy, so each click handler keeps its own index rather than the loop's
      // final value.
      int captureIdx = i;
      if (_touchObjects[captureIdx] == null) {
        continue;
      }
      Button bt = _touchObjects[captureIdx].GetComponentInChildren<Button>();
      bt.onClick.RemoveAllListeners();
      // On click, all vote buttons are removed first, so only one vote can be cast. Then the heart
      // effect plays over the chosen avatar, the vote is sent, and the choice sound plays.
      bt.onClick.AddListener(delegate {
        DEACTIVATE_VOTEBTN();
        StartCoroutine(OnShowVoteHeartFX(pInPlayer[captureIdx].avatarController.avatarCanvas.transform));
        StartCoroutine(OnSendRequestVoteResult(pFromSeq, pInPlayer[captureIdx].user_seq));
        club.PlaySFX(ClubStage.STAGE_SFX.choice);
      });
    }
  }

  /// <summary>
  /// Runs until stopped. Every frame it places each vote button just below and to the left of its
  /// avatar's canvas: the point is projected to the screen with the stage camera and then turned
  /// into a world point of the UI camera.
  /// </summary>
  IEnumerator OnSyncVoteBtnPosition(List<NetPlayer> pInPlayer) {
    Camera cam = club.uiCtrl.GetStageCam.GetComponent<Camera>();
    while (true) {
      for (int i = 0; i < _touchObjects.Count; i++) {
        if (_touchObjects[i] == null) {
          continue;
        }
        Vector3 worldPos = pInPlayer[i].avatarController.avatarCanvas.transform.position;
        worldPos.x += -0.26f;
        worldPos.y += -0.9f;

        // Buttons are created inactive and are first shown here, once they have a position.
        _touchObjects[i].SetActive(true);
        _touchObjects[i].transform.position = club.uiCtrl.uiCam.ScreenToWorldPoint(cam.WorldToScreenPoint(worldPos));
      }
      yield return WaitSecond.EndOfFrame;
    }
  }

  IEnumerator OnShowVoteHeartFX(Transform pTrans) {
    // When the quality check is true, no heart is shown at all.
    if (GameLib.DynamicEnvironment.isQualityTypeCheck()) {
      yield break;
    }
    UnityEngine.GameObject heart = UnityEngine.Object.Instantiate(heartPrefab);
    heart.transform.SetParent(pTrans);
    // The heart is parented to the avatar canvas, and this scale and rotation are local to that
    // canvas.
    heart.transform.localScale = Vector3.one * 30f;
    heart.transform.localRotation = Quaternion.Euler(Vector3.zero);
    Vector3 worldPos = pTrans.position;
    worldPos.y += -0.9f;  // center point..
    Camera cam = club.uiCtrl.GetStageCam.GetComponent<Camera>();
    float delay = 3f;
    // For about three seconds the heart is placed on the same point each frame, through the stage
    // camera's screen space and back. After that it is hidden and destroyed.
    while (true) {
      delay -= Time.deltaTime;
      heart.transform.position = cam.ScreenToWorldPoint(cam.WorldToScreenPoint(worldPos));
      yield return WaitSecond.EndOfFrame;
      if (delay <= 0f) {
        heart.SetActive(false);
        UnityEngine.Object.DestroyImmediate(heart);
        break;
      }
    }
  }

  /// <summary>
  /// Sends the same vote five times, 0.3 seconds apart, which takes about 1.5 seconds. The receiver
  /// must therefore accept the repeats.
  /// </summary>
  IEnumerator OnSendRequestVoteResult(long pFromSeq, long pToSeq)
  {
    int wait = 5;
    bool spin = false;
    while (wait > 0)
    {
      if (!spin) {
        club.SetOwnVoteResult(pToSeq);
      }
      yield return WaitSecond.Get(0.3f);
      wait--;
    }
  }

  /// <summary>
  /// 투표기능 비활성화
  /// </summary>
  public void DEACTIVATE_VOTEBTN ()
  {
    // Stopped before the buttons are destroyed, so the sync loop never touches a destroyed object.
    StopCoroutine("OnSyncVoteBtnPosition");
    UnityEngine.GameObject damn;
    for (int j = 0; j < _touchObjects.Count; j++) {
      damn = _touchObjects[j];
      if (damn != null) {
        UnityEngine.Object.DestroyImmediate(damn);
      }
    }
    // Cleared so that the next ACTIVATE_VOTEBTN builds its parallel list from index 0.
    _touchObjects.Clear();
  }

  /// <summary>
  /// Shows the finish message for three seconds and then hides it again.
  /// </summary>
  public IEnumerator SHOW_FINISH_MSG() {
    club.musicStation.msg_finish.SetActive(true);
    yield return WaitSecond.Get(3f);
    club.musicStation.msg_finish.SetActive(false);
  }

  /// <summary>
  /// PR 제외한 모든 유저 원위치
  /// </summary>
  /// <param name="pInPlayers"></param>
  public IEnumerator MOVE_PR_BASE_POSITION (List<NetPlayer> pInPlayers, int pExcptionIdx)
  {
    // wait end
    yield return WaitSecond.Get(0.8f);
    // pExcptionIdx is 1-based like invitedIdx, so the player at list index pExcptionIdx - 1 stays
    // where he is.
    for (int i = 0; i < pInPlayers.Count; i++) {
      AvatarController ac = pInPlayers[i].avatarController;
      int invitedIdx = i + 1;
      int invitedGroup = (invitedIdx < 3 ? 0 : 1);  // 1~2 A, 3~4 B
      int invitedTrans = (invitedIdx >= 3 ? invitedIdx - 2 : invitedIdx);
      if (invitedIdx == pExcptionIdx) {
        continue;
      }
      UnityEngine.GameObject pos = UnityEngine.GameObject.Find(string.Format(BASE_POSITION, (int) POSITION.INIT, invitedGroup, invitedTrans));
      if (ac.transform.Equals(pos.transform)) {
        continue;
      }
      // Moves only; the rotation is left as it is.
      LeanTween.move(ac.transform.gameObject, pos.transform.position, 0.25f);
    }
    yield return null;
  }

  /// <summary>
  /// pSlot is the 1-based seat of the player who is dashing. His choice is looked up in pResult,
  /// and he then moves to the DASH slot that matches the seat of the player he chose.
  /// </summary>
  public IEnumerator MOVE_PRTIME_DASH_POSITION(List<NetPlayer> pInPlayers, List<ClubStage.ChoiceResult> pResult, int pSlot) {
    yield return WaitSecond.Get(0.8f);
    int partherIdx = pSlot - 1;
    ClubStage.ChoiceResult choiceLady = null;

    for (int i = 0; i < pResult.Count; i++) {
      // find
      if (pResult[i].fromSeq != pInPlayers[partherIdx].user_seq) {
        continue;
      }
      choiceLady = pResult[i];
      break;
    }
    // If the dashing player made no choice, nobody moves.
    if (choiceLady == null) {
      yield break;
    }
    
    long searchSeq = choiceLady.toSeq;
    int idx = 0;
    // Converts the chosen player's seq into a 1-based seat. If no player has that seq, idx stays
    // 0, and the lookup below uses group 0 slot 0.
    for (int i = 0; i < pInPlayers.Count; i++) {
      if (pInPlayers[i].avatarController.avatarBase.GetSeq() == searchSeq) {
        idx = i + 1;  // -> idx
        break;
      }
    }
    
    int invitedGroup = (idx < 3 ? 0 : 1);  // 1~2 A, 3~4 B
    int invitedTrans = (idx >= 3 ? idx - 2 : idx);
    Transform selfting = pInPlayers[partherIdx].avatarController.transform;
    UnityEngine.GameObject dash = UnityEngine.GameObject.Find(string.Format(BASE_POSITION, (int) POSITION.DASH, invitedGroup, invitedTrans));
    LeanTween.move(selfting.transform.gameObject, dash.transform.position, 0.3f);
    yield return null;
  }

  public IEnumerator PRTIME_DANCE (MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, int pCurrentChabo, bool pIsFinish)
  {
    // wait end
    yield return WaitSecond.Get(0.8f);
    // Beat n gives its dash turn to the player at list index n - 1, so beats 1 to 5 cover indices
    // 0 to 4. Later beats have no dasher.
    int dashPlayerIdx = pCurrentChabo - 1;
    bool doDash = dashPlayerIdx < 5;
    // Max with 1 keeps the pick off index 0, the greeting, so the dasher always gets a dash
    // motion.
    int dashMotion = Mathf.Max(1, club.randomIndexer.GetValue(club.randomIndexer.latestOffset, 3));
    for (int i = 0; i < club.inPlayers.Count; i++) {
      NET_PLAYER_STATE netState = club.inPlayers[i].state;
      // Players who passed or left keep dancing: the dasher plays his dash motion, and the others
      // play the beat's normal motion, or the finish motion when pIsFinish is true.
      if (netState == NET_PLAYER_STATE.SUCCESS || netState == NET_PLAYER_STATE.EXIT) {
        if (doDash && dashPlayerIdx == i) {
          ClubDance(club.inPlayers[i].avatarController.avatarAnimator, CLUB_BASE[dashMotion], club.musicStation.musicInfo.danceSpeed, WrapMode.PingPong);
        } else {
          // The finish motion index is the finish beat minus one, clamped to 0..100. For example,
          // finish beat 0 still uses motion 0.
          int ani = Mathf.Clamp(club.musicStation.currentFinishChabo - 1, 0, 100);
          club.inPlayers[i].avatarController.Dance(pIsFinish ? club.finishDanceAnis[ani] : club.normalDanceAnis[pCurrentChabo], club.musicStation.musicInfo.danceSpeed);
        }
        if (netState == NET_PLAYER_STATE.SUCCESS) {
          club.inPlayers[i].missCombo = 0;
        }
      } else if (club.inPlayers[i].missCombo == 0) {
        if (doDash && dashPlayerIdx == i) {
          ClubFail(club.inPlayers[i].avatarController.avatarAnimator);
        } else {
          club.inPlayers[i].avatarController.Miss();
        }
        if (pCurrentChabo > 5) {
          club.inPlayers[i].missCombo = 1;
        }
      } else {
        // miss combo
        club.inPlayers[i].missCombo = 0;
      }
    }
  }

  public IEnumerator MOVE_PARTHNER_POSITION (List<NetPlayer> pInPlayers, float delay, bool pIdle)
  {
    if (delay > 0) {
      yield return WaitSecond.Get(delay);
    }
    for (int i = 0; i < pInPlayers.Count; i++) {
      AvatarController ac = pInPlayers[i].avatarController;
      int invitedIdx = i + 1;
      int invitedGroup = (invitedIdx < 3 ? 0 : 1);  // 1~2 A, 3~4 B
      int invitedTrans = (invitedIdx >= 3 ? invitedIdx - 2 : invitedIdx);
      // An avatar hidden in the hierarchy is shown first. Its costume is then restored, and one
      // frame is waited before it moves, so the move starts on an active object.
      bool needShow = !ac.gameObject.activeInHierarchy;
      if (needShow) {
        ac.Show();
      }
      UndoChangeParts(ac);
      if (needShow) {
        yield return WaitSecond.EndOfFrame;
      }
      UnityEngine.GameObject pos = UnityEngine.GameObject.Find(string.Format(BASE_POSITION, (int) POSITION.PARTHNER, invitedGroup, invitedTrans));
      LeanTween.move(ac.transform.gameObject, pos.transform.position, 0.25f);
      UnityEngine.Quaternion rot = pos.transform.rotation;
      // Position and rotation tween together over 0.25 seconds toward the PARTHNER slot of the
      // same seat.
      LeanTween.rotate(ac.transform.gameObject, rot.eulerAngles, 0.25f);
      if (pIdle) {
        ac.ToIdle(true);
      }
    }
  }

  /// <summary>
  /// pIdx counts only female players, in list order. For example, pIdx 1 is the second female in
  /// pInPlayers. pMove picks the PROPORSE group 1 slot she walks to.
  /// </summary>
  public void MOVE_PARTHNER_LADY_POSITION(List<NetPlayer> pInPlayers, int pIdx, int pMove) {
    List<NetPlayer> nlist = new List<NetPlayer>();
    for (int i = 0; i < pInPlayers.Count; i++) {
      // find
      if (pInPlayers[i].avatarController.avatarBase.GetGender().Equals(AVATAR_GENDER.FEMALE)) {
        nlist.Add(pInPlayers[i]);
      }
    }
    if (nlist.Count == 0) {
      return;
    }
    if (nlist.Count <= pIdx) {
      return;
    }
    AvatarController ac = nlist[pIdx].avatarController;
    UnityEngine.GameObject pos = UnityEngine.GameObject.Find(string.Format(BASE_POSITION, (int) POSITION.PROPORSE, 1, pMove));
    // Records which lady is now being proposed to. DASH_LADY and the dash-man buttons read this
    // value.
    this.club.nowLadySeq = ac.avatarBase.user_seq;

    ADD_LIGHTPIN(ac);
    LeanTween.move(ac.transform.gameObject, pos.transform.position, 0.25f);
    LeanTween.rotate(ac.transform.gameObject, pos.transform.rotation.eulerAngles, 0.25f);
    ac.ToIdle(true);
  }

  public void ACTIVATE_LADY_SELECTBTN(List<NetPlayer> pInPlayers, NetPlayer pOwnPlayer, int pIdx, Action pDoAfterSelect) {
    // Only a male local player with gameCouple exactly 0 gets the button. Any other case removes a
    // button that may still be showing.
    if (pOwnPlayer.avatarController.avatarBase.GetGender().Equals(AVATAR_GENDER.FEMALE) || pOwnPlayer.gameCouple > 1) {
      DEACTIVATE_LADY_SELECTBTN();
      return;
    }
    if (pOwnPlayer.gameCouple > 0) {
      DEACTIVATE_LADY_SELECTBTN();
      return;
    }
    List<NetPlayer> nlist = new List<NetPlayer>();
    for (int i = 0; i < pInPlayers.Count; i++) {
      // find
      if (pInPlayers[i].avatarController.avatarBase.GetGender().Equals(AVATAR_GENDER.FEMALE)) {
        nlist.Add(pInPlayers[i]);
      }
    }
    // Uses the same female-only indexing as MOVE_PARTHNER_LADY_POSITION, so both methods must get
    // the same pIdx for the same lady.
    if (nlist.Count == 0 || nlist.Count <= pIdx) {
      DEACTIVATE_LADY_SELECTBTN();
      return;
    }
    UnityEngine.GameObject touch = InstantiateTouchObject();
    _ladyTouchObject = touch;
    SetSelectLadyBtn(pIdx, pOwnPlayer.user_seq, pDoAfterSelect);
    
    // Started by name so that DEACTIVATE_LADY_SELECTBTN can stop it.
    StartCoroutine("OnSyncParthnerTouchBtn", nlist[pIdx]);
  }

  private void SetSelectLadyBtn(int pIdx, long pFromSeq, Action pDoAfterSelect) {
    Button bt = _ladyTouchObject.GetComponentInChildren<Button>();
    bt.onClick.RemoveAllListeners();
    // The button is removed before the caller's callback runs, and the request is sent after it.
    bt.onClick.AddListener(delegate {
      DEACTIVATE_LADY_SELECTBTN();
      pDoAfterSelect();
      StartCoroutine( OnSendRequestLadySelectResult(pIdx, pFromSeq) );
    });
  }

  IEnumerator OnSendRequestLadySelectResult(int pIdx, long pFromSeq) {
    int wait = 3;   // 어떤 상황이든 서버에 꼭 전달될수 있도록..
    // The partner index is read once before the loop, so all three sends carry the same value even
    // if the stage moves on to another index meanwhile.
    int parthnerIdx = this.club.GetNowParthnerIdx;
    while (wait > 0) {
      this.club.SetShareDashToLady(parthnerIdx, pFromSeq);
      yield return WaitSecond.Get(0.3f);
      wait--;
    }
  }

  /// <summary>
  /// Places the single lady button under her canvas each frame, in the same way as the vote
  /// buttons, until DEACTIVATE_LADY_SELECTBTN stops it.
  /// </summary>
  IEnumerator OnSyncParthnerTouchBtn(NetPlayer pInPlayer) {
    Camera cam = club.uiCtrl.GetStageCam.GetComponent<Camera>();
    while (true) {
      Vector3 worldPos = pInPlayer.avatarController.avatarCanvas.transform.position;
      worldPos.x += -0.26f;
      worldPos.y += -0.9f;
      _ladyTouchObject.SetActive(true);
      _ladyTouchObject.transform.position = club.uiCtrl.uiCam.ScreenToWorldPoint(cam.WorldToScreenPoint(worldPos));

      yield return WaitSecond.EndOfFrame;
    }
  }

  public void DEACTIVATE_LADY_SELECTBTN() {
    StopCoroutine("OnSyncParthnerTouchBtn");
    if (_ladyTouchObject != null) {
      UnityEngine.Object.DestroyImmediate(_ladyTouchObject);
    }
    // Set to null even if the object was already gone, so the next activation starts clean.
    _ladyTouchObject = null;
  }

  /// <param name="pInPlayer">In player.</param>
  public IEnumerator DASH_LADY (List<NetPlayer> pInPlayer, long pSeq)
  {
    // dashIdx becomes the 1-based seat of the dashing player and picks his PROPORSE group 0 slot.
    NetPlayer dashMan = null;
    int dashIdx = 0;
    
    for (int i = 0; i < pInPlayer.Count; i++) {
      // find
      if (pInPlayer[i].user_seq == pSeq) {
        dashMan = pInPlayer[i];
        dashIdx = i + 1;
        break;
      }
    }
    if (dashMan == null || dashMan.avatarController == null) {
      yield break;
    }
    AvatarController ac = dashMan.avatarController;
    UnityEngine.GameObject dash = UnityEngine.GameObject.Find(string.Format(BASE_POSITION, (int) POSITION.PROPORSE, 0, dashIdx));
    LeanTween.move(ac.transform.gameObject, dash.transform.position, 0.25f);
    LeanTween.rotate(ac.transform.gameObject, dash.transform.rotation.eulerAngles, 0.25f);
    // Creates an empty costume record when none exists. UndoChangeParts returns early on a null
    // costume and would not restore parts otherwise.
    if (ac.avatarBase.costume == null) {
      ac.avatarBase.costume = new GameLib.NetData.User.Costume();
    }
    ac.Equip(new Costume("ma8003"));  // man open handtail
    ClubDance(ac.avatarAnimator, PROPORSE[0], club.musicStation.musicInfo.danceSpeed, WrapMode.PingPong);
    NetPlayer ladyParthner = null;
    for (int i = 0; i < pInPlayer.Count; i++) {
      // find
      if (pInPlayer[i].user_seq == club.nowLadySeq) {
        ladyParthner = pInPlayer[i];
        break;
      }
    }
    // If the current lady is already in a couple, the dash fails after 0.3 seconds, and the
    // dashing players who are not her partner are sent back. Otherwise, only the lady's own client
    // shows a button over the dashing player.
    if (ladyParthner != null && ladyParthner.gameCouple > 0) {
      yield return WaitSecond.Get(0.3f);
      FAIL_GAMECOUPLE(club.GetNowParthnerIdx, ladyParthner.gameCouple);
    } else if (club.nowLadySeq == club.myPlayer.user_seq) {
      StartCoroutine( ACTIVATE_SELECT_DASH_MANBTN(dashMan) );
    }
  }

  /// <summary>
  /// The loop body runs once: the break follows the first yield. It adds the dashing player to
  /// _dashManTouch, rebinds every dash-man button, and starts the by-name sync coroutine.
  /// </summary>
  private IEnumerator ACTIVATE_SELECT_DASH_MANBTN(NetPlayer pDashMan) {
    UnityEngine.GameObject touch;
    while (true) {
      touch = InstantiateTouchObject();
      _dashManTouch.Add(new DashTouch(pDashMan, touch));
      SetDashMandSelectBtn();
      StartCoroutine("OnSyncDashManBtn");
      yield return null;
      break;
    }
  }

  private void SetDashMandSelectBtn() {
    for (int i = 0; i < _dashManTouch.Count; i++) {
      int capture = i;
      Button bt = _dashManTouch[capture].touch.GetComponentInChildren<Button>();
      bt.onClick.RemoveAllListeners();
      bt.onClick.AddListener(delegate {
        // Both players get the same group, the partner index minus one with a floor of 0: index 1
        // gives group 0 and index 2 gives group 1. Each player's gameCouple is then set to the
        // other's seq.
        club.myPlayer.group = (NET_PLAYER_GROUP) Mathf.Max(0, club.GetNowParthnerIdx - 1);
        club.myPlayer.gameCouple = _dashManTouch[capture].player.user_seq;
        _dashManTouch[capture].player.group = (NET_PLAYER_GROUP) Mathf.Max(0, club.GetNowParthnerIdx - 1);
        _dashManTouch[capture].player.gameCouple = club.myPlayer.user_seq;
        NetPlayer chosenMan = _dashManTouch[capture].player;

        // The buttons are removed before the couple completes, so a second click cannot start a
        // second couple.
        DEACTIVATE_DASHMAN_SELECTBTN();
        StartCoroutine(OnSendRequestDashManSelect(chosenMan.user_seq));
        StartCoroutine(club.uiCtrl.SHOW_FX_COUPLECOMPLETE());
        StartCoroutine(COMPLETE_GAMECOUPLE(club.GetNowParthnerIdx, club.nowLadySeq, chosenMan.user_seq));
      });
    }
  }

  /// <summary>
  /// Places each dash-man button under its player's canvas. It yields after each button, so with
  /// several buttons each one moves once every few frames.
  /// </summary>
  IEnumerator OnSyncDashManBtn() {
    Camera cam = club.uiCtrl.GetStageCam.GetComponent<Camera>();
    Vector3 worldPos;
    while (true) {
      for (int i = 0; i < _dashManTouch.Count; i++) {
        if (_dashManTouch[i].player == null || _dashManTouch[i].touch == null) {
          continue;
        }
        worldPos = _dashManTouch[i].player.avatarController.avatarCanvas.transform.position;
        worldPos.x += -0.26f;
        worldPos.y += -0.9f;
        _dashManTouch[i].touch.SetActive(true);
        _dashManTouch[i].touch.transform.position = club.uiCtrl.uiCam.ScreenToWorldPoint(cam.WorldToScreenPoint(worldPos));
        yield return WaitSecond.EndOfFrame;
      }
    }
  }

  /// <summary>
  /// Sends the chosen man's seq three times, 0.3 seconds apart, with the partner index read once
  /// before the loop.
  /// </summary>
  IEnumerator OnSendRequestDashManSelect(long pChoiceUser) {
    int wait = 3;   // 어떤 상황이든 서버에 꼭 전달될수 있도록..
    bool spin = false;
    int parthnerIdx = this.club.GetNowParthnerIdx;
    while (wait > 0) {
      if (!spin) {
        club.SetCompleteGameCouple(pChoiceUser, parthnerIdx);
      }
      yield return WaitSecond.Get(0.3f);
      wait--;
    }
  }

  /// <summary>
  /// 주는 사람 선택
  /// </summary>
  public void DEACTIVATE_DASHMAN_SELECTBTN ()
  {
    // Buttons are destroyed and _dashManTouch is cleared, so later calls start from an empty list.
    for (int i = 0; i < _dashManTouch.Count; i++) {
      // Each button is hidden and then destroyed. The sync coroutine is stopped after the list is
      // cleared.
      if (_dashManTouch[i].touch != null) {
        _dashManTouch[i].touch.SetActive(false);
        UnityEngine.Object.DestroyImmediate(_dashManTouch[i].touch);
      }
    }
    _dashManTouch.Clear();
    StopCoroutine("OnSyncDashManBtn");
  }

  /// <summary>
  /// pIndex picks the dash entries of one partner column. Every player in that column other than
  /// pSuccessMan is shown again, his costume is restored, and he walks over 0.5 seconds to the
  /// group 0 PARTHNER slot numbered by his 1-based seat. He then plays the fail motion once.
  /// </summary>
  public void FAIL_GAMECOUPLE(int pIndex, long pSuccessMan) {
    List<ClubStage.ChoiceResultExtend> nlist = new List<ClubStage.ChoiceResultExtend>();
    for (int i = 0; i < club.GetDashMans.Count; i++) {
      // find columns
      if (club.GetDashMans[i].index == pIndex && club.GetDashMans[i].fromSeq != pSuccessMan) {
        nlist.Add(club.GetDashMans[i]);
      }
    }
    for (int i = 0; i < nlist.Count; i++) {
      if (nlist[i].fromSeq == pSuccessMan) {
        continue;
      }
      NetPlayer np = club.GetPlayer(nlist[i].fromSeq);
      AvatarController ac = np.avatarController;
      if (ac != null) {
        int invitedIdx = club.GetPlayerIdx(np.user_seq) + 1;  // -> idx
        bool needShow = !ac.gameObject.activeInHierarchy;
        if (needShow) {
          ac.Show();
        }
        UndoChangeParts(ac);
        UnityEngine.GameObject pos = UnityEngine.GameObject.Find(string.Format(BASE_POSITION, (int) POSITION.PARTHNER, 0, invitedIdx));
        LeanTween.move(ac.transform.gameObject, pos.transform.position, 0.5f);
        LeanTween.rotate(ac.transform.gameObject, pos.transform.rotation.eulerAngles, 0.5f);
        ClubDance(ac.avatarAnimator, ClubAvatarMgr.CLUB_BASE[4], club.musicStation.musicInfo.danceSpeed, WrapMode.Once);
      }
    }
  }

  /// <summary>
  /// 이펙트, 커플 미니게임 추가
  /// </summary>
  public void ADD_SYNCHEARTCOUNTER() {
    // Only a team with exactly two members gets couple score objects. Its two players each get
    // one.
    int[] groupCount = new int[2];
    groupCount[0] = club.GetPlayerList(NET_PLAYER_GROUP.TEAM_A).Count;
    groupCount[1] = club.GetPlayerList(NET_PLAYER_GROUP.TEAM_B).Count;

    for (int i = 0; i < club.inPlayers.Count; i++) {
      int usedGroup = (int) (club.inPlayers[i].group);
      // coupleScores is indexed by list index, and existing entries are kept, so repeated calls
      // add only the missing ones.
      if (usedGroup > 1 || groupCount[usedGroup] != 2 || coupleScores[i] != null) {
        continue;
      }
      // gameCouple holds the partner's seq; a player with no partner found gets a score object
      // with a null target.
      NetPlayer partherer = club.GetPlayer(club.inPlayers[i].gameCouple);
      AvatarController avatarCtrlSelf = club.inPlayers[i].avatarController;
      AvatarController avatarCtrlTarget = (partherer == null ? null : partherer.avatarController);
      coupleScores[i] = Instantiate(prefabCoupleScore);
      coupleScores[i].Set(avatarCtrlSelf, avatarCtrlTarget, true);
      coupleScores[i].gameObject.SetActive(true);
    }
  }

  /// <summary>
  /// Runs the couple-complete sequence in order: sound and a pin on the man, one frame, score
  /// objects, sending the other dashing players back, restoring the man's costume, and the lady's
  /// costume change. Both then play the propose-success motion followed by idle. After four seconds
  /// the lady's costume is restored.
  /// </summary>
  public IEnumerator COMPLETE_GAMECOUPLE(int pIndex, long pLady, long pMan) {
    NetPlayer lady = club.GetPlayer(pLady);
    NetPlayer man = club.GetPlayer(pMan);
    if (lady == null || man == null) {
      yield break;
    }
    club.PlaySFX(ClubStage.STAGE_SFX.completeCouple);
    ADD_LIGHTPIN(man.avatarController);
    yield return null;

    // Runs one frame after the partners were written, so the new group values are counted.
    ADD_SYNCHEARTCOUNTER();
    FAIL_GAMECOUPLE(pIndex, pMan);
    bool needShow = !man.avatarController.gameObject.activeInHierarchy;
    if (needShow) {
      man.avatarController.Show();
    }
    UndoChangeParts(man.avatarController);
    if (needShow) {
      yield return WaitSecond.EndOfFrame;
    }

    if (lady.avatarController.avatarBase.costume == null) {
      lady.avatarController.avatarBase.costume = new GameLib.NetData.User.Costume();
    }
    lady.avatarController.Equip(new Costume("fa8003"));
    yield return WaitSecond.EndOfFrame;

    // Both play the success motion once, and a looping idle is queued behind it.
    ClubDacneEndToIdle(lady.avatarController.avatarAnimator, PROPORSE[1], club.musicStation.musicInfo.danceSpeed);
    ClubDacneEndToIdle(man.avatarController.avatarAnimator, PROPORSE[1], club.musicStation.musicInfo.danceSpeed);
    yield return WaitSecond.Get(4f);

    needShow = !lady.avatarController.gameObject.activeInHierarchy;
    if (needShow) {
      lady.avatarController.Show();
    }
    UndoChangeParts(lady.avatarController);
  }

  /// <summary>
  /// The local player's team best sync count. It is 0 when there is no stage or local player, or
  /// when the local player's group is above 1.
  /// </summary>
  public int SyncPerfect {
    get {
      if (club == null) {
        return 0;
      }
      if (club.myPlayer == null) {
        return 0;
      }
      if ((int) club.myPlayer.group > 1) {
        return 0;
      }
      else if (club.myPlayer.group == NET_PLAYER_GROUP.TEAM_A) {
        return teamSyncroAmount[0];
      }
      else {
        return teamSyncroAmount[1];
      }
    }
  }

  /// <summary>
  /// After a 0.8 second wait, plays one beat for every player. Players who failed and are within
  /// four beats of the current beat play a miss. The others play the couple, finish or normal
  /// motion for the phase. Sync scores and positions are then updated.
  /// </summary>
  public IEnumerator DO_DANCE(int pDanceIndex, MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, int pCurrentChabo, bool pIsFinish)
  {
    // wait end
    yield return WaitSecond.Get(0.8f);
    DANCE_MODE dancemode = GetDanceMode(pDanceIndex);
    List<NetPlayer> sameplayers = new List<NetPlayer>();
    // The list of couple members is needed only in the two couple phases, where the mode value
    // doubles as the group.
    if (dancemode != DANCE_MODE.FINISH && dancemode != DANCE_MODE.TOTAL) {
      sameplayers = club.GetPlayerList((NET_PLAYER_GROUP) dancemode);
    }
    // Picks a couple motion for each mode whose entry was reset to -1, with 1 as the lowest value.
    for (int i = 0; i < lastCollaboIdx.Length; i++) {
      if (lastCollaboIdx[i] < 0) {
        lastCollaboIdx[i] = Mathf.Max(1, club.randomIndexer.GetValue(club.randomIndexer.latestOffset, 5));
      }
    }
    int sameFaceIdx = 0;
    for (int i = 0; i < club.inPlayers.Count; i++) {
      AvatarController ac = club.inPlayers[i].avatarController;
      bool withGamedCouple = (club.inPlayers[i].gameCouple > 0 ? true : false);
      // A player whose own beat differs from the current beat by more than four is not shown
      // failing and dances as normal.
      bool lowLevel = (Mathf.Abs(pCurrentChabo - club.inPlayers[i].currentChabo) > 4);

      if (club.inPlayers[i].state == NET_PLAYER_STATE.FAIL && ! lowLevel) {
        // fail
        if (club.inPlayers[i].missCombo == 0) {
          if (dancemode == ClubAvatarMgr.DANCE_MODE.A_COUPLE || dancemode == ClubAvatarMgr.DANCE_MODE.B_COUPLE) {
            if (withGamedCouple) {
              ClubCollaboFail(ac.avatarAnimator);
            } else {
              club.inPlayers[i].avatarController.Miss();
            }
          } else {
            club.inPlayers[i].avatarController.Miss();
          }
          club.inPlayers[i].missCombo = 1;
        } else {
          club.inPlayers[i].missCombo = 0;
        }
        continue;
      }
      
      string danceMotion = string.Empty;
      switch (dancemode) {
        case ClubAvatarMgr.DANCE_MODE.FINISH:
          int ani = Mathf.Clamp(club.musicStation.currentFinishChabo -1, 0, 100);
          danceMotion = club.finishDanceAnis[ani];
          ac.Dance(danceMotion, club.musicStation.musicInfo.danceSpeed);
          break;
        case ClubAvatarMgr.DANCE_MODE.A_COUPLE:
        case ClubAvatarMgr.DANCE_MODE.B_COUPLE:
          if ((int) club.inPlayers[i].group == (int) dancemode && withGamedCouple) {
            // Odd dance indices use face 1 and even ones use face 2. On face 1, the couple motion
            // plays only when both members of the couple judged 1 on their latest beat. Face 2
            // repeats whatever face 1 decided.
            sameFaceIdx = (pDanceIndex % 2 == 1 ? 1 : 2);
            if (sameFaceIdx == 1 && sameplayers.Count == 2) {
              if (sameplayers[0].latestJudge == sameplayers[1].latestJudge && sameplayers[0].latestJudge == 1) {
                doCollaboDance[(int) dancemode] = true;
                string collaboMotion = string.Format(COLLABO_DANCE, lastCollaboIdx[(int) dancemode], sameFaceIdx);
                ClubDance(ac.avatarAnimator, collaboMotion, club.musicStation.musicInfo.danceSpeed, WrapMode.PingPong);
              } else {
                doCollaboDance[(int) dancemode] = false;
                danceMotion = club.normalDanceAnis[pCurrentChabo];
                ac.Dance(danceMotion, club.musicStation.musicInfo.danceSpeed);
              }
            } else if (sameFaceIdx == 2) {
              if (doCollaboDance[(int) dancemode]) {
                string collaboMotion = string.Format(COLLABO_DANCE, lastCollaboIdx[(int) dancemode], sameFaceIdx);
                ClubDance(ac.avatarAnimator, collaboMotion, club.musicStation.musicInfo.danceSpeed, WrapMode.PingPong);
              } else {
                // regular
                danceMotion = club.normalDanceAnis[pCurrentChabo];
                ac.Dance(danceMotion, club.musicStation.musicInfo.danceSpeed);
              }
            }
          } else {
            // 다른 팀
            danceMotion = club.normalDanceAnis[pCurrentChabo];
            ac.Dance(danceMotion, club.musicStation.musicInfo.danceSpeed);
          }
          break;
        default:
          danceMotion = club.normalDanceAnis[pCurrentChabo];
          ac.Dance(danceMotion, club.musicStation.musicInfo.danceSpeed);
          break;
      }
      if (club.inPlayers[i].state == NET_PLAYER_STATE.SUCCESS) {
        club.inPlayers[i].missCombo = 0;
      }
    }

    // Particle Add
    if (dancemode == DANCE_MODE.FINISH) {
      StartCoroutine(ADD_FINISH_NICEFX(pCurrentChabo));
    }
    // sameFaceIdx keeps its last value from the loop, so a face 2 beat resets the motion pick for
    // this mode and the next pair of beats gets a new one.
    if (sameFaceIdx == 2) {
      lastCollaboIdx[(int) dancemode] = -1;
    }

    CHECK_SYNC_PERPECT(NET_PLAYER_GROUP.TEAM_A, dancemode, pCurrentChabo);
    CHECK_SYNC_PERPECT(NET_PLAYER_GROUP.TEAM_B, dancemode, pCurrentChabo);
    UPDATE_DANCE_POSITION(dancemode, pCurrentChabo);
    yield return null;
  }

  /// <summary>
  /// Two seconds after a finish beat, each team of two whose members have no judge of 5, either in
  /// this beat's result or as latest judge, gets one effect per member. The effects follow each
  /// root bone for 2.5 seconds and are then destroyed.
  /// </summary>
  IEnumerator ADD_FINISH_NICEFX(int pCurrentChabo) {
    yield return WaitSecond.Get(2f);
    List<GameObject> particles = new List<GameObject>();
    List<AvatarController> pins = new List<AvatarController>();
    for (int i = 0; i < 2; i++) {
      List<NetPlayer> couple = club.GetPlayerList((NET_PLAYER_GROUP) i);
      if (couple.Count != 2 || couple[0].avatarController == null || couple[1].avatarController == null) {
        continue;
      }
      if (couple[0].judgeResults[pCurrentChabo] == 5 || couple[1].judgeResults[pCurrentChabo] == 5 || couple[0].latestJudge == 5 || couple[1].latestJudge == 5) {
        continue;
      }
      for (int j = 0; j < couple.Count; j++) {
        GameObject instanceNicce = UnityEngine.Object.Instantiate(instantiateNice);
        instanceNicce.transform.SetParent(couple[j].avatarController.transform);
        instanceNicce.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
        // The effects stay hidden until the follow loop below first places them, so they never
        // show at the parent's origin.
        instanceNicce.SetActive(false);
        particles.Add(instanceNicce);
        pins.Add(couple[j].avatarController);
        yield return null;
      }
    }
    float delay = 2.5f;
    while (delay > 0f) {
      delay -= Time.deltaTime;
      yield return WaitSecond.EndOfFrame;
      for (int i = 0; i < particles.Count; i++) {
        particles[i].SetActive(true);
        Vector3 rootPos = pins[i].avatarAnimator.aniRootBone.position;
        // Only x and z follow the root bone, with offsets of 0.2 and 1.7. The height is fixed at
        // 1.2, and the effect is turned 180 degrees to face the other way.
        particles[i].transform.position = new Vector3(rootPos.x + 0.2f, 1.2f, rootPos.z + 1.7f);
        particles[i].transform.rotation = Quaternion.AngleAxis(180f, Vector3.up);
      }
    }
    yield return WaitSecond.EndOfFrame;
    for (int i = 0; i < particles.Count; i++) {
      GameObject p = particles[i];
      if (p != null) {
        UnityEngine.Object.DestroyImmediate(p);
      }
    }
    particles.Clear();
  }

  /// <summary>
  /// 커플 싱크 점수와 이펙트 갱신
  /// </summary>
  /// <param name="pMode"></param>
  /// <param name="pCurrentChabo"></param>
  private void CHECK_SYNC_PERPECT(NET_PLAYER_GROUP pGroup, ClubAvatarMgr.DANCE_MODE pMode, int pCurrentChabo) {
    DANCE_MODE usedMode = pMode;
    int groupSync = 0;
    List<NetPlayer> groupPlayers = club.GetPlayerList(pGroup);
    if (groupPlayers.Count != 2) {  // 2 couple
      return;
    }
    // Every score object switches show mode here, on each call for a two-member team, whether or
    // not the count goes up.
    for (int i = 0; i < coupleScores.Length; i++) {
      if (coupleScores[i] != null) {
        coupleScores[i].ChangeShowMode(usedMode != DANCE_MODE.TOTAL);
      }
    }
    // Counts the beats from 13 up to the current beat on which both partners judged 1. For
    // example, at beat 15 with matching 1s on beats 13 and 15, groupSync is 2.
    for (int i = 13; i <= pCurrentChabo; i++) {
      if (groupPlayers[0] != null && groupPlayers[1] != null) {
        groupSync += (groupPlayers[0].judgeResults[i] == groupPlayers[1].judgeResults[i] && groupPlayers[0].judgeResults[i] == 1 ? 1 : 0);
      }
    }
    // store syncro
    if (teamSyncroAmount[(int)pGroup] >= groupSync) {
      return;
    }
    teamSyncroAmount[(int)pGroup] = groupSync;
    for (int i = 0; i < groupPlayers.Count; i++) {
      int partherIdx = club.GetPlayerIdx(groupPlayers[i].user_seq);
      // coupleScores is indexed by the player's position in the player list, the same index
      // ADD_SYNCHEARTCOUNTER used.
      if (partherIdx <= -1) {
        continue;
      }
      coupleScores[partherIdx].SetScore(teamSyncroAmount[(int)pGroup], club.myPlayer.group == pGroup);

      if (GameLib.DynamicEnvironment.isQualityTypeCheck(club.myPlayer.group == pGroup)) {
        continue;
      }
      NetPlayer parther = club.inPlayers[partherIdx];
      AvatarController ac = (parther != null ? parther.avatarController : null);
      if (ac == null) {
        continue;
      }
      // Circle effects change only when the count hits exactly 5, 9 or 13. Counts in between keep
      // the previous circle.
      if (groupSync == 5) {
        ac.avatarProps.HideOptionCircle();
        ac.avatarProps.ShowOptionCircle(coupleStepAvatarEffects[0]);
      } else if (groupSync == 9) {
        ac.avatarProps.HideOptionCircle();
        ac.avatarProps.ShowOptionCircle(coupleStepAvatarEffects[1]);
      } else if (groupSync == 13) {
        ac.avatarProps.HideOptionCircle();
        ac.avatarProps.ShowOptionCircle(coupleStepAvatarEffects[2]);
      }
    }
    if (GameLib.DynamicEnvironment.isQualityTypeCheck()) {
      return;
    }
    // After 0.2 seconds, and only for the local player's own team, the banner resets to the
    // center, shows, and plays the sound. It slides 1000 units right starting 2.2 seconds later
    // and is hidden 2.5 seconds after being shown.
    new GameLib.GameTimer().Interval(this, 0.2f, delegate {
      if (club.myPlayer.group != pGroup) {
        return;
      }
      syncroFx.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
      syncroFx.SetActive(true);
      club.PlaySFX(ClubStage.STAGE_SFX.synchro_perfect);
      LeanTween.moveLocalX(syncroFx.gameObject, 1000f, 0.2f).setDelay(2.2f);
      new GameLib.GameTimer().Interval(this, 2.5f, delegate {
        syncroFx.SetActive(false);
      });
    });
  }

  /// <param name="pMode"></param>
  private void UPDATE_DANCE_POSITION (DANCE_MODE pMode, int pCurrentChabo)
  {
    DANCE_MODE usedMode = pMode;
    int showParthner = 0;
    bool showParthnerNeedSpin = false;
    UnityEngine.GameObject targetTrans = null;
    for (int i = 0; i < club.inPlayers.Count; i++) {
      targetTrans = null;
      AvatarController ac = club.inPlayers[i].avatarController;
      int invitedIdx = i + 1;
      // Players not in the current couple go back to their own PARTHNER seat. A coupled player in
      // the active couple phase, or in any other non-finish phase, moves to a DANCE_ALL slot
      // numbered by seat group plus one.
      int invitedGroup = (invitedIdx < 3 ? 0 : 1);  // 1~2 A, 3~4 B
      int invitedTrans = (invitedIdx >= 3 ? invitedIdx - 2 : invitedIdx);
      bool withGamedCouple = (club.inPlayers[i].gameCouple > 0 ? true : false);

      switch(usedMode) {
        case ClubAvatarMgr.DANCE_MODE.FINISH:
          targetTrans = UnityEngine.GameObject.Find(string.Format(BASE_POSITION, (int) POSITION.PARTHNER, invitedGroup, invitedTrans));
          break;
        case ClubAvatarMgr.DANCE_MODE.A_COUPLE:
        case ClubAvatarMgr.DANCE_MODE.B_COUPLE:
          if ((int) club.inPlayers[i].group == (int) usedMode && withGamedCouple) {
            // target position
            targetTrans = UnityEngine.GameObject.Find(string.Format(BASE_POSITION, (int) POSITION.DANCE_ALL, 0, invitedGroup + 1));
          } else {
            targetTrans = UnityEngine.GameObject.Find(string.Format(BASE_POSITION, (int) POSITION.PARTHNER, invitedGroup, invitedTrans));
          }
          break;
        default:
          if (withGamedCouple) {
            // In the shared phase, the couple slot group is the player's team plus one, 1 for team
            // A and 2 for team B. When the player is the local one, that number also picks the
            // camera below.
            int coupleGroup = (int) club.inPlayers[i].group + 1;
            if (club.inPlayers[i].user_seq == club.myPlayer.user_seq) {
              showParthner = coupleGroup;
              showParthnerNeedSpin = true;
            }
            targetTrans = UnityEngine.GameObject.Find(string.Format(BASE_POSITION, (int) POSITION.DANCE_ALL, coupleGroup, invitedGroup + 1));
          } else {
            targetTrans = UnityEngine.GameObject.Find(string.Format(BASE_POSITION, (int) POSITION.PARTHNER, invitedGroup, invitedTrans));
          }
          break;
      }

      LeanTween.move(ac.transform.gameObject, targetTrans.transform.position, 0.25f);
      LeanTween.rotate(ac.transform.gameObject, targetTrans.transform.rotation.eulerAngles, 0.25f);
      // Runs on every loop pass, so the camera gets the view for the local couple once that player
      // has been reached, and the base view before that.
      switch (showParthner) {
        case 1:
          club.uiCtrl.stageCamera.StartClubCollaboA();
          break;
        case 2:
          club.uiCtrl.stageCamera.StartClubCollaboB();
          break;
        default:
          club.uiCtrl.stageCamera.StartClubBase();
          break;
      }
    }
    
    // The couple-time message shows only on the first call after a mode change, and only when the
    // local player is part of a couple in the shared phase.
    if (_prevMode == usedMode) {
      return;
    }
    _prevMode = usedMode;
    if (showParthnerNeedSpin) {
      this.StartCoroutine(club.uiCtrl.SHOW_COUPLETIME_MSG());
    }
  }

  /// <summary>
  /// Two seconds after the game ends, asks the stage to finish the play every 1.5 seconds for as
  /// long as it stays in ENDING. If it is still ENDING after more than 20 real seconds, it forces
  /// an exit.
  /// </summary>
  public IEnumerator END_GAME()
  {
    yield return WaitSecond.Get(2f);
    float checkerTime = Time.realtimeSinceStartup;
    CLUB_STATE checker = club.currentState;
    while (checker == CLUB_STATE.ENDING) {
      // getup
      club.SetPLAY_END();
      yield return WaitSecond.Get(1.5f);
      checker = club.currentState;
      if (Time.realtimeSinceStartup - checkerTime > 20f && checker == CLUB_STATE.ENDING) {
        club.ForceExit(0);
        yield break;
      }
    }
  }

  public IEnumerator SHOW_RESULT_FORMATION(long[] pUserSeqs, int[] pScore) {
    int[] groupScores = new int[2];
    // Team totals are summed from each listed player's own score. Players not found or with a
    // group of 2 or above add nothing.
    for (int i = 0; i < pUserSeqs.Length; i++) {
      NetPlayer np = club.GetPlayer(pUserSeqs[i]);
      if (np == null) {
        continue;
      }
      if ((int) np.group < 2) {
        groupScores[(int) np.group] += np.score.RawValue;
      }
    }
    // A tie counts as a win for team A.
    bool aiswinner = groupScores[0] >= groupScores[1];
    for (int i = 0; i < club.inPlayers.Count; i++) {
      bool withGamedCouple = (club.inPlayers[i].gameCouple > 0 ? true : false);
      GameObject posGo = null;
      AvatarController ac = club.inPlayers[i].avatarController;
      int invitedIdx = i + 1;  // -> idx
      int invitedGroup = (invitedIdx < 3 ? 0 : 1);  // 1~2 A, 3~4 B
      int invitedTrans = (invitedIdx >= 3 ? invitedIdx - 2 : invitedIdx);
      // avatar animation
      if (withGamedCouple && (int) club.inPlayers[i].group < 2) {
        bool isTeamA = club.inPlayers[i].group == NET_PLAYER_GROUP.TEAM_A;
        // winner is 1 for the player's team if it won and 2 otherwise. It picks both the RESULT
        // slot group and the motion, 4 for the winners and 3 for the other team.
        int winner = (aiswinner == isTeamA ? 1 : 2);
        posGo = UnityEngine.GameObject.Find(string.Format(BASE_POSITION, (int) POSITION.RESULT, winner, invitedGroup + 1));
        ac.avatarAnimator.Play(GameLib.AvatarAnimationType.Basic, string.Format(RESULT_DANCE, winner == 1 ? 4 : 3), 1f, WrapMode.Loop, false, false);
      } else {
        posGo = UnityEngine.GameObject.Find(string.Format(BASE_POSITION, (int) POSITION.PARTHNER, invitedGroup, invitedTrans));
        ac.MyMotion(true);
      }
      // animation
      if (posGo != null && ac != null && ac.gameObject != null) {
        LeanTween.move(ac.transform.gameObject, posGo.transform.position, 0.25f);
        LeanTween.rotate(ac.transform.gameObject, posGo.transform.rotation.eulerAngles, 0.25f);
      }
    }
    yield return WaitSecond.EndOfFrame;
    // result scene active
    resultSceneEffect.SetActive(true);
  }

  /// <summary>
  /// Lady 선택됬을시..
  /// Man 선택됬을시..
  /// </summary>
  /// <param name="pAvatar">Pavatar.</param>
  public void ADD_LIGHTPIN (AvatarController pAvatar)
  {
    // When the quality check for this avatar is true, no pin is added.
    if (GameLib.DynamicEnvironment.isQualityTypeCheck(pAvatar.isMyAvatar)) {
      return;
    }
    bool needInsert = true;
    for (int i = 0; i < _lightPins.Count; i++) {
      // An avatar that already has a pin as a child is skipped, so repeated calls for the same
      // avatar add nothing.
      if (_lightPins[i] != null && _lightPins[i].transform.parent != null && _lightPins[i].transform.parent == pAvatar.transform) {
        needInsert = false;
        break;
      }
    }
    if (! needInsert) {
      return;
    }
    UnityEngine.GameObject lightpin = UnityEngine.Object.Instantiate(instantiatePin);
    lightpin.transform.SetParent(pAvatar.transform);
    // Placed 4.2 units above the avatar's origin, in its local space.
    lightpin.transform.localPosition = new Vector3(0f, 4.2f, 0f);
    lightpin.transform.localRotation = Quaternion.Euler(new Vector3(-90f, 90f, -90f));
    lightpin.transform.localScale = Vector3.one;
    _lightPins.Add(lightpin);
  }

  /// <summary>
  /// Destroys every pin and clears the list. ADD_LIGHTPIN can then pin the same avatars again.
  /// </summary>
  public void REMOVEALL_LIGHTPIN() {
    for (int i = 0; i < _lightPins.Count; i++) {
      UnityEngine.GameObject damn = _lightPins[i];
      if (damn != null) {
        UnityEngine.Object.DestroyImmediate(damn);
      }
    }
    _lightPins.Clear();
  }

  /// <summary>
  /// Turning the effect on tints the background blue over 0.5 seconds; turning it off fades back to
  /// white over one second. The finish object is toggled unless the quality check is true. Every
  /// avatar in the scene, not only the players, gets hand-tail state 1 for on and 0 for off.
  /// </summary>
  public void SHOW_FINISH_FX(bool pShow) {
    if (pShow) {
      LeanTween.color(club.uiCtrl.stageBackground, new Color(0.3f, 0.3f, 0.9f, 1f), 0.5f);
    } else {
      LeanTween.color(club.uiCtrl.stageBackground, Color.white, 1f);
    }
    if (!GameLib.DynamicEnvironment.isQualityTypeCheck()) {
      finishShow.SetActive(pShow);
    }
    GameLib.AvatarController[] allAvatars = FindObjectsOfType<GameLib.AvatarController>();
    int afterFinish = (pShow ? 1 : 0);
    for (int i = 0; i < allAvatars.Length; i++) {
      allAvatars[i].NewShowHandTail(afterFinish);
    }
  }

  /// <summary>
  /// Creates a touch button under the UI root, inactive until a sync coroutine first places it. The
  /// scale-in tween starts only when the quality check is false.
  /// </summary>
  private UnityEngine.GameObject InstantiateTouchObject() {
    UnityEngine.GameObject instance = UnityEngine.Object.Instantiate(votePrefab);
    instance.transform.SetParent(club.uiCtrl.root.transform);
    instance.transform.localScale = Vector3.one;
    instance.transform.localRotation = Quaternion.Euler(Vector3.zero);

    instance.SetActive(false);
    if (GameLib.DynamicEnvironment.isQualityTypeCheck()) {
      return instance;
    }
    instance.GetComponent<TweenObjScale>().Begin();

    return instance;
  }

  /// <summary>
  /// Cross-fades to a club motion at the given speed and wrap mode, with no return to idle.
  /// </summary>
  void ClubDance(AvatarAnimator pAnimator, string pAnimationName, float pSpeed, WrapMode pMode) {
    pAnimator.CrossFade(AvatarAnimationType.Club, pAnimationName, pSpeed, pMode, false, false);
  }

  /// <summary>
  /// Plays a club motion once, then queues the looping idle to follow it.
  /// </summary>
  void ClubDacneEndToIdle(AvatarAnimator pAnimator, string pAnimationName, float pSpeed) {
    pAnimator.CrossFade(AvatarAnimationType.Club, pAnimationName, pSpeed, WrapMode.Once, false, false);
    pAnimator.CrossFadeQueued(AvatarAnimationType.Basic, "animation_idle", 1.0f, WrapMode.Loop, false);
  }

  void ClubFail(AvatarAnimator pAnimator) {
    // Returns early if the fail motion is already playing, so repeated misses do not restart it.
    // Idle is queued after it.
    if (pAnimator.IsPlaying(CLUB_BASE[4])) {
      return;
    }
    pAnimator.CrossFade(GameLib.AvatarAnimationType.Club, CLUB_BASE[4], 1f, WrapMode.Once, false, false);
    pAnimator.CrossFadeQueued(GameLib.AvatarAnimationType.Basic, "animation_idle", 1.0f, WrapMode.Loop, false);
  }

  /// <summary>
  /// Same as ClubFail, but with the couple miss motion.
  /// </summary>
  void ClubCollaboFail(AvatarAnimator pAnimator) {
    if (pAnimator.IsPlaying(COLLABO_MISS)) {
      return;
    }
    pAnimator.CrossFade(GameLib.AvatarAnimationType.Club, COLLABO_MISS, 1f, WrapMode.Once, false, false);
    pAnimator.CrossFadeQueued(GameLib.AvatarAnimationType.Basic, "animation_idle", 1.0f, WrapMode.Loop, false);
  }

  /// <summary>
  /// Undos the change parts.
  /// </summary>
  private void UndoChangeParts(AvatarController pCtrl) {
    if (pCtrl.avatarBase.costume == null) {
      return;
    }
    string costume_item_id = pCtrl.avatarBase.costume.a;
    if (string.IsNullOrEmpty (costume_item_id)) {
      GameLib.UIHelper.PartsCostume parts = GameLib.UIHelper.PartsCostume.a;
      if (pCtrl.avatarBase.costumeInv.ContainsKey(parts)) {
        pCtrl.Unequip(new GameLib.NetData.Costume(pCtrl.avatarBase.costumeInv[parts].ID));
      }
    } else {
      pCtrl.Equip(new GameLib.NetData.Costume(costume_item_id));
    }
  }

  /// <summary>
  /// Maps a dance index to a phase: 0 to 2 give A_COUPLE, 3 and 4 give B_COUPLE, 5 and 6 give
  /// A_COUPLE, 7 and 8 give B_COUPLE, 9 to 12 give TOTAL, and 13 or more give FINISH. Negative
  /// indices fall into A_COUPLE.
  /// </summary>
  private DANCE_MODE GetDanceMode(int pIndex) {
    DANCE_MODE usedMode;
    if (pIndex < 3) {
      usedMode = DANCE_MODE.A_COUPLE;
    } else if (pIndex >= 3 && pIndex < 5) {
      usedMode = DANCE_MODE.B_COUPLE;
    } else if (pIndex >= 5 && pIndex < 7) {
      usedMode = DANCE_MODE.A_COUPLE;
    } else if (pIndex >= 7 && pIndex < 9) {
      usedMode = DANCE_MODE.B_COUPLE;
    } else if (pIndex < 13) {
      usedMode = DANCE_MODE.TOTAL;
    } else {
      usedMode = DANCE_MODE.FINISH;
    }
    return usedMode;
  }

  public partial class DashTouch
  {
    /// <summary>
    /// The dashing player this button belongs to; the sync loop follows his canvas and the click
    /// handler couples him.
    /// </summary>
    public NetPlayer player;
    public UnityEngine.GameObject touch;

    public DashTouch(NetPlayer pPlayer, UnityEngine.GameObject pTouch)
    {
      player = pPlayer;
      touch = pTouch;
    }
  }
}
