/*
 * Writes tintColor to the _TintColor property of a material every frame. The material is
 * thisMaterial if set; otherwise the mat property fetches it from the Renderer and caches it.
 * Start disables the component when neither exists.
 */
using UnityEngine;

public class Shader_tween_ani : MonoBehaviour
{
    public Material thisMaterial;

    public Color tintColor = Color.black;

    public Material mat {
        get {
            // The first material found is stored in thisMaterial, so later reads skip
            // GetComponent.
            if (thisMaterial == null) {
                Renderer r = GetComponent<Renderer>();
                if (r != null) {
                    thisMaterial = r.material;
                }
            }
            return thisMaterial;
        }
    }


    // Use this for initialization
    void Start () {
        if (mat != null) {
            return;
        }
        enabled = false;
    }
	
    void Update () {
        RefreshColor();
    }

    public void RefreshColor() {
        // RefreshColor is public and can be called while the component is disabled; any exception
        // from SetColor is caught and dropped.
        try {
            if (mat == null) {
                return;
            }
            mat.SetColor("_TintColor", tintColor);
        }
        catch (System.Exception) {
           
        }
    }
}
