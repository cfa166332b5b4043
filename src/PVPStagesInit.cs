/*
 * Gets a PVP stage ready to play. The network coroutines first wait until the scene controller
 * reports that its net setup is done. They then move the UDP controller through MAIN (only when
 * main is not already enabled) into the PVP in-game state, and give its sub handler to the stage.
 * A status loop force-exits the stage if that state and handler have not both appeared 20 seconds
 * after the given start time. The Init methods set the background, prepare the visible avatars and
 * their judge effects, mark the local avatar with an arrow, and place the avatars. Each step
 * reports its loading progress to the sync scene component when one exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PVPStagesInit : MultiStageInit
{
    public PVPStagesInit()
    {
    }

    public override IEnumerator Ready(MultiStageBase pStage, GameObject pObjCallback, Action pCallbackHideUI, string pEditorScene = "")
    {
        yield return StartCoroutine(base.Ready(pStage, pObjCallback, pCallbackHideUI, pEditorScene));
    }

    protected override IEnumerator CheckNetHandler(MultiStageBase pStage)
    {
        // Waits until the scene controller's general net setup is complete before any UDP
        // transition starts.
        yield return new WaitWhile(() => !UISceneController.Instance.IsCompleteNet);

        if (!GameLib.NetUDPController.Instance.isMainEnabled)
        {
            yield return StartCoroutine(UISceneController.Instance.RunUDPNet(GameLib.NET_UDP_CONTROLLER_TRANSITION.MAIN));
            // Because both conditions must hold for the wait to continue, it ends as soon as the
            // state reaches MAIN or isChangeComplete turns true, whichever comes first.
            yield return new WaitWhile(() => GameLib.NetUDPController.Instance.currentState != GameLib.NET_UDP_CONTROLLER_STATE.MAIN && !GameLib.NetUDPController.Instance.isChangeComplete);
        }

        yield return StartCoroutine(UISceneController.Instance.RunUDPNet(GameLib.NET_UDP_CONTROLLER_TRANSITION.PVPSTAGES_INGAME));
        yield return new WaitWhile(() => GameLib.NetUDPController.Instance.currentState != GameLib.NET_UDP_CONTROLLER_STATE.PVPSTAGES_INGAME && !GameLib.NetUDPController.Instance.isChangeComplete);

        // The `as` cast leaves baseNetHandle null when the sub handler is not a
        // MultiStage_NetHandler, and OnCheckNetStatus keeps polling until it is non-null.
        pStage.baseNetHandle = GameLib.NetUDPController.Instance.subHandler as MultiStage_NetHandler;
    }

    protected override IEnumerator OnCheckNetStatus(MultiStageBase pStage, float pPassedTime)
    {
        // pPassedTime is compared against Time.realtimeSinceStartup, so it must be a timestamp on
        // that clock; for a start of 100s, the stage is force-exited at the first check after
        // 120s.
        float passedTime = pPassedTime;
        while (true)
        {
            if (GameLib.NetUDPController.Instance.currentState == GameLib.NET_UDP_CONTROLLER_STATE.PVPSTAGES_INGAME && pStage.baseNetHandle != null)
                break;

            yield return WaitSecond.EndOfFrame;

            if (Time.realtimeSinceStartup - passedTime > 20f)
            {
                pStage.ForceExit(0);
                yield break;
            }
        }
    }

    public void InitEnvironment(PVPStages pStage)
    {
        pStage.ingameHelper.SetBackgroundObj(BaseStageForm<NetStageForm>.EnterTo.stageKey, false);

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.4f);
    }

    public void InitAvatars(PVPStages pStage, PVPStagesAvatarMgr pAvatarMgr, GameObject pArrow)
    {
        // The dictionary is replaced on every call, and within one pass Add throws if the same
        // controller appears twice.
        pStage.avatar_eff_judge_dic = new Dictionary<GameLib.AvatarController, Avatar_Judge_Effect>();

        List<string> pets = new List<string>();
        // The mask key is always the first entry, so the icon array passed on is never empty.
        pets.Add(OBJ_MASK_PETKEY);
        bool boss = false;

        for (int i = 0; i < pStage.inPlayers.Count; i++)
        {
            if (pStage.inPlayers[i] == null || pStage.inPlayers[i].avatarController == null || pStage.inPlayers[i].isObserver)
                continue;

            GameLib.AvatarController avatarCtrler = pStage.inPlayers[i].avatarController;
            // Recomputed for each player: the boss sequence picks under-circle index 2, everyone
            // else index 0.
            boss = pStage.inPlayers[i].user_seq == BattleParyAvatarMgr.BOSS_SEQ;
            if (!string.IsNullOrEmpty(avatarCtrler.GetPetID()))
                pets.Add(avatarCtrler.GetPetID().Replace("c", "c_a_"));
            
            avatarCtrler.Show();
            avatarCtrler.transform.localScale = Vector3.one;
            avatarCtrler.ReadyVersusMode(pAvatarMgr.underCircles[boss ? 2 : 0]);
            avatarCtrler.ReadyQualityMode();
            avatarCtrler.avatarCanvas.IsForwradDirection = true;

            pStage.avatar_eff_judge_dic.Add( avatarCtrler,Avatar_Judge_Effect.Set( avatarCtrler , pAvatarMgr.avatar_eff_judge , MUSICSTATION_NOTE_SKIN.NORMAL ) );

            // In editor mode, the avatar with EDITOR_OWN_SEQ counts as the player's own; every
            // other avatar falls back to isMyAvatar.
            bool isCheckMyAvatar = pStage.isEditorMode && avatarCtrler.avatarBase.user_seq == PVPStages.EDITOR_OWN_SEQ ? true : avatarCtrler.isMyAvatar;
            if (isCheckMyAvatar)
            {
                pArrow = GameObject.Instantiate(pAvatarMgr.arrowMe);
                pArrow.transform.SetParent(avatarCtrler.avatarCanvas.transform);
                // Set after parenting, so the 5x scale and the 30-unit lift are relative to the
                // avatar canvas.
                pArrow.transform.localScale = new Vector3(5f, 5f, 5f);
                pArrow.transform.rotation = Quaternion.AngleAxis(180, Vector3.up);
                pArrow.transform.localPosition = new Vector3(0f, 30f, 0f);
            }
        }

        {
            PVPStage_RankPanel.LoadPetIcons(pets.ToArray());
        }

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.8f);
    }


    public void InitAvatarPosition(PVPStagesAvatarMgr pAvatarMgr)
    {
        pAvatarMgr.MOVE_AVATAR_POSITION();

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.85f);
    }
}
