/*
 * Three public methods that do nothing when called by name.
 */
using UnityEngine;

public class DummyAnimTrigger : MonoBehaviour {

	public void DummyKey1() {}
	public void DummyKey2() {}
	public void DummyKey3() {}
}
