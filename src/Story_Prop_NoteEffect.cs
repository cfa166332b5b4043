/*
 * Pooled pop-up effects for hits: a score number, a bonus-score image and a fever-coin object.
 * Start clones slot 0 of each array into the later slots under the same parent, then hides every
 * slot. Each Show coroutine takes a hidden pooled slot, places it at the given position, shows it,
 * animates or waits, then hides it so it can be reused. Callers run them with StartCoroutine after
 * Start, and the arrays must be at least as long as the indexes Start writes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Story_Prop_NoteEffect : MonoBehaviour {

	public Text[] normalAttackDmg;
	public Text[] criticalAttackDmg;
	public Image[] dodgeAttackDmg;
	public Image[] bonusScoreDmg;

	public GameObject[] effectFeverCoin;

	#region MonoBehaviour
	void Start () {

		// SetParent keeps world placement by default, which can change scale, so each clone's
		// localScale is reset to one.
		for (int i = 1; i < 9; i++) {
			this.normalAttackDmg		[i] = (GameObject.Instantiate (this.normalAttackDmg[0].gameObject)).GetComponent<Text> ();
			this.normalAttackDmg		[i].transform.SetParent (this.normalAttackDmg[0].transform.parent);
			this.normalAttackDmg		[i].transform.localScale = Vector3.one;
			this.normalAttackDmg		[i].gameObject.SetActive (false);
		}
		// Slot 0 only serves as the template, and every search starts at index 1, so it is never
		// shown.
		this.normalAttackDmg [0].gameObject.SetActive (false);

		for (int i = 1; i < 9; i++) {
			this.criticalAttackDmg		[i] = (GameObject.Instantiate (this.criticalAttackDmg[0].gameObject)).GetComponent<Text> ();
			this.criticalAttackDmg		[i].transform.SetParent (this.criticalAttackDmg[0].transform.parent);
			this.criticalAttackDmg		[i].transform.localScale = Vector3.one;
			this.criticalAttackDmg		[i].gameObject.SetActive (false);
		}
		this.criticalAttackDmg [0].gameObject.SetActive (false);

		for (int i = 1; i < 9; i++) {
			this.dodgeAttackDmg			[i] = (GameObject.Instantiate (this.dodgeAttackDmg[0].gameObject)).GetComponent<Image> ();
			this.dodgeAttackDmg			[i].transform.SetParent (this.dodgeAttackDmg[0].transform.parent);
			this.dodgeAttackDmg			[i].transform.localScale = Vector3.one;
			this.dodgeAttackDmg			[i].gameObject.SetActive (false);
		}
		this.dodgeAttackDmg [0].gameObject.SetActive (false);

		for (int i = 1; i < 9; i++) {
			this.bonusScoreDmg			[i] = (GameObject.Instantiate (this.bonusScoreDmg[0].gameObject)).GetComponent<Image> ();
			this.bonusScoreDmg			[i].transform.SetParent (this.bonusScoreDmg[0].transform.parent);
			this.bonusScoreDmg			[i].transform.localScale = Vector3.one;
			this.bonusScoreDmg			[i].gameObject.SetActive (false);
		}
		this.bonusScoreDmg[0].gameObject.SetActive (false);

		// Coin clones fill slots 1 to 17, so this array needs 18 entries.
		for (int i = 1; i < 18; i++) {
			this.effectFeverCoin [i] = (GameObject.Instantiate (this.effectFeverCoin [0].gameObject));
			this.effectFeverCoin [i].transform.SetParent (this.effectFeverCoin [0].transform.parent);
			this.effectFeverCoin [i].transform.localScale = Vector3.one;
			this.effectFeverCoin [i].SetActive (false);
		}
		this.effectFeverCoin [0].SetActive (false);

	}
	#endregion





	public IEnumerator ShowBonusScore(Vector3 pPos){
		Image bItem = null;

		// The loop does not stop at the first match, so the highest free index wins. If slots 3
		// and 7 are hidden, slot 7 is used. If none are hidden, nothing is shown.
		for (int i = 1; i < 9; i++) {
			if (!this.bonusScoreDmg [i].gameObject.activeSelf) {
				bItem = this.bonusScoreDmg [i];
			}
		}

		if (bItem != null) {
			bItem.transform.position = pPos;
			bItem.gameObject.SetActive (true);

			// There are 20 steps, each nudging x by 0.01 and y by smoothDeltaTime times 5. At 60
			// fps that is about 0.083 units per step.
			for (int i = 0; i < 20; i++) {
				bItem.transform.Translate (0.01f, Time.smoothDeltaTime * 5f, 0);
				yield return WaitSecond.Get (0.01f);
			}

			yield return WaitSecond.Get (0.1f);
			bItem.gameObject.SetActive (false);
		}
	}

	public IEnumerator ShowScore(Vector3 pPos, int pScore){
		Text bItem = null;

		// Same last-free-slot search as ShowBonusScore, over the normal-hit texts.
		for (int i = 1; i < 9; i++) {
			if (!this.normalAttackDmg [i].gameObject.activeSelf) {
				bItem = this.normalAttackDmg [i];
			}
		}

		if (bItem != null) {
			
			bItem.text = pScore.ToString ();
			bItem.transform.position = pPos;
			bItem.gameObject.SetActive (true);

			for (int i = 0; i < 20; i++) {
				bItem.transform.Translate (0.01f, Time.smoothDeltaTime * 5f, 0);
				yield return WaitSecond.Get (0.01f);
			}
			yield return WaitSecond.Get (0.1f);

			bItem.gameObject.SetActive (false);
		}
	}

	public IEnumerator ShowFeverCoin(Vector3 pPos, int pCoinValue){
		GameObject bItem = null;

		// Only slots 1 to 8 are searched here.
		for (int i = 1; i < 9; i++) {
			if (!this.effectFeverCoin [i].activeSelf) {
				bItem = this.effectFeverCoin [i];
			}
		}
		if (bItem == null) {
			yield break;
		}
		bItem.transform.position = pPos;
		bItem.gameObject.SetActive (true);

		// The coin stays visible for this wait before it is hidden.
		yield return WaitSecond.Get (0.7f);

		bItem.gameObject.SetActive (false);
	}
}
