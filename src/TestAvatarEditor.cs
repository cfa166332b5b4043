using UnityEngine;
using GameLib;
using System.Collections;

/// <summary>
/// Yields at the end of every frame forever, doing nothing else.
/// </summary>
public class TestAvatarEditor : MonoBehaviour {
    IEnumerator Start() {
        float checkTime = Time.realtimeSinceStartup;
        while (true) {
            yield return WaitSecond.EndOfFrame;
        }
    }
}
