/*
 * Displays one couple ring in the ring list: background, grade icon or special title, ownership
 * tint, equip mark and condition text. A touch button reports a MAKE, BUY or INFO status to the
 * callback set with SetTouchListener. Special rings always have the button enabled. For owned
 * rings enchanted to at least CoupleRing.EFF_ENCHANT_LVL_1, a coroutine turns the enchant effect
 * on or off each frame based on the item's vertical world position.
 */
using UnityEngine;
using System.Collections;
using GameLib;
using UnityEngine.UI;

public class ItemCoupleRing : ScrollItem 
{
	// delegate, event
	private MainUICouple.OnTouchRingCallback onTouchCallback;

	// public, protected variables
	public Image imgBg;
	public Image imgGrade;
	public GameObject objEquip;
	public Text	txtCondition;
	public Text txtSpecialTitle;
	public Text txtSpecialCondition;
	public Button btnTouch;
	public CoupleRing ringScript;

	/// <summary>
	/// World-space y band where the enchant effect shows. Outside it, for example at y 1.0 or -4.0,
	/// the effect is turned off.
	/// </summary>
	static readonly float MAX_Eff_POS_Y = 0.7f;
	static readonly float MIN_Eff_POS_Y = -3.5f;
	// private variables

	// functions
	public void SetTouchListener(MainUICouple.OnTouchRingCallback pCallback)
	{
		onTouchCallback = pCallback;
	}

	public void OnUpdate(CoupleRingParam pParam, NetData.CoupleRing pOwnInfo, bool pEquip, bool pIsAble, Sprite[] sprBgs)
    {
		bool isOwn = (pOwnInfo != null);
		bool bSpecialRing = pParam.ring_type.Equals("special");
		// Overrides the caller's flag, so special rings stay touchable whatever pIsAble says.
		if(bSpecialRing)
			pIsAble = true;

		// sprBgs needs at least two entries: index 1 for special rings, 0 for the rest.
		imgBg.sprite = sprBgs[bSpecialRing ? 1 : 0];
		ringScript.InitData(true, pParam.id,  pOwnInfo != null ? pOwnInfo.enchant : 0);

		// Unowned rings tint both the ring image and its background gray.
		Color	clrFinal = (isOwn) ? Color.white : Color.gray;
		ringScript.imgRing.color	= clrFinal;	
		ringScript.imgBg.color		= clrFinal;	

		txtSpecialTitle.gameObject.SetActive(bSpecialRing);

		if(txtSpecialTitle.gameObject.activeSelf)
		{
			ObjectTextParam	param	= NetTable.GetObjectTextParam(pParam.id);
			txtSpecialTitle.text	= (param != null ? param.title : string.Empty);
		}

		imgGrade.gameObject.SetActive( !bSpecialRing );
		
		if(imgGrade.gameObject.activeSelf)
			imgGrade.sprite = ResourceManager.LoadSpriteICO(UIHelper.GetIconPath(UIHelper.ICO.coupleGrade, pParam.require_grade));

		objEquip.SetActive(pEquip);

		// Unowned regular rings show the grade-lack text and unowned special rings show the craft
		// text. Owned rings show neither.
		txtCondition.gameObject.SetActive(!bSpecialRing && !isOwn);
		if(txtCondition.gameObject.activeSelf)
			txtCondition.text	= NetTable.GetUITxt("couple_ring_grade_lack");

		txtSpecialCondition.gameObject.SetActive(bSpecialRing && !isOwn);
		if(txtSpecialCondition.gameObject.activeSelf)
			txtSpecialCondition.text	= NetTable.GetUITxt("couple_ring_state_craft");

		btnTouch.enabled = pIsAble;
		btnTouch.onClick.RemoveAllListeners();

		// Not owned gives MAKE for special rings and BUY for others; owned always gives
		// INFO.
		btnTouch.onClick.AddListener(() => { if(onTouchCallback != null)
			onTouchCallback((!isOwn ? ( bSpecialRing ? MainUICouple.RingStatus.MAKE : MainUICouple.RingStatus.BUY) : MainUICouple.RingStatus.INFO), pParam, pOwnInfo);});
		
		// Stopped before every refresh so a reused item does not keep the loop of its previous
		// ring. Stopping by name works only because the coroutine is also started by name.
		StopCoroutine("CheckEffectMove");
		if(isOwn)
		{
			if(pOwnInfo.enchant >= CoupleRing.EFF_ENCHANT_LVL_1)
			{
				ringScript.SetNowEnchant(pOwnInfo.enchant);
				StartCoroutine("CheckEffectMove");
			}
		}
    }

	IEnumerator CheckEffectMove()
	{
		while(true)
		{
			// The loop ends once the item is inactive in the hierarchy.
			if(!gameObject.activeInHierarchy)
			{
				break;
			}

			CoupleRing ring = ringScript;
			// Both bounds are strict, so y exactly 0.7 or -3.5 counts as outside the band.
			ring.UpdateEnchantEffectActive( (transform.position.y < MAX_Eff_POS_Y && transform.position.y > MIN_Eff_POS_Y));
			yield return WaitSecond.EndOfFrame;
		}

		yield break;
	}
}
