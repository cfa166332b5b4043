/*
 * Prepares an event story stage through a chain of coroutine states, each handing off to the next
 * with SetState: NONE, CHECK, ENVIRONMENT, CREATE_AVATARS, WAIT_MUSICSTATION, LOAD_DANCE,
 * INIT_AVATAR, INIT_UI and DONE. Nothing moves past NONE until Ready supplies the stage. The
 * states then choose the event rows and background, build both teams' avatars, and wait for the
 * stage to reach WAIT_INITCOMPLTE. After that they pick dance, finish and emotion motions and load
 * them into every avatar, then reset and position the avatars and pool UI thumbnails. Shared data
 * lives in EventStoryForm.EnterTo and the stage, and loading progress is reported from 0.1 up to
 * 0.95 whenever compSynScene exists.
 */
using System.Collections;
using System.Collections.Generic;
using GameLib;
using UnityEngine;

public class EventStoryInit : ControllerBase<EVENT_STORY_INIT>
{
    EventStoryStage stage      = null;
    /// <summary>
    /// Copied into stage.eventStoryAnis during LOAD_DANCE and loaded into every avatar as Fam
    /// animations.
    /// </summary>
    private static readonly string[] EVENTSTORY_ANIS = { "Fambattle_Fatality_User_walking", "Fambattle_Fatality_NPC_Attack_01" };
    /// <summary>
    /// Holds exactly the eight names of the win and lose lists together; every avatar loads all of
    /// them, so either EMOTION_WIN or EMOTION_LOSE can be played.
    /// </summary>
    private static readonly List<string> EMOTION_ANIS = new List<string>(){ "animation_emotion_0004", "animation_emotion_0013", "animation_emotion_0022", "animation_emotion_0030", "animation_emotion_0020", "animation_emotion_0026", "animation_emotion_0032", "animation_emotion_0075" };

    private static readonly string[] EMOTION_WIN_ANIS = { "animation_emotion_0004", "animation_emotion_0013", "animation_emotion_0022", "animation_emotion_0030"};

    private static readonly string[] EMOTION_LOSE_ANIS = { "animation_emotion_0020", "animation_emotion_0026", "animation_emotion_0032", "animation_emotion_0075"};



    /// <summary>
    /// Random.Range with ints excludes the upper bound, so with four entries the index is 0 to 3
    /// and each name is equally likely.
    /// </summary>
    public static string EMOTION_WIN()
    {
        return (EMOTION_WIN_ANIS[UnityEngine.Random.Range(0, EMOTION_WIN_ANIS.Length)]);
    }

    public static string EMOTION_LOSE()
    {
        return (EMOTION_LOSE_ANIS[UnityEngine.Random.Range(0, EMOTION_LOSE_ANIS.Length)]);
    }

    /// <summary>
    /// STATE_NONE polls until this runs; passing null keeps the initialisation waiting.
    /// </summary>
    public void Ready(EventStoryStage pStage)
    {
        stage      = pStage;

    }

    IEnumerator STATE_NONE()
    {
        // Checks once per frame until Ready has set the stage.
        while (stage == null == true)
            yield return null;

        SetState(EVENT_STORY_INIT.CHECK);
    }

    IEnumerator STATE_CHECK()
    {
        // Cleared before the first progress report of 0.1.
        stage.isEditorMode = false;
            yield return null;

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.1f);

