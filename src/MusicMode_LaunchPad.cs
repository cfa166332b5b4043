/*
 * Runs the note board for a six-key rhythm mode. It picks note and background skins, keeps a pool
 * of note objects and drives a combo gauge. GenerateKeyNote asks NotePool for an item keyed by the
 * note's position value. A matching tracked item comes back untouched; otherwise a disposed item
 * is reused or a new one is cloned from the key-note prefab, then set up and shown. Init must run
 * before any note is requested, and SetDecoSkin writes the sprites onto that prefab object, which
 * later clones carry.
 */
using GameLib;
using GameLib.ScriptableData;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MusicStation_Beatup_Note : MonoBehaviour
{
	public string position;
	public float seq;
	public int key;
	public Image noteBG;
	public Sprite[] sprNote;
	public Transform[] targetTransform;
	public Transform[] startTransform;
	public Vector3 beginPos;
	public Vector3 targetPos;

	public void SetDecoSkin(MusicStation_BeatupSkin pBeatupNoteSprData)
	{
		// There is one sprite per pair of keys, taken from the first three skin entries, so the
		// skin needs at least three.
		this.sprNote = new Sprite[3];
		this.sprNote[0] = pBeatupNoteSprData.skinInfos[0].noteSprite;
		this.sprNote[1] = pBeatupNoteSprData.skinInfos[1].noteSprite;
		this.sprNote[2] = pBeatupNoteSprData.skinInfos[2].noteSprite;
	}

	public void Show(float pSeq)
	{
		this.Clear();
		RectTransform noteRect = base.gameObject.GetComponent<RectTransform>();
		if (this.key >= 1 && this.key <= 6)
		{
			// Keys 1 to 6 map to sprites by (key - 1) / 2: keys 1 and 2 give 0, 3 and 4 give 1, 5
			// and 6 give 2. For example, key 4 gives 3 / 2 = 1. The start and target arrays are
			// indexed by key - 1, so each needs six entries.
			this.noteBG.sprite = this.sprNote[(this.key - 1) / 2];
			Vector3 position = this.startTransform[this.key - 1].position;
			noteRect.position = position;
			this.beginPos = position;
			this.targetPos = this.targetTransform[this.key - 1].position;
		}
		else
		{
			this.Hide();
		}
		this.noteBG.gameObject.SetActive(true);
		// A negative pSeq keeps the seq already stored, for example the one written by
		// BeatupNoteItem.Set.
		if (pSeq >= 0f)
		{
			this.seq = pSeq;
		}
		noteRect.rotation = Quaternion.Euler(Vector3.zero);
		base.gameObject.SetActive(true);
	}

	public void Clear()
	{
		// Cancelling first stops a pending fade, whose completion would otherwise deactivate a
		// note that has just been reused. The colour reset then undoes the faded alpha.
		LeanTween.cancel(this.noteBG.rectTransform);
		this.noteBG.color = Color.white;
		this.noteBG.gameObject.SetActive(false);
	}

	public void Hide()
	{
		this.Clear();
		base.gameObject.SetActive(false);
	}

	public void Fadeout()
	{
		// Fades only the alpha to zero over 0.25 seconds, then deactivates the whole note. Clear
		// cancels this tween.
		LeanTween.color(this.noteBG.rectTransform, new Color(1f, 1f, 1f, 0f), 0.25f).setEase(LeanTweenType.easeOutSine).setOnComplete(delegate()
		{
			base.gameObject.SetActive(false);
		});
	}

	/// <summary>
	/// Any deactivation, including the end of Fadeout, resets the background through Hide.
	/// </summary>
	private void OnDisable()
	{
		this.Hide();
	}
}
[Serializable]
public class BeatupNoteItem
{
	public BeatupNoteParam.BeatupNote param;
	public GameObject item;
	public MusicStation_Beatup_Note script;
	public bool isDispose;

