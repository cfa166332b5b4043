/*
 * Prepares the wedding stage for multiplayer play, building on the shared multi-stage startup. It
 * first walks the UDP network controller into its MAIN state and then into WEDDING_INGAME, and
 * stores the resulting sub-handler on the stage. It watches for that state with a 20-second
 * real-time limit before forcing an exit. It also sets up the music station for couple play with
 * heart notes, rebuilds the stage background, and prepares each playing avatar. Scene load
 * progress is reported at 0.4, 0.8 and 0.85 as the environment, avatars and positions are done.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;
using GameLib;

public class WeddingInit : MultiStageInit
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public WeddingInit() : base() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override IEnumerator Ready(MultiStageBase pStage, GameObject pObjCallback, Action pCallbackHideUI, string pEditorScene = "")
    {
        yield return StartCoroutine(base.Ready(pStage, pObjCallback, pCallbackHideUI, pEditorScene));
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override IEnumerator CheckNetHandler(MultiStageBase pStage)
    {
	// Nothing below may run until the scene controller reports its network setup as complete.
	yield return new WaitWhile(() => { return !UISceneController.Instance.IsCompleteNet; });
        if (!GameLib.NetUDPController.Instance.isMainEnabled)
        {
            // The MAIN transition is only requested when the main channel is not already enabled,
            // so a controller that is already running skips straight to the wait.
            yield return StartCoroutine(UISceneController.Instance.RunUDPNet(NET_UDP_CONTROLLER_TRANSITION.MAIN));
        }
        // Each wait ends once the target state is reached or the controller reports the change
        // complete, whichever comes first.
        yield return new WaitWhile(() => { return GameLib.NetUDPController.Instance.currentState != GameLib.NET_UDP_CONTROLLER_STATE.MAIN && !GameLib.NetUDPController.Instance.isChangeComplete; });
        yield return StartCoroutine(UISceneController.Instance.RunUDPNet(NET_UDP_CONTROLLER_TRANSITION.WEDDING_INGAME));
        yield return new WaitWhile(() => { return GameLib.NetUDPController.Instance.currentState != GameLib.NET_UDP_CONTROLLER_STATE.WEDDING_INGAME && !GameLib.NetUDPController.Instance.isChangeComplete; });
	// The cast assumes the sub-handler left after the WEDDING_INGAME transition is a
	// MultiStage_NetHandler; another type would throw here.
	pStage.baseNetHandle = (MultiStage_NetHandler)GameLib.NetUDPController.Instance.subHandler;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override IEnumerator OnCheckNetStatus(MultiStageBase pStage, float pPassedTime)
    {
	// The loop polls once per frame until the wedding in-game state is active and the handler has
	// been assigned, as CheckNetHandler does at its end. For example, with pPassedTime at 100, the
	// stage is force-exited on the first frame after real time passes 120.
	while (GameLib.NetUDPController.Instance.currentState != GameLib.NET_UDP_CONTROLLER_STATE.WEDDING_INGAME || pStage.baseNetHandle == null)
        {
            yield return WaitSecond.EndOfFrame;
            if (Time.realtimeSinceStartup - pPassedTime > 20)
            {
                pStage.ForceExit(0);
                break;
            }
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void OnConfigurationMusicStation(MultiStageBase pStage)
    {
        pStage.musicStation.isObserverMode = BaseStageForm<NetStageForm>.EnterTo.isObserverMode;
        pStage.musicStation.SetControlMode(BaseStageForm<NetStageForm>.EnterTo.musicStationControlMode, MUSICSTATION_NOTE_SKIN.HEART);
        // This is a static flag, so it affects every music station, not just this stage's one.
        MusicStation.isCoupleMode = true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void InitEnvironment(WeddingUI puiCtrl)
    {
        puiCtrl.stageBackground = GameObject.Find(OBJ_STAGE);
        // After DestroyImmediate, Unity's overloaded null check treats the object as null. The
        // next branch therefore runs whether or not a stage object was found, and a fresh model is
        // built from the entry stage key.
        if (puiCtrl.stageBackground != null) UnityEngine.Object.DestroyImmediate(puiCtrl.stageBackground);
        if (puiCtrl.stageBackground == null)
        {
            StageParam param = NetTable.GetStageParam(BaseStageForm<NetStageForm>.EnterTo.stageKey);
            puiCtrl.stageBackground = UnityEngine.Object.Instantiate(ResourceManager.LoadStage(param.stage_model));
        }

        if (puiCtrl.stageEmptyBackground == null) puiCtrl.stageEmptyBackground = GameObject.Find(OBJ_EMPTY_STAGE);
        // If no separate empty stage exists, the empty background falls back to the same object as
        // the full stage.
        if (puiCtrl.stageEmptyBackground == null) puiCtrl.stageEmptyBackground = puiCtrl.stageBackground;
        if (UISceneController.Instance.compSynScene != null) UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.4f);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void InitAvatars(WeddingStage pStage, WeddingAvatarMgr pAvatarMgr, GameObject pArrow)
    {
        AvatarController aCtrl;
        // A fresh dictionary is created on each call, so judge effects from an earlier setup are
        // dropped. Add throws if two players share one avatar controller.
        pStage.avatar_eff_judge_dic = new Dictionary<AvatarController, Avatar_Judge_Effect>();
	for ( int i = 0 ; i < pStage.inPlayers.Count; i ++)
        {
            // Null entries, players without an avatar controller, and observers are skipped, so
            // only avatars that are actually playing are shown.
            if (pStage.inPlayers[i] != null && pStage.inPlayers[i].avatarController != null && !pStage.inPlayers[i].isObserver)
            {
                aCtrl = pStage.inPlayers[i].avatarController;
                aCtrl.Show();
                aCtrl.transform.localScale = Vector3.one;
                // Every avatar is readied against the first under-circle.
                aCtrl.ReadyVersusMode(pAvatarMgr.underCircles[0]);
                aCtrl.ReadyQualityMode();
                aCtrl.avatarCanvas.IsForwradDirection = true;
                pStage.avatar_eff_judge_dic.Add(aCtrl, Avatar_Judge_Effect.Set(aCtrl, pAvatarMgr.avatar_eff_judge, MUSICSTATION_NOTE_SKIN.HEART));

                // In editor mode, the avatar whose user_seq matches the editor's own sequence
                // counts as the local player, in addition to the normal isMyAvatar check.
                if ((pStage.isEditorMode && aCtrl.avatarBase.user_seq == MultiStageBase.EDITOR_OWN_SEQ) || aCtrl.isMyAvatar)
                {
                    pArrow = UnityEngine.Object.Instantiate(pAvatarMgr.arrowMe);
                    pArrow.transform.SetParent(aCtrl.avatarCanvas.transform);
                    pArrow.transform.localScale = new Vector3(5.0f, 5.0f, 5.0f);
                    // The arrow is scaled up five times, turned 180 degrees about the vertical
                    // axis, and placed 30 units above the avatar canvas origin.
                    pArrow.transform.rotation = Quaternion.AngleAxis(180.0f, Vector3.up);
                    pArrow.transform.localPosition = new Vector3(0.0f, 30.0f, 0.0f);
                }
            } 
        }
        if (UISceneController.Instance.compSynScene != null) UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.8f);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void InitAvatarPosition(WeddingAvatarMgr pAvatarMgr, List<NetPlayer> pInPlayer)
    {
        pAvatarMgr.MOVE_INIT_POSITION(pInPlayer);
        if (UISceneController.Instance.compSynScene != null) UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.85f);
    }
}