        SetState(EVENT_STORY_INIT.ENVIRONMENT);
    }

    IEnumerator STATE_ENVIRONMENT()
    {
        // Moving the UI scene controller to the last sibling makes it draw after its siblings,
        // keeping the loading UI on top while the scene is built.
        UISceneController.Instance.gameObject.GetComponent<Transform>().SetAsLastSibling();
        yield return null;

        // The background map comes from GetParam(), so eventParams is filled here first from the
        // chosen heroine, stage and difficulty, falling back to the jessi stage 1 "n" rows when
        // none match.
        if (EventStoryForm.EnterTo.eventParams == null)
        {
            EventStoryForm.EnterTo.eventParams = new List<EventStoryParam>();
            List<EventStoryParam> eventParams = NetTable.GetEventStoryList();
            // The difficulty is turned into its short code so it can be compared as a string with
            // each row's mode.
            var diff = UIHelper.ConvertScenarioShort(EventStoryForm.EnterTo.difficulty_mode);
            for (int i = 0; i < eventParams.Count; i++)
            {
                EventStoryParam esp = eventParams[i];
                if (esp.heroine.Equals(EventStoryForm.EnterTo.heroine) && esp.stage == EventStoryForm.EnterTo.stageIndex && esp.mode.Equals(diff.ToString()))
                {
                    EventStoryForm.EnterTo.eventParams.Add(esp);
                }
            }
            if (EventStoryForm.EnterTo.eventParams.Count == 0)
            {
                for (int i = 0; i < eventParams.Count; i++)
                {
                    EventStoryParam esp = eventParams[i];
                    if (esp.heroine.Equals("jessi") && esp.stage == 1 && esp.mode.Equals("n"))
                    {
                        EventStoryForm.EnterTo.eventParams.Add(esp);
                    }
                }
            }
        }
        // GetParam needs eventParams to hold at least one row; the fallback supplies rows only
        // when the table has jessi stage 1 "n" entries.
        stage.ingameHelper.SetBackgroundObj(EventStoryForm.EnterTo.GetParam().map, false);
        yield return null;
        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.3f);
        yield return null;
        SetState(EVENT_STORY_INIT.CREATE_AVATARS);
    }

    IEnumerator STATE_CREATE_AVATARS()
    {
        yield return null;

        // Reset for every member; it becomes false only for a non-leader whose nickname starts
        // with "npc0".
        bool isPlayer = true;
        for (int i = 0; i < EventStoryForm.EnterTo.myTeam.member.Length; i++)
        {
            isPlayer = true;
            AvatarBase avatarBase = EventStoryForm.EnterTo.myTeam.member[i].avatarBase;
            // Slot 0 is always built from its own avatarBase and counted as a player.
            if (i == 0)
            {
                EventStoryForm.EnterTo.myTeam.EnterTo(AvatarFactory.CreateAvatar(avatarBase, true), i);
            }
            else
            {
                if (avatarBase.GetNickname().StartsWith("npc0"))
                {
                    // The "npc0" nickname is a key that is swapped for its title text from
                    // NetTable before the avatar is created.
                    avatarBase.nickname = NetTable.GetObjTxtTitle(avatarBase.nickname);
                    isPlayer = false;
                }

                // Slot 1 uses hero1 and every later slot uses hero2, so for i = 2 the value is
                // hero2; -1 means no hero override.
                int hero = i != 1 ? EventStoryForm.EnterTo.hero2 : EventStoryForm.EnterTo.hero1;
                if (hero != -1)
                {
                    // The int is cast to the NpcKey enum, and its name is the key looked up in the
                    // NPC table.
                    MainUIScoreBattle.NpcKey npcKey = (MainUIScoreBattle.NpcKey)hero;
                    NPCParam heroParam = NetTable.GetNPCParam(npcKey.ToString());
                    EventStoryForm.EnterTo.myTeam.EnterTo(AvatarFactory.CreateAvatar(new AvatarBase(heroParam), true), i);
                    // The avatar is created from the hero's NPC data, then switched back to the
                    // member's own avatarBase.
                    EventStoryForm.EnterTo.myTeam.member[i].ChangeAvatarBase(avatarBase, true);
                }
                else
                {
                    EventStoryForm.EnterTo.myTeam.EnterTo(AvatarFactory.CreateAvatar(avatarBase, true), i);
                }
            }

            EventStoryForm.EnterTo.myTeam.member[i].Show();
            // Every member, player or not, is placed on the first under-circle.
            EventStoryForm.EnterTo.myTeam.member[i].ReadyEventStoryMode(stage.avatarMgr.underCircles[0], isPlayer);
            EventStoryForm.EnterTo.myTeam.member[i].ReadyQualityMode();
        }

        if (EventStoryForm.EnterTo.eventParams == null)
        {
            EventStoryForm.EnterTo.eventParams = new List<EventStoryParam>();

            List<EventStoryParam> eventParams = NetTable.GetEventStoryList();
            for (int i = 0; i < eventParams.Count; i++)
            {
                EventStoryParam esp = eventParams[i];
                if (esp.heroine.Equals(EventStoryForm.EnterTo.heroine) && esp.stage == EventStoryForm.EnterTo.stageIndex)
                {
                    string mode = esp.mode;
                    var diff = UIHelper.ConvertScenarioShort(EventStoryForm.EnterTo.difficulty_mode);
                    if (mode.Equals(diff.ToString()))
                    {
                        EventStoryForm.EnterTo.eventParams.Add(esp);
                    }
                }
            }

            if (EventStoryForm.EnterTo.eventParams.Count == 0)
            {
                List<EventStoryParam> defaultParams = NetTable.GetEventStoryList();
                for (int i = 0; i < defaultParams.Count; i++)
                {
                    EventStoryParam params_ = defaultParams[i];
                    if (params_.heroine.Equals("jessi") && params_.stage == 1 && params_.mode.Equals("n"))
                    {
                        EventStoryForm.EnterTo.eventParams.Add(params_);
                    }
                }
            }
        }

        // Enemy slot i reads eventParams[i], so there must be at least as many event rows as enemy
        // slots; a row whose npc is not found leaves that slot unfilled.
        for (int i = 0; i < EventStoryForm.EnterTo.enemyTeam.member.Length; i++)
        {
            NPCParam npcParam = NetTable.GetNPCParam(EventStoryForm.EnterTo.eventParams[i].npc);
            if (npcParam != null)
            {
                EventStoryForm.EnterTo.enemyTeam.EnterTo(AvatarFactory.CreateAvatar(new AvatarBase(npcParam), true), i);
                // The grade from the event row replaces the one taken from the NPC data.
                EventStoryForm.EnterTo.enemyTeam.member[i].avatarBase.grade = EventStoryForm.EnterTo.eventParams[i].grade;
                EventStoryForm.EnterTo.enemyTeam.member[i].Show();
                EventStoryForm.EnterTo.enemyTeam.member[i].ReadyEventStoryMode(stage.avatarMgr.underCircles[0], false);
                EventStoryForm.EnterTo.enemyTeam.member[i].ReadyQualityMode();
            }
        }

        yield return null;

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.5f);
        yield return null;

        SetState(EVENT_STORY_INIT.WAIT_MUSICSTATION);
    }

    IEnumerator STATE_WAIT_MUSICSTATION()
    {
        while (true)
        {
            // Waits frame by frame until the stage itself reaches WAIT_INITCOMPLTE; only then do
            // the dance motions load.
            if (stage.currentState == EVENT_STORY_STATE.WAIT_INITCOMPLTE)
            {
                SetState(EVENT_STORY_INIT.LOAD_DANCE);
                yield break;
            }
            else
                yield return null;
        }
    }

    IEnumerator STATE_LOAD_DANCE()
    {
        yield return null;

        // totalChabo plus 12 sets the upper bound for normal dances; with totalChabo 20 up to 32
        // are picked, fewer if the table holds less.
        int cnt = stage.musicStation.musicInfo.totalChabo + 12;

        stage.finishDanceAnis = new List<string>();

        stage.normalDanceAnis = new List<string>();

        stage.eventStoryAnis = new List<string>();
        stage.eventStoryAnis.AddRange(EVENTSTORY_ANIS);

        RandomIndexGenerator rd_generator = stage.randomIndexer;

        yield return null;

        List<MotionParam> finishAnis = GameLib.NetTable.GetMotionParamListType(MotionParam.MotionType.f);
        
        // Sorting by motion_id gives a fixed starting order, so the same sequence of generator
        // indices always selects the same motions whatever order the table returns.
        finishAnis.Sort((x,y) => {
            return x.motion_id.CompareTo(y.motion_id);
        });

        // Draws without replacement until the list is empty, so every finish motion ends up in
        // finishDanceAnis in random order, one pick per frame.
        while (finishAnis.Count > 0)
        {
            // Uses Unity's random when the stage's generator is disabled, otherwise the
            // generator's value for its latest offset and the current count.
            MotionParam param = !(rd_generator.isEnabled) ? finishAnis[UnityEngine.Random.Range(0, finishAnis.Count)] : finishAnis[rd_generator.GetValue(rd_generator.latestOffset, finishAnis.Count)];
            stage.finishDanceAnis.Add(param.motion_key);
            finishAnis.Remove(param);
            yield return null;
        }

        List<MotionParam> norAnis = GameLib.NetTable.GetMotionParamListType(MotionParam.MotionType.d);

        norAnis.Sort((x, y) => {
            return x.motion_id.CompareTo(y.motion_id);
        });
        
        // Stops at cnt picks or when the pool runs out, whichever comes first, and does not yield
        // between picks.
        for (int i = 0; i < cnt && norAnis.Count > 0; i++)
        {
            MotionParam param = !(rd_generator.isEnabled) ? norAnis[UnityEngine.Random.Range(0, norAnis.Count)] : norAnis[rd_generator.GetValue(rd_generator.latestOffset, norAnis.Count)];
            stage.normalDanceAnis.Add(param.motion_key);
            norAnis.Remove(param);
        }

        // The event-story and emotion animations are loaded before the dance lists, and each load
        // finishes before the next starts.
        yield return StartCoroutine(LoadEventStoryAni());

        yield return StartCoroutine(LoadBaseAnimation());

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.8f);
        yield return null;

        SetState(EVENT_STORY_INIT.INIT_AVATAR);
    }

    IEnumerator LoadEventStoryAni()
    {
        // Collects the AvatarControllers that exist now, which includes both teams created in
        // CREATE_AVATARS.
        AvatarController[] acs = FindObjectsOfType<AvatarController>();
        for (int i = 0; i < acs.Length; i++)
        {
            acs[i].avatarAnimator.AddAnimations(AvatarAnimationType.Fam, new List<string>[] { stage.eventStoryAnis });
        }

        for (int i = 0; i < acs.Length; i++)
        {
            // Emotions are added with the ready/idle variant instead of AddAnimations.
            acs[i].avatarAnimator.AddAnimationsByReadyAndIdle(AvatarAnimationType.Emotion, new List<string>[] { EMOTION_ANIS });
        }

        // Appended only after loading, so stage.eventStoryAnis ends up holding both the Fam names
        // and the emotion names.
        stage.eventStoryAnis.AddRange(EMOTION_ANIS);
        yield break;
    }

    IEnumerator LoadBaseAnimation()
    {
        AvatarAnimator[] avatarAni = FindObjectsOfType<AvatarAnimator>();
        for (int i = 0; i < avatarAni.Length; i++)
        {
            // Finish dances and normal dances are passed together as two lists, finish first.
            avatarAni[i].AddAnimations(AvatarAnimationType.Dance, new List<string>[] { stage.finishDanceAnis, stage.normalDanceAnis });
        }
        yield break;
    }
    IEnumerator STATE_INIT_AVATAR()
    {
        yield return null;

        // Each member is hidden from its vehicle, set idle, shown and reset to unit scale before
        // positions are set.
        for (int i = 0; i < EventStoryForm.EnterTo.myTeam.MEMBERCOUNT; i++)
        {
            EventStoryForm.EnterTo.myTeam.member[i].HideVehicle();
            EventStoryForm.EnterTo.myTeam.member[i].Idle(false);
            EventStoryForm.EnterTo.myTeam.member[i].Show();
            EventStoryForm.EnterTo.myTeam.member[i].transform.localScale = Vector3.one;
        }
        // Recreated on each run; Dictionary.Add throws if the same controller appears twice among
        // the enemy members.
        stage.avatar_eff_judge_dic = new Dictionary<AvatarController, Avatar_Judge_Effect>();
        for (int i = 0; i < EventStoryForm.EnterTo.enemyTeam.MEMBERCOUNT; i++)
        {
            EventStoryForm.EnterTo.enemyTeam.member[i].HideVehicle();
            EventStoryForm.EnterTo.enemyTeam.member[i].Idle(false);
            EventStoryForm.EnterTo.enemyTeam.member[i].Show();
            EventStoryForm.EnterTo.enemyTeam.member[i].transform.localScale = Vector3.one;

            AvatarController controller = EventStoryForm.EnterTo.enemyTeam.member[i];
            // Each enemy gets a judge effect built from the manager's template with the NORMAL
            // note skin.
            stage.avatar_eff_judge_dic.Add(controller, Avatar_Judge_Effect.Set(controller, stage.avatarMgr.avatar_eff_judge, MUSICSTATION_NOTE_SKIN.NORMAL));
        }
        // Runs after every avatar has been reset, so initial placement is not undone by the scale
        // reset.
        stage.avatarMgr.SetAvatars_InitPos();

        yield return null;

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.85f);
        yield return null;

        SetState(EVENT_STORY_INIT.INIT_UI);
    }

    IEnumerator STATE_INIT_UI()
    {
        yield return null;
        // Prepares the pooled thumbnail textures before progress reaches 0.95.
        stage.uiMgr.INIT_POOLTHUMB_TEXTURE();

        if (UISceneController.Instance.compSynScene != null)
            UISceneController.Instance.compSynScene.SetOnProgressCalcaulte(0.95f);
        yield return null;

        SetState(EVENT_STORY_INIT.DONE);
    }

    IEnumerator STATE_DONE()
    {
        // Terminal state: it makes no SetState call, so the chain stops here.
        yield break;
    }
}
