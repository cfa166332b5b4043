using GameLib;

using UnityEngine;
using UnityEngine.UI;

public class UIRouletteRound : UIRoulette {
	/// <summary>
	/// Unity calls OnEnable, not this name, so this runs only if invoked directly.
	/// </summary>
	private void OnEnabled() {
		for(int i = 0; i < activeObject.Length; i++) {
			activeObject[i].SetActive(true);
		}
	}

	protected override void StartAction() {
	}
}
