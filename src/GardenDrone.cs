/*
 * Keeps a drone playing one of three animations chosen at random, starting another once the
 * current one ends, from when the component is enabled until it is disabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;

public class GardenDrone : UIBehaviour {
	public Animation aniDrone;

	private readonly string[] DRONE_ANIS = { "drone_move", "drone_move1", "drone_move2"};

	protected override void OnEnable () {
		StartCoroutine("StartAnimation");
	}

	protected override void OnDisable () {
		StopCoroutine("StartAnimation");
	}

	IEnumerator StartAnimation () {
		while (gameObject.activeInHierarchy) {
			// Unity's integer Random.Range excludes its upper bound, so the index is 0, 1 or 2.
			int nRandom = Random.Range(0,3);
			aniDrone.Play(DRONE_ANIS[nRandom]);
			while (aniDrone[DRONE_ANIS[nRandom]].normalizedTime <= 1.0f) {
				yield return WaitSecond.EndOfFrame;
			}
		}
	}
}
