/*
 * Shows a tournament matchmaking popup that puts the local user's avatar in the first slot and
 * spins a search graphic each frame while waiting. Init fills the slots, sets the status text and
 * starts the loading coroutine. A match is reported through OnMatchingSuccess, which sets
 * bMatchSuccess. The coroutine sees that flag on its next frame, shows the found message, waits
 * three seconds and closes the popup. The request started there loads the other user's avatar into
 * the next free slot. OnLeave destroys the avatars, stops the coroutine and passes the match
 * result to the completion callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using GameLib;
using static GameLib.NetData;

public class PopTournamentMatching : UIBasePopup
{
    #region Call Back Delegate
    public delegate void OnCompleteCallback(bool pIsMatchSuccess);
    #endregion //Call Back Delegate

    /// <summary>
    /// Set through SetCompleteCallback and invoked once per OnLeave with whether a match had been
    /// reported.
    /// </summary>
    private OnCompleteCallback onCompleteCallback;

    /// <summary>
    /// Entry i is parented under avatarParents[i], so the count is also the next free slot index.
    /// </summary>
    private List<AvatarController> avatarList = new List<AvatarController>();

    public Text txtFound;
    public Button btnClose;

    public GameObject[] avatarParents = null;
    public GameObject objAvatarDummy;

    public GameObject objSearch;
    public GameObject objSpin;
    public RectTransform rectSearch = null;
    public RectTransform rectSpinParent = null;

    public AvatarBackground[] avatarBackgrounds = null;

    private Coroutine coroutinLodingAnim = null;

    /// <summary>
    /// Shared between OnMatchingSuccess, the loading coroutine and OnLeave, and reset to false on
    /// leave so a reopened popup starts as unmatched.
    /// </summary>
    private bool bMatchSuccess = false;

    private static readonly Vector3 AVATAR_SCALE = new Vector3(200.0f, 200.0f, 200.0f);
    private static readonly Vector3 AVATAR_POSITION = new Vector3(0.0f, -226.5f, 100.0f);
    private static readonly Quaternion AVATAR_ROTATION = Quaternion.Euler(new Vector3(0.0f, 1.0f, 0.0f));
    private static readonly float MATCHING_WAIT_TIME = 3.0f;

    #region Set Callback
    public void SetCompleteCallback(OnCompleteCallback pCallback)
    {
        this.onCompleteCallback = pCallback;
    }
    #endregion //Set Callback

    #region Popup
    public override void OnEnter()
    {
        SetInteraction();
    }

    public override void OnLeave()
    {
        // Each avatar is destroyed before the list is cleared, so the list never keeps references
        // to destroyed objects.
        for (int i = 0; i < this.avatarList.Count; ++i)
        {
            RemoveAvatar(i);
        }
        this.avatarList.Clear();

        // Stops the loading loop so it cannot call ClosePopup on whatever popup is current after
        // this one leaves, and gives back the back key it holds during the match message.
        if (this.coroutinLodingAnim != null)
        {
            StopCoroutine(this.coroutinLodingAnim);
        }
        if (this.bMatchSuccess)
        {
            UISceneController.Instance.IsAllowMoveBack = true;
        }

        if (this.onCompleteCallback != null)
        {
            this.onCompleteCallback(this.bMatchSuccess);
        }

        this.bMatchSuccess = false;

        base.OnLeave();
    }
    #endregion //Popup

    #region Set Interaction
    private void SetInteraction()
    {
        // Removing listeners first keeps repeated OnEnter calls from stacking duplicate close
        // handlers.
        this.btnClose.onClick.RemoveAllListeners();
        this.btnClose.onClick.AddListener(() =>
        {
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
        });
    }
    #endregion //Set Interaction

    #region Init & Matching
    public void Init(TournamentHelper.TeamType pTeamType)
    {
        // Resets every background slot before avatars are added, so nothing from an earlier use of
        // the popup shows.
        for (int i = 0; i < this.avatarBackgrounds.Length; ++i)
        {
            this.avatarBackgrounds[i].SetData(string.Empty, true, true);
        }

        switch (pTeamType)
        {
            case TournamentHelper.TeamType.t:
                this.txtFound.text = NetTable.GetUITxt("gm_tournament_teammatching_02_00");
                break;

            case TournamentHelper.TeamType.c:
                this.txtFound.text = NetTable.GetUITxt("gm_tournament_teammatching_04_00");
                break;

            case TournamentHelper.TeamType.f:
                this.txtFound.text = NetTable.GetUITxt("gm_tournament_teammatching_03_00");
                break;

            default:
                this.txtFound.text = string.Empty;
                break;
        }

        // The local user always takes slot 0 because the list is empty at this point after OnLeave
        // cleared it.
        AddAvatar(NetManager.user);

        this.coroutinLodingAnim = StartCoroutine(ShowLoadingAnim());
    }

    public void OnMatchingSuccess(long pUserSeq)
    {
        // The flag is set before the avatar request returns, so the close countdown can start even
        // if the lookup fails.
        bMatchSuccess = true;

        List<long> userSeq = new List<long>();
        userSeq.Add(pUserSeq);
        NetManager.FriendsInqueryInformation(userSeq, (pErrorCode, pResultAvatar) =>
        {
            // The check for an open popup drops a late reply that arrives after this popup has
            // closed, so no avatar is added to a hidden or reused popup.
            if (pErrorCode == NetManager.ErrorCode.NONE && pResultAvatar.Count > 0
                && SingletonWithMono<PopupManager>.Instance.IsCurrentOpend<PopTournamentMatching>())
            {
                this.objAvatarDummy.SetActive(false);

                AddAvatar(pResultAvatar[0]);
            }
        });
    }
    #endregion //Init & Matching

    #region Avatar
    private void AddAvatar(User pUser)
    {
        // Extra users beyond the number of parent slots are ignored rather than indexing past
        // avatarParents.
        if (this.avatarList.Count >= this.avatarParents.Length)
        {
            return;
        }

        this.avatarList.Add(AvatarFactory.CreateAvatar(new AvatarBase(pUser), true));
        int index = this.avatarList.Count - 1;

        this.avatarList[index].transform.SetParent(this.avatarParents[index].transform);
        this.avatarList[index].transform.localScale = PopTournamentMatching.AVATAR_SCALE;
        this.avatarList[index].transform.localPosition = PopTournamentMatching.AVATAR_POSITION;
        this.avatarList[index].transform.localRotation = PopTournamentMatching.AVATAR_ROTATION;
        UIHelper.ChangeLayer(this.avatarList[index].transform, this.avatarParents[index].gameObject.layer);
        this.avatarList[index].ReadyFashionMode();
        this.avatarList[index].JumpDownAndMyMotion(true, null);
        this.avatarList[index].UnsetIdoleStarEffect();
        this.avatarList[index].UnsetScoreStarEffect();
    }

    private void RemoveAvatar(int pAvatarIdx)
    {
        // An index past the list end is ignored.
        if (this.avatarList.Count <= pAvatarIdx)
        {
            return;
        }

        this.avatarList[pAvatarIdx].ExitFashionMode();

        DestroyImmediate(this.avatarList[pAvatarIdx].gameObject);
    }
    #endregion //Avatar

    #region Animation
    private IEnumerator ShowLoadingAnim()
    {
        float speed = -360.0f;
        float accel = 3.5f;
        float secondAccel = 0.1f;

        this.rectSpinParent.anchoredPosition = Vector2.zero;

        float posMove = 0.0f;

        float setRotAngle = 0.0f;

        do
        {
            // The back key is blocked during the three-second message. OnLeave restores it if the
            // popup leaves before this wait ends.
            if (this.bMatchSuccess == true)
            {
                UISceneController.Instance.IsAllowMoveBack = false;

                txtFound.text = NetTable.GetUITxt("gm_tournament_teammatching_05_00");

                yield return WaitSecond.Get(PopTournamentMatching.MATCHING_WAIT_TIME);

                SingletonWithMono<PopupManager>.Instance.ClosePopup();

                UISceneController.Instance.IsAllowMoveBack = true;
                break;
            }
            else
            {
                // The spin step below runs once per frame and only while no match has been
                // reported, because the success branch breaks before reaching it.
                yield return WaitSecond.EndOfFrame;
            }

            // Apply Spin Image
            {
                // posMove falls 3.5 per frame. After 103 frames it reaches -360.5, which is at or
                // below -360, so it wraps to 0 on the next frame.
                if (posMove <= speed)
                {
                    posMove = 0;
                }
                posMove -= accel;

                // For the first 25 frames of each turn posMove stays at or above -90, and the tilt
                // falls by 0.1 each frame to about -2.5. Afterwards it climbs back by 0.1 per
                // frame but stops once it passes 0, which gives a small back-and-forth wobble.
                if (posMove >= speed / 4.0f)
                {
                    setRotAngle -= secondAccel;
                }
                else
                {
                    if (setRotAngle <= 0)
                    {
                        setRotAngle += secondAccel;
                    }
                }

                this.rectSearch.localEulerAngles = this.rectSearch.localEulerAngles.SetZ(setRotAngle);
                this.rectSpinParent.localEulerAngles = this.rectSpinParent.localEulerAngles.SetZ(posMove);
                // The search graphic is placed at the spinner's world position each frame so it
                // follows the rotating parent.
                this.objSearch.transform.position = this.objSpin.transform.position;
            }
        } while (true);
    }
    #endregion //Animation
}
