/*
 * Prepares a networked club dance stage during loading, raising the loading bar from 0.1 to 0.85
 * as each step finishes. Ready must run first: it binds the stage form, waits for the UDP link to
 * reach the club in-game state, and sets pStage.myPlayer, which InitMusicStation reads. The
 * progress values rise through InitEnvironment, InitMusicStation, InitDance, WaitPlayer,
 * InitAvatars and InitAvatarPosition. The shared RandomIndexGenerator drives the dance picks and
 * the slot order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using GameLib;

public class ClubInit : MonoBehaviour
{
    /// <summary>
    /// Fixed club animation names handed to every AvatarAnimator in the scene by LoadClubAnimation.
    /// </summary>
    static readonly List<string> CLUB_LOADANIMS = new List<string>()
    {
        "clubdance_greeting",
        "clubdance_dash_01",
        "clubdance_dash_02",
        "clubdance_dash_03",
        "clubdance_fail",
        "clubdance_propose",
        "clubdance_propose_Suc",
        "Clubdance_Pdance_01_01",
        "Clubdance_Pdance_01_02",
        "Clubdance_Pdance_02_01",
        "Clubdance_Pdance_02_02",
        "Clubdance_Pdance_03_01",
        "Clubdance_Pdance_03_02",
        "Clubdance_Pdance_04_01",
        "Clubdance_Pdance_04_02",
        "Clubdance_Pdance_05_01",
        "Clubdance_Pdance_05_02",
        "clubdance_Pdance_fail",
    };

    /// <summary>
    /// Slot data fed to OnReciveSlotData in Ready when no server reply has come within 10 seconds.
    /// </summary>
    static readonly string RESERVED_NOTE = "60,34,45,69,21,64,34,41,53,16";
    /// <summary>
    /// Scene object name of a preplaced stage; InitEnvironment destroys it and replaces it with the
    /// stage model.
    /// </summary>
    static readonly string OBJ_STAGE = "Background_Stage";
    static readonly string OBJ_EMPTY_STAGE = "Background_Empty_Stage";
    /// <summary>
    /// Pet key that InitAvatars always puts first in the icon preload list, before any player's
    /// pet.
    /// </summary>
    static readonly string KEY_MASKPET = "c_a_0000";

    /// <summary>
    /// Coroutine that brings the stage from entry to slot data received, or calls ForceExit(0) and
    /// stops if the stage form is missing or the UDP link isn't ready within 20 seconds.
    /// </summary>
    public IEnumerator Ready(ClubStage pStage)
    {
        float timer = 0f;
        string sendData = string.Empty;

        pStage.isEditorMode = false;

        // Moves the scene controller's transform to the end of its parent's children before the
        // stage UI is hidden.
        UISceneController.Instance.gameObject.GetComponent<Transform>().SetAsLastSibling();
        yield return StartCoroutine(pStage.uiCtrl.HideUI());

        if (BaseStageForm<NetStageForm>.EnterTo == null && pStage.isEditorMode == false)
        {
            pStage.ForceExit(0L);

            yield break;
        }

        if (BaseStageForm<NetStageForm>.EnterTo != null && pStage.isEditorMode == false)
        {
            pStage.clubStageForm = BaseStageForm<NetStageForm>.EnterTo;
        }

        timer = Time.realtimeSinceStartup;

        // Runs alongside the loop below; it sets pStage.netHandler, which the loop waits for.
        StartCoroutine(CheckNetHandler(pStage));

        // 로딩씬 단계 #3 : 실제 UDP 통신 대상 노드가 IN_GAME으로 변경되는 순간 (네트워크의 단계)
        while (GameLib.NetUDPController.Instance.currentState != GameLib.NET_UDP_CONTROLLER_STATE.CLUB_INGAME
                || pStage.netHandler == null)
        {
            yield return WaitSecond.EndOfFrame;

            // Real time is used, so the 20 second limit still counts if time scale is changed.
            if (Time.realtimeSinceStartup - timer > 20f)
            {
                pStage.ForceExit(0L);

                yield break;
            }
        }

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.1f);

        // In editor mode the player with seq 2 stands in for the local user; InitAvatars uses the
        // same seq for the arrow.
        pStage.myPlayer = pStage.clubStageForm.GetPlayer(pStage.isEditorMode ? 2 : NetManager.user.user_seq);

        // 방장은 따로 체크
        if (pStage.myPlayer.isMaster)
        {
            sendData = string.Empty;

            // Builds ten random numbers from 1 to 99 (the int upper bound is exclusive), comma
            // separated with no trailing comma, e.g. "5,17,...,42".
            for (int j = 0; j < 10; ++j)
            {
                sendData += Random.Range(1, 100).ToString() + (j >= 9 ? string.Empty : ",");
            }
            pStage.SetServerData(1, sendData);
            yield return WaitSecond.Get(0.5f);
        }

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.2f);

        // The 10 second fallback is timed from here, not from the start of Ready.
        timer = Time.realtimeSinceStartup;

        // 서버로부터 다른 유저들의 슬롯값을 받아올 때 까지 기다림
        while (pStage.currentState == CLUB_STATE.INIT)
        {
            pStage.GetServerData(1);
            yield return WaitSecond.Get(1f);

            // 다른 유저의 슬롯값이 10초 안에 들어오지 않을 경우
            if (Time.realtimeSinceStartup - timer > 10f)
            {
                // After 10 seconds the fallback is fed again on every pass until the state
                // changes.
                pStage.OnReciveSlotData(RESERVED_NOTE);
            }

            yield return null;
        }

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.3f);
    }

    /// <summary>
    /// Switches the UDP controller to MAIN if needed, then to CLUB_INGAME, and stores the club
    /// handler on the stage.
    /// </summary>
    IEnumerator CheckNetHandler(ClubStage pStage)
    {
        yield return new WaitWhile(() => !UISceneController.Instance.IsCompleteNet);

        if (!GameLib.NetUDPController.Instance.isMainEnabled)
        {
            yield return StartCoroutine(UISceneController.Instance.RunUDPNet(GameLib.NET_UDP_CONTROLLER_TRANSITION.MAIN));
        }

        // Waits until either the state is MAIN or the change reports complete; either one ends the
        // wait.
        yield return new WaitWhile(() => GameLib.NetUDPController.Instance.currentState != NET_UDP_CONTROLLER_STATE.MAIN
                && !GameLib.NetUDPController.Instance.isChangeComplete);

        yield return StartCoroutine(UISceneController.Instance.RunUDPNet(GameLib.NET_UDP_CONTROLLER_TRANSITION.CLUB_INGAME));

        yield return new WaitWhile(() => GameLib.NetUDPController.Instance.currentState != NET_UDP_CONTROLLER_STATE.CLUB_INGAME
                && !GameLib.NetUDPController.Instance.isChangeComplete);

        // The explicit cast throws if the sub-handler is of another type.
        pStage.netHandler = (ClubStage_NetHandler)NetUDPController.Instance.subHandler;
    }

    /// <summary>
    /// Swaps any preplaced stage for a new instance of the stage model set for the entered stage.
    /// </summary>
    public void InitEnvironment(ClubUI puiCtrl)
    {
        // 임시 ReadyMadeStage
        puiCtrl.stageBackground = GameObject.Find(OBJ_STAGE);

        if (puiCtrl.stageBackground != null)
        {
            DestroyImmediate(puiCtrl.stageBackground);
        }

        // Unity's null check is true for an object just destroyed, so this branch runs whether or
        // not a stage was found, and a fresh stage is always made.
        if (puiCtrl.stageBackground == null)
        {
            var stagePram = NetTable.GetStageParam(BaseStageForm<NetStageForm>.EnterTo.stageKey);

            puiCtrl.stageBackground = Instantiate(ResourceManager.LoadStage(stagePram.stage_model));
        }

        // A stage set earlier is kept; with no empty stage in the scene the regular stage is used
        // for both.
        if (puiCtrl.stageEmptyBackground == null)
        {
            puiCtrl.stageEmptyBackground = GameObject.Find(OBJ_EMPTY_STAGE);

            if (puiCtrl.stageEmptyBackground == null)
            {
                puiCtrl.stageEmptyBackground = puiCtrl.stageBackground;
            }
        }

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.4f);
    }

    /// <summary>
    /// Binds the first MusicStationPVP found to the stage, adds the caller's callbacks, and loads
    /// the disc for the entered music, mode and difficulty. Handlers are added with +=, so each
    /// call adds them again.
    /// </summary>
    public void InitMusicStation(
        ClubStage pStage, 
        RandomIndexGenerator pIndexer,
        MusicStation.StateCallback pStateCallback, 
        MusicStation.UpdateMadiCallback pMadiCallback,
        MusicStation.StartChaboCallback pChaboBeginCallback,
        MusicStation.EndChaboCallback pEndChaboCallback,
        MusicStation.ResultTempoCallback pResultTempCallback
        )
    {
        pStage.musicStation = FindObjectOfType<MusicStationPVP>();
        pStage.musicStation.stateCallback += pStateCallback;
        pStage.musicStation.updateMadiCallback += pMadiCallback;
        pStage.musicStation.startChaboCallback += pChaboBeginCallback;
        pStage.musicStation.endCahboCallback += pEndChaboCallback;
        pStage.musicStation.resultTempoCallback += pResultTempCallback;

        pStage.musicStation.isAutoKeyNote = BaseStageForm<NetStageForm>.EnterTo.isAutoKeyNote;
        pStage.musicStation.isCrownAutoNote = false;
        pStage.musicStation.isClassicRule = false;

        pStage.musicStation.SetControlMode(BaseStageForm<NetStageForm>.EnterTo.musicStationControlMode, MUSICSTATION_NOTE_SKIN.NORMAL);
        pStage.musicStation.InsertDisc(new MusicStation.MusicStationDisc(
                                                    BaseStageForm<NetStageForm>.EnterTo.musicID, 
                                                    BaseStageForm<NetStageForm>.EnterTo.modeLevel,
                                                    BaseStageForm<NetStageForm>.EnterTo.difficultyLevel,
                                                    pStage.myPlayer.chancelevel),
                                                    pIndexer);

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.5f);
    }

    /// <summary>
    /// Picks the finish and normal dance motions and loads them into every avatar animator.
    /// </summary>
    public void InitDance(
        int pTotalFinish,
        int pTotalChabo,
        ClubStage pStage, 
        RandomIndexGenerator pIndexer
    )
    {
        #region Load Jungsan Animation

        pStage.finishDanceAnis = new List<string>();

        List<MotionParam> finishAniParamList = NetTable.GetMotionParamListType(MotionParam.MotionType.f);

        // Sorting by motion_id gives the list a fixed order for the indexer to pick from.
        finishAniParamList.Sort((x,y) => x.motion_id.CompareTo(y.motion_id));

        int pFinish = pTotalFinish + 1;

        // Draws pTotalFinish + 1 distinct motions without replacement, using the indexer when
        // enabled and Unity's Random otherwise; stops early if the list runs out.
        for (int i = 0; i < pFinish && finishAniParamList.Count > 0; ++i)
        {
            MotionParam param = !pIndexer.isEnabled ? finishAniParamList[Random.Range(0, finishAniParamList.Count)] : (finishAniParamList[pIndexer.GetValue(pIndexer.latestOffset, finishAniParamList.Count)]);

            pStage.finishDanceAnis.Add(param.motion_key);
            finishAniParamList.Remove(param);
        }

        // One more finish motion is always drawn with Unity's Random, not the indexer. E.g.
        // pTotalFinish 2 with 5 motions: 3 picks, then 1 of the remaining 2, giving 4 entries.
        if (finishAniParamList.Count > 0)
        {
            pStage.finishDanceAnis.Add(finishAniParamList[Random.Range(0, finishAniParamList.Count)].motion_key);
        }

        List<MotionParam> motionParamList = NetTable.GetMotionParamListType(MotionParam.MotionType.d);

        // 개인 //총 차보 + 1
        int pChabo = pTotalChabo + 1;

        pStage.normalDanceAnis = new List<string>();

        // Same draw without replacement for pTotalChabo + 1 normal motions; this list isn't sorted
        // first.
        for (int i = 0; i < pChabo && motionParamList.Count > 0; ++i)
        {
            MotionParam param = !pIndexer.isEnabled ? motionParamList[Random.Range(0, motionParamList.Count)] : (motionParamList[pIndexer.GetValue(pIndexer.latestOffset, motionParamList.Count)]);
            pStage.normalDanceAnis.Add(param.motion_key);
            motionParamList.Remove(param);
        }

        LoadClubAnimation();
        LoadBaseAnimation(pStage.finishDanceAnis, pStage.normalDanceAnis);

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.6f);

        #endregion
    }

    void LoadClubAnimation()
    {
        var holders = FindObjectsOfType<AvatarAnimator>();

        for (int i = 0; i < holders.Length; ++i)
        {
            holders[i].AddAnimations(AvatarAnimationType.Club, new List<string>[] { CLUB_LOADANIMS });
        }
    }

    void LoadBaseAnimation(List<string> pFinishAnis, List<string> pNomarlAnis)
    {
        AvatarAnimator[] holders = FindObjectsOfType<AvatarAnimator>();

        for (int i = 0; i < holders.Length; ++i)
        {
            // The normal list is passed before the finish list.
            holders[i].AddAnimations(AvatarAnimationType.Dance, new List<string>[] { pNomarlAnis, pFinishAnis });
        }
    }

    /// <summary>
    /// Keeps reporting the local player as entered once per second while the stage stays in WAIT.
    /// </summary>
    public IEnumerator WaitPlayer(ClubStage pStage)
    {
        // 네트워크 동기화가 진행되는동안 로딩 UI가 끝나지 않도록 한다.
        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.7f);

        float timer = Time.realtimeSinceStartup;

        while (pStage.currentState == CLUB_STATE.WAIT)
        {
            // 준비상태로 초기화합니다.
            pStage.SetEnterPlayer(NET_PLAYER_STATE.ENTER, BaseStageForm<NetStageForm>.EnterTo.rankPT);
            yield return WaitSecond.Get(1f);

            float elapsed = Time.realtimeSinceStartup - timer;

            // Past the wait limit both branches call ForceExit; only a dead link also leaves the
            // coroutine, otherwise the loop goes on while the state stays WAIT.
            if (elapsed > BuildConfiguration.PVP_WAIT_TIME)
            {
                if (pStage.netHandler.isNetAlive == false)
                {
                    pStage.ForceExit(0L);
                    yield break;
                }

                pStage.ForceExit(0L);
            }
        }

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.75f);
    }

    /// <summary>
    /// Shows each present avatar, readies its versus and quality modes, records its judge effect,
    /// marks the local avatar with an arrow, and preloads pet icons.
    /// </summary>
    public void InitAvatars(ClubStage pStage, ClubAvatarMgr pFxCtrl)
    {
        pStage.avatar_eff_judge_dic = new Dictionary<AvatarController, Avatar_Judge_Effect>();

        List<string> ids = new List<string>();

        // MaskPet 임의 추가
        ids.Add(KEY_MASKPET);

        #region 화살표 FX 생성 및 VS모드 이펙트 추가

        for (int i = 0; i < pStage.inPlayers.Count; ++i)
        {
            // Players or avatars that are null are skipped and get no effect entry.
            if (pStage.inPlayers[i] == null || pStage.inPlayers[i].avatarController == null)
                continue;

            string petid = pStage.inPlayers[i].avatarController.GetPetID();

            if (string.IsNullOrEmpty(petid) == false)
            {
                ids.Add(petid);
            }

            AvatarController avatar = pStage.inPlayers[i].avatarController;

            avatar.Show();
            avatar.transform.localScale = Vector3.one;

            avatar.ReadyVersusMode(pFxCtrl.underCircles[0]);
            avatar.ReadyQualityMode();
            avatar.avatarCanvas.IsForwradDirection = true;

            // Dictionary.Add throws if the same avatar controller appears twice.
            pStage.avatar_eff_judge_dic.Add(avatar, Avatar_Judge_Effect.Set(avatar, pFxCtrl.avatar_eff_judge, MUSICSTATION_NOTE_SKIN.NORMAL));

            bool isArrowTarget = pStage.isEditorMode ? (avatar.avatarBase.user_seq == 2L || avatar.isMyAvatar) : avatar.isMyAvatar;

            if (isArrowTarget)
            {
                GameObject arrowObj = Instantiate(pFxCtrl.arrowMe);
                // Scale and position are set after parenting, so they are local to the avatar
                // canvas; rotation is set in world space, a 180 degree turn about Y.
                arrowObj.transform.SetParent(avatar.avatarCanvas.transform);
                arrowObj.transform.localScale = new Vector3(5f, 5f, 5f);
                arrowObj.transform.rotation = Quaternion.AngleAxis(180, Vector3.up);
                arrowObj.transform.localPosition = new Vector3(0f, 30f, 0f);
            }
        }

        #endregion

        // 팝업을 위한 프리 로딩
        PVPStage_RankPanel.LoadPetIcons(ids.ToArray());

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.8f);
    }

    /// <summary>
    /// Orders players by gender, then by seq in a direction chosen by the indexer, and gives them
    /// slots 1 to n. Every player needs an avatarController here, as none is checked for null.
    /// </summary>
    public void InitAvatarPosition(ClubAvatarMgr pAvatarMgr, List<NetPlayer> pInPlayer, RandomIndexGenerator pIndexer)
    {
        // 랜덤값이 짝수일 경우 : +, 홀수일 경우 : -
        bool isUp = Mathf.Max(0, pIndexer.GetValue(pIndexer.latestOffset, 10)) % 2 == 0;

        pInPlayer.Sort((x, y) =>
        {
            // y is compared to x, so higher gender values come first.
            int result = y.avatarController.avatarBase.GetGender().CompareTo(x.avatarController.avatarBase.GetGender());

            if (result == 0)
            {
                if (isUp)
                {
                    result = x.avatarController.avatarBase.GetSeq().CompareTo(y.avatarController.avatarBase.GetSeq());
                }
                else
                {
                    long tempKey = y.avatarController.avatarBase.GetSeq();

                    result = tempKey.CompareTo(x.avatarController.avatarBase.GetSeq());
                }
            }

            return result;
        });

        for (int i = 0; i < pInPlayer.Count; ++i)
        {
            pInPlayer[i].slot = (i + 1);
        }

        pAvatarMgr.MOVE_INIT_POSITION(pInPlayer);

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.85f);
    }
}