	public BeatupNoteItem()
	{
	}

	/// <summary>
	/// The server key is zero-based and the note key is one-based, so server key 0 becomes key 1.
	/// The item is left inactive, and the caller must call Show.
	/// </summary>
	public void Set(BeatupNoteParam.BeatupNote pParam, int pServerKey)
	{
		this.param = pParam;
		this.script = this.item.transform.GetComponent<MusicStation_Beatup_Note>();
		this.script.position = pParam.position.ToString();
		this.script.key = pServerKey + 1;
		this.script.seq = pParam.position;
		this.isDispose = false;
		this.item.SetActive(false);
	}
}
public class NotePool : SingletonWithMono<NotePool>
{
	public List<BeatupNoteItem> notePool;
	public GameObject prefab;
	public Transform parent;

	public void Initialize(GameObject pPrefab, Transform pParent)
	{
		this.prefab = pPrefab;
		this.parent = pParent;
		this.notePool = new List<BeatupNoteItem>();
	}

	/// <summary>
	/// Items are matched by exact float equality on position. A match returns early and is neither
	/// re-shown nor re-added. A reused or newly created item is set up, shown and appended to the
	/// list.
	/// </summary>
	public BeatupNoteItem GetPoolNote(BeatupNoteParam.BeatupNote pParam, int pServerKey)
	{
		BeatupNoteItem beatupNoteItem = null;
		for (int j = 0; j < this.notePool.Count; j++)
		{
			if (this.notePool[j].param.position == pParam.position)
			{
				beatupNoteItem = this.notePool[j];
				break;
			}
		}
		if (beatupNoteItem != null)
		{
			return beatupNoteItem;
		}
		for (int i = 0; i < this.notePool.Count; i++)
		{
			if (this.notePool[i].isDispose)
			{
				beatupNoteItem = this.notePool[i];
				break;
			}
		}
		if (beatupNoteItem != null)
		{
			beatupNoteItem.Set(pParam, pServerKey);
			beatupNoteItem.script.Show(pParam.position);
		}
		else
		{
			beatupNoteItem = new BeatupNoteItem();
			beatupNoteItem.item = UnityEngine.Object.Instantiate<GameObject>(this.prefab, this.parent);
			beatupNoteItem.Set(pParam, pServerKey);
			beatupNoteItem.script.Show(pParam.position);
		}
		this.notePool.Add(beatupNoteItem);
		return beatupNoteItem;
	}

	/// <summary>
	/// Only the first item with this position is marked, and positions not found are ignored. The
	/// note stays visible; the mark only makes it reusable by GetPoolNote.
	/// </summary>
	public void SetDispose(float pPosition)
	{
		BeatupNoteItem beatupNoteItem = null;
		for (int i = 0; i < this.notePool.Count; i++)
		{
			if (this.notePool[i].param.position == pPosition)
			{
				beatupNoteItem = this.notePool[i];
				break;
			}
		}
		if (beatupNoteItem == null)
		{
			return;
		}
		beatupNoteItem.isDispose = true;
	}
}
public class MusicStation_Beatup_NoteBoard : MonoBehaviour, IMusiStationNoteBoard
{
	/// <summary>
	/// Divisor for the gauge fill in SetGauge.
	/// </summary>
	private readonly int MAX_GAUGE;

	private MusicStation_BeatupSkin _beatupNoteSprData;

	private NoteSkinAsset beatupSkinInfo;

	public GameObject keynoteSrc;
	public GameObject comboText;
	public List<MusicStation_Beatup_Note> noteProps;
	public Image beatupBg;
	public Image[] beatupBarBgs;
	public GameObject baseNoteBoard;
	public GameObject baseNoteBoardButton;
	public Text txtComboCount;
	public Slider beatUpGause;
	public RectTransform trParent;
	public RectTransform[] trKey;

	public NotePool notePool;

	private MusicStation musicStation;

