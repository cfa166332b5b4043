/*
 * A roulette variant that only reactivates its objects when enabled and ignores starts.
 */
using GameLib;

using UnityEngine;
using UnityEngine.UI;

public class UIRouletteRound : UIRoulette {
	private void OnEnable() {
		for(int i = 0; i < activeObject.Length; i++) {
			activeObject[i].SetActive(true);
		}
	}

	protected override void StartAction() {
	}
}
