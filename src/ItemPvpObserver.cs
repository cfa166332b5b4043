/*
 * Shows one observer's decorated nickname and, only for the room master, an exile button that
 * requests a ban for that observer's user sequence.
 */
using GameLib;
using static GameLib.NetData;
using UnityEngine;
using UnityEngine.UI;

public class ItemPvpObserver : MonoBehaviour
{
	public Gradation gradationNickName;
	public Text txtNick;
	public Button btnExile;

	public void OnUpdate(bool pIsMaster, PVPRoomHelper.ObserverInfo.Observer pObserver)
	{
		gradationNickName.Init(pObserver.nick_deco_id, null);
		txtNick.text = pObserver.nick;
		btnExile.onClick.RemoveAllListeners();
		btnExile.gameObject.SetActive(pIsMaster);

		if(pIsMaster == true) btnExile.onClick.AddListener ( () => CustomEventManager.DispatchEvent(CustomEvt.REQ_OBSERVER_BAN, pObserver.userSeq) );

		// Non-masters have no button, so the nickname sits at zero; for masters it is shifted 11
		// units left.
		txtNick.rectTransform.anchoredPosition = pIsMaster == false ? Vector2.zero : new Vector2(-11f, 0f);
	}
}
