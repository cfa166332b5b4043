// Stand-in for the "Reporter" in-game log viewer (a MonoBehaviour, global namespace): src/ only forwards OnGUI to it.
// This build has no on-screen log viewer, so drawing does nothing.
using UnityEngine;

public class Reporter : MonoBehaviour
{
    public void OnGUIDraw()
    {
    }
}
