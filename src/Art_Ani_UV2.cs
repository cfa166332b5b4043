/*
 * Moves the main texture offset sideways by speed per second, keeping x within 0 to 1 and leaving
 * y unchanged.
 */
using UnityEngine;

public class Art_Ani_UV2 : MonoBehaviour {
    private Renderer m_renderer;
    public float speed = 0.5f;
	
    Renderer renderer
    {
        get
        {
            if (m_renderer == null)
            {
                m_renderer = GetComponent<Renderer>();
            }
            return m_renderer;
        }
    }

    // Update is called once per frame
    void Update() {
        renderer.material.mainTextureOffset = new Vector2(renderer.material.mainTextureOffset.x + speed * Time.deltaTime, renderer.material.mainTextureOffset.y);
        // Past 1 the offset snaps to 0, and below 0 it snaps to 1; 1.02 becomes 0 and the excess
        // is dropped, which lets negative speeds wrap too.
        if (renderer.material.mainTextureOffset.x > 1)
            renderer.material.mainTextureOffset = new Vector2(0, renderer.material.mainTextureOffset.y);
        if (renderer.material.mainTextureOffset.x < 0)
            renderer.material.mainTextureOffset = new Vector2(1, renderer.material.mainTextureOffset.y);
    }
}