	public MusicStation_BeatupSkin beatupNoteSprData
	{
		get
		{
			return this._beatupNoteSprData;
		}
	}

	public GameObject GenerateKeyNote(BeatupNoteParam.BeatupNote pNote, int pServerKey)
	{
		return this.notePool.GetPoolNote(pNote, pServerKey).item.gameObject;
	}

	public void SetDispose(float pPosition)
	{
		this.notePool.SetDispose(pPosition);
	}

	public void SetDecoSkin(NoteSkinAsset[] pNoteSkinAssets, DecoSkinAsset pNoteBgAsset, MUSICSTATION_NOTE_SKIN pSkinType)
	{
		// If there is no user, or the k part is "kn0001", the second supplied asset is used. A
		// default k id uses the first asset. Any other id loads "<id>.asset", and a failed load
		// falls back to the first asset.
		if (NetManager.user == null || NetManager.user.IsDecoSkinId(UIHelper.PartsCostume.k, "kn0001"))
		{
			this.beatupSkinInfo = pNoteSkinAssets[1];
		}
		else if (NetManager.user == null || NetManager.user.IsDefaultDecoSkinId(UIHelper.PartsCostume.k))
		{
			this.beatupSkinInfo = pNoteSkinAssets[0];
		}
		else
		{
			this.beatupSkinInfo = ResourceManager.LoadDecoSkin<NoteSkinAsset>(string.Format("{0}.asset", NetManager.user.GetDecoSkinId(UIHelper.PartsCostume.k)));
		}
		if (this.beatupSkinInfo == null)
		{
			this.beatupSkinInfo = pNoteSkinAssets[0];
		}

		this._beatupNoteSprData = this.beatupSkinInfo.beatupSkin;
		this.keynoteSrc.GetComponent<MusicStation_Beatup_Note>().SetDecoSkin(this._beatupNoteSprData);

		DecoSkinAsset decoSkinAsset;
		// The background follows the same rule with the h part: the default id or a failed load
		// uses pNoteBgAsset.
		if (NetManager.user == null || NetManager.user.IsDefaultDecoSkinId(UIHelper.PartsCostume.h))
		{
			decoSkinAsset = pNoteBgAsset;
		}
		else
		{
			decoSkinAsset = ResourceManager.LoadDecoSkin<DecoSkinAsset>(string.Format("{0}.asset", NetManager.user.GetDecoSkinId(UIHelper.PartsCostume.h)));
		}
		if (decoSkinAsset == null)
		{
			decoSkinAsset = pNoteBgAsset;
		}

		this.beatupBg.sprite = decoSkinAsset.decoSkin.GetSkinSprite(UIHelper.SkinDetailType.BEATUP_BG).targetSpr;
		// Detail types 4-6 fill the bar backgrounds 0-2, and indices past the array length are
		// skipped. For types 5 and 6, a missing sprite falls back to the BEATUP_KEYBOX (type 4) sprite.
		for (int i = 4; i <= 6; i++)
		{
			MusicStation_DecoSkin.SkinSprite skinSprite = decoSkinAsset.decoSkin.GetSkinSprite((UIHelper.SkinDetailType)i);
			if (i - 4 < this.beatupBarBgs.Length)
			{
				if (i > 4 && skinSprite == null)
				{
					this.beatupBarBgs[i - 4].sprite = decoSkinAsset.decoSkin.GetSkinSprite(UIHelper.SkinDetailType.BEATUP_KEYBOX).targetSpr;
				}
				else
				{
					this.beatupBarBgs[i - 4].sprite = skinSprite.targetSpr;
				}
			}
		}
	}

	/// <summary>
	/// Adds a NotePool only when none is assigned. Calling it again replaces the tracked list but
	/// leaves objects already created in the scene.
	/// </summary>
	public void Init()
	{
		if (this.notePool == null)
		{
			this.notePool = base.gameObject.AddComponent<NotePool>();
		}
		this.notePool.Initialize(this.keynoteSrc, this.trParent);
	}

