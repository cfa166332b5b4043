/*
 * Draws one stage node on a story map: size and boss badge, a background chosen by normal or elite
 * mode and boss state, a daily clear counter, star rating, NPC portrait and a pulsing on-air
 * marker for the current stage. UpdateRecordData should follow UpdateTransform, because
 * UpdateStageState replaces the background sprite that UpdateTransform set. At most one on-air
 * coroutine is kept in onAirRoutine; it is stopped before a restart and when the object is
 * disabled.
 */
using GameLib;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ItemStageSlot : UIBehaviour
{
	public Sprite sprNormalBoss;

	public Sprite sprEliteBoss;

	public Sprite sprNormal;

	public Sprite sprElite;

	public Sprite sprStarEnable;

	public Sprite sprStarDisable;

	public Sprite sprOnAir_1;

	public Sprite sprOnAir_2;

	public Button btnSlot;

	public Image imgBg;

	public Image imgNpc;

	public Image imgOnAir;

	public GameObject objOnAir;

	public GameObject objLimit;

	public GameObject objBoss;

	public Text txtStageNum;

	public Text txtLimit;

	public Image[] imgStars;

	private Coroutine onAirRoutine;

	protected override void OnDisable()
	{
		StopOnAirAnimation();
	}

	public void UpdateTransform(int episode, int stage, bool isBoss)
	{
		// Non-boss stages are drawn at 80% scale and show the episode-stage number; boss stages
		// show the boss object instead.
		base.transform.localScale = ((!isBoss) ? new Vector3(0.8f, 0.8f, 0.8f) : Vector3.one);
		imgBg.sprite = ((!isBoss) ? sprNormal : sprNormalBoss);
		objBoss.gameObject.SetActive(isBoss);
		txtStageNum.gameObject.SetActive(!isBoss);
		txtStageNum.text = $"{episode} - {stage}";
	}

	public void UpdateRecordData(UIHelper.StageState state, GameLib.StoryParam param, GameLib.NetData.SenarioRecord record)
	{
		bool isMaxMode = UIHelper.ISScenarioMax(param.storytype);
		// The daily limit appears only in capped modes, for a cleared stage that has a record, as
		// today_clear over the mode's cap.
		UpdateStageLimit(isMaxMode && (state == UIHelper.StageState.ClearBoss || state == UIHelper.StageState.ClearNomarl), record);
		UpdateStageState(isMaxMode, state);
		UpdateStarInfo((record == null) ? 0 : record.rating);
		UpdateNpcInfo(param);
	}

	private void UpdateStageLimit(bool bActive, GameLib.NetData.SenarioRecord record)
	{
		bool showLimit = bActive && record != null;
		objLimit.SetActive(showLimit);
		if (showLimit)
		{
			txtLimit.text = $"{record.today_clear}/{UIHelper.ScenarioMaxClearCount(record.mode)}";
		}
	}

	private void UpdateStageState(bool pisMaxMode, UIHelper.StageState state)
	{
		if (pisMaxMode)
		{
			// Boss backgrounds are chosen by whether the state's enum name contains "Boss".
			imgBg.sprite = ((!state.ToString().Contains("Boss")) ? sprElite : sprEliteBoss);
		}
		else
		{
			imgBg.sprite = ((!state.ToString().Contains("Boss")) ? sprNormal : sprNormalBoss);
		}
		objOnAir.SetActive(state == UIHelper.StageState.OnBoss || state == UIHelper.StageState.OnNomarl);
		// activeInHierarchy is checked because Unity cannot start a coroutine on an inactive
		// object.
		if (objOnAir.activeInHierarchy)
		{
			StopOnAirAnimation();
			onAirRoutine = StartCoroutine(StartOnAirAnimation());
		}
	}

	private void StopOnAirAnimation()
	{
		if (onAirRoutine != null)
		{
			StopCoroutine(onAirRoutine);
			onAirRoutine = null;
		}
	}

	private void UpdateStarInfo(int rate)
	{
		// imgStars needs at least one entry; its parent holds the whole group, which is hidden
		// when the rating is 0, and a rating of 2 lights the first two stars.
		GameObject starGroup = imgStars[0].transform.parent.gameObject;
		starGroup.SetActive(rate != 0);
		for (int i = 0; i < imgStars.Length; i++)
		{
			bool isLit = i < rate;
			imgStars[i].sprite = ((!isLit) ? sprStarDisable : sprStarEnable);
		}
	}

	private void UpdateNpcInfo(GameLib.StoryParam param)
	{
		GameLib.NPCParam npcParam = GameLib.NetTable.GetNPCParam(param.npc1sn);
		imgNpc.sprite = GameLib.ResourceManager.LoadSpriteICO($"npc/{npcParam.key}");
	}

	private IEnumerator StartOnAirAnimation()
	{
		bool bImage = true;
		Transform onAir = imgOnAir.transform.parent.Find("imgOnAir");
		int tick = 0;
		// The loop ends once the slot leaves the hierarchy or no imgOnAir child is found.
		while (base.gameObject.activeInHierarchy && onAir != null)
		{
			// tick cycles 1..29,0, so the sprite swaps every 30 steps, about every 0.3 s at the
			// 0.01 s wait, frame rate permitting.
			tick = (int)Mathf.Repeat(tick + 1, 30f);
			if (tick == 0)
			{
				bImage = !bImage;
				imgOnAir.sprite = ((!bImage) ? sprOnAir_2 : sprOnAir_1);
			}
			// The scale swings between 0.5 and 1.5 along a sine curve.
			float scale = Mathf.Abs(Mathf.Sin(Time.time * 2.5f)) + 0.5f;
			onAir.localScale = new Vector3(scale, scale, 1f);
			yield return WaitSecond.Get(0.01f);
		}
	}
}
