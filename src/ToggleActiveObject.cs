using UnityEngine;

/// <summary>
/// Shows its objects while the toggle it listens to is on.
/// </summary>
public class ToggleActiveObject : MonoBehaviour
{
    public GameObject[] activeObjects;

    public void ActiveObject(bool pIsOn)
    {
        foreach (GameObject obj in activeObjects)
            if (obj != null) obj.SetActive(pIsOn);
    }
}
