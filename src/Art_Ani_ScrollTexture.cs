/*
 * Scrolls the renderer's main texture vertically, and the renderer is looked up once and cached.
 */
using UnityEngine;

public class Art_Ani_ScrollTexture : MonoBehaviour
{
    private Renderer m_renderer;
    float Speed = 0.25f;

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

    void FixedUpdate()
    {
        // The offset is derived from total elapsed time, not accumulated, so at 4 seconds it is
        // -1.
        float offset = Time.time * (-Speed);
        renderer.material.mainTextureOffset = new Vector2(0f, offset);
    }

}
