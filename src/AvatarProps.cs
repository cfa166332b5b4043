/*
 * Attaches visual effects to one avatar and keeps them following it: a costume effect, an idol
 * star, a score star, a short PvP entry star, a heart between two partners, two ground circles and
 * trails on the hands or feet. Most effects pair a GameObject field with a bool flag: a Show
 * method creates or reuses the object, sets the flag and starts a coroutine that moves the object
 * every frame, and most Hide methods only clear the flag, so the loop deactivates the object on
 * its next pass. The hand trails are the exception, since they are parented to bones and switched
 * on or off directly. Init must run first, because the Show methods and the position helper read
 * the stored AvatarController. OnEnable restarts the loops that a disable stopped.
 */
using System.Collections;
using GameLib;
using static GameLib.NetData;
using UnityEngine;

public class AvatarProps : MonoBehaviour
{
    public GameObject avatarCircle;
    public bool isCircleEnabled;
    public GameObject avatarOptionCircle;
    public bool isOptionCircleEnabled;
    public GameObject avatarHandtail_r;
    public GameObject avatarHandtail_l;
    public bool isHandtailEnabled;
    /// <summary>
    /// Format for the left trail's resource key, filled with the costume THUMB; for example "abc"
    /// gives "abc-1".
    /// </summary>
    public static readonly string LEFT_TAIL_KEY = "{0}-1";
    public bool isCostumeEffectEnabled;
    public GameObject costumeEffect;
    public GameObject coupleHeartEffect;
    public bool isCoupleHeartEnable;
    public GameObject idoleStarEffect;
    public bool isIdoleStartEffectEnable;
    public GameObject scoreStarEffect;
    public bool isScoreStarEffectEnable;
    public GameObject scoreStarPVPEnter;
    public bool isScoreStarPvpEnable;
    private AvatarController avatarController;
    /// <summary>
    /// Private and never assigned, so every axis stays zero; the costume loop only supplies a yaw
    /// on top of it.
    /// </summary>
    private Vector3 _eulerAngles;
    /// <summary>
    /// Kept so that OnEnable can restart the heart loop with the same partner.
    /// </summary>
    private AvatarController coupleHeartPartner;

    public void Init(AvatarController pAvatarController)
    {
        // Stored before the two Show calls, since both read the controller's avatarBase.
        avatarController = pAvatarController;
        ShowCostumeEffect();
        ShowScoreBattleStar();
    }

    /// <summary>
    /// Takes x and z from the animator's root bone but y from this object, so the effect follows
    /// the avatar across the ground without the bone's height; for example bone (1, 0.9, 2), own y
    /// 0 and offset 2.3 give (1, 2.3, 2).
    /// </summary>
    private Vector3 GetSetPos(float pAddPosY = 0)
    {
        var p = avatarController.avatarAnimator.aniRootBone.position;
        return new Vector3(p.x, transform.position.y + pAddPosY, avatarController.avatarAnimator.aniRootBone.position.z);
    }

    public void ShowCoupleHeart(AvatarController pPartnerController)
    {
        // The flag guard keeps a second call from starting a second loop.
        if (isCoupleHeartEnable)
            return;
        isCoupleHeartEnable = true;
        coupleHeartPartner = pPartnerController;
        StartCoroutine(ShowCoupleHeartRun(pPartnerController));
    }

    public void HideCoupleHeart()
    {
        // Only clears the flag; the running loop hides the heart on its next frame.
        isCoupleHeartEnable = false;
    }

    private IEnumerator ShowCoupleHeartRun(AvatarController pPartnerController)
    {
        coupleHeartEffect.SetActive(true);
        while (true)
        {
            if (!isCoupleHeartEnable)
            {
                coupleHeartEffect.SetActive(false);
                break;
            }
            // Midpoint of the two animators plus a lift scaled by this avatar's height; avatars at
            // (0,0,0) and (2,0,0) with lossyScale.y 2 put the heart at (1,3,0).
            coupleHeartEffect.transform.position =
                (avatarController.avatarAnimator.transform.position +
                 pPartnerController.avatarAnimator.transform.position) / 2 + new Vector3(0,
                    1.5f * avatarController.transform.lossyScale.y, 0);
            yield return WaitSecond.EndOfFrame;
        }
    }

