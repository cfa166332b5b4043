/*
 * Drives one tile of a garden grid UI, showing a placed item with its image, a status bubble, a
 * progress slider and particle effects. UpdateTile resets and lays out the tile from a
 * GardenItemParam, SetListener wires its two buttons to MainUIGarden callbacks, and UpdateProduct
 * attaches server product data, optionally after a half-second progress animation.
 * UpdateProductStatus then routes flowers to FlowerTimer and functional trees to TreeTimer and
 * DestoryTimer. FlowerTimer recomputes water and fertilizer needs against NetManager.ServerTime,
 * lowers status as decay deadlines pass, and sleeps until the nearest deadline. UpdateToolAction
 * recomputes the bubble for the tool mode the garden screen has selected.
 */
using GameLib;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GardenTileItem : UIBehaviour
{
	/// <summary>
	/// The integer value of each non-NONE mode, minus one, indexes sprBubbles, so SEED (1) uses
	/// sprBubbles[0] and WATER (2) uses sprBubbles[1]; HELPED shows the avatar thumbnail instead of
	/// a sprite.
	/// </summary>
	public enum BubbleMode
	{
		NONE,
		SEED,
		WATER,
		FERT,
		HELP,
		SICKLE,
		HELPED,
		HIDE
	}

	/// <summary>
	/// Stored by UpdateTile, passed back into UpdateTile when a product disappears, and invoked
	/// with this tile by DestoryTimer once the product's expiration time is reached.
	/// </summary>
	private MainUIGarden.OnExpireTileCallback onExpireTileCallback;

	public Sprite[] sprBubbles;

	public RectTransform rectTrans;

	/// <summary>
	/// Parent of every spawned effect; UpdateRectTransform anchors it at the same point as the
	/// object image.
	/// </summary>
	public RectTransform effectTrans;

	public Button btnTouch;

	public Button btnBubble;

	public RawImage imgObject;

	public Image imgBubble;

	public Image imgSelected;

	public Image imgAble;

	public Slider sliderProgress;

	public Text txtProgress;

	public GameObject objBubble;

	public AvatarThumb avatarThumb;

	private GardenItemParam gardenItem;

	private GardenHelper.Location location;

	/// <summary>
	/// Effects are looked up here by name so each kind is reused instead of spawned again;
	/// ResetTile destroys them all.
	/// </summary>
	private List<GameObject> effectList = new List<GameObject>();

	private NetData.GardenProduct product;

	private GardenHelper.ObjectType objectType;

	/// <summary>
	/// Gates both buttons: touches are filtered by it and bubble taps are forwarded only when it is
	/// not NONE.
	/// </summary>
	private GardenTileItem.BubbleMode nowBubble;

	/// <summary>
	/// Set by FlowerTimer each pass; UpdateWaterMode and UpdateFertMode read them to decide whether
	/// to show a bubble.
	/// </summary>
	private bool bNeedWater;

	private bool bNeedFert;

	/// <summary>
	/// False while TreeTimer waits for the tree to ripen and true once its effect is spawned.
	/// </summary>
	private bool bHarvestFunc;

	private bool bMyGarden;

	private bool bCoupleGarden;

	/// <summary>
	/// Computed by FlowerTimer, so RemainWaterTime and RemainFertTime are only meaningful after
	/// that coroutine has run at least once.
	/// </summary>
	private DateTime reqWaterTime;

	private DateTime reqFertTime;

	private Action remainDefaultInfoShowAction;

	/// <summary>
	/// A status of zero or below counts as dead, which leads UpdateFlowerStatus to show the sickle
	/// bubble and the wilt effect.
	/// </summary>
	private bool bAlive
	{
		get
		{
			return this.product != null && this.product.status > 0;
		}
	}

	public NetData.GardenProduct Product
	{
		get
		{
			return this.product;
		}
	}

	/// <summary>
	/// Minutes are rounded up, so 90 seconds left gives 1.5 minutes and returns 2; the value turns
	/// negative once watering is overdue.
	/// </summary>
	public int RemainWaterTime
	{
		get
		{
			if (this.product != null)
			{
				return Mathf.CeilToInt((float)(this.reqWaterTime - NetManager.ServerTime).TotalMinutes);
			}
			return -1;
		}
	}

	/// <summary>
	/// Harvestable flowers no longer need fertilizer, so they report -1 just like an empty tile.
	/// </summary>
	public int RemainFertTime
	{
		get
		{
			if (!this.IsHarvestFlower)
			{
				if (this.product != null)
				{
					return Mathf.CeilToInt((float)(this.reqFertTime - NetManager.ServerTime).TotalMinutes);
				}
				return -1;
			}
			return -1;
		}
	}

	public int ProductSeq
	{
		get
		{
			if (this.product != null)
			{
				return this.product.product_seq;
			}
			return -1;
		}
	}

	public int Status
	{
		get
		{
			if (this.product != null)
			{
				return this.product.status;
			}
			return -1;
		}
	}

	/// <summary>
	/// Harvestable means level 5 or more while still alive.
	/// </summary>
	public bool IsHarvestFlower
	{
		get
		{
			return this.product != null && this.product.lvl >= 5 && this.product.status > 0;
		}
	}

	public bool IsHarvestFunc
	{
		get
		{
			return this.bHarvestFunc;
		}
	}

	public GardenItemParam GardenItem
	{
		get
		{
			return this.gardenItem;
		}
	}

	public Vector2 sizeDelta
	{
		get
		{
			return this.rectTrans.sizeDelta;
		}
	}

	public GardenHelper.Location Location
	{
		get
		{
			return this.location;
		}
		set
		{
			this.location = value;
			// Converts a grid cell to pixels, so x = 3 places the tile at 3 * TILE_WIDTH.
			this.rectTrans.anchoredPosition = new Vector2((float)(this.location.x * GardenHelper.TILE_WIDTH), (float)(this.location.y * GardenHelper.TILE_HEIGHT));
		}
	}

	/// <summary>
	/// Inverse of the Location setter: the cell becomes the nearest whole tile, so 2.6 tile widths
	/// gives x = 3, while the exact pixel position is kept.
	/// </summary>
	public void ResetPosition(Vector2 pStartPos)
	{
		this.location.y = Mathf.RoundToInt(pStartPos.y / GardenHelper.TILE_HEIGHT);
		this.location.x = Mathf.RoundToInt(pStartPos.x / GardenHelper.TILE_WIDTH);
		this.rectTrans.anchoredPosition = pStartPos;
	}

	public bool IsNeedWater
	{
		get
		{
			return this.bNeedWater;
		}
	}

	public bool IsNeedFert
	{
		get
		{
			return this.bNeedFert;
		}
	}

	/// <summary>
	/// These coroutines are started by name elsewhere, which is why they are stopped by name here.
	/// </summary>
	protected override void OnDisable()
	{
		base.StopCoroutine("FlowerTimer");
		base.StopCoroutine("TreeTimer");
		base.StopCoroutine("DestoryTimer");
	}

	/// <summary>
	/// The product field is left as it is, so UpdateImage, when called from UpdateTile, still sees
	/// any product set earlier.
	/// </summary>
	private void ResetTile()
	{
		this.objBubble.SetActive(false);
		this.sliderProgress.gameObject.SetActive(false);
		this.imgObject.gameObject.SetActive(false);
		this.nowBubble = GardenTileItem.BubbleMode.NONE;
		// If the current product has a helper, UpdateBubbleMode turns this NONE into HELPED.
		this.UpdateBubbleMode(this.nowBubble, string.Empty, string.Empty, string.Empty);
		this.bNeedWater = false;
		this.bNeedFert = false;
		this.bHarvestFunc = false;
		this.bMyGarden = false;
		this.bCoupleGarden = false;
		for (int i = 0; i < this.effectList.Count; i++)
		{
			UnityEngine.Object.DestroyImmediate(this.effectList[i]);
		}
		this.effectList.Clear();
	}

	/// <summary>
	/// Existing listeners are removed first so a reused tile never stacks handlers.
	/// </summary>
	public void SetListener(MainUIGarden.OnTouchTileCallback pTouchCallback, MainUIGarden.OnTouchBubbleCallback pBubbleCallback, Action pDefaultShowAction)
	{
		this.remainDefaultInfoShowAction = pDefaultShowAction;
		this.btnTouch.onClick.RemoveAllListeners();
		this.btnTouch.onClick.AddListener(delegate
		{
			// Taps are ignored while a WATER or FERT bubble shows but the matching need flag is
			// false.
			if (!this.nowBubble.Equals(GardenTileItem.BubbleMode.WATER) || this.bNeedWater)
			{
				if (!this.nowBubble.Equals(GardenTileItem.BubbleMode.FERT) || this.bNeedFert)
				{
					if (pTouchCallback != null)
					{
						// A tap during the progress animation cancels the tween and applies the
						// product status right away, before the touch callback runs.
						if (this.sliderProgress.gameObject.activeInHierarchy)
						{
							LeanTween.cancel(this.sliderProgress.gameObject);
							this.sliderProgress.value = 0f;
							this.sliderProgress.gameObject.SetActive(false);
							this.UpdateProductStatus();
						}
						// The type comes from the garden item, not from the product's own type.
						pTouchCallback(GardenHelper.ConvertToObjectType(this.gardenItem.objectType), this);
					}
				}
			}
		});
		this.btnBubble.onClick.RemoveAllListeners();
		this.btnBubble.onClick.AddListener(delegate
		{
			if (pBubbleCallback != null && !this.nowBubble.Equals(GardenTileItem.BubbleMode.NONE))
			{
				pBubbleCallback(this.nowBubble, this);
			}
		});
	}

	/// <summary>
	/// Order matters: reset first, then store flags and item, pick the image (which sets its native
	/// size), lay out from that size, activate, and only then spawn the touch effect.
	/// </summary>
	public void UpdateTile(bool pMyGarden, bool pCoupleGarden, bool pShowTouchEffect, GardenItemParam pItem, MainUIGarden.OnExpireTileCallback pExpireCallback)
	{
		this.ResetTile();
		this.bMyGarden = pMyGarden;
		this.bCoupleGarden = pCoupleGarden;
		this.gardenItem = pItem;
		this.objectType = GardenHelper.ConvertToObjectType(this.gardenItem.objectType);
		this.UpdateImage();
		this.UpdateRectTransform();
		base.gameObject.SetActive(true);
		if (pShowTouchEffect)
		{
			this.SpawnTouchEffect();
		}
		this.onExpireTileCallback = pExpireCallback;
	}

	private void UpdateRectTransform()
	{
		// A 2 by 1 item becomes 2 * TILE_WIDTH by TILE_HEIGHT; the image and effect anchors are
		// then set to half of the image's native size.
		this.rectTrans.sizeDelta = new Vector2((float)(GardenHelper.TILE_WIDTH * this.gardenItem.sizeX), (float)(GardenHelper.TILE_HEIGHT * this.gardenItem.sizeY));
		RectTransform rectTransform = this.imgObject.rectTransform;
		Vector2 halfSize = this.imgObject.rectTransform.sizeDelta / 2f;
		this.effectTrans.anchoredPosition = halfSize;
		rectTransform.anchoredPosition = halfSize;
	}

	/// <summary>
	/// Flowers build a sprite name from level, status and flower id, landscape and functional items
	/// use the item's imgName, and products of other types keep their current texture.
	/// </summary>
	private void UpdateImage()
	{
		if (this.product != null)
		{
			GardenHelper.ObjectType objectType = this.objectType;
			if (objectType == GardenHelper.ObjectType.GARDEN)
			{
				string flowerSpriteName = this.GetFlowerSpriteName(this.product.lvl, this.product.status, this.product.flower);
				this.imgObject.texture = ResourceManager.LoadGardenObjectTexture(flowerSpriteName);
				this.imgObject.gameObject.SetActive(true);
			}
			else if (objectType == GardenHelper.ObjectType.LANDSCAPE || objectType == GardenHelper.ObjectType.FUNCTIONAL)
			{
				this.imgObject.texture = ResourceManager.LoadGardenObjectTexture(this.gardenItem.imgName);
				this.imgObject.gameObject.SetActive(this.objectType != GardenHelper.ObjectType.GARDEN);
			}
		}
		else
		{
			// Without a product the item image is shown unless the item is the open garden area.
			this.imgObject.texture = ResourceManager.LoadGardenObjectTexture(this.gardenItem.imgName);
			this.imgObject.gameObject.SetActive(!this.gardenItem.item_id.Equals(GardenHelper.GARDEN_OPEN_AREA));
		}
		this.imgObject.SetNativeSize();
	}

	/// <summary>
	/// When pShowSlider is true, pProduct must be non-null, because the completion handler reads
	/// acc_id from it.
	/// </summary>
	public void UpdateProduct(NetData.GardenProduct pProduct, bool pShowSlider)
	{
		this.product = pProduct;
		this.sliderProgress.gameObject.SetActive(pShowSlider);
		if (pShowSlider)
		{
			// The bubble is hidden while the slider fills from 0 to 1 over 0.5 seconds.
			this.ActivateBubble(false);
			LeanTween.value(this.sliderProgress.gameObject, new Action<float>(this.UpdateSlider), 0f, 1f, 0.5f).setOnComplete(delegate
			{
				this.sliderProgress.gameObject.SetActive(false);
				// The bubble comes back only for products whose acc_id is empty.
				if (string.IsNullOrEmpty(this.product.acc_id))
				{
					this.ActivateBubble(true);
				}
				this.UpdateProductStatus();
				if (this.remainDefaultInfoShowAction != null)
				{
					this.remainDefaultInfoShowAction();
				}
			});
			this.SpawnTouchEffect();
		}
		else
		{
			// Without the slider, the status is applied at once.
			this.UpdateProductStatus();
		}
	}

	private void UpdateSlider(float pValue)
	{
		this.sliderProgress.value = pValue;
		// N0 rounds to a whole number, so 0.456 displays as "46%".
		this.txtProgress.text = string.Format("{0:N0}%", pValue * 100f);
	}

	/// <summary>
	/// The product's own type overrides objectType here, and landscape and plain items need no
	/// extra handling.
	/// </summary>
	private void UpdateProductStatus()
	{
		if (this.product != null)
		{
			GardenHelper.ObjectType objectType = GardenHelper.ConvertToObjectType(this.product.type);
			this.objectType = objectType;
			switch (objectType)
			{
			case GardenHelper.ObjectType.GARDEN:
				this.UpdateFlowerStatus();
				break;
			case GardenHelper.ObjectType.LANDSCAPE:
				break;
			case GardenHelper.ObjectType.ITEM:
				break;
			case GardenHelper.ObjectType.FUNCTIONAL:
				this.UpdateFunctionalItem();
				break;
			}
		}
		else
		{
			// With no product, the tile is rebuilt from the stored flags and item, without the
			// touch effect.
			this.UpdateTile(this.bMyGarden, this.bCoupleGarden, false, this.gardenItem, this.onExpireTileCallback);
		}
	}

	/// <summary>
	/// Selecting a tile hides its bubble; deselecting shows it again only if a mode is set.
	/// </summary>
	public void UpdateSelected(bool pOn)
	{
		this.imgSelected.gameObject.SetActive(pOn);
		this.ActivateBubble(!pOn);
	}

	private void UpdateFlowerStatus()
	{
		this.UpdateImage();
		this.UpdateRectTransform();
		this.imgSelected.gameObject.SetActive(false);
		this.imgAble.gameObject.SetActive(false);
		if (this.bAlive)
		{
			// Stopping first ensures a single FlowerTimer runs, and only in the player's own or
			// couple garden.
			base.StopCoroutine("FlowerTimer");
			if (this.bMyGarden || this.bCoupleGarden)
			{
				base.StartCoroutine("FlowerTimer");
			}
			GardenHelper.FlowerStatus flowerStatus = GardenHelper.GetFlowerStatus(this.product.status);
			if (this.IsHarvestFlower)
			{
				// The bloom effect appears only for a harvestable flower in GREAT status.
				if (flowerStatus == GardenHelper.FlowerStatus.GREAT)
				{
					this.SpawnBloomEffect();
				}
			}
		}
		else
		{
			this.UpdateBubbleMode((this.product != null) ? GardenTileItem.BubbleMode.SICKLE : GardenTileItem.BubbleMode.NONE, string.Empty, string.Empty, string.Empty);
			this.SpawnWiltEffect();
		}
	}

	/// <summary>
	/// Each pass of the loop refreshes needs and decay, then sleeps; the loop ends when the tile is
	/// inactive or when the status decrements make the flower dead.
	/// </summary>
	private IEnumerator FlowerTimer()
	{
		this.UpdateBubbleMode(GardenTileItem.BubbleMode.NONE, string.Empty, string.Empty, string.Empty);
		if (this.objectType != GardenHelper.ObjectType.GARDEN || this.product == null)
		{
			yield break;
		}
		while (base.gameObject.activeInHierarchy && this.bAlive)
		{
			if (this.product.helper != null)
			{
				this.UpdateBubbleMode(GardenTileItem.BubbleMode.HELPED, this.product.helper.sex, this.product.helper.w, this.product.helper.f);
			}
			TimeSpan t;
			double t2 = -1.0;
			double t_water = -1.0;
			// Water is due time_water seconds after the last watering, and it is needed once that
			// moment has passed.
			this.reqWaterTime = this.product.last_water_time.AddSeconds((double)NetManager.gardenTimeInfo.time_water);
			t = this.reqWaterTime - NetManager.ServerTime;
			t_water = t.TotalSeconds;
			this.bNeedWater = (t_water <= 0.0);
			this.reqFertTime = this.product.last_fertilizer_time.AddSeconds((double)NetManager.gardenTimeInfo.time_fertilizer);
			// Once a flower is harvestable, fertilizer is no longer needed; since bNeedFert is
			// then false, a showing FERT bubble is reset to NONE.
			if (!this.IsHarvestFlower)
			{
				t = this.reqFertTime - NetManager.ServerTime;
				t2 = t.TotalSeconds;
				this.bNeedFert = (t2 <= 0.0);
			}
			else if (this.bNeedFert)
			{
				this.bNeedFert = false;
				if (this.nowBubble == GardenTileItem.BubbleMode.FERT)
				{
					this.UpdateBubbleMode((!this.bNeedFert) ? GardenTileItem.BubbleMode.NONE : GardenTileItem.BubbleMode.FERT, string.Empty, string.Empty, string.Empty);
				}
			}
			// Decay: each time a time_status period passes, status drops by one and the reference
			// moves forward one period. Example with time_status 3600: a reference 3700 seconds
			// ago gives t = -100, status goes down one, and the next decay is 3500 seconds away.
			DateTime water_time = this.product.last_water_dn_time.AddSeconds((double)NetManager.gardenTimeInfo.time_status);
			t = water_time - NetManager.ServerTime;
			double t_water2 = t.TotalSeconds;
			if (t_water2 <= 0.0)
			{
				// The status is lowered only on this local copy, and the image is redrawn to match
				// it.
				this.product.status--;
				this.product.last_water_dn_time = this.product.last_water_dn_time.AddSeconds((double)NetManager.gardenTimeInfo.time_status);
				this.UpdateImage();
			}
			DateTime fert_time = this.product.last_fertilizer_dn_time.AddSeconds((double)NetManager.gardenTimeInfo.time_status);
			t = fert_time - NetManager.ServerTime;
			double t_fert = t.TotalSeconds;
			if (t_fert <= 0.0)
			{
				this.product.status--;
				this.product.last_fertilizer_dn_time = this.product.last_fertilizer_dn_time.AddSeconds((double)NetManager.gardenTimeInfo.time_status);
				this.UpdateImage();
			}
			// Water takes priority over fertilizer; a product with a helper still shows HELPED.
			if (this.bNeedWater)
			{
				this.UpdateBubbleMode(GardenTileItem.BubbleMode.WATER, string.Empty, string.Empty, string.Empty);
			}
			else if (this.bNeedFert)
			{
				this.UpdateBubbleMode(GardenTileItem.BubbleMode.FERT, string.Empty, string.Empty, string.Empty);
			}
			// The coroutine sleeps until the nearest positive deadline, so {-5, 120, 30, 600}
			// waits 30 seconds. Unset (-1) and passed values are skipped, including decay values
			// that were just advanced, and if no deadline is positive it waits 1 second.
			double[] deadlines = new double[]
			{
				t_water,
				t2,
				t_water2,
				t_fert
			};
			float result = float.MaxValue;
			for (int i = 0; i < deadlines.Length; i++)
			{
				if (deadlines[i] > 0.0 && deadlines[i] < (double)result)
				{
					result = (float)deadlines[i];
				}
			}
			yield return WaitSecond.Get((result != float.MaxValue) ? result : 1f);
		}
		yield break;
	}

	/// <summary>
	/// GREAT and GOOD share variant 1, while NORMAL and BAD use their enum value. For SERIOUS and
	/// DEAD, flower ids below 100 drop to their multiple of ten, so 37 becomes 30. Any other status
	/// gives an empty name.
	/// </summary>
	private string GetFlowerSpriteName(int pLvl, int pStatus, int pFlower)
	{
		string result = string.Empty;
		bool keepFlowerId = pFlower >= 100;
		GardenHelper.FlowerStatus flowerStatus = GardenHelper.GetFlowerStatus(pStatus);
		switch (flowerStatus)
		{
		case GardenHelper.FlowerStatus.GREAT:
		case GardenHelper.FlowerStatus.GOOD:
			result = string.Format(GardenHelper.PREFIX_FLOWER_NAME, pLvl, pFlower, 1);
			break;
		case GardenHelper.FlowerStatus.NORMAL:
		case GardenHelper.FlowerStatus.BAD:
			result = string.Format(GardenHelper.PREFIX_FLOWER_NAME, pLvl, pFlower, (int)flowerStatus);
			break;
		case GardenHelper.FlowerStatus.SERIOUS:
		case GardenHelper.FlowerStatus.DEAD:
			result = string.Format(GardenHelper.PREFIX_FLOWER_NAME, pLvl, (!keepFlowerId) ? (pFlower - pFlower % 10) : pFlower, (int)flowerStatus);
			break;
		}
		return result;
	}

	private void UpdateBubbleMode(GardenTileItem.BubbleMode pBubbleMode, string pGender = "", string pHair = "", string pFace = "")
	{
		// A product with a helper always forces HELPED, whatever mode was requested.
		this.nowBubble = ((this.product == null || this.product.helper == null) ? pBubbleMode : GardenTileItem.BubbleMode.HELPED);
		this.ActivateBubble(this.nowBubble != GardenTileItem.BubbleMode.NONE);
		this.avatarThumb.gameObject.SetActive(this.nowBubble == GardenTileItem.BubbleMode.HELPED);
		this.imgBubble.gameObject.SetActive(this.nowBubble != GardenTileItem.BubbleMode.NONE && this.nowBubble != GardenTileItem.BubbleMode.HELPED);
		if (this.nowBubble == GardenTileItem.BubbleMode.HELPED)
		{
			this.avatarThumb.SetData(this.product.helper.sex, this.product.helper.w, this.product.helper.f, this.product.helper.photo, false);
		}
		else if (this.nowBubble != GardenTileItem.BubbleMode.NONE)
		{
			int bubbleValue = (int)this.nowBubble;
			// Sprites are offset by one because NONE has no sprite.
			this.imgBubble.sprite = this.sprBubbles[bubbleValue - 1];
		}
	}

	private void ActivateBubble(bool pActivate)
	{
		// The bubble can never show while the mode is NONE.
		this.objBubble.SetActive((this.nowBubble != GardenTileItem.BubbleMode.NONE) ? pActivate : false);
	}

	private void UpdateFunctionalItem()
	{
		// Only trees with the GET_RB or GET_DN skill have timers; other functional items are left
		// as they are.
		GardenHelper.SkillType skillType = GardenHelper.ConvertToSkillType(this.gardenItem.skill);
		if (skillType == GardenHelper.SkillType.GET_RB || skillType == GardenHelper.SkillType.GET_DN)
		{
			this.HideDnTreeEffect();
			this.HideRbTreeEffect();
			// Any running timers are stopped before both start again, so repeated calls run one
			// copy of each. The existing tree effects are hidden first so the timer
			// decides when they reappear.
			base.StopCoroutine("TreeTimer");
			base.StopCoroutine("DestoryTimer");
			base.StartCoroutine("TreeTimer", skillType == GardenHelper.SkillType.GET_RB);
			base.StartCoroutine("DestoryTimer");
		}
	}

	private IEnumerator TreeTimer(bool pIsRuby)
	{
		// The tree ripens a ruby or non-ruby tree interval after last_status_time. If that moment
		// has passed, the effect spawns without waiting.
		DateTime expireTime = this.product.last_status_time.AddSeconds((double)((!pIsRuby) ? NetManager.gardenTimeInfo.time_dn_tree : NetManager.gardenTimeInfo.time_rb_tree));
		this.bHarvestFunc = (expireTime < NetManager.ServerTime);
		if (!this.bHarvestFunc)
		{
			TimeSpan t = expireTime - NetManager.ServerTime;
			yield return WaitSecond.Get((float)t.TotalSeconds);
		}
		this.bHarvestFunc = true;
		if (pIsRuby)
		{
			this.SpawnRbTreeEffect();
		}
		else
		{
			this.SpawnDnTreeEffect();
		}
		yield break;
	}

	private IEnumerator DestoryTimer()
	{
		// When the product has already expired, the callback runs right away, inside the
		// StartCoroutine call.
		TimeSpan t = this.product.expiration_time - NetManager.ServerTime;
		if (t.TotalSeconds > 0.0)
		{
			yield return WaitSecond.Get((float)t.TotalSeconds);
		}
		if (this.onExpireTileCallback != null)
		{
			this.onExpireTileCallback(this);
		}
		yield break;
	}

	public void UpdateToolAction(GardenTileItem.BubbleMode pBubbleMode)
	{
		// Tool modes apply to empty tiles and to products of type 1. Other products keep their current bubble.
		if (this.product != null && this.product.type != 1)
		{
			return;
		}
		// HIDE and HELPED have no case, so those modes are only stored and the display is left
		// unchanged.
		this.nowBubble = pBubbleMode;
		switch (this.nowBubble)
		{
		case GardenTileItem.BubbleMode.SEED:
			this.UpdateSeedMode();
			break;
		case GardenTileItem.BubbleMode.WATER:
			this.UpdateWaterMode();
			break;
		case GardenTileItem.BubbleMode.FERT:
			this.UpdateFertMode();
			break;
		case GardenTileItem.BubbleMode.SICKLE:
			this.UpdateSickleMode();
			break;
		case GardenTileItem.BubbleMode.NONE:
			this.UpdateNormalMode();
			break;
		case GardenTileItem.BubbleMode.HELP:
			this.UpdateHelpMode();
			break;
		}
	}

	private void UpdateNormalMode()
	{
		GardenHelper.SkillType skillType = GardenHelper.ConvertToSkillType(this.gardenItem.skill);
		// The image is hidden only for an empty open-garden plot.
		this.imgObject.gameObject.SetActive(this.product != null || skillType != GardenHelper.SkillType.OPEN_GARDEN);
		if (this.product != null)
		{
			this.UpdateFlowerStatus();
		}
		else
		{
			this.UpdateBubbleMode(GardenTileItem.BubbleMode.NONE, string.Empty, string.Empty, string.Empty);
		}
		this.UpdateSelected(false);
		this.imgAble.gameObject.SetActive(false);
	}

	private void UpdateSeedMode()
	{
		GardenHelper.SkillType skillType = GardenHelper.ConvertToSkillType(this.gardenItem.skill);
		bool canSeed = false;
		// Only an empty open-garden plot gets the SEED bubble and the able marker; items with
		// other skills keep their markers as they were.
		if (skillType == GardenHelper.SkillType.OPEN_GARDEN)
		{
			canSeed = this.product == null;
			this.imgAble.gameObject.SetActive(canSeed);
			this.imgSelected.gameObject.SetActive(false);
		}
		else if (skillType == GardenHelper.SkillType.NONE)
		{
			this.imgAble.gameObject.SetActive(false);
			this.imgSelected.gameObject.SetActive(false);
		}
		this.UpdateBubbleMode((!canSeed) ? GardenTileItem.BubbleMode.NONE : GardenTileItem.BubbleMode.SEED, string.Empty, string.Empty, string.Empty);
	}

	private void UpdateWaterMode()
	{
		this.UpdateBubbleMode((!this.bNeedWater) ? GardenTileItem.BubbleMode.NONE : GardenTileItem.BubbleMode.WATER, string.Empty, string.Empty, string.Empty);
	}

	private void UpdateFertMode()
	{
		this.UpdateBubbleMode((!this.bNeedFert) ? GardenTileItem.BubbleMode.NONE : GardenTileItem.BubbleMode.FERT, string.Empty, string.Empty, string.Empty);
	}

	private void UpdateSickleMode()
	{
		// The sickle is offered for any garden product, alive or dead.
		this.UpdateBubbleMode((this.objectType == GardenHelper.ObjectType.GARDEN && this.product != null) ? GardenTileItem.BubbleMode.SICKLE : GardenTileItem.BubbleMode.NONE, string.Empty, string.Empty, string.Empty);
	}

	private void UpdateHelpMode()
	{
		// Empty tiles keep their bubble unchanged; a product without a helper gets HELP, and one
		// with a helper gets HELPED.
		if (this.product == null)
		{
			return;
		}
		this.UpdateBubbleMode((this.product != null && this.product.helper == null) ? GardenTileItem.BubbleMode.HELP : GardenTileItem.BubbleMode.HELPED, string.Empty, string.Empty, string.Empty);
	}

	private void AddEffectList(GameObject pObj, Vector3 pLocalPos, Vector3 pLocalScale)
	{
		pObj.transform.SetParent(this.effectTrans);
		pObj.transform.localPosition = pLocalPos;
		pObj.transform.localScale = pLocalScale;
		pObj.transform.localRotation = Quaternion.identity;
		// Toggling the object off and then on re-enables a reused effect from scratch, even if it
		// was already active; the Contains check keeps the list free of duplicates.
		pObj.SetActive(false);
		pObj.SetActive(true);
		if (!this.effectList.Contains(pObj))
		{
			this.effectList.Add(pObj);
		}
	}

	/// <summary>
	/// Each spawn method follows the same pattern: reuse an existing instance by name, otherwise
	/// instantiate it from resources, and give up if nothing was loaded.
	/// </summary>
	private void SpawnBloomEffect()
	{
		GameObject effect = this.FindEffectObject(GardenHelper.GARDEN_FULLBLOOM_EFFECT);
		if (effect == null)
		{
			effect = (global::UnityEngine.Object.Instantiate(ResourceManager.LoadGardenEffect(GardenHelper.GARDEN_FULLBLOOM_EFFECT)) as GameObject);
		}
		if (effect == null)
		{
			return;
		}
		this.AddEffectList(effect, new Vector3(0f, 15f, 0f), new Vector3(150f, 150f, 150f));
	}

	private void SpawnWiltEffect()
	{
		GameObject effect = this.FindEffectObject(GardenHelper.GARDEN_WILT_EFFECT);
		if (effect == null)
		{
			effect = (global::UnityEngine.Object.Instantiate(ResourceManager.LoadGardenEffect(GardenHelper.GARDEN_WILT_EFFECT)) as GameObject);
		}
		if (effect == null)
		{
			return;
		}
		// The wilt effect sits 35 units below the anchor at a slightly smaller scale than the
		// bloom effect.
		this.AddEffectList(effect, new Vector3(0f, -35f, 0f), new Vector3(140f, 140f, 140f));
	}

	private void SpawnTouchEffect()
	{
		GameObject effect = this.FindEffectObject(GardenHelper.GARDEN_TOUCH_EFFECT);
		if (effect == null)
		{
			effect = (global::UnityEngine.Object.Instantiate(ResourceManager.LoadGardenEffect(GardenHelper.GARDEN_TOUCH_EFFECT)) as GameObject);
		}
		if (effect == null)
		{
			return;
		}
		// The touch effect is centered on the anchor.
		this.AddEffectList(effect, Vector3.zero, new Vector3(72f, 72f, 72f));
	}

	private void SpawnRbTreeEffect()
	{
		GameObject effect = this.FindEffectObject(GardenHelper.GARDEN_RB_TREE_EFFECT);
		if (effect == null)
		{
			effect = (global::UnityEngine.Object.Instantiate(ResourceManager.LoadGardenEffect(GardenHelper.GARDEN_RB_TREE_EFFECT)) as GameObject);
		}
		if (effect == null)
		{
			return;
		}
		// Both tree effects sit 25 units above the anchor at scale 60.
		this.AddEffectList(effect, new Vector3(0f, 25f, 0f), new Vector3(60f, 60f, 60f));
	}

	private void HideRbTreeEffect()
	{
		GameObject effect = this.FindEffectObject(GardenHelper.GARDEN_RB_TREE_EFFECT);
		if (effect != null)
		{
			// A hidden effect stays in effectList, so the next spawn reuses it.
			effect.SetActive(false);
		}
	}

	private void SpawnDnTreeEffect()
	{
		GameObject effect = this.FindEffectObject(GardenHelper.GARDEN_DN_TREE_EFFECT);
		if (effect == null)
		{
			effect = (global::UnityEngine.Object.Instantiate(ResourceManager.LoadGardenEffect(GardenHelper.GARDEN_DN_TREE_EFFECT)) as GameObject);
		}
		if (effect == null)
		{
			return;
		}
		this.AddEffectList(effect, new Vector3(0f, 25f, 0f), new Vector3(60f, 60f, 60f));
	}

	private void HideDnTreeEffect()
	{
		GameObject effect = this.FindEffectObject(GardenHelper.GARDEN_DN_TREE_EFFECT);
		if (effect != null)
		{
			effect.SetActive(false);
		}
	}

	private GameObject FindEffectObject(string pName)
	{
		GameObject result = null;
		for (int i = 0; i < this.effectList.Count; i++)
		{
			// The match is on a substring because Unity appends "(Clone)" to the names of
			// instantiated objects; the first match is returned.
			if (this.effectList[i].name.Contains(pName))
			{
				result = this.effectList[i];
				break;
			}
		}
		return result;
	}
}
