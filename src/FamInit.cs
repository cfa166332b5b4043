/*
 * Prepares a fam battle scene as a chain of coroutine states, each doing one setup step and then
 * calling SetState to hand over to the next: NONE, CHECK, ENVIRONMENT, CREATE_AVATARS,
 * WAIT_MUSICSTATION, LOAD_DANCE, INIT_AVATAR, INIT_UI and finally DONE. Every state after NONE
 * reads and fills the FamStage held in fam, so Ready must supply it before anything else happens.
 * Entry data such as stage key, camp index, buff level and the player's own avatar comes from
 * FamStageForm.EnterTo. Loading progress is reported at each step with rising values from 0.1 to
 * 0.95 whenever the scene sync component exists. Animation clips are registered on every avatar in
 * the scene, with user-only clips kept off NPC avatars.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class FamInit : ControllerBase<FAM_INIT>
{
    /// <summary>
    /// Embedded Animations : Fambattle
    /// </summary>
    private readonly static List<string> FAMONLY_ANIS = new List<string> 
    {
        "Fambattle_Fatality_User_walking",
        "Fambattle_Fatality_User_Ready_01",         // user
        "Fambattle_Fatality_NPC_Ready_01",          // npc
        "Fambattle_Fatality_NPC_Ready_loop",
        "Fambattle_Fatality_User_Attack_01",
        "Fambattle_Fatality_User_Attack_02",
        "Fambattle_Fatality_User_Attack_03",
        "Fambattle_Fatality_User_Attack_04",
        "Fambattle_Fatality_User_Attack_05",
        "Fambattle_Fatality_NPC_Attack_01",         // npc
        "Fambattle_Fatality_NPC_Attack_02",
    };

    /// <summary>
    /// Embedded Animations : Emotion
    /// </summary>
    private readonly static List<string> EMOTION_ANIS = new List<string>
    {
        "animation_emotion_0042",
        "animation_emotion_0014",
        "animation_emotion_0065",
        "animation_emotion_0053",
        "animation_emotion_0068",
        "animation_emotion_0067",
    };

    /// <summary>
    /// Embedded Animations : User Emotion
    /// </summary>
    private readonly static string[] EMOTION_USER_ANIS = new string[]
    {
        "animation_emotion_0042",       // Ilu_n
        "animation_emotion_0065",       // Nde
        "animation_emotion_0068",       // Ibox,
    };

    /// <summary>
    /// Embedded Animations : NPC Emotion
    /// </summary>
    private readonly static string[] EMOTION_NPC_ANIS = new string[]
    {
        "animation_emotion_0014",       // Espagar
        "animation_emotion_0053",       // Ibed
        "animation_emotion_0067",       // Igev
    };

    /// <summary>
    /// Names of scene objects whose transforms place the fighters: index 0 places the own avatar
    /// and index 1 places the first enemy in STATE_INIT_AVATAR.
    /// </summary>
    private readonly static string[] POSITION_VS = new string[]
    {
        "position 0_0_2",
        "position 0_0_1"
    };

    // npc only
    private readonly static List<string> NPCONLY_ANIS = new List<string>
    {
        "animation_emotion_0014_ready",
        "animation_emotion_0014_idle",
        "animation_emotion_0053_ready",
        "animation_emotion_0053_idle",
        "animation_emotion_0067_ready",
        "animation_emotion_0067_idle",
        "Fambattle_Fatality_NPC_Ready_01",
        "Fambattle_Fatality_NPC_Ready_loop", 
        "Fambattle_Fatality_NPC_Attack_01",
        "Fambattle_Fatality_NPC_Attack_02",
    };

    // user only
    private readonly static List<string> COMON_ANIS = new List<string>
    {
        "Fambattle_Fatality_User_walking",
    };

    /// <summary>
    /// USER and NPC are the words that fill the {0} slot of READY_ANIS.
    /// </summary>
    public readonly static string USER = "User";
    public readonly static string NPC = "NPC";
    public readonly static string VS_WALK = "Fambattle_Fatality_User_walking";
    /// <summary>
    /// Format for ready clip names; filling it with USER gives "Fambattle_Fatality_User_Ready_01"
    /// and with NPC gives "Fambattle_Fatality_NPC_Ready_01", both of which appear in FAMONLY_ANIS.
    /// </summary>
    public readonly static string READY_ANIS = "Fambattle_Fatality_{0}_Ready_01";
    public readonly static string READY_NPC_LOOPANIS = "Fambattle_Fatality_NPC_Ready_loop";
    /// <summary>
    /// The same five user attack clip names that FAMONLY_ANIS registers, so any index 0 to 4 names
    /// a clip loaded for the user avatar.
    /// </summary>
    public readonly static string[] USERATTACK_ANIS = new string[]
    {
        "Fambattle_Fatality_User_Attack_01",
        "Fambattle_Fatality_User_Attack_02",
        "Fambattle_Fatality_User_Attack_03",
        "Fambattle_Fatality_User_Attack_04",
        "Fambattle_Fatality_User_Attack_05",
    };

    public readonly static string[] NPCDEFAT_ANIS = new string[]
    {
        "Fambattle_Fatality_NPC_Attack_01",// npc
        "Fambattle_Fatality_NPC_Attack_02",
    };

    /// <summary>
    /// Name looked up in STATE_ENVIRONMENT to find a stage model already in the scene.
    /// </summary>
    private readonly static string OBJ_STAGE = "Background_Stage";

    /// <summary>
    /// Name of an optional empty stage object; when it is absent the real stage stands in for it.
    /// </summary>
    private readonly static string OBJ_EMPTY_STAGE = "Background_Empty_Stage";

    /// <summary>
    /// Fam Controller
    /// </summary>
    private FamStage fam;

    /// <summary>
    /// Ready
    /// </summary>
    /// <param name="pStage"></param>
    public void Ready(FamStage pStage)
    {
        // Setting this reference is what lets STATE_NONE leave its waiting loop.
        fam = pStage;
    }

    /// <summary>
    /// State : None
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_NONE()
    {
        // wait fam stage ready.
        while (true)
        {
            // Polls once per frame until Ready has stored the stage, since every later state
            // dereferences fam.
            if (null != fam)
            {
                SetState(FAM_INIT.CHECK);
                yield break;
            }
            yield return null;
        }
    }


    /// <summary>
    /// State : Check
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_CHECK()
    {
        // With editor mode off, the clip filters in LoadFamAnims decide which avatar is the user's
        // by its isMyAvatar flag instead of comparing it with ownAvatar.
        fam.isEditorMode = false;
        yield return null;
        if (null != UISceneController.Instance.compSynScene)
        {
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.1f);
        }
        // Buff rates are looked up from the buff level chosen on entry and stored on the stage for
        // later use.
        fam.buffJudgement = FamHelper.GetBuffRateDic(FamStageForm.EnterTo.buffLev);
        SetState(FAM_INIT.ENVIRONMENT);
    }

    /// <summary>
    /// State : Environment
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_ENVIRONMENT()
    {
        yield return null;

        // Character environment change.
        UISceneController.Instance.gameObject.GetComponent<Transform>().SetAsLastSibling();
        // A found stage is destroyed at once; under Unity's overloaded equality the destroyed
        // reference then compares equal to null, so the next block always instantiates a fresh
        // model for the entry's stage key.
        fam.uiMgr.stageBackground = GameObject.Find(OBJ_STAGE);
        if (null != fam.uiMgr.stageBackground)
        {
            //Destroy stage model .
            DestroyImmediate(fam.uiMgr.stageBackground);
        }
        if (null == fam.uiMgr.stageBackground)
        {
            StageParam stage_param = NetTable.GetStageParam(FamStageForm.EnterTo.stageKey);
            fam.uiMgr.stageBackground = Instantiate(ResourceManager.LoadStage(stage_param.stage_model));
        }

        // Resolved only once: an existing empty stage is found and hidden, and if none exists the
        // real stage is reused so this field is never left null.
        if (null == fam.uiMgr.stageEmptyBackground)
        {
            fam.uiMgr.stageEmptyBackground = GameObject.Find(OBJ_EMPTY_STAGE);
            if (null==fam.uiMgr.stageEmptyBackground)
            {
                fam.uiMgr.stageEmptyBackground = fam.uiMgr.stageBackground;
            }
            else
            {
                fam.uiMgr.stageEmptyBackground.SetActive(false);
            }
        }

        if (null != UISceneController.Instance.compSynScene)
        {
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.3f);
        }
        SetState(FAM_INIT.CREATE_AVATARS);
    }

    /// <summary>
    /// State : Create Avatars
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_CREATE_AVATARS()
    {
        yield return null;

        // The player's own avatar is taken from the entry data with its vehicle hidden before it
        // joins the battle.
        FamStageForm.EnterTo.ownPlayer.HideVehicle();

        fam.ownAvatar = FamStageForm.EnterTo.ownPlayer;

        // Enemies are built only when the list is empty, so an already filled list is kept as it
        // is.
        if (null == fam.enemyAvatars)
        {
            fam.enemyAvatars = new List<AvatarController>();
        }
        if (0 == fam.enemyAvatars.Count)
        {
            // An unknown camp index falls back to the first stage entry, so the NPC serials below
            // always come from some row.
            FamStageParam fam_stage_param = NetTable.GetFamStageParam(FamStageForm.EnterTo.campIndex);
            if (null == fam_stage_param)
            {
                fam_stage_param = NetTable.GetFamStageParamIndex(0);
            }
            // Five serials in fixed order give five enemy avatars, and enemyAvatars[0] is always
            // built from npc1sn.
            string[] npcs = new string[] { fam_stage_param.npc1sn, fam_stage_param.npc2sn, fam_stage_param.npc3sn, fam_stage_param.npc4sn, fam_stage_param.npc5sn };

            for (int i = 0; i < npcs.Length; ++i)
            {
                NPCParam npc_param = NetTable.GetNPCParam(npcs[i]);
                fam.enemyAvatars.Add(AvatarFactory.CreateAvatar(new AvatarBase(npc_param), true));
            }

            for (int i = 0; i < fam.enemyAvatars.Count; ++i)
            {
                // Every new enemy starts at x = 5 at unit scale and is shown; INIT_AVATAR later
                // hides all but the first.
                fam.enemyAvatars[i].transform.position = new Vector3(5f, 0, 0); // outside
                fam.enemyAvatars[i].transform.localScale = Vector3.one;
                fam.enemyAvatars[i].Show();
            }
        }

        if (null != UISceneController.Instance.compSynScene)
        {
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.5f);
        }
        SetState(FAM_INIT.WAIT_MUSICSTATION);
    }

    /// <summary>
    /// State : Wait MusicStation
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_WAIT_MUSICSTATION()
    {
        while (true)
        {
            // Blocks until the FamStage itself reaches WAIT_INITCOMPLTE, because dance loading
            // reads fam.musicStation.musicInfo.
            if (FAM_STATE.WAIT_INITCOMPLTE == fam.currentState)
            {
                SetState(FAM_INIT.LOAD_DANCE);
                yield break;
            }
            yield return null;
        }
    }



    /// <summary>
    /// State : Load Dance
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_LOAD_DANCE()
    {
        yield return null;

        // Counts are raised by one; for example totalFinish = 2 gives three draws of finish
        // dances.
        int totalPlayNum = fam.musicStation.musicInfo.totalFinish + 1;
        int totalChaboNum = fam.musicStation.musicInfo.totalChabo + 1;

        //  Load Dance
        fam.finishDanceAnis = new List<string>();       // 끝춤
        fam.normalDanceAnis = new List<string>();       // 보통춤

        // A copy of the static list, so appending the emotion names later changes only this
        // stage's list.
        fam.famOnlyAnis = new List<string>(FAMONLY_ANIS);

        // 랜덤춤
        RandomIndexGenerator randomIndex = fam.randomIndexer;
        MotionParam motionParam;
        yield return null;

        // 끝춤
        List<MotionParam> FinishDanceList = NetTable.GetMotionParamListType(MotionParam.MotionType.f);
        // Sorting by motion_id gives each index a fixed meaning regardless of the table's own
        // order, which matters when the random indexer picks positions.
        FinishDanceList.Sort((x, y) => x.motion_id.CompareTo(y.motion_id));
        for (int i = 0; i < totalPlayNum; i++)
        {
            if (FinishDanceList.Count <= 0)
            {
                break;
            }
            // Each pick comes from the indexer when it is enabled, otherwise from Unity's random
            // range; removing the pick keeps the keys distinct. With four motions and three draws,
            // three distinct keys are taken and the one left over is appended below, giving four.
            motionParam = (randomIndex.isEnabled) ? FinishDanceList[randomIndex.GetValue(randomIndex.latestOffset, FinishDanceList.Count)] : FinishDanceList[UnityEngine.Random.Range(0, FinishDanceList.Count)];
            fam.finishDanceAnis.Add(motionParam.motion_key);
            FinishDanceList.Remove(motionParam);
        }
        // If the draws emptied the list, no extra finish dance is added.
        if (FinishDanceList.Count > 0)
        {
            fam.finishDanceAnis.Add(FinishDanceList[UnityEngine.Random.Range(0, FinishDanceList.Count)].motion_key);
        }
        yield return null;

        // 보통춤
        List<MotionParam> normalDanceList = NetTable.GetMotionParamListType(MotionParam.MotionType.d);
        normalDanceList.Sort((x, y) => x.motion_id.CompareTo(y.motion_id));
        for (int i = 0; i < totalChaboNum; ++i)
        {
            if (normalDanceList.Count <= 0)
            {
                break;
            }
            // Same distinct draw as for finish dances, but with no extra entry afterwards, so at
            // most totalChaboNum keys are kept.
            motionParam = (randomIndex.isEnabled) ? normalDanceList[randomIndex.GetValue(randomIndex.latestOffset, normalDanceList.Count)] : normalDanceList[UnityEngine.Random.Range(0, normalDanceList.Count)];
            fam.normalDanceAnis.Add(motionParam.motion_key);
            normalDanceList.Remove(motionParam);
        }
        yield return null;

        // load animations
        yield return StartCoroutine(LoadFamAnims());

        // load motion
        yield return StartCoroutine(LoadBaseAnimation());

        if (null != UISceneController.Instance.compSynScene)
        {
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.8f);
        }
        SetState(FAM_INIT.INIT_AVATAR);
    }

    /// <summary>
    /// Random.Range with integers excludes the upper bound, so each of the three user emotion names
    /// is equally likely.
    /// </summary>
    public static string EMOTION_USER()
    {
        return EMOTION_USER_ANIS[UnityEngine.Random.Range(0, EMOTION_USER_ANIS.Length)];
    }

    /// <summary>
    /// Picks one of the three NPC emotion names the same way.
    /// </summary>
    public static string EMOTION_NPC()
    {
        return EMOTION_NPC_ANIS[UnityEngine.Random.Range(0, EMOTION_NPC_ANIS.Length)];
    }

    IEnumerator LoadFamAnims()
    {
        // Covers every AvatarController in the scene, which includes the own avatar and all five
        // enemies, shown or not.
        AvatarController[] avatarCtrl = FindObjectsOfType<AvatarController>();
        for (int i = 0; i < avatarCtrl.Length; i++)
        {
            // Called per clip of the fam animation list; a missing clip, or one the Animation
            // already holds under that name, is skipped so nothing is added twice.
            avatarCtrl[i].avatarAnimator.EventAnimations(AvatarAnimationType.Fam, (Animation pAni, AnimationClip pClip) =>
            {
                if ( null == pClip || null != pAni[pClip.name])
                {

                    return;
                }

                bool check = false;
                // The walking clip is added to every avatar regardless of whose it is.
                for (int j = 0; j < COMON_ANIS.Count; j++)
                {
                    if (COMON_ANIS[j].Equals(pClip.name))
                    {
                        check = true;
                        break;
                    }
                }
                if (true == check)
                {
                    pAni.AddClip(pClip, pClip.name);
                    return;
                }

                // check material anis.
                check = false;
                for ( int j = 0; j < NPCONLY_ANIS.Count; ++j )
                {
                    if ( NPCONLY_ANIS[j].Equals(pClip.name))
                    {
                        check = true;
                        break;
                    }
                }
                // Editor mode identifies the user by comparing with ownAvatar; normal play uses
                // the avatar's own flag.
                bool isUserAvatar = (false == fam.isEditorMode) ? avatarCtrl[i].isMyAvatar : avatarCtrl[i] == fam.ownAvatar;

                // Clips in NPCONLY_ANIS go to every avatar; any other fam clip is added only to
                // the user avatar.
                if ((false == check) && (false == isUserAvatar))
                {
                    return;
                }
                pAni.AddClip(pClip, pClip.name);
            }, fam.famOnlyAnis);
        }

        for (int i = 0; i < avatarCtrl.Length; i++)
        {
            // Emotion pass with the same skip and ownership rules but no common list, so only
            // names in NPCONLY_ANIS, such as the _ready and _idle variants listed there, reach
            // non-user avatars.
            avatarCtrl[i].avatarAnimator.EventAnimationsByReadyAndIdle(AvatarAnimationType.Emotion, (Animation pAni, AnimationClip pClip) =>
            {
                if ( null == pClip || null != pAni[pClip.name])
                {
                    return;
                }

                bool check = false;
                for ( int j = 0; j < NPCONLY_ANIS.Count; ++j )
                {
                    if ( NPCONLY_ANIS[j].Equals(pClip.name))
                    {
                        check = true;
                        break;
                    }
                }
                bool isUserAvatar = (false == fam.isEditorMode) ? avatarCtrl[i].isMyAvatar : avatarCtrl[i] == fam.ownAvatar;

                if ((false == check) && (false == isUserAvatar))
                {
                    return;
                }
                pAni.AddClip(pClip, pClip.name);
            }, EMOTION_ANIS);
        }
        // Emotion names are appended only after both passes, so the fam pass above did not include
        // them.
        fam.famOnlyAnis.AddRange(EMOTION_ANIS);
        yield break;
    }

    IEnumerator LoadBaseAnimation()
    {
        // Every AvatarAnimator in the scene receives both dance lists chosen in STATE_LOAD_DANCE,
        // so all fighters can play the same dances.
        AvatarAnimator[] avatarAnimator = FindObjectsOfType<AvatarAnimator>();

        for (int i = 0; i < avatarAnimator.Length; ++i)
        {
            avatarAnimator[i].AddAnimations(AvatarAnimationType.Dance, fam.finishDanceAnis, fam.normalDanceAnis);
        }
        yield break;
    }

    /// <summary>
    /// State : Avatar setting
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_INIT_AVATAR()
    {
        yield return null;

        // The own avatar is shown, switched to its ready quality mode and reset to unit scale
        // before placement.
        fam.ownAvatar.Show();
        fam.ownAvatar.ReadyQualityMode();
        fam.ownAvatar.transform.localScale = Vector3.one;
        yield return null;

        // Arrow Sinchronize
        GameObject fam_arrow_obj = Instantiate(fam.avatarMgr.arrow);
        // The arrow is parented to the own avatar's canvas, scaled by five, turned 180 degrees
        // about the vertical axis and raised 30 local units so it follows that avatar.
        fam_arrow_obj.transform.SetParent(fam.ownAvatar.avatarCanvas.transform);
        fam_arrow_obj.transform.localScale = new Vector3(5f, 5f, 5f);
        fam_arrow_obj.transform.rotation = Quaternion.AngleAxis(180f, Vector3.up);
        fam_arrow_obj.transform.localPosition = new Vector3(0, 30f, 0f);
        yield return null;

        // waiting action
        for (int i = 0; i < fam.enemyAvatars.Count; ++i)
        {
            // Only the first enemy stays visible and gets ready quality; the other four are
            // hidden.
            if (0 == i)
            {
                fam.enemyAvatars[i].Show();
                fam.enemyAvatars[i].ReadyQualityMode();
            }
            else
            {
                fam.enemyAvatars[i].Hide();
            }
        }

        // positon change
        GameObject ownPos = GameObject.Find(POSITION_VS[0]);
        // The own avatar copies both position and rotation of the first marker object.
        fam.ownAvatar.transform.position = ownPos.transform.position;
        fam.ownAvatar.transform.rotation = ownPos.transform.rotation;
        yield return null;

        GameObject enemyPos = GameObject.Find(POSITION_VS[1]);
        // The first enemy copies the second marker; this relies on at least one enemy existing,
        // which CREATE_AVATARS guarantees whenever it builds the list.
        fam.enemyAvatars[0].transform.position = enemyPos.transform.position;
        fam.enemyAvatars[0].transform.rotation = enemyPos.transform.rotation;
        yield return null;

        // Finished.
        if (null != UISceneController.Instance.compSynScene)
        {
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.85f);
        }
        SetState(FAM_INIT.INIT_UI);
    }

    /// <summary>
    /// State : UI or FX setting
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_INIT_UI()
    {
        yield return null;

        // Top UI HP initialize
        FamStageParam fam_step_param = NetTable.GetFamStageParam(FamStageForm.EnterTo.campIndex);
        // Uses the same fallback as CREATE_AVATARS, so the HP display is built from the same NPC
        // rows as the enemy avatars.
        if (null == fam_step_param)
        {
            fam_step_param = NetTable.GetFamStageParamIndex(0);
        }
        string[] npc_sns = new string[] { fam_step_param.npc1sn, fam_step_param.npc2sn, fam_step_param.npc3sn, fam_step_param.npc4sn, fam_step_param.npc5sn };
        // Waits for the UI manager to set up enemy HP from the five serials and the stage's gage
        // count before reporting progress.
        yield return StartCoroutine(fam.uiMgr.SetHPENMY(npc_sns, fam_step_param.gage_count));

        if (null != UISceneController.Instance.compSynScene)
        {
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.95f);
        }

        // done
        SetState(FAM_INIT.DONE);
    }

    /// <summary>
    /// State : Done
    /// </summary>
    /// <returns></returns>
    IEnumerator STATE_DONE()
    {
        // Terminal state: it sets no further state, so the chain ends here.
        yield break;
    }
}
