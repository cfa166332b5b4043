/*
 * Scrolls the main texture horizontally at scrollSpeed units per second of elapsed time.
 */
using UnityEngine;

public class Art_Ani_UV : MonoBehaviour
{
    public Renderer rend;
    public float scrollSpeed = 0.5f;
    
    void Start() {
		// Any renderer assigned in the inspector is replaced by this object's own.
		rend = GetComponent<Renderer> ();
	}
	
	// Update is called once per frame
	void Update () {
        float offset = Time.time * scrollSpeed;
        rend.material.SetTextureOffset ("_MainTex", new Vector2(offset, 0));
	}
}
