/*
 * Drives the intro bundle download page as an abstract UI state. OnEnter shows the page and sends
 * BundleManager progress to SetProgressTotal. SetBundleDownload hides the 3D view, resets the
 * progress bar, plays an optional movie when bundles need updating, registers the texture and
 * table callbacks, and starts the server update. EndSendMessage closes any open web view, restores
 * the intro visuals and switches to the EXTERN_CHECK page.
 */
using GameLib;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;


public abstract class IntroBundleBase : UIBaseState
{
	//해당 Page에서 사용하는 UI에 대한 Property 선언	
	public GameObject hideForDown;
	public GameObject obj3dContainer;
	public GameObject container;
	public GameObject objBG;
	public GameObject objProductText;

	public Text txtTotal;
	public Slider progressTotal;

	public IntroMain mainCtrl;

	#region UnityBehaviour
	/// <summary>
	/// Static, so every subclass shares one flag: SetBundleDownload resets it to false, and the
	/// texture listener sets it to true.
	/// </summary>
	protected static bool isDownTexture;
	
	
	
	public override void OnEnter()
	{
		gameObject.SetActive(true);
		// The progress callback is registered on each entry, so progress always updates the page
		// that was entered last.
		SingletonWithMono<BundleManager>.Instance.SetProgressListenner = SetProgressTotal;
	}

	public override void OnLeave()
	{
		gameObject.SetActive(false);
	}


	public override IEnumerator OnUpdate()
	{
		yield break;
	}

	
	protected virtual void EndSendMessage(){
		if(SingletonWithMono<NPluginController>.Instance.IsOpenedWebView){
			SingletonWithMono<NPluginController>.Instance.OnExitWebView();
		}
		objProductText.SetActive(true);
		objBG.SetActive(false);

		hideForDown.SetActive(true);
		obj3dContainer.SetActive(true);
		container.SetActive(false);

		UISceneController.Instance.ChangePage(UISceneController.Page.EXTERN_CHECK);
	}



	#endregion

	#region Member_Function	
	public void SetShowProgressGroup()
	{
		objProductText.SetActive(false);
		container.SetActive(true);
		txtTotal.text = string.Empty;
		progressTotal.value = 0;
		progressTotal.gameObject.SetActive(true);
	}


	protected void SetProgressTotal(float pRatio, int pCurCount, int pMaxCount)
	{
		progressTotal.value = pRatio;
		// For example, pRatio 0.5 with 3 of 6 shows "50.00%(3/6)".
		txtTotal.text = string.Format("{0:n2}%({1}/{2})", pRatio * 100, pCurCount, pMaxCount);
	}

	protected virtual void SetBundleDownload()
	{
		obj3dContainer.SetActive(false);
		hideForDown.SetActive(false);
		
		// The flag is reset before the texture listener is registered, so an earlier download's
		// result does not carry over.
		isDownTexture = false;
		SetShowProgressGroup();
		if (SingletonWithMono<BundleManager>.Instance.IsNeedUpdateBundle()){
			OnShowMovie();
		}

		SingletonWithMono<BundleManager>.Instance.SetTextureListener =  () => { isDownTexture = true; };
		SingletonWithMono<BundleManager>.Instance.SetTableListener =  () => { NetTable.Init(); };
		
		SingletonWithMono<Connecter>.Instance.BeginUpdateFromServer(SetProgressTotal);
	}

	void OnShowMovie() {
		// With no video path the movie step is skipped. Otherwise music pauses while it plays and
		// resumes in the close callback.
		if (!string.IsNullOrEmpty(DynamicEnvironment.VideoPath))
		{
			mainCtrl.audioSource.Pause();
			SingletonWithMono<NPluginController>.Instance.ShowWebMovie(DynamicEnvironment.VideoPath, new Vector4(0, 52, 0, 72), () => {
				mainCtrl.audioSource.UnPause();
			});

		}
	}
	#endregion
}
