/*
 * Drives the intro screen where the player picks a game server. OnEnter loads NetTable; on success
 * it starts a device check for listed hack tools and begins connecting to the world server, and on
 * failure it shows an error alert and forces a bundle cache clean. ShowWold takes a world server
 * result and either auto-selects the only server or fills the selection UI. That UI has a top slot
 * for the recent or recommended server, a list of every server, and a list of servers whose exists
 * flag is 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using GameLib;

public class IntroGameServer : UIBaseState {
  /// <summary>
  /// Channels are written as 0–255 byte values divided by 255f, because Color expects 0..1; for
  /// example 166/255f is about 0.65.
  /// </summary>
  public static Color[] COLORS = new Color[] {
    new Color(255/255f, 255/255f, 255/255f),
    new Color(166/255f, 240/255f, 65/255f),
    new Color(  0/255f, 191/255f, 243/255f),
    new Color(237/255f,  28/255f,  36/255f),
    new Color(255/255f,   0/255f,   0/255f),
    new Color(247/255f, 148/255f,  29/255f)
  };

  /// <summary>
  /// Set by the device checker callback; AndroidHackCheck polls it every frame until it becomes
  /// true.
  /// </summary>
  private bool finishHackCheck;

  public IntroLogin loginCtrl;

  public GameObject rootUI;
  public GameObject rootOwnUI;

  public Text txtTop;
  public Button btnTop;
  public Image topStatusICO;
  public Text topServer;

  public GameObject childsServer;
  public GameObject childOwnServer;

  public Sprite[] patternStatus;

  public ExtendScrollServerGroup serverGroup;
  public ExtendScrollServerGroup ownGroup;
  public int baseAccessCnt;

  public override void OnEnter() {
    baseAccessCnt = 0;
    gameObject.SetActive(true);

    if (NetTable.Init()) {
      // The coroutine runs up to its first yield, and then the world server connection starts
      // without waiting for the check to finish.
      StartCoroutine("AndroidHackCheck");
      Connecter.Instance.ConnectWorldServer();
    } else {
      OnErrorAssetReportList(NetTable.GetSystemTxt("ERROR_CONNECTING_EXTERNALDEVICES"));
      SingletonWithMono<BundleManager>.Instance.EnforceCachingCleanHash();
    }
  }

  public override void OnLeave() {
    this.gameObject.SetActive(false);
  }

  /// <summary>
  /// Rebuilds the checker's package list from NetTable.hackToolList, then asks whether any listed
  /// app is running. If hackToolList is null, no check is requested.
  /// </summary>
  private IEnumerator AndroidHackCheck() {
    // Cleared first so that re-entering this state does not add the same packages again.
    SingletonWithMono<NPluginController>.Instance.NDeviceChecker.hackTools.Clear();
    if (NetTable.hackToolList != null) {
      for (int i = 0; i < NetTable.hackToolList.Count; i++) {
        SingletonWithMono<NPluginController>.Instance.NDeviceChecker.hackTools.Add(NetTable.hackToolList[i].package_name);
      }
      SingletonWithMono<NPluginController>.Instance.NDeviceChecker.CheckRunningApp((pOn) => {
        if (pOn) {
          // Whichever button the player presses on this alert, the callback quits the application.
          UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2(800f, 400f), NetTable.GetSystemTxt("ERROR_ILLEGAL_PROGRAM"), mCancelTxtSize: 32, mCancelBtnResName: "message_btn_confirm", mOkBtnResName: "message_btn_cancel"), (AlertBox.UserSelect pInputResult) => {
            Application.Quit();
            finishHackCheck = true;
          });
        } else {
          finishHackCheck = true;
        }
      });
    }
    while (!finishHackCheck) {
      yield return WaitSecond.EndOfFrame;
    }
  }

  /// <summary>
  /// A list with exactly one server is selected automatically. Any other count, including zero,
  /// goes to the selection UI.
  /// </summary>
  private void ShowWold(Connecter.WorldServerResult pResult) {
    baseAccessCnt = 0;

    if (pResult.server_list.Count == 1) {
      ShowAutoNextFlow(pResult);
    } else {
      ShowUserSelectServer(pResult);
    }
  }

  private void ShowAutoNextFlow(Connecter.WorldServerResult pResult) {
    loginCtrl.btnServer.gameObject.SetActive(false);
    loginCtrl.txtCurrentServer.gameObject.SetActive(false);

    Connecter.WorldServerResult.WorldInformation info = pResult.server_list[0];
    // Passes false here, whereas the top button passes true for a manual choice.
    Connecter.Instance.OnCallbackSelectServer(info, false);
  }

  private void ShowUserSelectServer(Connecter.WorldServerResult pResult) {
    loginCtrl.btnServer.gameObject.SetActive(true);
    loginCtrl.txtCurrentServer.gameObject.SetActive(true);

    // Stays -1 unless a server id equals RecentServer; the first match wins.
    int prev = -1;
    for (int i = 0; i < pResult.server_list.Count; i++) {
      if (pResult.server_list[i].id.Equals(AccountConfiguration.Instance.RecentServer)) {
        prev = i;
        break;
      }
    }

    #region left top
    Connecter.WorldServerResult.WorldInformation topServerResult = null;

    // With no match for RecentServer, prev stays -1 and the first server is shown as the
    // recommended one; an empty server_list leaves the top server unset.
    int prev_value = prev <= -1 ? 0 : prev;

    string topText = prev <= -1 ? "server_login_recommend" : "server_login_lately";
    txtTop.text = NetTable.GetUITxt(topText);
    if (pResult.server_list.Count > 0) {
      topServerResult = pResult.server_list[prev_value];

      // A non-empty closed string forces the last sprite. Otherwise SERVER_PHASE maps ccu and max
      // to a sprite index. For example, with four sprites a closed server uses index 3.
      int topType = string.IsNullOrEmpty(topServerResult.closed) ? BuildConfiguration.SERVER_PHASE(topServerResult.ccu, topServerResult.max) : patternStatus.Length - 1;

      topStatusICO.sprite = patternStatus[topType];
      topServer.text = topServerResult.name;
    }

    rootUI.gameObject.SetActive(true);
    rootOwnUI.gameObject.SetActive(true);

    childsServer.SetActive(true);
    childOwnServer.SetActive(true);
    // Clearing listeners first stops them from piling up when the screen is shown again. The
    // lambda captures topServerResult, which stays null for an empty list, so a click then does
    // nothing.
    btnTop.onClick.RemoveAllListeners();
    btnTop.onClick.AddListener(() => {
      if (topServerResult == null) {
        return;
      }
      Connecter.Instance.OnCallbackSelectServer(topServerResult, true);
    });
    #endregion

    serverGroup.SetListenner(Connecter.Instance.OnCallbackSelectServer);
    serverGroup.SetCondition(pResult.server_list);

    ownGroup.SetListenner(Connecter.Instance.OnCallbackSelectServer);
    List<Connecter.WorldServerResult.WorldInformation> ownInfo = new List<Connecter.WorldServerResult.WorldInformation>();
    // Only servers with exists == 1 go into the own-server list; both lists share the same select
    // callback.
    for (int i = 0; i < pResult.server_list.Count; i++) {
      if (pResult.server_list[i].exists == 1) {
        ownInfo.Add(pResult.server_list[i]);
      }
    }

    ownGroup.SetCondition(ownInfo);
  }

  private void OnErrorAssetReportList(string error) {
    UISceneController uiCtrl = UISceneController.Instance;

    AlertBox.AlertParam param = new AlertBox.AlertParam(
      AlertBox.AlertType.CONFIRM,
      new Vector2(700f, 260f),
      mContent: error,
      mCancelTxtSize: 32,
      mCancelBtnResName: "message_btn_confirm",
      mOkBtnResName: "message_btn_cancel",
      mOkClickedMethodName: ""
    );
    uiCtrl.AlertBox(param, (pInputResult) => {
      // Only a CANCEL result quits. That button is drawn with the confirm resource.
      if (pInputResult == AlertBox.UserSelect.CANCEL) {
        Application.Quit();
      }
    });
  }
}
