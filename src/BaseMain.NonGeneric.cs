using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using GameLib;

/// <summary>
/// Base main.
/// </summary>
public class BaseMain : MonoBehaviour
{
	//=======================================
	// Public Fields（检视面板能看到的字段）
	//=======================================
	/// <summary>Page列表</summary>
	public UIBaseState[] stateGroup;

	/// <summary>上方资讯</summary>
	public GameObject LTProfile;
	/// <summary> 上方返回 </summary>
	public GameObject LTBack;
	/// <summary>上方Label</summary>
	public Text topLeftLabel;

	//=======================================
	// Protected Fields（我们程序能看到的字段）
	//=======================================
	/// <summary>玩家資訊控制</summary>
	[SerializeField]
	protected MainUIElementProfile panelUser = null;
	/// <summary>物品道具</summary>
	[SerializeField]
	protected MainUIElemntPropertly panelAsset = null;

	/// <summary> 场景UI </summary>
	[SerializeField]
	protected GameObject canvasBaseShow = null;

	/// <summary>3D相机</summary>
	public Camera cam3D;

	/// <summary>指示目前寫在哪一個UI</summary>
	protected UISceneController.Scene sceneType;

	protected NET_UDP_CONTROLLER_TRANSITION netType;

	protected UISceneController.Page defaultPage;

	//=======================================
	// Mono Build-In Methods（内建函数）
	//=======================================

	protected virtual void Start()
	{
		//進入遊戲才會初始化資訊
		if (!AccountConfiguration.IsInit())
			return;

		// Pages must be registered before CheckState runs, because the ChangePage call there looks
		// up defaultPage among the pages added for sceneType.
		UISceneController.Instance.AddSceneToPages(this.sceneType, this.stateGroup);

		//Transition控制
		StartCoroutine(UISceneController.Instance.RunUDPNet(this.netType));

		// The sound manager is initialized before IsMainInit is checked, and before CheckState
		// starts, as CheckState reaches PlayBgmByRandom at once when no page change is in progress.
		SingletonWithMono<SoundManager>.Instance.Initialize();

		// The music list is switched only when a BGM component exists and the main music has not
		// been set up yet, so coming back to this scene does not reset it.
		if (SingletonWithMono<SoundManager>.Instance.bgmComponent != null &&
			!SingletonWithMono<SoundManager>.Instance.IsMainInit())
		{
			SingletonWithMono<SoundManager>.Instance.ChangeMusicList(true);
		}

		StartCoroutine(this.CheckState());

		SingletonWithMono<PopupManager>.Instance.InitSceneOpen();
	}

	//=======================================
	// Protected/Private Methods（我们或MonoDevelop会自动呼叫的方法）
	//=======================================

	/// <summary>
	/// Check app state.
	/// </summary>
	protected virtual IEnumerator CheckState()
	{
		// The listener is set before waiting out any page change, so a change that ends during the
		// wait still reaches OnListennerChangePage and updates the top bar, items, chat,
		// background and camera.
		UISceneController.Instance.SetCallbackChangeListener = this.OnListennerChangePage;

		while (UISceneController.Instance.IsChanging)
			yield return WaitSecond.EndOfFrame;

		//判別有沒有東西 或是我給的物件是完整性的 補上
		if (UISceneController.Instance.current == null)
		{
			// The default page is opened only when no page is current yet; a page already shown by
			// an earlier scene is kept.
			UISceneController.Instance.ChangePage(this.defaultPage, false, true, false);
		}
		// Music starts only after any change in progress has finished and the default page has
		// been requested, so it is not started in the middle of a page change.
		SingletonWithMono<SoundManager>.Instance.PlayBgmByRandom();
		this.CheckStateEnd();
	}

	/// <summary>
	/// Checks the state end event.
	/// </summary>
	protected virtual void CheckStateEnd() {}

	/// <summary>
	/// 主頁面換頁
	/// </summary>
	/// <param name="onLoadPage">On load page.</param>
	protected void OnListennerChangePage(UISceneController.Page onLoadPage)
	{
		//先清空圖片
		SimpleSingletonWithMono<NetImagePool>.Instance.Clear(false);

		// The scene canvas is turned back on at every page change, in case something hid it
		// earlier.
		this.SetActiveBaseShowCanvas(true);
		//改變上方道具顯示
		this.panelAsset.UpdateViewObj(this.GetViewType(onLoadPage));

		// 頁面開起後執行
		this.OnListennerChangePageEvent(onLoadPage);

		//聊天室相關 完成通知
		UISceneController.Instance.chatRefer.OnChangePage(onLoadPage);

		//换页设定相机
		this.SetActiveCam3d(onLoadPage);

		//换页设定背景
		this.SetBaseBackgroundCtrl(onLoadPage);

		return;
	}

