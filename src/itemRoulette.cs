/*
 * Drives one roulette slot: SetData fills its reward display and remaining-count label, and the
 * blank methods run a timed flash on the imgBg overlay. InitBlank resets timers, StartBlank starts
 * the flashing at the slot's phase offset, Update slows and blends the flash each frame, and
 * StopBlank ends it, either lighting the prize slot or dimming the rest.
 */
using UnityEngine;
using UnityEngine.UI;

using static GameLib.NetData;
using GameLib;
using System.Linq;

public class itemRoulette : MonoBehaviour {
	public Text txtAmount;
	public Text txtName;
	public Text txtRemain;

	public Image imgIcon;
	public Image imgBg;

	public Sprite[] sprBg;

	public bool isBlankOn;
	public float timeOffset;
	public float timeInterval;
	public float timer;
	public float originTimer;
	public float slowTimer;

	public int id;
	public string prod_id;

	// A flash lights the slot white, as a prize slot's fade ends; offColor stays transparent black,
	// so imgBg is hidden at rest and dims the slot between flashes.
	private Color onColor = Color.white;
	private Color offColor;
	private float slowTime;

	void OnEnable() {
	}

	public void SetData(EventRouletteInfo.Product pInfo, int pRouletteType, UIPackage.OnShowObtainInfoCallback pShowObtainInfoCallback) {
		this.id = pInfo.id;
		this.prod_id = pInfo.prod_id;
		if (txtRemain != null){
			// The remaining-count label shows only for capped items on roulette type 3, red once
			// curr_num reaches item_max, yellow before.
			txtRemain.gameObject.SetActive(pInfo.item_max > 0 && pRouletteType == 3);

			if (pInfo.item_max > 0){
				if (pInfo.curr_num >= pInfo.item_max){
					txtRemain.color = Color.red;
				}
				else{
					txtRemain.color = new Color(1f, 240f / 255f, 0f);
				}

				txtRemain.text = string.Format(NetTable.GetUITxt("roulette_repeat"), pInfo.curr_num, pInfo.item_max);
			}
		}

		var rewardBase = this.gameObject.GetComponent<RewardBase>();
		// Without a RewardBase on this object, the reward and info button stay unset.
		if (rewardBase == null){
			return;
		}

		rewardBase.gameObject.SetActive(true);
		rewardBase.UpdateReward(GameUtil.ConvertEnum<UIHelper.ObtainType>(pInfo.prod_type, UIHelper.ObtainType.energy), pInfo.prod_id, pInfo.prod_qty);
		var btnInfo = rewardBase.btnRewardInfo;
		var type = UIHelper.ToEnumObtain(pInfo.prod_type);
		// The info button appears only for ebox, wbox and sbox rewards.
		btnInfo.gameObject.SetActive(type == UIHelper.ObtainType.ebox || type == UIHelper.ObtainType.wbox || type == UIHelper.ObtainType.sbox);
		btnInfo.onClick.RemoveAllListeners();
		btnInfo.onClick.AddListener(() => {
			if (pShowObtainInfoCallback != null){
				pShowObtainInfoCallback(type, pInfo.prod_id);
			}
		});
	}

	public void InitBlank(float pOffset, float pInterval){
		isBlankOn = false;
		slowTimer = 1;
		timer = originTimer = 0f;
		timeOffset = pOffset;
		timeInterval = pInterval;

		if (GetComponent<Image>() != null){
			GetComponent<Image>().sprite = sprBg[0];
		}
		if (imgBg != null){
			imgBg.gameObject.SetActive(true);
			imgBg.color = offColor;
		}
	}

	public void StartBlank(){
		if (imgBg != null){
			imgBg.gameObject.SetActive(true);
		}

		// Starting at timeOffset puts each slot at its own point in the flash cycle.
		timer = timeOffset;
		isBlankOn = true;
	}

	public void StopBlank(bool pIsPrize = false){
		isBlankOn = false;
		timeInterval = timeOffset = timer = originTimer = 0f;
		slowTimer = 1;

		if (imgBg != null){
			if (pIsPrize){
				// A prize slot hides the overlay and fades its own image from black to white over
				// 0.25 s; other slots fade the overlay back to offColor.
				imgBg.gameObject.SetActive(false);
			}
			else{
				GetComponent<Image>().sprite = sprBg[0];
				imgBg.gameObject.SetActive(true);
				LeanTween.color(imgBg.rectTransform, offColor, 0.25f);
			}
		}

		if (GetComponent<Image>() != null){
			if (pIsPrize){
				GetComponent<Image>().sprite = sprBg[1];
				GetComponent<Image>().color = Color.black;
				LeanTween.color(GetComponent<Image>().rectTransform, Color.white, 0.25f);
			}
			else{
				GetComponent<Image>().sprite = sprBg[0];
			}
		}
	}

	void Update(){
		if (!isBlankOn){
			return;
		}

		originTimer += Time.deltaTime;
		// slowTime keeps its default of 0 here, so slowing starts on the first frame: slowTimer
		// drops 0.4 per second and reaches its 0.1 floor after 2.25 s.
		if (originTimer > slowTime) {
			slowTimer = Mathf.Max(slowTimer - (Time.deltaTime * 0.4f), 0.1f);
		}
		timer += Time.deltaTime * slowTimer;

		float invert = 4;
		// Each cycle is timeInterval dark at half alpha, then 0.5 s of flash. With timeInterval 1,
		// length is 1.5; at timer 1.25, ((0.25*4)%2)-1 gives 0, the white peak, and at 1.0 or 1.5
		// it is 1, fully off.
		float length = timeInterval + (2 / invert);

		float oscillate = 1;
		if ((timer % length) >= timeInterval) {
			oscillate = Mathf.Abs((((timer % length) - timeInterval) * invert % 2f) - 1);
		}
		Color color = new Color(Mathf.Lerp(onColor.r, offColor.r, oscillate), Mathf.Lerp(onColor.g, offColor.g, oscillate), Mathf.Lerp(onColor.b, offColor.b, oscillate), 0.5f);

		if (imgBg != null){
			imgBg.color = color;
		}
	}
}
