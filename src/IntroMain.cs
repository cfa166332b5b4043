using GameLib;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class IntroMain : UIBehaviour
{
    #region SerializeField
    [SerializeField]
    public CanvasScaler canvasScaler;

    [SerializeField]
    public UIBaseState[] stateGroup;
    [SerializeField]
    public GameObject cam3d;
    [SerializeField]
    public GameObject default3DObj;

    [SerializeField]
    public RectTransform character;
    [SerializeField]
    public RectTransform defaultObj;

    [SerializeField]
    public Text txtVersion;

    [SerializeField]
    public Text txtCopyRight;

    [SerializeField]
    public AudioSource audioSource;

    #endregion

    /// <summary>
    /// Set only inside the device-check callback in AndroidRootCheck; Initialize polls it each
    /// frame, so if that callback never runs, startup stops before the font manager is initialized.
    /// </summary>
    private bool finishRootCheck = false;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetActive3dCam(bool isActive)
    {
        cam3d.SetActive(isActive);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected override void Start()
    {
        StartCoroutine(Initialize());
    }

    /// <summary>
    /// Passing true shows defaultObj and default3DObj and hides character; passing false does the
    /// reverse.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetActivateDefault(bool pActivate)
    {
        defaultObj.gameObject.SetActive(pActivate);
        default3DObj.SetActive(pActivate);
        character.gameObject.SetActive(!pActivate);
    }

    #region Init
    [MethodImpl(MethodImplOptions.NoInlining)]
    private IEnumerator Initialize()
    {
        // Three states: -1 means no answer yet, 1 means allowed and 0 means denied. The callback
        // may run on a later frame, which is why the loop below polls once per frame.
        int stateAllow = -1;
        SingletonWithMono<NPluginController>.Instance.DoCheckPermission((bool pAllow) =>
        {
            stateAllow = pAllow ? 1 : 0;
        });

        while (stateAllow < 0)
            yield return WaitSecond.EndOfFrame;

        if (stateAllow == 0)
            Application.Quit();

        MusicStation_Defender.Init();
        SetActivateDefault(true);
        SetActivateDefault(true);
        yield return WaitSecond.EndOfFrame;

        // Loaded before AndroidRootCheck, whose alert reads its message through
        // NetTable.GetSystemTxt.
        GameLib.NetTable.LoadSystemTable();

        // Polled until the singleton exists; its Init is called only after the device check
        // finishes.
        while (!SingletonWithMono<FontManager>.IsCreate)
            yield return WaitSecond.EndOfFrame;

        AndroidRootCheck();

        while (!finishRootCheck)
            yield return WaitSecond.EndOfFrame;

        SingletonWithMono<FontManager>.Instance.Init();

        txtCopyRight.gameObject.SetActive(true);
        yield return WaitSecond.EndOfFrame; // ui이 잠시 뜨는것 방지

        // For example, a BUILD_VERSION of 105 is shown as "ver.105".
        int current_version = GameLib.BuildConfiguration.BUILD_VERSION;
        txtVersion.gameObject.SetActive(true);
        txtVersion.text = string.Format(("ver.{0}"), current_version);

        SingletonWithMono<NPluginController>.Instance.InitKeyboard();
        yield return WaitSecond.EndOfFrame;

        SingletonWithMono<NPluginController>.Instance.InitGCM();
        // Trim removes surrounding whitespace from the plugin's hash string before it is stored.
        GameLib.BuildConfiguration.APK_HASH = SingletonWithMono<NPluginController>.Instance.RequestHash().Trim();

        yield return StartCoroutine(AccountConfiguration.RequestInit());

        // A stored token is reused. Only when it is null or empty does the plugin register a new
        // one, polled each frame until IsTokenComplete.
        if (string.IsNullOrEmpty(AccountConfiguration.Instance.GCM_TOKEN))
        {
            SingletonWithMono<NPluginController>.Instance.RegisterToken();

            while (!SingletonWithMono<NPluginController>.Instance.IsTokenComplete)
                yield return WaitSecond.EndOfFrame;
            AccountConfiguration.Instance.GCM_TOKEN = SingletonWithMono<NPluginController>.Instance.Token;
        }

        SingletonWithMono<NPluginController>.Instance.Init_NIAP();

        // Falls back to full volume 1.0 when GameConfiguration has not been initialized.
        this.audioSource.volume = GameLib.GameConfiguration.IsInit() ? GameLib.GameConfiguration.Instance.GetBgmVolume(true) : 1.0f;

        this.audioSource.Play();
        this.audioSource.loop = true;

        // The Intro scene's pages are registered here, before ChangePage is asked for APP_CHECK.
        UISceneController.Instance.AddSceneToPages(UISceneController.Scene.Intro, stateGroup);
        UISceneController.Instance.ChangePage(UISceneController.Page.APP_CHECK, false, true, false);

        SingletonWithMono<SoundManager>.Instance.Initialize();
    }
    #endregion

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void AndroidRootCheck()
    {
        SingletonWithMono<NPluginController>.Instance.NDeviceChecker.Init(true, true, true);
        // A positive result shows a confirm alert with the ERROR_ROOTING_DEVICE text, and either
        // button quits the application. A negative result only releases the wait in Initialize.
        SingletonWithMono<NPluginController>.Instance.NDeviceChecker.IsRootingDevice((bool pOn) =>
        {
            if (pOn)
            {
                UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800f, 400f), 
                    GameLib.NetTable.GetSystemTxt("ERROR_ROOTING_DEVICE"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty),
                    (AlertBox.UserSelect pInputResult) =>
                    {
                        Application.Quit();
                        finishRootCheck = true;
                    });
            }
            else
            {
                finishRootCheck = true;
            }
        });

    }
}