	/// <summary>
	/// Ons the listenner change page event.
	/// </summary>
	/// <param name="onLoadPage">Ons load page.</param>
	protected virtual void OnListennerChangePageEvent(UISceneController.Page onLoadPage)
	{
		// By default every page shows the back button with a title and hides the profile;
		// subclasses that show the profile on some pages override this method.
		this.LTBack.SetActive(true);
		this.LTProfile.SetActive(false);
		//上方名稱為共用Key等號後為Key
		this.topLeftLabel.text = NetTable.GetUITxt(this.ChangeBackKey(onLoadPage));
		// Old listeners are removed first, so the back button fires BackEvent once however many
		// times pages change.
		this.SetBackBtnListenner();
	}

	/// <summary>
	/// Gets the view type.
	/// </summary>
	/// <returns>The view type.</returns>
	/// <param name="onLoadPage">On load page.</param>
	protected virtual MainUIElemntPropertly.ViewType GetViewType(UISceneController.Page onLoadPage)
	{
		return MainUIElemntPropertly.ViewType.Common;
	}

	/// <summary>
	/// Changes the back key.
	/// </summary>
	/// <returns>The back key.</returns>
	/// <param name="onLoadPage">On load page.</param>
	protected virtual string ChangeBackKey(UISceneController.Page onLoadPage)
	{
		// The enum name is used as the text key, so page Shop would look up "Shop"; renaming an
		// enum value changes which text is shown.
		return onLoadPage.ToString();
	}

	/// <summary>
	/// Sets the back button listenner.
	/// </summary>
	protected void SetBackBtnListenner()
	{
		Button backBtn = this.LTBack.GetComponent<Button>();
		backBtn.onClick.RemoveAllListeners();
		backBtn.onClick.AddListener(this.BackEvent);
	}

	/// <summary>
	/// Backs the event.
	/// </summary>
	protected virtual void BackEvent()
	{
		//自動判斷回去那一頁
		UISceneController.Instance.BackToMain();
	}

	/// <summary>
	/// Sets the active base show canvas.
	/// </summary>
	/// <param name="isActive">If set to <c>true</c> is active.</param>
	protected void SetActiveBaseShowCanvas(bool isActive)
	{
		if (this.canvasBaseShow != null)
		{
			this.canvasBaseShow.SetActive(isActive);
		}
	}

	/// <summary>
	/// Sets the base background ctrl.
	/// </summary>
	protected virtual void SetBaseBackgroundCtrl(UISceneController.Page onLoadPage)
	{
		if (this.panelAsset != null)
		{
			this.panelAsset.SetBG(onLoadPage);
		}
	}

	/// <summary>
	/// Sets the active cam3d.
	/// </summary>
	protected virtual void SetActiveCam3d(UISceneController.Page onLoadPage)
	{
		// By default the 3D camera is hidden on every page; subclasses turn it on where needed.
		this.cam3D.gameObject.SetActive(false);
	}

	/// <summary>
	/// Sets the active cam3d from pop enter.
	/// </summary>
	/// <param name="depth">Depth.</param>
	/// <param name="pCamPosx">P cam position x.</param>
	/// <param name="pCamPosy">P cam position y.</param>
	/// <param name="pCamPosZ">P cam position z.</param>
	/// <param name="pCamRX">P cam rx.</param>
	/// <param name="pCamRY">P cam ry.</param>
	/// <param name="pCamRZ">P cam rz.</param>
	public void SetActiveCam3dFromPopEnter(UIHelper.Cam3dDepth depth, float pCamPosx = 0f, float pCamPosy = 0f, float pCamPosZ = -21.075f, float pCamRX = 0f, float pCamRY = 0f, float pCamRZ = 0f)
	{
		this.cam3D.transform.localPosition = new Vector3(pCamPosx, pCamPosy, pCamPosZ);
		this.cam3D.transform.localRotation = Quaternion.Euler(pCamRX, pCamRY, pCamRZ);
		// The enum value is cast straight to the camera depth, so the Cam3dDepth values set the
		// draw order against the other cameras.
		this.cam3D.depth = (float)depth;
		this.cam3D.gameObject.SetActive(true);
	}

	/// <summary>
	/// Sets the active cam3d from pop leave.
	/// </summary>
	/// <param name="active">If set to <c>true</c> active.</param>
	/// <param name="pCamPosX">P cam position x.</param>
	/// <param name="pCamPosY">P cam position y.</param>
	/// <param name="pCamPosZ">P cam position z.</param>
	/// <param name="pCamRX">P cam rx.</param>
	/// <param name="pCamRY">P cam ry.</param>
	/// <param name="pCamRZ">P cam rz.</param>
	public void SetActiveCam3dFromPopLeave(bool active, float pCamPosX = 0f, float pCamPosY = 0f, float pCamPosZ = -8.43f, float pCamRX = 0f, float pCamRY = 0f, float pCamRZ = 0f)
	{
		this.cam3D.transform.localPosition = new Vector3(pCamPosX, pCamPosY, pCamPosZ);
		this.cam3D.transform.localRotation = Quaternion.Euler(pCamRX, pCamRY, pCamRZ);
		// On leaving a popup the depth always goes back to 1, whatever depth was used on entering.
		this.cam3D.depth = 1f;
		this.cam3D.gameObject.SetActive(active);
	}
}