    public void HideAvatarEffect()
    {
        isCostumeEffectEnabled = false;
    }

    public void ShowCostumeEffect()
    {
        if (isCostumeEffectEnabled)
            return;
        var costumeSrc = avatarController.avatarBase.THUMB_COSTUME;
        if (null == costumeSrc.param)
            return;

        // An existing effect is reused while its name still contains the current costume's THUMB;
        // otherwise it is replaced.
        if (costumeEffect == null || costumeEffect.name.IndexOf(costumeSrc.THUMB) < 0)
        {
            if (costumeEffect != null)
                DestroyImmediate(costumeEffect);
            costumeEffect = ResourceManager.Instantiate(ResourceManager.LoadCostumeEffect(costumeSrc.param), GetSetPos(), Quaternion.identity, transform);
            // Parented to this object, so a local scale of one makes the effect's size follow the
            // avatar's scale.
            costumeEffect.transform.localScale = Vector3.one;
        }

        isCostumeEffectEnabled = true;
        StartCoroutine(ShowCostumeEffectRun());
    }

    public void ShowIdoleStar()
    {
        var lDeco = avatarController.avatarBase.deco;
        ChangeIdoleStarEffect(lDeco.nice_r, lDeco.nice_s);
    }

    public void ChangeIdoleStarEffect(int pRank, string pSeasonStr)
    {
        // A season of "off" or a rank of zero or less turns the star off without destroying it; a
        // null or empty season with a positive rank still loads.
        if ((!string.IsNullOrEmpty(pSeasonStr) && pSeasonStr.Equals("off")) || pRank <= 0)
        {
            isIdoleStartEffectEnable = false;
            return;
        }
        // The old star is destroyed before loading, so if loading returns null the avatar is left
        // with no star and the flag cleared.
        if (idoleStarEffect != null)
            DestroyImmediate(idoleStarEffect);
        var idolStarEffectObj = ResourceManager.LoadIdoleStarEffect(pRank, pSeasonStr);

        if (idolStarEffectObj == null)
        {
            isIdoleStartEffectEnable = false;
            return;
        }
        idoleStarEffect = ResourceManager.Instantiate(idolStarEffectObj, GetSetPos(), Quaternion.identity, transform);
        idoleStarEffect.transform.localScale = Vector3.one;
        isIdoleStartEffectEnable = true;
        StartCoroutine(ShowIdoleStarEffectRun());
    }

    public void HideIdoleStarEffect()
    {
        isIdoleStartEffectEnable = false;
    }

    private IEnumerator ShowIdoleStarEffectRun()
    {
        // The first activation matches the flag, then each frame the star is snapped back over the
        // avatar until the flag is cleared.
        idoleStarEffect.SetActive(isIdoleStartEffectEnable);
        while (true)
        {
            if (!isIdoleStartEffectEnable)
            {
                if (idoleStarEffect != null)
                    idoleStarEffect.SetActive(isIdoleStartEffectEnable);
                break;
            }
            idoleStarEffect.transform.position = GetSetPos();
            yield return WaitSecond.EndOfFrame;
        }
    }


    public void ShowScoreBattleStar()
    {
        var isTopScore = avatarController.avatarBase.deco.IsTopScoreStar();
        if (!isTopScore)
        {
            isScoreStarEffectEnable = false;
            return;
        }
        if (scoreStarEffect != null) DestroyImmediate(scoreStarEffect);
        // Unlike the other effects, this one starts with the avatar's local rotation instead of
        // the identity.
        scoreStarEffect = ResourceManager.Instantiate(ResourceManager.LoadScoreStartEffect(), GetSetPos(), avatarController.transform.localRotation, transform);
        scoreStarEffect.transform.localScale = Vector3.one;
        isScoreStarEffectEnable = true;
        StartCoroutine(ShowScoreStarEffectRun());
    }

    public void ChangeScoreStarEffect(string pMode, int pRank)
    {
        // Only rank 1 in mode "h" shows the star; ("h", 1) creates it, while ("h", 2) or any other
        // mode only clears the flag.
        if (pRank != 1 || !pMode.Equals("h"))
        {
            isScoreStarEffectEnable = false;
            return;
        }
        if (scoreStarEffect != null) DestroyImmediate(scoreStarEffect);
        scoreStarEffect = ResourceManager.Instantiate(ResourceManager.LoadScoreStartEffect(), GetSetPos(), avatarController.transform.localRotation, transform);
        scoreStarEffect.transform.localScale = Vector3.one;
        isScoreStarEffectEnable = true;
        StartCoroutine(ShowScoreStarEffectRun());
    }

