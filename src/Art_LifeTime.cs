using UnityEngine;

public class Art_LifeTime : MonoBehaviour {

	public float lifeTime;

	// Use this for initialization
	void Awake () {
		// The delay is fixed at Awake; later lifeTime changes are ignored.
		Destroy(this.gameObject, lifeTime);
	}
}
