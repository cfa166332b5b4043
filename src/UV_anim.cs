using UnityEngine;

/// <summary>
/// Scrolls the main texture horizontally over time; offset % 1 keeps it between 0 and 1, e.g. 1.75
/// becomes 0.75.
/// </summary>
public class UV_anim : MonoBehaviour {
    public Renderer rend;
    public float scrollSpeed = 0.5f;

    void Start(){
        rend = GetComponent<Renderer>();
    }

    void Update(){
        float offset = Time.time * scrollSpeed;
        rend.material.SetTextureOffset("_MainTex", new Vector2(offset % 1,0));
    }
}
