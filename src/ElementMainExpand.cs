/*
 * Drives the main screen's expandable button row. Init stores the default page and binds the
 * leaderboard, achievement, help and option buttons; the first two are visible only for Google
 * accounts. The callback from either game center screen signs the account out, and on success
 * OnLogoutProccess clears sound, bundles, the SDK session, network tables and configuration before
 * loading the Intro scene. The help, option and error paths all reset defaultPage.IsChanging to
 * false.
 */
using GameLib;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ElementMainExpand : UIBehaviour
{
    public Button btnLeaderBoard;
    public Button btnAchievement;

    public Button btnOption;
    public Button btnHelp;

    public RectTransform expandRt;

    /// <summary>
    /// Set by Init; the help and option handlers and ShowErrorCode dereference it, so Init must run
    /// before those buttons are clicked.
    /// </summary>
    private MainUIDefault defaultPage;
    protected override void OnDisable()
    {
        base.StopCoroutine("OnLogoutProccess");
    }
    public void Init(MainUIDefault pDefaultPage)
    {
        defaultPage = pDefaultPage;

        btnLeaderBoard.gameObject.SetActive(GameLib.AccountConfiguration.Instance.AccountType == GameLib.BuildConfiguration.AccountType.Google);
        // Removing old listeners first means repeated Init calls leave one handler per button
        // instead of stacking duplicates.
        btnLeaderBoard.onClick.RemoveAllListeners();
        btnLeaderBoard.onClick.AddListener(delegate
        {
            // The plugin is handed a callback that leads to CloseGoogleGamecenterUI, which starts
            // the sign-out.
            NPluginController.Instance.GameCenterShowSelctLeaderBoardUI(delegate { CloseGoogleGamecenterUI(); });
        });

        btnAchievement.gameObject.SetActive(GameLib.AccountConfiguration.Instance.AccountType == GameLib.BuildConfiguration.AccountType.Google);
        btnAchievement.onClick.RemoveAllListeners();
        btnAchievement.onClick.AddListener(delegate
        {
            NPluginController.Instance.GameCenterAchievementUI(delegate { CloseGoogleGamecenterUI(); });
        });

        btnHelp.onClick.RemoveAllListeners();
        btnHelp.onClick.AddListener(OnOpenHelp);

        btnOption.onClick.RemoveAllListeners();
        btnOption.onClick.AddListener(OnOpenOption);
    }

    void CloseGoogleGamecenterUI()
    {
        // The loader stays up for the network call and is hidden first thing in the callback,
        // whatever the result.
        UISceneController.Instance.TCPLoader(true);
        GameLib.NetManager.AccountSingout(delegate (GameLib.NetManager.ErrorCode pErrCode)
        {
            UISceneController.Instance.TCPLoader(false);

            if (pErrCode == GameLib.NetManager.ErrorCode.NONE)
            {
                StartCoroutine(OnLogoutProccess());
            }
            else
            {
                // The error code's name is the lookup key for the system text; unlike
                // ShowErrorCode, this path leaves IsChanging unchanged.
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), GameLib.NetTable.GetSystemTxt(pErrCode.ToString()), 32));
            }
        });
    }

    IEnumerator OnLogoutProccess()
    {
        // Any value below zero means the SDK result callback has not reported yet.
        int unSingResult = -1;

        UISceneController.Instance.chatRefer.HideChatWindow();

        SingletonWithMono<SoundManager>.Instance.ClearAllSound();
        SingletonWithMono<BundleManager>.Instance.ClearALL();

        // Guest accounts skip the SDK logout and go straight to clearing state.
        if (GameLib.AccountConfiguration.Instance.AccountType != GameLib.BuildConfiguration.AccountType.Guest)
        {
            yield return StartCoroutine(
                SingletonWithMono<NPluginController>.Instance.SDK_DoLogout(
                    GameLib.AccountConfiguration.Instance.AccountType,
                    (result) => unSingResult = (int)result)
                    );


            // Polls once per frame in case SDK_DoLogout finishes before its result callback has
            // written a value of zero or above.
            while (unSingResult < 0) { yield return WaitSecond.EndOfFrame; }
        }

        // These clears run only after any SDK logout completes.
        GameLib.NetTable.Clear();
        GameLib.NetManager.Clear();
        GameLib.GameConfiguration.Instance.Clear();
        GameLib.AccountConfiguration.Instance.Clear();

        if (NetUDPController.Instance != null)
        {
            if (NetUDPController.Instance.chatHandler != null)
            {
                NetUDPController.Instance.chatHandler.allowKeepMsgChk = false;
            }
        }

        // The loader shown here is hidden only in the scene-change callback below.
        UISceneController.Instance.CompueteLoader(true, true);

        // Yields one frame after showing the loader and before clearing the record list.
        yield return WaitSecond.EndOfFrame;
        MainUISenarioSelect.ClearRecordList();

        // Waits for ClearData to finish before clearing DynamicEnvironment and changing scene.
        yield return StartCoroutine(UISceneController.Instance.ClearData());

        DynamicEnvironment.Clear();

        UISceneController.Instance.MoveDirectScene(
            UISceneController.Scene.Intro,
            () =>
            {
                UISceneController.Instance.CompueteLoader(false, true);
                // Runs once the Intro scene is reached.
                UISceneController.Instance.isRestartAble = false;
            });
    }

    void OnShowMovie()
    {
        SingletonWithMono<SoundManager>.Instance.PauseBgm(true);
        // Background music is paused before the movie plays and resumed by the plugin's completion
        // delegate.
        SingletonWithMono<NPluginController>.Instance.ShowWebMovie(DynamicEnvironment.VideoPath, new Vector4(0, 52f, 0, 0),
             delegate
             {
                 SingletonWithMono<SoundManager>.Instance.PauseBgm(false);
             });
    }

    void OnOpenOption()
    {
        UISceneController.Instance.TCPLoader(true);
        // Fetches the server config; on success the settings are pushed into GameConfiguration
        // before PopOption opens.
        GameLib.NetManager.ConfigRefresh(delegate (GameLib.NetManager.ErrorCode errCode, GameLib.NetData.GameConfig configData)
        {
            UISceneController.Instance.TCPLoader(false);
            // Cleared on both outcomes; the error path clears it again in ShowErrorCode.
            defaultPage.IsChanging = false;

            if (errCode == GameLib.NetManager.ErrorCode.NONE)
            {
                GameLib.GameConfiguration.Instance.UpdateSetting
                (
                    configData.whisp,
                    configData.note,
                    configData.invite,
                    configData.notice,
                    configData.night,
                    configData.energy,
                    configData.profile
                );

                SingletonWithMono<PopupManager>.Instance.OpenPopup<PopOption>();
            }
            else
            {
                ShowErrorCode(errCode);
            }
        });
    }

    void OnOpenHelp()
    {
        // Opens the guide popup, then switches it to the story guide type.
        PopMainGuide guide = SingletonWithMono<PopupManager>.Instance.OpenPopup<PopMainGuide>();
        guide.ChangeGuideType(TheGuide.GUIDETYPE.STORY);
        defaultPage.IsChanging = false;
    }


    /// <summary>
    /// Shows the error text in a confirm box and releases the page's IsChanging flag.
    /// </summary>
    void ShowErrorCode(GameLib.NetManager.ErrorCode errCode)
    {
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(700, 400), GameLib.NetTable.GetSystemTxt(errCode.ToString()), 32));
        defaultPage.IsChanging = false;
    }
}
