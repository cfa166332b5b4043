/*
 * Builds a score battle scene step by step as a chain of coroutine states, each of which hands off
 * to the next through SetState. It idles until Ready supplies the stage, then replaces the stage
 * background, takes the avatars from ScoreBattleStageForm.EnterTo and waits for the stage to reach
 * WAIT_INITCOMPLTE. After that it picks dance motions, registers battle, emotion and dance clips
 * on the avatars in the scene, places the two fighters and fills in the battle UI. The stage field
 * is the shared state every step reads and writes, and each step that does work reports rising
 * load progress from 0.1 to 0.95 when compSynScene exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class ScoreBattleInit : ControllerBase<SCORE_BATTLE_INIT>
{
    public static readonly string VS_WALK = "Fambattle_Fatality_User_walking";

    /// <summary>
    /// Copied into stage.scoreBattleAnis in STATE_LOAD_DANCE and used there as the clip list for
    /// the Fam animations, with the emotion names appended afterwards.
    /// </summary>
    static readonly string[] SCOREBATTLE_ANIS = {
      "Fambattle_Fatality_User_walking"
    , "Fambattle_Fatality_User_Ready_01"
    , "Fambattle_Fatality_NPC_Ready_01"
    , "Fambattle_Fatality_NPC_Ready_loop"
    , "Fambattle_Fatality_User_Attack_01"
    , "Fambattle_Fatality_User_Attack_02"
    , "Fambattle_Fatality_User_Attack_03"
    , "Fambattle_Fatality_User_Attack_04"
    , "Fambattle_Fatality_User_Attack_05"
    , "Fambattle_Fatality_NPC_Attack_01"
    , "Fambattle_Fatality_NPC_Attack_02"
  };

    /// <summary>
    /// Clips named here are added to every avatar, while the other battle and emotion clips go only
    /// to the player's own avatar.
    /// </summary>
    static readonly List<string> NPCONLY_ANIS = new List<string>
  {
      "animation_emotion_0014_ready"
    , "animation_emotion_0014_idle"
    , "animation_emotion_0053_ready"
    , "animation_emotion_0053_idle"
    , "animation_emotion_0067_ready"
    , "animation_emotion_0067_idle"
    , "Fambattle_Fatality_NPC_Ready_01"
    , "Fambattle_Fatality_NPC_Ready_loop"
    , "Fambattle_Fatality_NPC_Attack_01"
    , "Fambattle_Fatality_NPC_Attack_02"
    };

    static readonly List<string> EMOTION_ANIS = new List<string>
  {
      "animation_emotion_0042"
    , "animation_emotion_0014"
    , "animation_emotion_0065"
    , "animation_emotion_0053"
    , "animation_emotion_0068"
    , "animation_emotion_0067"
    };

    /// <summary>
    /// Clips named here are added to every avatar before any ownership check.
    /// </summary>
    static readonly List<string> COMON_ANIS = new List<string>
    {
      "Fambattle_Fatality_User_walking"
    };

    static readonly string[] EMOTION_USER_ANIS = { "animation_emotion_0042", "animation_emotion_0065", "animation_emotion_0068" };
    static readonly string[] EMOTION_NPC_ANIS = { "animation_emotion_0014", "animation_emotion_0053", "animation_emotion_0067" };
    /// <summary>
    /// Scene object names whose transforms place the own avatar (index 0) and the enemy avatar
    /// (index 1); both objects must exist, or STATE_INIT_AVATAR dereferences null.
    /// </summary>
    static readonly string[] POSITION_VS = { "position 0_0_1", "position 0_0_2" };
    static readonly string OBJ_STAGE = "Background_Stage";
    static readonly string OBJ_EMPTY_STAGE = "Background_Empty_Stage";

    public static readonly string USER = "User";
    /// <summary>
    /// Format string with a side name: formatting it with USER gives
    /// "Fambattle_Fatality_User_Ready_01".
    /// </summary>
    public static readonly string READY_ANIS = "Fambattle_Fatality_{0}_Ready_01";


    private ScoreBattleStage stage;

    /// <summary>
    /// STATE_NONE waits until this is called, so nothing else runs before a stage is given.
    /// </summary>
    public void Ready(ScoreBattleStage pStage)
    {
        stage = pStage;
    }

    public static string EMOTION_USER()
    {
        // The int overload of Random.Range excludes the max, so the index is 0, 1 or 2.
        return EMOTION_USER_ANIS[Random.Range(0, EMOTION_USER_ANIS.Length)];
    }

    public static string EMOTION_NPC()
    {
        return EMOTION_NPC_ANIS[Random.Range(0, EMOTION_NPC_ANIS.Length)];
    }

    IEnumerator STATE_NONE()
    {
        // Checks once per frame until Ready has set the stage.
        while (stage == null)
        {
            yield return null;
        }

        SetState(SCORE_BATTLE_INIT.CHECK);
    }

    IEnumerator STATE_CHECK()
    {
        // Forces non-editor mode, so LoadScoreBattleAnis decides clip ownership by isMyAvatar
        // rather than by comparing with ownAvatar.
        stage.isEditorMode = false;

        yield return null;

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.1f);

        SetState(SCORE_BATTLE_INIT.ENVIRONMENT);

    }

    IEnumerator STATE_ENVIRONMENT()
    {
        UISceneController.Instance.gameObject.GetComponent<Transform>().SetAsLastSibling();
        yield return null;

        // Any existing stage object is destroyed. Unity's == then treats it as null, so the check
        // below always builds a fresh stage model.
        stage.uiMgr.stageBackground = GameObject.Find(OBJ_STAGE);

        if (stage.uiMgr.stageBackground != null)
        {
            GameObject.DestroyImmediate(stage.uiMgr.stageBackground);
        }

        yield return null;

        if (stage.uiMgr.stageBackground == null)
        {
            StageParam sp = NetTable.GetStageParam(ScoreBattleStageForm.EnterTo.stageKey);
            stage.uiMgr.stageBackground = GameObject.Instantiate(GameLib.ResourceManager.LoadStage(sp.stage_model));
            yield return null;
        }

        // Only fills the empty background if it is unset. A Background_Empty_Stage found in the
        // scene is hidden; if there is none, the new stage background takes its place.
        if (stage.uiMgr.stageEmptyBackground == null)
        {
            stage.uiMgr.stageEmptyBackground = GameObject.Find(OBJ_EMPTY_STAGE);

            if (stage.uiMgr.stageEmptyBackground == null)
            {
                stage.uiMgr.stageEmptyBackground = stage.uiMgr.stageBackground;
            }
            else
            {
                stage.uiMgr.stageEmptyBackground.SetActive(false);
            }
        }

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.3f);

        SetState(SCORE_BATTLE_INIT.CREATE_AVATARS);
    }

    IEnumerator STATE_CREATE_AVATARS()
    {
        yield return null;

        // The own avatar is always taken from EnterTo, but the enemy and boss are kept if the
        // stage already has them.
        stage.ownAvatar = ScoreBattleStageForm.EnterTo.ownPlayer;
        stage.ownAvatar.HideVehicle();

        if (stage.enemyAvatar == null)
        {
            stage.enemyAvatar = ScoreBattleStageForm.EnterTo.enemyAvatar;
            stage.enemyAvatar.HideVehicle();
        }

        if (stage.bossAvatar == null)
        {
            stage.bossAvatar = ScoreBattleStageForm.EnterTo.bossAvatar;
            stage.bossAvatar.HideVehicle();
        }

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.5f);

        SetState(SCORE_BATTLE_INIT.WAIT_MUSICSTATION);
    }
    
    /// <summary>
    /// Polls once per frame until the stage itself reaches WAIT_INITCOMPLTE, then moves on to
    /// loading dances.
    /// </summary>
    IEnumerator STATE_WAIT_MUSICSTATION()
    {
        while(true)
        {
            if (stage.currentState == SCORE_BATTLE_STATE.WAIT_INITCOMPLTE)
            {
                SetState(SCORE_BATTLE_INIT.LOAD_DANCE);
                yield break;
            }

            yield return null;
        }
    }

    IEnumerator STATE_LOAD_DANCE()
    {
        yield return null;

        // Fresh lists each run, so no motion picked before carries over.
        stage.finishDanceAnis = new List<string>();
        stage.normalDanceAnis = new List<string>();
        stage.scoreBattleAnis = new List<string>(SCOREBATTLE_ANIS);

        RandomIndexGenerator tIdxGenrator = stage.randomIndexer;

        // Picks totalFinish + 1 finish motions. Each pick is removed from the table, so there are
        // no duplicates, and the loop stops early if the table runs out. For example, totalFinish
        // 2 with 5 motions gives 3 picks plus one extra below, 4 in all.
        int tLoopCount = stage.musicStation.musicInfo.totalFinish + 1;
        List<MotionParam> tDanceFinishTable = NetTable.GetMotionParamListType(MotionParam.MotionType.f);
        // Sorting by motion_id gives a fixed order, so an index from the random indexer always
        // maps to the same motion.
        tDanceFinishTable.Sort((x, y) => x.motion_id.CompareTo(y.motion_id));

        for (int i = 0; i < tLoopCount && tDanceFinishTable.Count > 0; i++)
        {
            // Uses the stage's index generator when it is enabled, otherwise UnityEngine.Random
            // over the motions still left.
            MotionParam tMP = (!tIdxGenrator.isEnabled) ? tDanceFinishTable[Random.Range(0, tDanceFinishTable.Count)] : tDanceFinishTable[tIdxGenrator.GetValue(tIdxGenrator.latestOffset, tDanceFinishTable.Count)];
            stage.finishDanceAnis.Add(tMP.motion_key);
            tDanceFinishTable.Remove(tMP);
        }

        // The extra finish motion always comes from UnityEngine.Random, even when the indexer is
        // enabled.
        if (tDanceFinishTable.Count > 0)
        {
            stage.finishDanceAnis.Add(tDanceFinishTable[Random.Range(0, tDanceFinishTable.Count)].motion_key);
        }

        // Same pick-and-remove scheme for normal dances, totalChabo + 1 of them, with no extra
        // pick.
        tLoopCount = stage.musicStation.musicInfo.totalChabo + 1;
        List<MotionParam> tDanceTable = NetTable.GetMotionParamListType(MotionParam.MotionType.d);
        tDanceTable.Sort((x, y) => x.motion_id.CompareTo(y.motion_id));

        for (int i = 0; i < tLoopCount && tDanceTable.Count > 0; i++)
        {
            MotionParam tMP = (!tIdxGenrator.isEnabled) ? tDanceTable[Random.Range(0, tDanceTable.Count)] : tDanceTable[tIdxGenrator.GetValue(tIdxGenrator.latestOffset, tDanceTable.Count)];
            stage.normalDanceAnis.Add(tMP.motion_key);
            tDanceTable.Remove(tMP);
        }

        // Both calls read the lists built above, so they must come after the picks.
        LoadScoreBattleAnis();
        LoadBaseAnimation();

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.8f);

        SetState(SCORE_BATTLE_INIT.INIT_AVATAR);
    }
    
    /// <summary>
    /// Registers battle and emotion clips on every AvatarController in the scene. Shared and NPC
    /// clips go to all of them, and the remaining clips go only to the player's own avatar.
    /// </summary>
    void LoadScoreBattleAnis()
    {
        var avatarCtrl = FindObjectsOfType<AvatarController>();

        for (int i = 0; i < avatarCtrl.Length; ++i)
        {
            avatarCtrl[i].avatarAnimator.EventAnimations(AvatarAnimationType.Fam
              , (pAni, pClip) =>
              {
                  // Skips null clips and names the animation already holds, so running this again
                  // adds nothing twice.
                  if (pClip == null) return;

                  if (pAni[pClip.name] != null) return;
                  bool tIsAdd = false;

                  for (int j = 0; j < COMON_ANIS.Count; j++)
                  {
                      if (COMON_ANIS[j].Equals(pClip.name))
                      {
                          tIsAdd = true;
                          break;
                      }
                  }

                  if (tIsAdd)
                  {
                      pAni.AddClip(pClip, pClip.name);
                      return;
                  }

                  bool tIsNpcAni = false;

                  for (int j = 0; j < NPCONLY_ANIS.Count; j++)
                  {
                      if (NPCONLY_ANIS[j].Equals(pClip.name))
                      {
                          tIsNpcAni = true;
                          break;
                      }
                  }

                  // In editor mode only stage.ownAvatar gets the non-shared clips; otherwise any
                  // avatar whose isMyAvatar is set gets them.
                  bool tIsAddAni = (stage.isEditorMode) ? ((avatarCtrl[i] == stage.ownAvatar) ? true : false) : avatarCtrl[i].isMyAvatar;

                  if (tIsNpcAni)
                  {
                      pAni.AddClip(pClip, pClip.name);
                  }
                  else
                  {
                      if (tIsAddAni)
                      {
                          pAni.AddClip(pClip, pClip.name);
                      }
                  }
              }
              , new List<string>[] { stage.scoreBattleAnis });
        }

        for (int i = 0; i < avatarCtrl.Length; ++i)
        {
            // Loads emotion clips with their ready and idle variants. The 0014, 0053 and 0067
            // ready and idle names are in NPCONLY_ANIS, so those reach every avatar.
            avatarCtrl[i].avatarAnimator.EventAnimationsByReadyAndIdle(AvatarAnimationType.Emotion, (pAni, pClip) =>
            {
                if (pClip == null) return;

                if (pAni[pClip.name] != null) return;

                bool tIsEmotionAni = false;

                for (int j = 0; j < NPCONLY_ANIS.Count; j++)
                {
                    if (NPCONLY_ANIS[j].Equals(pClip.name))
                    {
                        tIsEmotionAni = true;
                        break;
                    }
                }

                bool tIsAddAni = (stage.isEditorMode) ? ((avatarCtrl[i] == stage.ownAvatar) ? true : false) : avatarCtrl[i].isMyAvatar;

                if (tIsEmotionAni)
                {
                    pAni.AddClip(pClip, pClip.name);
                }
                else
                {
                    if (tIsAddAni)
                    {
                        pAni.AddClip(pClip, pClip.name);
                    }
                }
            }, new List<string>[] { EMOTION_ANIS });
        }

        // Appended only after registering, so scoreBattleAnis ends up listing both battle and
        // emotion clip names.
        stage.scoreBattleAnis.AddRange(EMOTION_ANIS);
    }

    void LoadBaseAnimation()
    {
        // Each AvatarAnimator in the scene gets both the finish and the normal dance lists chosen
        // in STATE_LOAD_DANCE.
        var avatarAnimators = FindObjectsOfType<AvatarAnimator>();

        for (int i = 0; i < avatarAnimators.Length; ++i)
        {
            avatarAnimators[i].AddAnimations(AvatarAnimationType.Dance, new List<string>[] { stage.finishDanceAnis, stage.normalDanceAnis });
        }
    }

    IEnumerator STATE_INIT_AVATAR()
    {
        yield return null;

        stage.ownAvatar.Show();
        stage.ownAvatar.ReadyQualityMode();

        stage.ownAvatar.transform.localScale = Vector3.one;

        // A marker copy is parented to the own avatar's canvas, then set to scale 5, turned 180
        // degrees about Y and raised 30 units in the canvas's local space.
        GameObject tArrow = Instantiate(stage.avatarMgr.arrow);

        tArrow.transform.SetParent(stage.ownAvatar.avatarCanvas.transform);
        tArrow.transform.localScale = new Vector3(5, 5, 5);
        tArrow.transform.rotation = Quaternion.AngleAxis(180, Vector3.up);
        tArrow.transform.localPosition = new Vector3(0, 30, 0);

        stage.enemyAvatar.Show();
        stage.enemyAvatar.ReadyQualityMode();

        // Only the own and enemy avatars stay visible; the boss is hidden.
        stage.bossAvatar.Hide();

        GameObject tPos1 = GameObject.Find(POSITION_VS[0]);

        stage.ownAvatar.transform.position = tPos1.transform.position;
        stage.ownAvatar.transform.rotation = tPos1.transform.rotation;

        GameObject tPos2 = GameObject.Find(POSITION_VS[1]);

        stage.enemyAvatar.transform.position = tPos2.transform.position;
        stage.enemyAvatar.transform.rotation = tPos2.transform.rotation;

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.85f);

        SetState(SCORE_BATTLE_INIT.INIT_UI);
    }

    IEnumerator STATE_INIT_UI()
    {
        yield return null;
        // The UI's costume and sex details are taken from the enemy and boss avatars, together
        // with the reward and score data for the chosen music.
        AvatarBase userAvatar = stage.enemyAvatar.avatarBase;
        AvatarBase bossAvatar = stage.bossAvatar.avatarBase;

        ScoreBattleParam tScoreBattleParam = NetTable.GetScoreBattleParam(ScoreBattleStageForm.EnterTo.musicID);

        stage.uiMgr.SetBaseInfo(userAvatar.costume.w, userAvatar.costume.f, userAvatar.sex
        , bossAvatar.costume.w, bossAvatar.costume.f, bossAvatar.sex
        , ScoreBattleStageForm.EnterTo.rewardGem, tScoreBattleParam.crazyscore, tScoreBattleParam.GetRewardArr());

        if (UISceneController.Instance.compSynScene != null)
        {
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.95f);
        }
        SetState(SCORE_BATTLE_INIT.DONE);
    }

    /// <summary>
    /// Final state: it ends at once and sets no further state.
    /// </summary>
    IEnumerator STATE_DONE()
    {
        yield break;
    }
}
