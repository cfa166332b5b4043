/*
 * Writes tintColor into the material's "_Color" every frame, so changes to tintColor, for example
 * from animation, show at once.
 */
using UnityEngine;

public class Art_Color_Tween_Ani : MonoBehaviour {

    public Material thisMaterial;
    public Color tintColor = Color.black;

    // Update is called once per frame
    void Update()
    {
        RefreshColor();
    }

    public void RefreshColor()
    {
        if (mat != null) mat.SetColor("_Color", tintColor);
    }

    /// <summary>
    /// Uses the assigned material, otherwise the renderer's material, which is cached afterwards.
    /// </summary>
    public Material mat
    {
        get
        {
            if (thisMaterial == null)
            {
                Renderer r = GetComponent<Renderer>();
                // With no material and no renderer, null is returned and RefreshColor does
                // nothing.
                if (r == null) return null;
                
                thisMaterial = r.material;
            }
            return thisMaterial;
        }
        
        
    }
}
