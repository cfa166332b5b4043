/*
 * Shows a pair's shared score together with a timed synchro-perfect effect and a lovely effect.
 * Set assigns the avatars and hides the display, and SetScore shows it with a new number and
 * restarts the effect coroutine. Update places it either midway between both avatars, or in
 * each-show mode above the first avatar's root bone.
 */
using UnityEngine;
using System.Collections;
using GameLib;

public class PVPStage_Prop_CoupleScore : MonoBehaviour
{
    /// <summary>
    /// Set writes slots 0 and 1, so the array needs at least two entries.
    /// </summary>
    public AvatarController[] parentAvatarControllers;
    public GameObject effectSynchroPerfect;
    public GameObject effectLovely;
    public UnityEngine.UI.Text txtScore;

    public bool eachShow = false;
    /// <summary>
    /// This is the height above the first avatar's animator in each-show mode: 2.0 for a female
    /// first avatar, 2.15 otherwise.
    /// </summary>
    float ratio = 2.0f;

    /// <summary>
    /// Unlike the three-argument overload, this one always turns each-show off and keeps the
    /// previous ratio.
    /// </summary>
    public void Set(AvatarController pAvatarController1, AvatarController pAvatarController2)
    {
        transform.rotation = Quaternion.Euler(0, 180, 0);

        parentAvatarControllers[0] = pAvatarController1;
        parentAvatarControllers[1] = pAvatarController2;

        txtScore.text = 0.ToString();
        eachShow = false;
        this.gameObject.SetActive(false);
    }

    public void Set(AvatarController pAvatar1, AvatarController pAvatar2, bool pEachShow)
    {
        eachShow = pEachShow;

        // With a null first avatar, only the mode changes and the earlier avatars and ratio
        // remain.
        if (pAvatar1 != null)
        {
            transform.rotation = Quaternion.Euler(0, 180, 0);

            parentAvatarControllers[0] = pAvatar1;
            parentAvatarControllers[1] = pAvatar2;

            txtScore.text = 0.ToString();
            this.gameObject.SetActive(false);
            ratio = (parentAvatarControllers[0].avatarBase.GetGender().Equals(AVATAR_GENDER.FEMALE)) ? 2.0f : 2.15f;
        }
    }

    public void ChangeShowMode(bool pEachShow)
    {
        eachShow = pEachShow;
    }

    public void Hide()
    {
        StopAllCoroutines();
        this.gameObject.SetActive(false);
    }

    public void SetScore(int pScore, bool pMyGroup)
    {
        gameObject.SetActive(true);
        // Stopping the running coroutine first restarts the 1.6-second timer, so a quick second
        // score keeps the effect up for the full time.
        StopAllCoroutines();

        txtScore.text = pScore.ToString();

        StartCoroutine(ShowSychroPerfectEffect(pMyGroup));
    }

    public void ShowLovely()
    {
        effectLovely.SetActive(true);
    }

    IEnumerator ShowSychroPerfectEffect(bool pMyGroup)
    {
        if (!DynamicEnvironment.isQualityTypeCheck(pMyGroup))
        {
            effectSynchroPerfect.gameObject.SetActive(true);
            yield return WaitSecond.Get(1.6f);
            effectSynchroPerfect.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        if (eachShow)
        {
            if (parentAvatarControllers[0] != null && parentAvatarControllers[0].avatarAnimator != null && parentAvatarControllers[0].avatarAnimator.aniRootBone != null)
            {
                Vector3 pPos = new Vector3(parentAvatarControllers[0].avatarAnimator.aniRootBone.position.x,
                                            parentAvatarControllers[0].avatarAnimator.transform.position.y + ratio,
                                            parentAvatarControllers[0].avatarAnimator.aniRootBone.position.z);
                transform.position = pPos;
            }
        }
        else
        {
            // The midpoint of both animators is raised one unit; avatars at x 0 and x 2 put it at
            // x 1.
            if (parentAvatarControllers[0] != null && parentAvatarControllers[1] != null)
                transform.position = (parentAvatarControllers[0].avatarAnimator.transform.position + parentAvatarControllers[1].avatarAnimator.transform.position) / 2 + new Vector3(0, 1f, 0);
        }
    }
}
