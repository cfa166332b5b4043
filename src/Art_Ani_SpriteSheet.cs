/*
 * Loops through a uvX by uvY sprite sheet each frame, picking the cell from elapsed time times fps
 * and wrapping after the last cell.
 */
using UnityEngine;

public class Art_Ani_SpriteSheet : MonoBehaviour {

    [SerializeField] float uvX;
    [SerializeField] float uvY;
    [SerializeField] float fps;
    private Renderer m_renderer;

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
    void Update()
    {
        float index = Mathf.Floor(Time.time * fps);
        index %= (uvX * uvY);

        float u = (float)index % uvX;
        // With uvX=uvY=4 and fps=10, at 2.35 s the index is 23, which wraps to 7, giving u=3, v=1
        // and an offset of (0.75, 0.5).
        float v = Mathf.Floor((float)index / uvX);

        Vector2 size = new Vector2(1.0f / uvX, 1.0f / uvY);
        Vector2 offset = new Vector2(u * size.x, 1.0f - size.y - v * size.y);

        renderer.material.SetTextureOffset("_MainTex", offset);
        renderer.material.SetTextureScale("_MainTex", size);
    }
}
