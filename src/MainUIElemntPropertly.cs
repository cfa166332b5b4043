/*
 * Shows the player's currency balances and energy in a top bar, and picks which counters are
 * visible and where they sit for the current screen. Awake wires three store buttons. OnEnable
 * fills the labels, starts the energy countdown coroutine and subscribes to profile refreshes;
 * OnDisable undoes the last two. Callers pass a ViewType to UpdateViewObj to toggle and move
 * counters, and SetBG toggles the backdrop. The countdown does more than display: once a recovery
 * time has passed it raises energy in the shared NetManager.energyStatus and schedules the next
 * point itself.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GameLib;
using static GameLib.NetData;

public class MainUIElemntPropertly : UIBehaviour
{

	/// <summary>
	/// Each value selects a set of visible counters and a layout in UpdateViewObj; Common is pinned
	/// to 0 and the rest follow in declaration order.
	/// </summary>
	public enum ViewType
	{
		Common = 0,
		Fam,
		Cube,
		Costume,
		Couple,
		Crown,
		Eventstory,
		Reform,
		Main,
		VipTicket,
		CoupleStore
	}

	/// <summary>
	/// Counter labels assigned in the inspector; UpdateText, UpdateStemina and the countdown
	/// coroutine write into them.
	/// </summary>
	public Text txtCash = null;
	public Text txtHeart = null;
	public Text txtDen = null;
	public Text txtStamina = null;
	public Text txtRemainTime = null;
	public Text txtFCoin = null;
	public Text txtPassion = null;
	public Text txtConf = null;
	public Text txtTC = null;
	public Text txtTA = null;
	public Text txtTF = null;
	public Text txtTR = null;
	public Text txtCrown = null;
	public Text txtDa = null;
	public Text txtDs = null;
	public Text txtBs = null;
	public Text txtYs = null;
	public Text txtRs = null;
	public Text txtTv = null;
	public Text txtHc = null;

	public Button btnStamina = null;
	public Button btnDen = null;
	public Button btnCash = null;
	public Button btnHc = null;

	public GameObject objBg = null;

	/// <summary>
	/// Counter containers that UpdateViewObj shows or hides for each ViewType.
	/// </summary>
	public GameObject objStamina = null;
	public GameObject objDn = null;
	public GameObject objRb = null;
	public GameObject objSocial = null;
	public GameObject objFCoin = null;
	public GameObject objPassion = null;
	public GameObject objConf = null;
	public GameObject objTC = null;
	public GameObject objTA = null;
	public GameObject objTF = null;
	public GameObject objTR = null;
	public GameObject objCrown = null;
	public GameObject objDa = null;
	public GameObject objDs = null;
	public GameObject objBs = null;
	public GameObject objYs = null;
	public GameObject objRs = null;
	public GameObject objTv = null;
	public GameObject objHc = null;

	/// <summary>
	/// Anchored positions for the stamina, dn and rb rows in the Main layout for non-Google
	/// accounts: three slots 90 units apart, centred on 0.
	/// </summary>
	Vector2 mainNotGoogleSteminaPos = new Vector2 (-90f, 0f);
	Vector2 mainNotGoogleDnPos = new Vector2 (0f, 0f);
	Vector2 mainNotGoogleRbPos = new Vector2 (90f, 0f);

	/// <summary>
	/// Default row positions, also used for Couple and for Main on Google accounts.
	/// </summary>
	Vector2 originSteminaPos = new Vector2 (-152f, 0f);
	Vector2 originDnPos = new Vector2 (38f, 0f);
	Vector2 originRbPos = new Vector2 (190f, 0f);

	/// <summary>
	/// Costume and Reform shift dn and rb left, into the space the hidden stamina row leaves.
	/// </summary>
	Vector2 costumeDnPos = new Vector2 (-228f, 0f);
	Vector2 costumeRbPos = new Vector2 (-34f, 0f);

	Vector2 coupleCostumeDnPos = new Vector2 (-17f, 0f);
	Vector2 coupleCostumeRbPos = new Vector2 (177f, 0f);

	/// <summary>
	/// Eventstory spreads all three rows further left to make room for the da and ds counters.
	/// </summary>
	Vector2 eventstorySteminaPos = new Vector2 (-312, 0f);
	Vector2 eventstoryDnPos = new Vector2 (-98, 0f);
	Vector2 eventstoryRbPos = new Vector2 (115, 0f);

	// 초기화
	protected override void Awake ()
	{
		// Clears listeners added at runtime so each click handler is registered only once.
		btnStamina.onClick.RemoveAllListeners ();
		btnStamina.onClick.AddListener (delegate() {
			// On a world server the store is not opened and an alert is shown instead; the same
			// guard sits in front of all three store buttons.
			if (GameLib.DynamicEnvironment.IsWorldServer) {
				UISceneController.Instance.ShowAlertBox (AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey ("world_tournament_00"));
				return;
			}
			UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.ENERGY);
		});

		btnDen.onClick.RemoveAllListeners ();
		btnDen.onClick.AddListener (delegate() {
			if (GameLib.DynamicEnvironment.IsWorldServer) {
				UISceneController.Instance.ShowAlertBox (AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey ("world_tournament_00"));
				return;
			}
			UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.DEN);
		});

		btnCash.onClick.RemoveAllListeners ();
		btnCash.onClick.AddListener (delegate() 
			{
				if (DynamicEnvironment.IsWorldServer) 
				{
					UISceneController.Instance.ShowAlertBox (AlertBox.AlertParam.alertParam_confirm_700_400.SetContentsByUIKey ("world_tournament_00"));
					return;
				}
				UISceneController.Instance.SpwanStoreIAP(UIStore.IAP.RUBY);
			});

	}

	protected override void OnEnable ()
	{
		// Labels are filled before the countdown starts, so the panel never shows stale values for
		// its first frame.
		UpdateText ();

		// Started by name so the string-based StopCoroutine calls elsewhere can stop it; a
		// coroutine started by delegate would not be stopped that way.
		StartCoroutine ("ShowRechargeSteminaTime");
		// Paired with the removal in OnDisable, so only enabled panels react to profile refreshes.
		CustomEventManager.AddEventListener (CustomEvt.REFRESH_PROFILE, Refresh);
	}

	public void Refresh( object[] param  = null)
	{
		// An inactive panel skips the refresh; Unity refuses to start coroutines on inactive
		// objects, and OnEnable redraws everything anyway.
		if(gameObject.activeSelf == false)
		{
			return;
		}
		UpdateText ();

		// Stopping before starting keeps a single countdown loop running.
		StopCoroutine ("ShowRechargeSteminaTime");
		StartCoroutine ("ShowRechargeSteminaTime");
	}

	public void UpdateViewObj( ViewType pViewType )
	{

		// dn and rb are reset first because the default branch below moves only the stamina row;
		// for Crown, for example, they stay at 38 and 190.
		objDn.GetComponent<RectTransform> ().anchoredPosition = originDnPos;
		objRb.GetComponent<RectTransform> ().anchoredPosition = originRbPos;
		bool isAnotherSection = (pViewType == ViewType.Cube);
		bool isAnotherSection2 = (pViewType == ViewType.VipTicket);
		// Stamina is shown for Common, Fam, Crown, Eventstory, Main and Couple, and hidden for
		// Cube, Costume, Reform, VipTicket and CoupleStore.
		objStamina.SetActive(Extension.ContainEqualss( pViewType, ViewType.Common,ViewType.Fam,ViewType.Crown,ViewType.Eventstory,ViewType.Main,ViewType.Couple));
		#region //#반응형UI_내돈내산
		// dn and rb are hidden only for Cube and VipTicket.
		objDn.SetActive(!isAnotherSection && !isAnotherSection2);
		objRb.SetActive(!isAnotherSection && !isAnotherSection2);
		#endregion
		objSocial.SetActive(pViewType == ViewType.Common);
		objFCoin.SetActive(pViewType == ViewType.Fam);
		objPassion.SetActive(isAnotherSection);
		objConf.SetActive(isAnotherSection);
		objBs.SetActive(pViewType == ViewType.Reform); 
		objYs.SetActive(pViewType == ViewType.Reform);
		objRs.SetActive(pViewType == ViewType.Reform);
		objTC.SetActive(pViewType == ViewType.Costume);
		objTA.SetActive(pViewType == ViewType.Costume);
		objTF.SetActive(pViewType == ViewType.Costume);
		objTv.SetActive(pViewType == ViewType.VipTicket);
		objTR.SetActive(pViewType == ViewType.Couple);
		objCrown.SetActive(pViewType == ViewType.Crown);
		objDa.SetActive(pViewType == ViewType.Eventstory);
		objDs.SetActive(pViewType == ViewType.Eventstory);
		// Positions are applied after visibility; hidden rows are still moved, which keeps them in
		// place if a later call shows them.
		switch (pViewType) {
		case ViewType.Couple:
			objStamina.GetComponent<RectTransform> ().anchoredPosition = originSteminaPos;
			objDn.GetComponent<RectTransform> ().anchoredPosition = originDnPos;
			objRb.GetComponent<RectTransform> ().anchoredPosition = originRbPos;
			break;
		case ViewType.Costume:
		case ViewType.Reform:
			objStamina.GetComponent<RectTransform> ().anchoredPosition = originSteminaPos;
			objDn.GetComponent<RectTransform> ().anchoredPosition = costumeDnPos;
			objRb.GetComponent<RectTransform> ().anchoredPosition = costumeRbPos;
			break;
		case ViewType.Eventstory:
			objStamina.GetComponent<RectTransform> ().anchoredPosition = eventstorySteminaPos;
			objDn.GetComponent<RectTransform> ().anchoredPosition = eventstoryDnPos;
			objRb.GetComponent<RectTransform> ().anchoredPosition = eventstoryRbPos;
			break;
		case ViewType.Main:
			// Layout depends on account type: Google accounts use the origin slots, and others use
			// the tighter -90/0/90 slots.
			bool isGoogle = (GameLib.AccountConfiguration.Instance.AccountType == GameLib.BuildConfiguration.AccountType.Google);
			objStamina.GetComponent<RectTransform> ().anchoredPosition = isGoogle ? originSteminaPos : mainNotGoogleSteminaPos;
			objDn.GetComponent<RectTransform> ().anchoredPosition = isGoogle ? originDnPos : mainNotGoogleDnPos;
			objRb.GetComponent<RectTransform> ().anchoredPosition = isGoogle ? originRbPos : mainNotGoogleRbPos;
			break;
		default:
			objStamina.GetComponent<RectTransform> ().anchoredPosition = originSteminaPos;
			break;
		}
	}

	/// <summary>
	/// Waits one frame, then redraws and restarts the countdown in the same way as Refresh.
	/// </summary>
	IEnumerator WaitServerInitData()
	{
		yield return null;
		UpdateText ();
		StopCoroutine("ShowRechargeSteminaTime");
		StartCoroutine("ShowRechargeSteminaTime");
	}

	protected override void OnDisable ()
	{
		StopCoroutine("ShowRechargeSteminaTime");
		CustomEventManager.RemoveEventListener (CustomEvt.REFRESH_PROFILE, Refresh);
	}

	void UpdateText()
	{
		User user = NetManager.user;

		// With no user, every label keeps its previous text.
		if (user == null) {
			return;
		}

		// All balances share the "myinfo_payment" format string, with the amount as its single
		// argument.
		txtDen.text = string.Format (NetTable.GetUITxt("myinfo_payment"), NetManager.monetary.dn);
		txtCash.text = string.Format (NetTable.GetUITxt("myinfo_payment"), NetManager.monetary.rb);
		txtHeart.text = string.Format (NetTable.GetUITxt("myinfo_payment"), NetManager.monetary.sc);
		txtFCoin.text = string.Format (NetTable.GetUITxt("myinfo_payment"), NetManager.monetary.fc);
		txtPassion.text = string.Format (NetTable.GetUITxt("myinfo_payment"), NetManager.monetary.ct);
		txtConf.text = string.Format (NetTable.GetUITxt("myinfo_payment"), NetManager.monetary.cs);
		txtTC.text = string.Format (NetTable.GetUITxt("myinfo_payment"), NetManager.monetary.tc);
		txtTA.text = string.Format (NetTable.GetUITxt("myinfo_payment"), NetManager.monetary.ta);
		txtTF.text = string.Format (NetTable.GetUITxt("myinfo_payment"), NetManager.monetary.tf);
		txtCrown.text = string.Format (NetTable.GetUITxt("myinfo_payment"), NetManager.monetary.tw);
		txtDa.text = string.Format (NetTable.GetUITxt("myinfo_payment"), NetManager.monetary.da);
		txtDs.text = string.Format (NetTable.GetUITxt("myinfo_payment"), NetManager.monetary.ds);
		txtBs.text = string.Format (NetTable.GetUITxt("myinfo_payment"), NetManager.monetary.bs);
		txtYs.text = string.Format (NetTable.GetUITxt("myinfo_payment"), NetManager.monetary.ys);
		txtRs.text = string.Format (NetTable.GetUITxt("myinfo_payment"), NetManager.monetary.rs);
		txtTv.text = string.Format (NetTable.GetUITxt("myinfo_payment"), NetManager.monetary.tv);
		txtTR.text = string.Format (NetTable.GetUITxt("myinfo_payment"), NetManager.monetary.tr);
		UpdateStemina ();
	}

	IEnumerator ShowRechargeSteminaTime()
	{
		bool showRemain;
		// Without a user the loop never starts; a later Refresh or OnEnable starts it again.
		if (NetManager.user == null) {
			yield break;
		}
		while (true) {
			// Ends the loop once the panel leaves the active hierarchy, for example when a parent
			// is hidden.
			if (gameObject.activeInHierarchy == false) {
				yield break;
			}

			// The countdown label appears only while energy is below max_energy.
			showRemain = NetManager.energyStatus.energy < NetManager.energyStatus.max_energy;
			txtRemainTime.gameObject.SetActive (showRemain);

			if (showRemain) {
				// 이전 에너지 회복시간을 흐른 시간만큼 차감한다.
				DateTime nextMax = NetManager.energyStatus.reciveTime.AddSeconds (NetManager.energyStatus.next_energy_remain_sec);
				if (nextMax > NetManager.ServerTime) {					
					TimeSpan remainSpan = nextMax - NetManager.ServerTime;
					if (remainSpan.TotalSeconds > 0) {
						// Only the Minutes and Seconds parts are shown, so any whole hours in the
						// span are dropped.
						txtRemainTime.text = string.Format (NetTable.GetUITxt ("myinfo_energ_recoverytime"), remainSpan.Minutes, remainSpan.Seconds);
					} 
				} else {
					// 이전 에너지 회복 시간 초과
					TimeSpan remainSpan = nextMax - NetManager.ServerTime;

					// Catch-up when the recovery point has passed. If RECHARGE_TIME were 300 and
					// the point was 700 s ago: spanMinutes = 2, energyRamain = -700 + 600 = -100,
					// addedValue = 3, and the next point is due in 300 - 100 = 200 s.
					int addedValue = 1; // (오프라인 등 :)이전 에너지 회복시간 경과 후 1증가
					int energyRamain = 0;
					// Anything up to one second overdue counts as exactly one point, with no
					// leftover carried forward.
					if (remainSpan.TotalSeconds < -1) {
						int spanMinutes = (int)Mathf.Abs ((float)remainSpan.TotalSeconds / (float)BuildConfiguration.RECHARGE_TIME);
						energyRamain = (int)(remainSpan.TotalSeconds + ((float)spanMinutes * (float)BuildConfiguration.RECHARGE_TIME));
						addedValue += spanMinutes;
					}
					if (NetManager.energyStatus.energy < NetManager.energyStatus.max_energy) {
						// The gain is capped at max_energy.
						NetManager.energyStatus.energy = Mathf.Min (NetManager.energyStatus.max_energy, NetManager.energyStatus.energy + addedValue);
						UpdateStemina ();
					}

					// Written back to the shared status, so every later tick and any other reader
					// measure from the new baseline.
					NetManager.energyStatus.reciveTime = NetManager.ServerTime;
					NetManager.energyStatus.next_energy_remain_sec = BuildConfiguration.RECHARGE_TIME + energyRamain;
				}
			}

			// Ticks twice a second, which is enough for a display in minutes and seconds.
			yield return WaitSecond.Get (0.5f);
		}
	}

	void UpdateStemina()
	{
		if (NetManager.energyStatus == null) {
			return;
		}
		StatusEnergy se = NetManager.energyStatus;

		txtStamina.text = string.Format (NetTable.GetUITxt ("myinfo_energy"), se.energy, se.max_energy);

		// Also toggles the countdown label, so it hides right away when energy reaches its
		// maximum.
		txtRemainTime.gameObject.SetActive (se.energy < se.max_energy);
	}


	public void SetBG(UISceneController.Page currentPage)
	{
		// The backdrop is hidden only on the MAIN_DEFAULT page.
		objBg.gameObject.SetActive (currentPage != UISceneController.Page.MAIN_DEFAULT);
	}
}
