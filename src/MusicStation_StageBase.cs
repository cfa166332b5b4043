/*
 * Runs a standalone music station stage. Awake prepares fonts, tables and a blank user, and
 * creates the station once. The Start coroutine then feeds it the mode and a disc built from
 * musicKey, phase and difficulty. It shows the track info, waits 3 s, plays the music and starts a
 * running time display.
 */
using UnityEngine;
using System.Collections;
using static GameLib.NetData;
using GameLib;
using System;
using System.Linq;

public class MusicStation_StageBase : MonoBehaviour
{
	[HideInInspector]
	public string musicKey;
	[HideInInspector]
	public int difficulty;
	[HideInInspector]
	public UIHelper.Phase phase;
	public GameObject loadMusicStation;
	[HideInInspector]
	public MUSICSTATION_CONTROLL_MODE mode;

	public UnityEngine.UI.Text musicTIme;

	MusicStationPVP musicStation;
	void Awake()
	{
		SingletonWithMono<FontManager>.Instance.Init();
		NetTable.LoadForce(true);
		var user = new User();
		user.deco = new Deco();
		NetManager.user = user;

		if (musicStation == null)
		{
			musicStation = ResourceManager.Instantiate<MusicStationPVP>(loadMusicStation, null);
		}
	}

	/// <summary>
	/// The NONE phase is never playable; BEATUP excludes phases whose value ends in 1, other modes
	/// allow phase values up to 43.
	/// </summary>
	public bool IsPlayable()
	{
		if (phase == UIHelper.Phase.NONE)
			return false;

		switch (mode)
		{
			// For example, phase value 21 gives 21 % 10 == 1 and is not playable, while 22 is
			// playable.
			case MUSICSTATION_CONTROLL_MODE.BEATUP: return ((int)phase % 10 != 1);
			default: return (int)phase <= 43;   
		}
	}

	IEnumerator Start()
	{
		// Waits one frame before driving the station, so the instance made in Awake has had a
		// frame to start.
		yield return 1;

		musicStation.SetControlMode(mode);
		musicStation.InsertDisc(new MusicStation.MusicStationDisc(musicKey, (int)phase, difficulty), new RandomIndexGenerator());
		yield return 1;

		StartCoroutine(musicStation.ShowMusicInfo());
		yield return new WaitForSeconds(3);

		musicStation.PlayMusic(GameLib.CrownHelper.CrownType.s);
		StartCoroutine(ShowTime());

		// Only difficulty 1 or 2 on a playable phase gets here. In BEATUP mode, the stage form
		// then receives a shuffled key order.
		if (IsPlayable() && difficulty.ContainEqualss(new[] { 1, 2 }))
		{
			if (mode == MUSICSTATION_CONTROLL_MODE.BEATUP)
			{
				var rnd = new System.Random();
				// Ordering by a fresh random number per element gives a random arrangement of the
				// six values 1 to 6.
				BaseStageForm<NetStageForm>.EnterTo.beatupKey = new byte[] { 1, 2, 3, 4, 5, 6 }.OrderBy(x => rnd.Next()).ToArray();

			}
			yield return new WaitForSeconds(1);

		}
	}

	IEnumerator ShowTime()
	{
		if (musicTIme == null)
		{
			yield break;
		}
		// Never exits on its own; every 0.1 s it shows played time over total time until the
		// coroutine stops.
		while (true)
		{
			yield return WaitSecond.Get(0.1f);
			musicTIme.text = string.Format("{0}/{1}", UIHelper.ConvertTIme(musicStation.musicPlayer.time), UIHelper.ConvertTIme(musicStation.musicInfo.time));
		}
	}
}
