/*
 * Drives the avatars of a score-battle stage through its staged sequences: the versus walk-in,
 * per-beat dancing, the crazy-time finish effect, the NPC knockout, the boss introduction and the
 * win pose. Ready must run first, because every method reads the shared stage reference for the
 * player, enemy and boss avatars, the UI manager and the dance clip lists. The longer sequences
 * are coroutines that start child coroutines and poll Animation.isPlaying to wait for a clip to
 * end. Avatars are then placed at named scene markers found with GameObject.Find. Crazy time, read
 * from the stage at each call, decides whether the opponent is the boss or the regular enemy, and
 * RemoveAnis and ReleaseEM tear down the clips and opponent objects afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameLib;
using System;
using System.Linq;

public class ScoreBattleAvatarMgr : MonoBehaviour
{
    public GameObject fxFinishShow; // 크레이지 타임 시 팀에게 보여지는 fx
    public GameObject fxVS; // vs fx
    public GameObject fxKO; // 보스패배 fx
    public GameObject fxBang; // 보스 공격 fx
    public GameObject fxRoot;
    public GameObject arrow;

    public GameObject kickMentHolder;
    public UnityEngine.UI.Text txtKickment;

    public GameObject[] underCircle;

    ScoreBattleStage stage;

    /// <summary>
    /// Index 0 is the player's dance spot and index 1 the opponent's. These and the other marker
    /// names are looked up at run time with GameObject.Find, which only finds active objects, so
    /// the markers must be active in the scene.
    /// </summary>
    static readonly string[] POSITION_DANCE = new string[2] { "position 1_0_1", "position 1_0_2" };
    static readonly string POSITION_ATTACK = "position 2_0_1";
    static readonly string BOSS_EFFECT_POSITION = "bossPosition";
    static readonly string RESULT_WIN = "position 3_0_1";

    public void Ready(ScoreBattleStage pStage)
    {
        stage = pStage;
    }

    /// <summary>
    /// The caller's yield lasts 7 seconds in total, 1.5 before the walks start and 5.5 after. The
    /// two walk coroutines run in parallel on this component and are not awaited, so they may still
    /// be running when the VS effect is turned off.
    /// </summary>
    public IEnumerator WALK_TO_CENTER()
    {
        fxVS.SetActive(true);

        yield return WaitSecond.Get(1.5f);

        StartCoroutine(OWN_WALKTOCENTER());
        StartCoroutine(ENM_WALKTOCENTER());

        yield return WaitSecond.Get(5.5f);

        fxVS.SetActive(false);
    }
    IEnumerator OWN_WALKTOCENTER()
    {
        AvatarController ac = stage.ownAvatar;
        ac.avatarAnimator.CrossFade(AvatarAnimationType.Fam, ScoreBattleInit.VS_WALK, 1f, WrapMode.Once, false, false);

        Animation ani = ac.avatarAnimator.ani;

        // Polls every frame until no clip is playing. Only then does it snap the avatar onto its
        // dance marker and queue the user emotion clip.
        while (ani.isPlaying)
        {
            yield return null;
        }


        var go = GameObject.Find(POSITION_DANCE[0]);
        ac.transform.position = go.transform.position;
        ac.transform.rotation = go.transform.rotation;
        ac.avatarAnimator.PlayAfterQueued(AvatarAnimationType.Emotion, ScoreBattleInit.EMOTION_USER(), 1f, true);
    }
    IEnumerator ENM_WALKTOCENTER()
    {
        // The opponent is chosen when the coroutine starts: the boss during crazy time, otherwise
        // the regular enemy.
        var ac = stage.isCrazyTime ? stage.bossAvatar : stage.enemyAvatar;
        ac.avatarAnimator.CrossFade(AvatarAnimationType.Fam, ScoreBattleInit.VS_WALK, 1f, WrapMode.Once, false, false);

        Animation ani = ac.avatarAnimator.ani;

        while (ani.isPlaying)
        {
            yield return null;
        }


        var go = GameObject.Find(POSITION_DANCE[1]);
        ac.transform.position = go.transform.position;
        ac.transform.rotation = go.transform.rotation;
        ac.avatarAnimator.PlayAfterQueued(AvatarAnimationType.Emotion, ScoreBattleInit.EMOTION_NPC(), 1f, true);
    }

    public void SHOW_FINISH_FX(bool pShow)
    {
        fxFinishShow.SetActive(pShow);

        // Finds every active AvatarController in the scene, not only the two combatants. Each one
        // gets 1 when the effect is shown and 0 when it is hidden.
        AvatarController[] aca = FindObjectsOfType<AvatarController>();
        int showHand = pShow ? 1 : 0;


        for (int i = 0; i < aca.Length; ++i)
        {
            aca[i].NewShowHandTail(showHand);
        }

        // Tints the stage background toward (0.3, 0.3, 0.9) over 0.5 seconds on show, and back to
        // white over 1 second on hide.
        if (pShow)
        {
            // stage 배경 보라색
            LeanTween.color(stage.uiMgr.stageBackground, new Color(0.3f, 0.3f, 0.9f, 1f), 0.5f);
        }
        else
        {
            LeanTween.color(stage.uiMgr.stageBackground, Color.white, 1f);
        }
    }

    public void DO_DANCE(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, int pCurrentChabo, bool pIsFinish)
    {
        float danceSpeed = stage.musicStation.musicInfo.danceSpeed;


        string aniName = string.Empty;

        // Normal beats index normalDanceAnis directly with pCurrentChabo. Finish beats use
        // currentFinishChabo minus one, clamped to 0..100. For example, a finish chabo of 3 gives
        // index 2, and 0 clamps to index 0.
        aniName = !pIsFinish ? stage.normalDanceAnis[pCurrentChabo] : stage.finishDanceAnis[Mathf.Clamp((stage.musicStation.currentFinishChabo - 1), 0, 100)];

        // On any judgement other than MISS, both combatants dance the same clip at the song's
        // dance speed. On a MISS, the player plays the miss reaction while the opponent keeps
        // dancing, unless the game has already finished.
        if (pResultJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS)
        {
            stage.ownAvatar.Dance(aniName, danceSpeed);

            AvatarController enemy = stage.isCrazyTime ? stage.bossAvatar : stage.enemyAvatar;
            enemy.Dance(aniName, danceSpeed);
        }
        else
        {
            // miss
            stage.ownAvatar.Miss();


            if(!stage.isFinishGame)
            {
                var npc = stage.isCrazyTime ? stage.bossAvatar : stage.enemyAvatar;
                npc.Dance(aniName, danceSpeed);
            }
        }
    }

    /// <summary>
    /// Shows both combatants, puts them in versus and quality modes and sets their canvases to face
    /// forward. Their positions are not changed here.
    /// </summary>
    public void MOVE_TO_DANCE_POS()
    {
        stage.ownAvatar.Show();

        stage.ownAvatar.ReadyVersusMode(underCircle[0]);
        stage.ownAvatar.ReadyQualityMode();
        stage.ownAvatar.avatarCanvas.IsForwradDirection = true;


        AvatarController enemy = stage.isCrazyTime ? stage.bossAvatar : stage.enemyAvatar;
        enemy.Show();
        enemy.ReadyVersusMode(stage.avatarMgr.underCircle[0]);
        enemy.ReadyQualityMode();
        enemy.avatarCanvas.IsForwradDirection = true;
    }

    public IEnumerator DO_KICK_NPC()
    {
        List<NpcMentTextParam> mentList = new List<NpcMentTextParam>();
        List<NpcMentTextParam> allList = NetTable.GetNpcMentTextList();

        // Keeps only table entries whose id starts with "npc" and whose state is 1. If none match,
        // the kick text keeps whatever it held before.
        for (int i = 0; i < allList.Count; ++i)
        {
            NpcMentTextParam param = allList[i];
            if (param.id.StartsWith("npc") && param.state == 1)
            {
                mentList.Add(param);
            }
        }

        string ment = string.Empty;
        if (mentList.Count > 0)
        {
            int idx = UnityEngine.Random.Range(0, mentList.Count);
            ment = mentList[idx].des;
            txtKickment.text = ment;
        }


        // The speech bubble stays hidden until SHOW_KICKMENT positions it on its first frame.
        kickMentHolder.SetActive(false);

        stage.ownAvatar.ExitVersusMode();
        stage.enemyAvatar.ExitVersusMode();

        // The damage clip is picked once, so both later crossfades below play the same clip.
        int npcDamageIdx = UnityEngine.Random.Range(0, FamInit.NPCDEFAT_ANIS.Length);

        // READY
        stage.enemyAvatar.avatarAnimator.CrossFade(AvatarAnimationType.Fam, string.Format(FamInit.READY_ANIS, FamInit.NPC), 1f, WrapMode.Once, false, false);
        stage.enemyAvatar.avatarAnimator.CrossFade(AvatarAnimationType.Fam, string.Format(FamInit.READY_NPC_LOOPANIS, FamInit.NPC), 1f, WrapMode.PingPong, false, false);


        // Started by name so that StopKickMent can end it with StopCoroutine(string). Unity only
        // stops coroutines by name when they were started by that same name.
        StartCoroutine("SHOW_KICKMENT", stage.enemyAvatar);
        yield return StartCoroutine(USER_KICKDANCE());

        // npc 뎀지 먹은 모션 전에 스트랍 마무리지을 수 있도록..
        yield return StartCoroutine(StopKickMent());

        // The damage clip starts before the bang effect coroutine, which then waits for the
        // enemy's animation to finish.
        stage.enemyAvatar.avatarAnimator.CrossFade(AvatarAnimationType.Fam, FamInit.NPCDEFAT_ANIS[npcDamageIdx], 1f, WrapMode.Once, false, false);
        yield return StartCoroutine(NPC_DAMAGE_FX());

        yield return StartCoroutine(StopKickMent());

        stage.enemyAvatar.avatarAnimator.CrossFade(AvatarAnimationType.Fam, FamInit.NPCDEFAT_ANIS[npcDamageIdx], 1f, WrapMode.Once, false, false);

        // Waits on the player's animation, not the enemy's, before hiding the enemy.
        while (stage.ownAvatar.avatarAnimator.ani.isPlaying)
        {
            yield return null;
        }

        stage.enemyAvatar.Hide();
        yield return StartCoroutine(StopKickMent());
    }
    /// <summary>
    /// Stops the bubble-follow loop and hides the bubble, then yields one frame. It is called
    /// between steps so the bubble stays hidden once the kick lands.
    /// </summary>
    IEnumerator StopKickMent()
    {
        StopCoroutine("SHOW_KICKMENT");
        kickMentHolder.SetActive(false);

        yield return null;
    }
    /// <summary>
    /// Each frame, places the bubble beside the avatar's root bone at x + 0.85, z + 1.7 and a fixed
    /// height of 1.6 for female avatars or 1.68 otherwise. It maps that world point to the screen
    /// with the world camera and back into the UI camera's space. The loop ends if the avatar has
    /// been destroyed.
    /// </summary>
    IEnumerator SHOW_KICKMENT(AvatarController pAvatar)
    {
        RectTransform rc = kickMentHolder.GetComponent<RectTransform>();
        while (true)
        {
            if (pAvatar == null)
            {
                kickMentHolder.SetActive(false);
                yield break;
            }
            else
            {
                Vector3 p = pAvatar.avatarAnimator.aniRootBone.position;
                float x = p.x + 0.85f;
                float y = pAvatar.avatarBase.GetGender().Equals(AVATAR_GENDER.FEMALE) ? 1.6f : 1.68f;
                p = pAvatar.avatarAnimator.aniRootBone.position;
                float z = p.z + 1.7f;

                Vector3 p1 = new Vector3(x, y, z);

                // The bubble is sized to the text: a preferred width of 200 gives a 260 by 93
                // rect.
                rc.sizeDelta = new Vector2(txtKickment.preferredWidth + 60, 93);

                kickMentHolder.SetActive(true);
                kickMentHolder.transform.position = stage.uiMgr.uiCam.ScreenToWorldPoint(stage.uiMgr.WorldCam.WorldToScreenPoint(p1));
            }
            yield return WaitSecond.EndOfFrame;
        }
    }

    IEnumerator USER_KICKDANCE()
    {
        // READY 2
        int r = 0;
        stage.ownAvatar.avatarAnimator.CrossFade(AvatarAnimationType.Fam, string.Format(ScoreBattleInit.READY_ANIS, ScoreBattleInit.USER), 1f, WrapMode.Once, false, false);
        while (stage.ownAvatar.avatarAnimator.ani.isPlaying)
        {
            yield return null;
        }

        // After the ready clip ends, tweens the player onto the attack marker over 0.25 seconds
        // and queues the attack. The coroutine returns 0.5 seconds later without waiting for the
        // attack clip to finish.
        var op = GameObject.Find(POSITION_ATTACK);
        LeanTween.move(stage.ownAvatar.transform.gameObject, op.transform.position, 0.25f);
        LeanTween.rotate(stage.ownAvatar.transform.gameObject, op.transform.rotation.eulerAngles, 0.25f);

        stage.ownAvatar.avatarAnimator.CrossFadeQueued(AvatarAnimationType.Fam, FamInit.USERATTACK_ANIS[r], 1f, WrapMode.Once, false);
        yield return WaitSecond.Get(0.5f);
    }

    IEnumerator NPC_DAMAGE_FX()
    {
        fxBang.SetActive(true);


        var ac = stage.enemyAvatar;

        fxBang.transform.SetParent(ac.transform);
        // The bang effect sits 0.5 left of the enemy's root bone at a fixed height of 1.2, 1.7
        // forward in z.
        fxBang.transform.position = new Vector3(ac.avatarAnimator.aniRootBone.position.x - 0.5f, 1.2f, ac.avatarAnimator.aniRootBone.position.z + 1.7f);
        fxBang.transform.rotation = Quaternion.Euler(Vector3.zero);

        yield return null;
        // One frame after being placed under the enemy, the effect is moved under fxRoot.
        // SetParent keeps its world position by default, so it stays where it was put instead of
        // following the enemy.
        fxBang.transform.SetParent(fxRoot.transform);
        yield return WaitSecond.Get(0.5f);

        // The KO effect is left on when this coroutine ends. SHOW_BOSS_NPC turns it off.
        fxKO.SetActive(true);

        while (ac.avatarAnimator.ani.isPlaying)
        {
            yield return null;
        }

        fxBang.SetActive(false);
    }

    public IEnumerator SHOW_BOSS_NPC()
    {
        stage.ownAvatar.ExitVersusMode();
        stage.ownAvatar.Hide();

        var enm = stage.bossAvatar;

        var bossPos = GameObject.Find(BOSS_EFFECT_POSITION);
        enm.transform.position = bossPos.transform.position;
        enm.transform.rotation = bossPos.transform.rotation;

        yield return WaitSecond.Get(0.15f);

        fxKO.SetActive(false);

        // Squashes every avatar to scale (0, 1, 0) and hides their circles, then restores the boss
        // to full scale so only the boss is visible during the intro. The same array is used later
        // to restore everyone.
        AvatarController[] acas = FindObjectsOfType<AvatarController>();
        for (int i = 0; i < acas.Length; ++i)
        {
            acas[i].transform.localScale = new Vector3(0, 1, 0);
            acas[i].avatarProps.HideCircle();
        }

        enm.transform.localScale = Vector3.one;

        stage.uiMgr.GetStageCam.ShowBossIntro();

        enm.Show();

        string ani01 = "animation_boss_02_intro", ani02, ani03;
        ani02 = "animation_boss_02_ko_ready";
        ani03 = "animation_boss_02_ko_loop";

        // Makes sure the intro and KO clips are loaded on the boss before the intro clip is
        // crossfaded.
        enm.avatarAnimator.CheckAndAddAnimation(ResourceManager.LoadBossAnimation, new string[] { ani01, ani02, ani03 });
        enm.avatarAnimator.ani.CrossFade(ani01);
        GameObject fxBoss = (GameObject)Instantiate(UnityEngine.Resources.Load<GameObject>(string.Format("{0}/{1}", "Effect", "effect_boss_02_intro")));
        fxBoss.transform.position = enm.transform.position;

        stage.PlaySFX(ScoreBattleStage.STAGE_SFX.ingame_boss_bgm_01);

        while (enm.avatarAnimator.ani.isPlaying) yield return WaitSecond.Get(0.01f);
        while (stage.uiMgr.GetStageCam.GetComponent<UnityEngine.Animation>().isPlaying) yield return WaitSecond.Get(0.01f);

        // Freezes scaled game time while the boss name display runs. Time is restored to 1 only
        // after the avatars are unsquashed.
        UnityEngine.Time.timeScale = 0f;

        string bossName = enm.avatarBase.GetNickname();
        stage.uiMgr.bossDisplayUI.Turn = true;
        yield return StartCoroutine(stage.uiMgr.bossDisplayUI.Show(bossName));
        stage.uiMgr.bossDisplayUI.Turn = false;

        DestroyImmediate(fxBoss);

        enm.Idle(true);

        for (int i = 0; i < acas.Length; ++i)
        {
            acas[i].transform.localScale = new Vector3(1, 1, 1);
            acas[i].avatarProps.ShowCircle();
        }

        UnityEngine.Time.timeScale = 1f;

        yield return WaitSecond.EndOfFrame;

        // The camera toggle chooses between the moving dance camera and stopping the PVP camera.
        if (stage.uiMgr.btnCam.isOn)
        {
            stage.uiMgr.GetStageCam.StartDance();
        }
        else
        {
            stage.uiMgr.GetStageCam.StopPVPCamera();
        }

        stage.ownAvatar.Show();

        stage.ownAvatar.ToIdle(true);
        stage.bossAvatar.ToIdle(true);

        // Both combatants tween back to their dance markers over 0.25 seconds and are readied for
        // versus mode, matching MOVE_TO_DANCE_POS.
        var ownPos = GameObject.Find(POSITION_DANCE[0]);
        LeanTween.move(stage.ownAvatar.transform.gameObject, ownPos.transform.position, 0.25f);
        LeanTween.rotate(stage.ownAvatar.transform.gameObject, ownPos.transform.rotation.eulerAngles, 0.25f);

        var enmPos = GameObject.Find(POSITION_DANCE[1]);
        LeanTween.move(stage.bossAvatar.transform.gameObject, enmPos.transform.position, 0.25f);
        LeanTween.rotate(stage.bossAvatar.transform.gameObject, enmPos.transform.rotation.eulerAngles, 0.25f);

        stage.ownAvatar.ReadyVersusMode(underCircle[0]);
        stage.ownAvatar.ReadyQualityMode();
        stage.ownAvatar.avatarCanvas.IsForwradDirection = true;

        stage.bossAvatar.ReadyVersusMode(underCircle[0]);
        stage.bossAvatar.ReadyQualityMode();
        stage.bossAvatar.avatarCanvas.IsForwradDirection = true;
    }

    public IEnumerator SHOW_VSFX()
    {
        fxVS.SetActive(true);
        yield return WaitSecond.Get(2f);
        fxVS.SetActive(false);
    }

    public void RemoveAnis()
    {
        // Only avatars that still exist contribute animators. Each clip name from the three stage
        // lists is removed only if the Animation indexer finds a state for it.
        List<AvatarAnimator> animators = new List<AvatarAnimator>();
        if (stage.ownAvatar != null) animators.Add(stage.ownAvatar.avatarAnimator);
        if (stage.enemyAvatar != null) animators.Add(stage.enemyAvatar.avatarAnimator);
        if (stage.bossAvatar != null) animators.Add(stage.bossAvatar.avatarAnimator);

        for (int i = 0; i < animators.Count; ++i)
        {
            if (animators[i] == null)
            {
                continue;
            }

            for (int j = 0; j < stage.normalDanceAnis.Count; ++j)
            {
                if (animators[i].ani[stage.normalDanceAnis[j]] != null)
                {
                    animators[i].ani.RemoveClip(stage.normalDanceAnis[j]);
                }
            }

            for (int j = 0; j < stage.finishDanceAnis.Count; ++j)
            {
                if (animators[i].ani[stage.finishDanceAnis[j]] != null)
                {
                    animators[i].ani.RemoveClip(stage.finishDanceAnis[j]);
                }
            }

            for (int j = 0; j < stage.scoreBattleAnis.Count; ++j)
            {
                if (animators[i].ani[stage.scoreBattleAnis[j]] != null)
                {
                    animators[i].ani.RemoveClip(stage.scoreBattleAnis[j]);
                }
            }
        }
    }

    public void MoveWin()
    {
        // Plays the win reaction and tweens the player onto the result marker over 0.25 seconds.
        stage.ownAvatar.Win();

        GameObject position = GameObject.Find(RESULT_WIN);

        LeanTween.move(stage.ownAvatar.transform.gameObject, position.transform.position, 0.25f);
        LeanTween.rotate(stage.ownAvatar.transform.gameObject, position.transform.rotation.eulerAngles, 0.25f);
    }

    public void ReleaseEM()
    {
        // Destroys the enemy and boss objects immediately and leaves the player avatar in place.
        // Afterwards the stage fields compare equal to null under Unity's object equality.
        if (stage.enemyAvatar != null) DestroyImmediate(stage.enemyAvatar.gameObject);

        if (stage.bossAvatar != null) DestroyImmediate(stage.bossAvatar.gameObject);
    }
}
