/*
 * Forwards every OnGUI pass to the Reporter on the same object, which is found once in Awake.
 */
using UnityEngine;

public class ReporterGUI : MonoBehaviour {
	Reporter reporter;

	void Awake(){
		reporter = gameObject.GetComponent<Reporter>();
	}
	
	void OnGUI () {
		reporter.OnGUIDraw();
	}
}
