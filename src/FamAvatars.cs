/*
 * Drives the avatars of a dance-battle stage: the walk to the center, one dance step per judged
 * beat, the kick-out of a beaten opponent, the entry of the next opponent, and the win or fail
 * poses. Ready must be called first with the owning FamStage, because every routine reads avatars,
 * animation name lists, UI indices and cameras through it. Most public methods are coroutines the
 * caller runs with StartCoroutine, and some start inner coroutines that run alongside them.
 * Positions come from scene objects found by name and are reached by snapping transforms or by
 * 0.25 second LeanTween moves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameLib;
using UnityEngine;
using UnityEngine.UI;

// 여기서는 애니메이터가 넘어온 상황으로 간다.
// FamAvatars는 FamStage에서 소유하고 있는다. FamStage에서 Ready를 호출해준다.
public class FamAvatars : MonoBehaviour
{
    /// <summary>
    /// Scene object names, where index 0 is the user's spot and index 1 is the opponent's spot.
    /// </summary>
    private static readonly string[] RESULT_FAIL =
        {
            "position 3_1_2", "position 3_1_1"
        },
        POSITION_DANCE =
        {
            "position 1_0_2", "position 1_0_1"
        };

    /// <summary>
    /// Names of single scene anchors: the center spot for a win, and the spot the user moves to
    /// before the kick.
    /// </summary>
    private static readonly string RESULT_WIN = "position 3_0_1",
        POSITION_ATTACK = "position 2_0_1";

    // Effect Objects
    public GameObject fxRoot;
    /// <summary>
    /// fxBang and fxKO are switched on in NPC_DAMAGE_FX, and fxKO stays on until INSERT_NEW_NPC
    /// turns it off.
    /// </summary>
    public GameObject fxVS, fxBang, fxFinishShow, fxDouble, fxKO;
    public GameObject[] underCircle;
    public GameObject arrow;
    public GameObject kickMentHolder;
    /// <summary>
    /// Its text is filled in DO_KICK_NPC, and SHOW_KICKMENT sizes it and moves kickMentHolder.
    /// </summary>
    public Text kickMent;

    public Avatar_Judge_Effect avatar_eff_judge;

    // 여기서 보유하고 있는다.
    private FamStage fam;

    // Ready를 하면서 Stage를 넘겨준다.
    public void Ready(FamStage pStage)
    {
        // Every other method goes through fam, so this must run first.
        fam = pStage;
    }

    // Use coroutine
    public IEnumerator WALK_TO_CENTER()
    {
        // Both walk coroutines run alongside this one, and it does not wait for them; only fixed
        // delays set the timing here.
        StartCoroutine(OWN_WALKTOCENTER());
        StartCoroutine(ENM_WALKTOCENTER());
        yield return WaitSecond.Get(1.5f / 1);
        fxVS.SetActive(true);
        // When VS_2x is set there is no wait, so the VS effect is turned off in the same frame it
        // was turned on.
        if (!ConstDefine.VS_2x)
            yield return WaitSecond.Get(5.5f / 1);
        fxVS.SetActive(false);
    }

    private IEnumerator OWN_WALKTOCENTER()
    {
        // The user plays the walk clip, snaps to dance slot 0 once the clip stops, and then queues
        // the user emotion.
        var avatar = fam.ownAvatar;
        avatar.avatarAnimator.CrossFade(AvatarAnimationType.Fam, FamInit.VS_WALK, 1f, WrapMode.Once);
        var animation = avatar.avatarAnimator.ani;
        // The code polls each frame until the Animation reports nothing playing, so the snap only
        // happens after the walk clip ends.
        while (animation.isPlaying)
            yield return null;
        var pos = GameObject.Find(POSITION_DANCE[0]); // move effect
        avatar.transform.position = pos.transform.position;
        avatar.transform.rotation = pos.transform.rotation;
        avatar.avatarAnimator.PlayAfterQueued(AvatarAnimationType.Emotion, FamInit.EMOTION_USER(), 1f, false);
    }

    private IEnumerator ENM_WALKTOCENTER()
    {
        // The opponent here is always the first entry. It uses the Dance animation type, dance
        // slot 1 and the NPC emotion.
        var avatar = fam.enemyAvatars[0];
        avatar.avatarAnimator.CrossFade(AvatarAnimationType.Dance, FamInit.VS_WALK, 1f, WrapMode.Once);
        var animation = avatar.avatarAnimator.ani;
        while (animation.isPlaying)
            yield return null;
        var pos = GameObject.Find(POSITION_DANCE[1]); // move effect
        avatar.transform.position = pos.transform.position;
        avatar.transform.rotation = pos.transform.rotation;
        avatar.avatarAnimator.PlayAfterQueued(AvatarAnimationType.Emotion, FamInit.EMOTION_NPC(), 1f, false);
    }

    public IEnumerator MOVE_TO_DANCE_POS()
    {
        yield return WaitSecond.Get(0.26f);

        // nowEnIdx selects the current opponent, and both avatars enter versus mode on the same
        // underCircle[0].
        var now = fam.uiMgr.nowEnIdx;

        // 서로의 포지션을 셋팅해 준다.
        fam.ownAvatar.ReadyVersusMode(fam.avatarMgr.underCircle[0]);
        fam.ownAvatar.ReadyQualityMode();
        fam.ownAvatar.avatarCanvas.IsForwradDirection = true;
        fam.enemyAvatars[now].ReadyVersusMode(fam.avatarMgr.underCircle[0]);
        fam.enemyAvatars[now].ReadyQualityMode();

        fam.enemyAvatars[now].avatarCanvas.IsForwradDirection = true;
    }

    // DoDance의 Effect영역
    public IEnumerator DO_DANCE(MUSICSTATION_TOUCH_TEMPO_JUDGE pResultJudge, int pCurrentChabo, bool pIsFinish)
    {
        float danceSpeed = 0;
        string danceAniName = string.Empty;

        yield return null;

        danceSpeed = fam.musicStation.musicInfo.danceSpeed;
        // A finish step uses index currentFinishChabo - 1, clamped to 0..100, so a chabo of 0 or 1
        // gives 0 and a chabo of 3 gives 2. Otherwise pCurrentChabo indexes normalDanceAnis
        // directly.
        danceAniName = pIsFinish ? fam.finishDanceAnis[Mathf.Clamp(fam.musicStation.currentFinishChabo - 1, 0, 100)] : fam.normalDanceAnis[pCurrentChabo];
        // For any judge other than MISS, both avatars dance the same clip at the song's dance
        // speed. On a MISS the user plays the miss motion, and the opponent keeps dancing only
        // while the game has not finished.
        if (pResultJudge != MUSICSTATION_TOUCH_TEMPO_JUDGE.MISS)
        {
            fam.ownAvatar.Dance(danceAniName, danceSpeed);
            fam.enemyAvatars[fam.uiMgr.nowEnIdx].Dance(danceAniName, danceSpeed);
        }
        else
        {
            fam.ownAvatar.Miss();
            if (!fam.isFinishGame)
                fam.enemyAvatars[fam.uiMgr.nowEnIdx].Dance(danceAniName, danceSpeed);
        }
    }

    public IEnumerator DO_KICK_NPC(int prevIndex)
    {
        yield return null;

        // 키 데이터를 이용해서 리스트를 가져온다.
        var kickDatas = GameLib.NetTable.GetNpcMentTextParamList(fam.uiMgr.GetMentKey(prevIndex), 1);
        var kickMent = string.Empty;
        var dataCnt = kickDatas.Count;

        // 킥대사가 존재 하면 대사를 셋팅한다.
        if (0 < dataCnt)
        {
            // The integer Random.Range excludes its upper bound, so idx runs from 0 to dataCnt -
            // 1.
            var idx = UnityEngine.Random.Range(0, dataCnt);
            kickMent = kickDatas[idx].des;
            this.kickMent.text = kickMent;
        }

        // Kept hidden until SHOW_KICKMENT has positioned it and turned it on.
        kickMentHolder.SetActive(false);

        // 킥에 대한 유저 반응을 보여준다.
        // 킥에 대한 npc 반응을 보여준다.
        fam.ownAvatar.ExitVersusMode();
        var prevAvatar = fam.enemyAvatars[prevIndex];
        prevAvatar.ExitVersusMode();

        // 킥 당하는 상대의 패턴 결정
        var pattern = UnityEngine.Random.Range(0, FamInit.NPCDEFAT_ANIS.Length);

        // The ready clip is cross-faded, and right after it the looping PingPong ready clip, so
        // the opponent idles while the user attacks.
        prevAvatar.avatarAnimator.CrossFade(
            AvatarAnimationType.Fam, string.Format(FamInit.READY_ANIS, FamInit.NPC), 1f, WrapMode.Once);
        prevAvatar.avatarAnimator.CrossFade(
            AvatarAnimationType.Fam,
            string.Format(FamInit.READY_NPC_LOOPANIS, FamInit.NPC),
            1f, WrapMode.PingPong);

        // 대사가 나오면서 아바타가 반응한다.
        StopKickMent();
        // Started by name so that StopKickMent can stop it with StopCoroutine by the same string.
        StartCoroutine("SHOW_KICKMENT", prevAvatar);

        // User가 때리는 킥
        yield return StartCoroutine(USER_KICKDANCE());

        // This starts only after USER_KICKDANCE returns, that is after the user's ready clip, the
        // move and the per-pattern wait.
        prevAvatar.avatarAnimator.CrossFade(
            AvatarAnimationType.Fam, FamInit.NPCDEFAT_ANIS[pattern], 1f, WrapMode.Once);
        // Returns once the opponent's defeat clip has stopped playing.
        yield return StartCoroutine(NPC_DAMAGE_FX(prevIndex));

        StopKickMent();

        // Then waits for the user's queued attack clip to finish.
        while (fam.ownAvatar.avatarAnimator.ani.isPlaying)
            yield return null;

        // Hides every opponent up to and including prevIndex; for example, a prevIndex of 2 hides
        // entries 0, 1 and 2.
        for (var i = 0; i < fam.enemyAvatars.Count; i++)
            if (i <= prevIndex)
                fam.enemyAvatars[i].Hide();
    }

    /// <summary>
    /// Gives the delay between queuing the user's attack clip and the opponent's defeat reaction.
    /// Keys outside 0..4 give 0.
    /// </summary>
    private float WAIT_BANGTIME(int pKey)
    {
        float time = 0;
        switch (pKey)
        {
            case 0:
                time = 0.5f;
                break;
            case 1:
                time = 2.2f;
                break;
            case 2:
                time = 1.3f;
                break;
            case 3:
                time = 1.8f;
                break;
            case 4:
                time = 1.1f;
                break;
        }

        return time;
    }

    public void SHOW_FINISH_FX(bool pShow)
    {
        // Showing tints the background blue over 0.5 s, and hiding returns it to white over 1 s.
        if (pShow)
            LeanTween.color(fam.uiMgr.stageBackground
                , new Color(0.3f, 0.3f, 0.9f, 1f), 0.5f);
        else
            LeanTween.color(fam.uiMgr.stageBackground
                , Color.white, 1f);

        fxFinishShow.SetActive(pShow);
        // Applies to every AvatarController in the scene, not only those held by fam, with 1 on
        // show and 0 on hide.
        var all = GameObject.FindObjectsOfType<AvatarController>();
        if (pShow)
        {
            foreach (var a in all)
                a.NewShowHandTail(1);
        }
        else
        {
            foreach (var a in all)
                a.NewShowHandTail(0);
        }
    }

    public IEnumerator SHOW_DOUBLE_SCORE()
    {
        fxDouble.SetActive(true);
        // Waits for the Animation on fxDouble to finish before it hides the effect.
        var a = fxDouble.GetComponent<Animation>();
        while (a.isPlaying)
            yield return null;
        fxDouble.SetActive(false);
    }

    private IEnumerator NPC_DAMAGE_FX(int prevIndex)
    {
        var prevAvatar = fam.enemyAvatars[prevIndex];
        // The bang is placed in world coordinates near the beaten avatar's root bone: 0.5 along
        // negative x, at a fixed height of 1.2, and 1.7 along z. SetParent keeps the world
        // position by default, so after it moves back under fxRoot the bang stays put and does not
        // follow the avatar.
        fxBang.transform.SetParent(prevAvatar.transform);

        fxBang.transform.position = new Vector3(
            prevAvatar.avatarAnimator.aniRootBone.position.x - 0.5f
            , 1.2f,
            prevAvatar.avatarAnimator.aniRootBone.position.z + 1.7f);

        fxBang.transform.rotation = Quaternion.Euler(Vector3.zero);
        fxBang.SetActive(true);
        fxBang.transform.SetParent(fxRoot.transform);
        // KO appears half a second after the bang.
        yield return WaitSecond.Get(0.5f);

        // KO 출력
        fxKO.SetActive(true);
        while (prevAvatar.avatarAnimator.ani.isPlaying)
            yield return null;

        // 사라진다.
        fxBang.SetActive(false);
    }

    // Use Coroutine
    public IEnumerator INSERT_NEW_NPC(int pNowIndex)
    {
        // 겉모습 변경 가능한 곳이다.
        fam.enemyAvatars[pNowIndex].Show();
        // Waits one frame after Show before the new avatar is moved.
        yield return WaitSecond.EndOfFrame;

        // 모션을 다시 맞추어 준다.
        var wallPos = GameObject.Find(POSITION_DANCE[0]); // move effect
        // The tweens run on their own while the code goes on, so the avatars are still moving
        // during the next steps.
        LeanTween.move(fam.ownAvatar.transform.gameObject, wallPos.transform.position, 0.25f);
        LeanTween.rotate(fam.ownAvatar.transform.gameObject, wallPos.transform.rotation.eulerAngles, 0.25f);

        // 다음 아바타를 보여준다.
        var nextPos = GameObject.Find(POSITION_DANCE[1]); // move effect
        LeanTween.move(fam.enemyAvatars[pNowIndex].transform.gameObject, nextPos.transform.position, 0.25f);
        LeanTween.rotate(fam.enemyAvatars[pNowIndex].transform.gameObject, nextPos.transform.rotation.eulerAngles,
            0.25f);

        fam.ownAvatar.HideVehicle();
        fam.ownAvatar.ToIdle(false);
        fam.enemyAvatars[pNowIndex].HideVehicle();
        fam.enemyAvatars[pNowIndex].ToIdle(false);
        // This wait of 0.15 s is shorter than the 0.25 s tweens.
        yield return WaitSecond.Get(0.15f);

        fxKO.SetActive(false);

        // Versus Mode전환
        fam.ownAvatar.ReadyVersusMode(fam.avatarMgr.underCircle[0]);
        // Does the same versus setup as MOVE_TO_DANCE_POS, but for the newly inserted opponent.
        fam.ownAvatar.ReadyQualityMode();
        fam.ownAvatar.avatarCanvas.IsForwradDirection = true;
        fam.enemyAvatars[pNowIndex].ReadyVersusMode(fam.avatarMgr.underCircle[0]);
        fam.enemyAvatars[pNowIndex].ReadyQualityMode();
        fam.enemyAvatars[pNowIndex].avatarCanvas.IsForwradDirection = true;
    }

    // Result Locate
    public void RemoveAnis()
    {
        int i;
        // Removes the clips named in the three lists from the user and from every opponent, each
        // only if that Animation holds a clip of that name, and then idles the user. Null avatars
        // or animators are skipped.
        var animator = fam.ownAvatar != null ? fam.ownAvatar.avatarAnimator : null;
        if (animator != null)
        {
            for (i = 0; i < fam.normalDanceAnis.Count; i++)
                if (animator.ani[fam.normalDanceAnis[i]] != null)
                    animator.ani.RemoveClip(fam.normalDanceAnis[i]);

            for (var j = 0; j < fam.finishDanceAnis.Count; j++)
                if (animator.ani[fam.finishDanceAnis[j]] != null)
                    animator.ani.RemoveClip(fam.finishDanceAnis[j]);

            for (var k = 0; k < fam.famOnlyAnis.Count; k++)
                if (animator.ani[fam.famOnlyAnis[k]] != null)
                    animator.ani.RemoveClip(fam.famOnlyAnis[k]);
        }

        for (i = 0; i < fam.enemyAvatars.Count; i++)
        {
            var animator1 = fam.enemyAvatars[i] != null ? fam.enemyAvatars[i].avatarAnimator : null;
            if (animator1 == null)
                continue;

            for (var j = 0; j < fam.normalDanceAnis.Count; j++)
                if (animator1.ani[fam.normalDanceAnis[j]] != null)
                    animator1.ani.RemoveClip(fam.normalDanceAnis[j]);

            for (var k = 0; k < fam.finishDanceAnis.Count; k++)
                if (animator1.ani[fam.finishDanceAnis[k]] != null)
                    animator1.ani.RemoveClip(fam.finishDanceAnis[k]);

            for (var d = 0; d < fam.famOnlyAnis.Count; d++)
                if (animator1.ani[fam.famOnlyAnis[d]] != null)
                    animator1.ani.RemoveClip(fam.famOnlyAnis[d]);
        }

        fam.ownAvatar.Idle(true);
    }

    // when user has been WIN
    // 승리하면 가운데로 온다.
    public void MoveWin()
    {
        // The Win motion starts at once while the avatar tweens to the center.
        var pos = GameObject.Find(RESULT_WIN); // move effect
        LeanTween.move(fam.ownAvatar.transform.gameObject, pos.transform.position, 0.25f);
        LeanTween.rotate(fam.ownAvatar.transform.gameObject, pos.transform.rotation.eulerAngles, 0.25f);

        fam.ownAvatar.Win();
    }

    public IEnumerator SHOW_VSFX()
    {
        fxVS.SetActive(true);
        // Unlike WALK_TO_CENTER, the VS effect here always shows for 2 seconds.
        yield return WaitSecond.Get(2f);
        fxVS.SetActive(false);
    }

    public void MoveFail(int pIndex)
    {
        // The user goes to fail slot 0 and plays Lose. The pIndex opponent goes to fail slot 1 and
        // plays Win.
        var leftPos = GameObject.Find(RESULT_FAIL[0]); // move effect
        LeanTween.move(fam.ownAvatar.transform.gameObject, leftPos.transform.position, 0.25f);
        LeanTween.rotate(
            fam.ownAvatar.transform.gameObject, leftPos.transform.rotation.eulerAngles, 0.25f);

        var rightPos = GameObject.Find(RESULT_FAIL[1]); // move effect
        LeanTween.move(fam.enemyAvatars[pIndex].transform.gameObject, rightPos.transform.position, 0.25f);
        LeanTween.rotate(
            fam.enemyAvatars[pIndex].transform.gameObject, rightPos.transform.rotation.eulerAngles, 0.25f);

        fam.ownAvatar.Lose();
        fam.enemyAvatars[pIndex].Win();
    }

    public void ReleaseEM()
    {
        // DestroyImmediate removes the objects in this frame. The list entries remain and then
        // compare equal to null under Unity's equality.
        for (var index = 0; index < fam.enemyAvatars.Count; index++)
            if (fam.enemyAvatars[index] != null)
                DestroyImmediate(fam.enemyAvatars[index].gameObject);
    }

    /***********************************************************************************************
        private methods
    */
    private void StopKickMent()
    {
        // Stopping by name ends the loop started in DO_KICK_NPC, and the holder is then hidden.
        StopCoroutine("SHOW_KICKMENT");
        kickMentHolder.SetActive(false);
    }

    private IEnumerator SHOW_KICKMENT(AvatarController pAvatar)
    {
        var bound = kickMentHolder.GetComponent<RectTransform>();
        // Each frame it builds a world point from the avatar's root bone, with a height of 1.50
        // for a female avatar and 1.58 otherwise. It projects that point through WorldCam to the
        // screen and then into uiCam's world space. The bubble is the text's preferred width plus
        // 60, at a height of 93. It ends only when stopped or when the avatar becomes null.
        while (true)
        {
            if (pAvatar != null)
            {
                // 대사 아이콘의 초기 셋팅
                var dest = new Vector3(
                    pAvatar.avatarAnimator.aniRootBone.position.x - 0.4f,
                    pAvatar.avatarBase.GetGender().Equals(AVATAR_GENDER.FEMALE) ? 1.50f : 1.58f,
                    pAvatar.avatarAnimator.aniRootBone.position.z + 1.7f);

                bound.sizeDelta = new Vector2(kickMent.preferredWidth + 60f, 93.0f);
                kickMentHolder.SetActive(true);
                kickMentHolder.transform.position = fam.uiMgr.uiCam.ScreenToWorldPoint(
                    fam.uiMgr.WorldCam.WorldToScreenPoint(dest));
            }
            else
            {
                kickMentHolder.SetActive(false);
                yield break;
            }

            yield return WaitSecond.EndOfFrame;
        }
    }

    private IEnumerator USER_KICKDANCE()
    {
        // pattern is nowEnIdx - 1 with a floor of 0, so a nowEnIdx of 3 gives 2, and 0 or 1 give
        // 0. It selects both the attack clip and the wait time.
        var pattern = Mathf.Max(0, fam.uiMgr.nowEnIdx - 1);
        fam.ownAvatar.avatarAnimator.CrossFade(
            AvatarAnimationType.Fam,
            string.Format(FamInit.READY_ANIS, FamInit.USER), 1f, WrapMode.Once);

        // The ready clip has to finish before the user moves to the attack spot.
        while (fam.ownAvatar.avatarAnimator.ani.isPlaying)
            yield return null;

        var ownTailObj = GameObject.Find(POSITION_ATTACK);
        LeanTween.move(fam.ownAvatar.transform.gameObject, ownTailObj.transform.position, 0.25f);
        LeanTween.rotate(fam.ownAvatar.transform.gameObject, ownTailObj.transform.rotation.eulerAngles, 0.25f);

        // Queued, so it plays after whatever clip is currently playing.
        fam.ownAvatar.avatarAnimator.CrossFadeQueued(
            AvatarAnimationType.Fam, FamInit.USERATTACK_ANIS[pattern],
            1f, WrapMode.Once);

        // For example, pattern 1 waits 2.2 s before the caller plays the defeat clip.
        yield return WaitSecond.Get(WAIT_BANGTIME(pattern));
    }
}