    public void HideScoreStarEffect()
    {
        isScoreStarEffectEnable = false;
    }

    /// <summary>
    /// Same follow loop as the idol star, using the score star object and its flag.
    /// </summary>
    private IEnumerator ShowScoreStarEffectRun()
    {
        scoreStarEffect.SetActive(isScoreStarEffectEnable);
        while (true)
        {
            if (!isScoreStarEffectEnable)
            {
                if (scoreStarEffect != null)
                    scoreStarEffect.SetActive(isScoreStarEffectEnable);
                break;
            }
            scoreStarEffect.transform.position = GetSetPos();
            yield return WaitSecond.EndOfFrame;
        }
    }

    public void ShowScoreBattleStarPvpEnter()
    {
        var isTopScore = avatarController.avatarBase.deco.IsTopScoreStar();
        if (!isTopScore)
        {
            isScoreStarPvpEnable = false;
            return;
        }
        if (scoreStarPVPEnter != null) DestroyImmediate(scoreStarPVPEnter);
        // No Hide method exists for this effect; it removes itself when its loop times out.
        scoreStarPVPEnter = ResourceManager.Instantiate(ResourceManager.LoadScoreStarPvpEnterEffect(), GetSetPos(), Quaternion.identity, transform);
        scoreStarPVPEnter.transform.localScale = Vector3.one;
        isScoreStarPvpEnable = true;
        StartCoroutine(ShowScoreStarPvpEnterEffectRun());
    }
    
    private IEnumerator ShowScoreStarPvpEnterEffectRun()
    {
        scoreStarPVPEnter.SetActive(isScoreStarPvpEnable);
        float showSec = 3;
        float count = 0;
        while (true)
        {
            // Ends after a little over three seconds of frame time, about 180 frames at a steady
            // 60 fps; on exit the object is destroyed and the field nulled, so a later call must
            // create it again.
            if (!isScoreStarPvpEnable || count > showSec)
            {
                if (scoreStarPVPEnter != null)
                {
                    isScoreStarPvpEnable = false;
                    scoreStarPVPEnter.SetActive(isScoreStarPvpEnable);
                    DestroyImmediate(scoreStarPVPEnter);
                    scoreStarPVPEnter = null;
                }

                break;
            }
            // Held 2.3 units above this object's height instead of at ground level.
            scoreStarPVPEnter.transform.position = GetSetPos(2.3f);
            // The count is local, so a loop restarted by OnEnable starts the three seconds again.
            count += Time.deltaTime;
            yield return WaitSecond.EndOfFrame;
        }
    }

    public IEnumerator ShowCostumeEffectRun()
    {
        costumeEffect.SetActive(isCostumeEffectEnabled);
        while (true)
        {
            if (!isCostumeEffectEnabled)
            {
                if (costumeEffect != null)
                    costumeEffect.SetActive(isCostumeEffectEnabled);
                break;
            }

            // Without a controller or animator the effect is left where it is, but the loop keeps
            // running until the flag is cleared.
            var isCon = avatarController != null && avatarController.avatarAnimator != null;
            if (isCon)
            {
                var getLocalEulerAngles = Quaternion.identity;
                // The effect's yaw follows the stage camera's current Y rotation when that camera
                // exists and no compSynScene is set; otherwise the yaw is zero.
                if (StageCameraController.Instance && UISceneController.Instance.compSynScene == null)
                    getLocalEulerAngles.eulerAngles = _eulerAngles.SetY(StageCameraController.Instance.CurrentRotateY);
                else
                    getLocalEulerAngles.eulerAngles = _eulerAngles.SetY(0);

                // Position and rotation are set in one call, so the effect faces the camera's yaw
                // while standing under the avatar.
                costumeEffect.transform.SetPositionAndRotation(GetSetPos(), getLocalEulerAngles);
            }
            yield return WaitSecond.EndOfFrame;
        }
    }

