/*
 * Shows the current user's avatar beside a row of reward preview images, with an optional dropdown
 * for choosing a season or tournament rank. Each InitData overload sets the page mode and the list
 * of choices, then calls InitAllData. InitAllData clears the dropdown, shows it only when that
 * list is non-empty, runs the overload's setup callback, and rebuilds the avatar. In IDOLSTAR mode
 * the preview buttons apply a star effect for a slot and the current season; in TOURNAMENT mode
 * they equip a costume or costume set from the selected rank's rewards. The nowBtnIdx field is
 * shared by the handlers so that repeat clicks on the same slot are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameLib;
using UnityEngine;
using UnityEngine.UI;
using UIHelper = GameLib.UIHelper;

public class PopNiceReward : UIBasePopup
{
    public Transform avatarParents;

    public Button btnClose;

    public Button[] btnPreviews;

    public Image[] imgPreviews;

    public GameObject objEffectTitleBar;

    public Dropdown sortSeasonChoice;

    public Text txtDesc;

    private UIHelper.CheckPage checkPage;

    private AvatarController avatarController;

    /// <summary>
    /// Slot of the last applied preview; -1 means none, so the next click on any slot is applied.
    /// </summary>
    private int nowBtnIdx = -1;

    /// <summary>
    /// Written by UpdatePreviewsImages in IDOLSTAR mode and read by OnPreview for the star effect.
    /// </summary>
    private string nowSeasonStr;

    private Main mainScript;

    private Action onCloseCallback;

    /// <summary>
    /// Whether this list has entries decides whether the dropdown is shown.
    /// </summary>
    private List<string> seasonList;

    protected override void OnDisable()
    {
        StopCoroutine("OnWaitAndShow");
    }

    public override void OnEnter()
    {
        mainScript = BaseMain<Main>.Instance;
        SetInteraction();
        sortSeasonChoice.Hide();

        mainScript.SetActiveCam3dFromPopEnter(
            GameLib.UIHelper.Cam3dDepth.OVERLAYPOP
            , 0.0f, 0.0f, -21.075f,
            0.0f, 0.0f, 0.0f);
    }

    public void InitData(UIHelper.CheckPage pPage, List<string> pSeasonList, string pSeasonStr)
    {
        checkPage = pPage;
        seasonList = pSeasonList;

        for (int i = 0; i < btnPreviews.Length; i++)
        {
            // The slot number is copied on each pass so every lambda keeps its own slot and not
            // the shared loop variable.
            int idx = i;
            btnPreviews[i].onClick.RemoveAllListeners();
            btnPreviews[i].onClick.AddListener(() => OnPreview(idx));
        }

        // This callback runs after InitAllData has set the dropdown's visibility, so activeSelf
        // here reflects whether seasonList has entries.
        InitAllData(() =>
            {
                if (sortSeasonChoice.gameObject.activeSelf)
                {
                    var seasons = new List<string>();
                    for (var i = 0; i < seasonList.Count; i++)
                        seasons.Add(string.Format(NetTable.GetUITxt("wonderful__reward_season"), seasonList[i]));

                    sortSeasonChoice.AddOptions(seasons);
                    sortSeasonChoice.onValueChanged.RemoveAllListeners();
                    sortSeasonChoice.onValueChanged.AddListener((pValue) =>
                        {
                            // Changing the season resets the slot and clears the effect, so the
                            // same slot can be previewed again for the new season.
                            nowBtnIdx = -1;
                            avatarController.UnSetPreivewIdoleStarEffect();
                            UpdatePreviewsImages(new List<string>(new string[] {seasonList[pValue]}));
                        });
                    sortSeasonChoice.value = 0;
                    // The first season's images are loaded here directly, without relying on the
                    // value listener.
                    UpdatePreviewsImages(new List<string>(new string[] {seasonList[sortSeasonChoice.value]}));
                }
                else
                    UpdatePreviewsImages(new List<string>(new string[] {pSeasonStr}));

                SetDescText("wonderful_guide1");
            });
    }

    public void InitData(UIHelper.CheckPage pPage, List<string>[] pRewardList)
    {
        checkPage = pPage;
        // The choices are the RankTournament enum names in order, and the dropdown index selects
        // from pRewardList. pRewardList therefore needs one entry per enum name.
        seasonList = new List<string>(Enum.GetNames(typeof (UIHelper.RankTournament)));
        InitAllData(() =>
            {
                if (sortSeasonChoice.gameObject.activeSelf)
                {
                    var seasons = new List<string>();
                    for (var i = 0; i < seasonList.Count; i++)
                        seasons.Add(NetTable.GetUITxt(seasonList[i]));

                    sortSeasonChoice.AddOptions(seasons);
                    sortSeasonChoice.onValueChanged.RemoveAllListeners();
                    sortSeasonChoice.onValueChanged.AddListener((pValue) =>
                        {
                            nowBtnIdx = -1;
                            UpdatePreviewsImages(pRewardList[pValue]);

                            // On a rank change the avatar returns to its base look. The buttons
                            // are rebound so each slot equips the new rank's reward for that slot.
                            avatarController.SyncToAvatarBase();
                            avatarController.HideVehicle();
                            for (var i = 0; i < btnPreviews.Length; i++)
                            {
                                var idx = i;
                                btnPreviews[idx].onClick.RemoveAllListeners();
                                btnPreviews[idx].onClick
                                    .AddListener(() => OnEquip(
                                        idx
                                        , idx < pRewardList[pValue].Count ? pRewardList[pValue][idx] : string.Empty
                                        , "n"));
                            }
                        });
                    sortSeasonChoice.value = 0;
                    UpdatePreviewsImages(pRewardList[sortSeasonChoice.value]);

                    for (var i = 0; i < btnPreviews.Length; i++)
                    {
                        btnPreviews[i].onClick.RemoveAllListeners();
                        var idx = i;
                        // These first listeners read the dropdown value when clicked, while the
                        // rebound ones keep the pValue they were built with.
                        btnPreviews[idx].onClick.AddListener(()
                            => OnEquip(
                                idx
                                , idx < pRewardList[sortSeasonChoice.value].Count
                                    ? pRewardList[sortSeasonChoice.value][idx]
                                    : string.Empty));
                    }
                }
                else
                {
                    for (var i = 0; i < btnPreviews.Length; i++)
                        btnPreviews[i].onClick.RemoveAllListeners();

                    // Without a dropdown the buttons do nothing, and the null list clears every
                    // TOURNAMENT preview.
                    UpdatePreviewsImages(null);
                }

                SetDescText("tourank_notice1");
            });
    }

    public void InitAllData(Action pAction)
    {
        // Clearing the options first stops repeated InitData calls from adding the labels twice.
        sortSeasonChoice.ClearOptions();
        nowBtnIdx = -1;

        sortSeasonChoice.gameObject.SetActive(seasonList != null && seasonList.Count > 0);
        sortSeasonChoice.Hide();

        pAction();

        // The title bar effect is shown only when the dropdown is hidden.
        objEffectTitleBar.SetActive(!sortSeasonChoice.gameObject.activeSelf);

        // The avatar is rebuilt after the callback; the button handlers use avatarController only
        // when clicked, so they reach this new avatar.
        InitAvatar();
    }

    public override void OnLeave()
    {
        // The camera is restored and the effect cleared before base.OnLeave, and the close
        // callback runs last.
        mainScript.SetActiveCam3dFromPopLeave(true, 0f, 0f, -8.43f, 0f, 0f, 0.0f);

        avatarController.UnSetPreivewIdoleStarEffect();

        base.OnLeave();

        if (onCloseCallback != null)
            onCloseCallback();
    }

    public void SetCloseListener(Action pCloseCallback)
    {
        onCloseCallback = pCloseCallback;
    }

    private void SetInteraction()
    {
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(() => { SingletonWithMono<PopupManager>.Instance.ClosePopup(); });
    }

    /// <summary>
    /// Which images are set depends on checkPage; for any other page value the sprites stay
    /// unchanged.
    /// </summary>
    private void UpdatePreviewsImages(List<string> pStrRewardList)
    {
        for (var i = 0; i < imgPreviews.Length; i++)
            switch (checkPage)
            {
                case UIHelper.CheckPage.IDOLSTAR:
                    // Every IDOLSTAR slot uses element 0, so the list must be non-null and
                    // non-empty. For example, slot index 1 with season "S3" loads
                    // "wonderful/nice_body2_S3".
                    nowSeasonStr = pStrRewardList[0];
                    imgPreviews[i].sprite = pStrRewardList[0] != null
                        ? ResourceManager.LoadSpriteICO(
                            string.Format("wonderful/nice_body{0}_{1}", (i + 1).ToString(), pStrRewardList[0]))
                        : null;
                    break;
                case UIHelper.CheckPage.TOURNAMENT:
                    // Slot i shows reward i, or no sprite if that entry is missing. For example,
                    // with 3 rewards and 5 images, slots 3 and 4 are blank.
                    imgPreviews[i].sprite = pStrRewardList != null && i < pStrRewardList.Count && pStrRewardList[i] != null
                        ? RewardHelper.GetRewardItemSprite(pStrRewardList[i])
                        : null;
                    break;
            }
    }

    private void SetDescText(string pPrefixDesc)
    {        
        txtDesc.text = NetTable.GetUITxt(pPrefixDesc);
    }

    private void InitAvatar()
    {
        // The previous avatar is destroyed at once, so only one stays under avatarParents across
        // repeated initialisations.
        if (avatarController != null)
        {
            DestroyImmediate(avatarController.gameObject);
            avatarController = null;
        }

        avatarController = AvatarFactory.CreateAvatar(new AvatarBase(NetManager.user), true);
        avatarController.transform.parent = avatarParents;
        avatarController.transform.localPosition = Vector3.zero;
        avatarController.transform.localScale = 222 * Vector3.one;
        avatarController.transform.localRotation =Quaternion.AngleAxis(180, new Vector3(0, 1, 0));
        // The avatar starts hidden and is revealed by OnWaitAndShow after a short delay.
        avatarController.Hide();
        avatarController.HideVehicle();
        StartCoroutine(OnWaitAndShow());
    }

    protected virtual IEnumerator OnWaitAndShow()
    {
        // If the avatar is gone before the coroutine starts, nothing is shown.
        if (avatarController == null)
            yield break;

        yield return WaitSecond.Get(0.3f);
    
        avatarController.Show();
        avatarController.JumpDownAndMyMotion(false);
    }

    private void OnPreview(int pIdx)
    {
        // Clicking the active slot again does nothing; the reset to -1 on a season change allows a
        // new preview.
        if (nowBtnIdx == pIdx)
            return;

        nowBtnIdx = pIdx;

        // Slots are passed 1-based, matching the numbering in the preview sprite names.
        avatarController.SetPreviewIdoleStartEffect(pIdx + 1, nowSeasonStr);
    }

    private void OnEquip(int pIdx, string pCostumeId, string pMotionId = "n")
    {
        // The same guard as in OnPreview: the slot that is already equipped is skipped.
        if (nowBtnIdx == pIdx)
            return;

        if (string.IsNullOrEmpty(pCostumeId))
            return;

        var obtainType = UIHelper.IdToEnumObtain(pCostumeId, true, true);

        // A set id is expanded into its parts for the user's gender, and each part is equipped
        // through a recursive call with that part's motion.
        if (obtainType == UIHelper.ObtainType.set)
        {
            int costumeSetId;
            // A set id that is not numeric is ignored.
            if (!int.TryParse(pCostumeId, out costumeSetId))
                return;

            var dtAvatarCostumeParamByPartsSetData = NetTable.GetAvatarCostumeParamListSetIDAndGender(
                costumeSetId, NetManager.user.GetGender());
            for (var i = 0; i < dtAvatarCostumeParamByPartsSetData.Count; i++)
            {
                if (dtAvatarCostumeParamByPartsSetData[i] == null)
                    continue;

                // This is reset before each part so that the repeat-click guard does not stop the
                // later parts of the same set.
                nowBtnIdx = -1;
                OnEquip(pIdx, dtAvatarCostumeParamByPartsSetData[i].ID
                    , dtAvatarCostumeParamByPartsSetData[i].set_motion_id);
            }
        }
        else
        {
            // A single part records its slot, so after a whole set is applied nowBtnIdx ends at
            // pIdx.
            nowBtnIdx = pIdx;
            UIHelper.PartsCostume parts;
            UIHelper.GetCostumeID(pCostumeId, out parts);

            avatarController.ChangeParts(true, parts, pCostumeId, null, true, true, pMotionId);
        }
    }
}