	public Vector3[] GetSuccessNotesPos()
	{
		List<Vector3> list = new List<Vector3>();
		return list.ToArray();
	}

	/// <summary>
	/// In observer mode nothing is shown and musicStation is not stored, and GetTotalCorrectCount
	/// depends on that stored reference.
	/// </summary>
	public void Show(string pNoteData, bool isFinish, MusicStation pMusicStation)
	{
		if (pMusicStation.isObserverMode)
		{
			return;
		}
		this.musicStation = pMusicStation;
		this.baseNoteBoard.SetActive(true);
		this.baseNoteBoardButton.SetActive(true);
		this.trParent.gameObject.SetActive(true);
	}

	public void Hide(bool pIsShowHideEffect)
	{
		this.baseNoteBoard.SetActive(false);
		this.baseNoteBoardButton.SetActive(false);
		this.trParent.gameObject.SetActive(false);
	}

	public bool GetIsCorrect()
	{
		return true;
	}

	/// <summary>
	/// Outside tournament mode the multiplier is 1. Inside it, the two skill values are added to 1;
	/// for example, 0.1 and 0.05 give 1.15.
	/// </summary>
	public float GetTotalCorrectCount()
	{
		float multiplier = 0f;
		if (BaseStageForm<NetStageForm>.EnterTo.isTournamentMode)
		{
			multiplier += this.musicStation.ActiveSkill(CrownHelper.CrownEffect.TournamentTeamScore, DynamicEnvironment.TournamentTeamIdx, 0f, new object[0]);
			multiplier += this.musicStation.ActiveSkill(CrownHelper.CrownEffect.TournamentModeScore, DynamicEnvironment.TournamentModeIdx, 0f, new object[0]);
			multiplier = 1f + multiplier;
		}
		else
		{
			multiplier = 1f;
		}
		return CrownHelper.BombScoreCalculator(this.musicStation, multiplier);
	}

	public int GetBunusScore(MUSICSTATION_TOUCH_TEMPO_JUDGE pJudge)
	{
		return 0;
	}

	public void SetNoteTouch(string pKey)
	{
	}

	public void SetTempoTouch()
	{
	}

	/// <summary>
	/// A combo of zero or less hides the label and empties the gauge. Otherwise combo 12 shows
	/// "x12" and fills 12 / MAX_GAUGE of the gauge. The label then scales to 1.2 for 0.1 seconds
	/// and back. Cancelling first stops tweens from quick repeated calls from stacking.
	/// </summary>
	public void SetGauge(int pCombo)
	{
		if (pCombo <= 0)
		{
			this.comboText.SetActive(false);
			this.beatUpGause.value = 0f;
		}
		else
		{
			this.txtComboCount.text = string.Format("x{0}", pCombo.ToString());
			this.comboText.SetActive(true);
			this.beatUpGause.value = (float)pCombo / (float)this.MAX_GAUGE;
			LeanTween.cancel(this.comboText);
			LeanTween.scale(this.comboText, new Vector3(1.2f, 1.2f, 1.2f), 0.1f).setEase(LeanTweenType.easeInOutSine).setOnComplete(delegate()
			{
				LeanTween.scale(this.comboText, new Vector3(1f, 1f, 1f), 0.1f);
			});
		}
	}
}
/// <summary>
/// Holds one song's key and its note list. InitNote clears the previous notes before copying, so
/// repeated calls do not accumulate.
/// </summary>
public class ActiveBeatupNote
{
	public string musicID;

	public List<BeatupNoteParam.BeatupNote> noteList = new List<BeatupNoteParam.BeatupNote>();

	public void InitNote(BeatupNoteParam pParam)
	{
		this.musicID = pParam.music_key;
		this.noteList.Clear();
		this.noteList.AddRange(pParam.GetNoteList());
	}
}