    /// <summary>
    /// Unity stops a component's coroutines when its object is disabled, so each follow loop ends
    /// without clearing its flag. This restarts the loops whose effects still exist. The costume
    /// loop restarts whenever its object exists, while the other loops also need their flag to be
    /// set.
    /// </summary>
    private void OnEnable()
    {
        // Clears any loops left running so each restart below runs only once.
        StopAllCoroutines();

        if (costumeEffect != null)
        {
            StartCoroutine(ShowCostumeEffectRun());
        }

        if (idoleStarEffect != null && isIdoleStartEffectEnable)
        {
            StartCoroutine(ShowIdoleStarEffectRun());
        }

        if (scoreStarEffect != null && isScoreStarEffectEnable)
        {
            StartCoroutine(ShowScoreStarEffectRun());
        }

        if (scoreStarPVPEnter != null && isScoreStarPvpEnable)
        {
            StartCoroutine(ShowScoreStarPvpEnterEffectRun());
        }

        if (coupleHeartEffect != null && isCoupleHeartEnable && coupleHeartPartner != null)
        {
            StartCoroutine(ShowCoupleHeartRun(coupleHeartPartner));
        }

        if (avatarCircle != null && isCircleEnabled)
        {
            StartCoroutine(ShowCircleRun());
        }

        if (avatarOptionCircle != null && isOptionCircleEnabled)
        {
            StartCoroutine(ShowOptionCircleRun());
        }
    }

    //원형
    public void ShowCircle()
    {
        // Reuses the avatarCircle already assigned, and unlike the overload below it skips the
        // quality check.
        if (isCircleEnabled)
            return;
        isCircleEnabled = true;
        StartCoroutine(ShowCircleRun());
    }

    public void ShowCircle(GameObject pCircleObject)
    {
        if (isCircleEnabled)
            return;

        // When the quality check passes for this avatar, the circle is neither created nor shown.
        if (DynamicEnvironment.isQualityTypeCheck(avatarController.isMyAvatar))
            return;

        isCircleEnabled = true;
        if (avatarCircle != null)
            DestroyImmediate(avatarCircle);
        // The copy is made without a parent and then attached, keeping its world position until
        // the loop moves it.
        avatarCircle = Instantiate(pCircleObject);
        avatarCircle.transform.SetParent(transform);
        StartCoroutine(ShowCircleRun());
    }

    private IEnumerator ShowCircleRun()
    {
        avatarCircle.SetActive(isCircleEnabled);
        while (true)
        {
            if (!isCircleEnabled)
            {
                avatarCircle.SetActive(isCircleEnabled);
                break;
            }
            // Lifted 0.1 units per unit of avatar height above this object; a lossyScale.y of 2
            // gives 0.2.
            avatarCircle.transform.position = new Vector3(avatarController.avatarAnimator.aniRootBone.position.x,
                transform.position.y + 0.1f * avatarController.transform.lossyScale.y,
                avatarController.avatarAnimator.aniRootBone.position.z);
            yield return WaitSecond.EndOfFrame;
        }
    }

    public void HideCircle()
    {
        // Uses the same check as ShowCircle(GameObject), so a circle that check refused is never
        // cleared by it.
        if (DynamicEnvironment.isQualityTypeCheck(avatarController.isMyAvatar))
            return;

        isCircleEnabled = false;
    }

    //원형2
    public void ShowOptionCircle(GameObject pOptionCircleObject)
    {
        if (isOptionCircleEnabled)
            return;
        isOptionCircleEnabled = true;
        if (avatarOptionCircle != null)
            DestroyImmediate(avatarOptionCircle);
        avatarOptionCircle = Instantiate(pOptionCircleObject);
        avatarOptionCircle.transform.SetParent(transform);
        StartCoroutine(ShowOptionCircleRun());
    }

    private IEnumerator ShowOptionCircleRun()
    {
        avatarOptionCircle.SetActive(isOptionCircleEnabled);
        while (true)
        {
            if (!isOptionCircleEnabled)
            {
                avatarOptionCircle.SetActive(isOptionCircleEnabled);
                break;
            }
            avatarOptionCircle.transform.position = new Vector3(avatarController.avatarAnimator.aniRootBone.position.x,
                transform.position.y + 0.1f * avatarController.transform.lossyScale.y,
                avatarController.avatarAnimator.aniRootBone.position.z);
            yield return WaitSecond.EndOfFrame;
        }
    }

    public void HideOptionCircle()
    {
        // Only clears the flag; the loop hides the circle on its next frame.
        isOptionCircleEnabled = false;
    }


    public void ShowHandtail(int pPos)
    {
        // When the quality check passes for this avatar, no trails are shown.
        if (DynamicEnvironment.isQualityTypeCheck(avatarController.isMyAvatar))
            return;
        if (isHandtailEnabled)
            return;
        var handtailSrc = avatarController.avatarBase.THUMB_COSTUME;
        if (null == handtailSrc.param)
            return;
        // The flag is set before the trails exist, so a failure further on still blocks later
        // calls until HideHandtail runs.
        isHandtailEnabled = true;

        // Trails made for a different costume are destroyed so they are rebuilt for the current
        // THUMB.
        if (avatarHandtail_r != null && avatarHandtail_r.name.IndexOf(handtailSrc.THUMB) < 0)
        {
            DestroyImmediate(avatarHandtail_r);
            DestroyImmediate(avatarHandtail_l);
            avatarHandtail_r = avatarHandtail_l = null;
        }

        if (avatarHandtail_r == null)
            CreateHandTail(handtailSrc);
        var aBone = avatarController.avatarAnimator.aniRootBone.GetComponentsInChildren<Transform>();
        // pPos 0 picks the hand bones; any other value picks the toe-end bones.
        var str_r = pPos != 0 ? "Bip01 R Toe0Nub" : "Bip01 R Hand";
        var str_l = pPos != 0 ? "Bip01 L Toe0Nub" : "Bip01 L Hand";

        // The search includes the root bone itself; if a name occurs twice, the last match in the
        // list holds the trail, and with no match a trail keeps its current parent.
        for (var idx = 0; idx < aBone.Length; ++idx)
        {
            var item = aBone[idx];
            if (item.name.Equals(str_r))
            {
                avatarHandtail_r.transform.SetParentStateDefalut(item);
                continue;
            }

            if (!item.name.Equals(str_l)) continue;
            avatarHandtail_l.transform.SetParentStateDefalut(item);
        }

        avatarHandtail_r.SetActive(true);
        avatarHandtail_l.SetActive(true);
    }

    private void CreateHandTail(CostumeEffect handtailSrc)
    {
        // The right trail always comes from the base prefab; the left one uses the key variant
        // when it exists and otherwise a second copy of the same prefab.
        var pre = ResourceManager.LoadHandtail(handtailSrc.param, null);

        avatarHandtail_r = ResourceManager.Instantiate(pre, null);

        var key = string.Format(LEFT_TAIL_KEY, handtailSrc.THUMB);
        var existleft_tail = ResourceManager.ExistHandTail(handtailSrc.param, key);
        var item = existleft_tail ? ResourceManager.LoadHandtail(handtailSrc.param, key) : pre;

        avatarHandtail_l = ResourceManager.Instantiate(item, null);
        // Both start inactive, so ShowHandtail attaches them to bones before they appear.
        avatarHandtail_r.SetActive(false);
        avatarHandtail_l.SetActive(false);
        SetTrailWidth(avatarHandtail_r);
        SetTrailWidth(avatarHandtail_l);
    }

    private void SetTrailWidth(GameObject pAvatarHandTail)
    {
        var tr = pAvatarHandTail.GetComponent<TrailRenderer>();
        // Widths are multiplied by the avatar's x scale once, at creation; a start width of 0.2 at
        // scale 1.5 becomes 0.3.
        tr.startWidth = tr.startWidth * avatarController.transform.lossyScale.x;
        tr.endWidth = tr.endWidth * avatarController.transform.lossyScale.x;
    }

    public void HideHandtail()
    {
        if (avatarController == null)
            return;
        if (DynamicEnvironment.isQualityTypeCheck(avatarController.isMyAvatar))
            return;
        if (avatarHandtail_r == null)
            return;
        // Clears the flag and deactivates both trails in one step; they are kept, so the next
        // ShowHandtail reuses them while the costume THUMB still matches.
        avatarHandtail_r.SetActive(isHandtailEnabled = false);
        avatarHandtail_l.SetActive(isHandtailEnabled);
    }

}
