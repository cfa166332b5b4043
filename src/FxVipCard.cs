/*
 * Shows a level texture on both faces of a card by setting the main texture of the front and back
 * MeshRenderers. Init and OnFxNowVipLev use the txtTextures entry at nowLev, and
 * OnFxChangeVipLevel uses the entry at chgLev. isFinish is cleared whenever the component is
 * enabled and set by OnFxDestroy.
 */
using UnityEngine;

public class FxVipCard : MonoBehaviour
{
    public int nowLev = 0;
    public int chgLev = 0;
    public MeshRenderer renderFront;
    public MeshRenderer renderBack;
    public Texture[] txtTextures;

    public bool isFinish = false;

    public void OnEnable() {
        isFinish = false;
    }

    public void Init() {
        OnFxNowVipLev();
    }

    public void OnFxNowVipLev() {
        if (renderFront == null) return;
        if (renderBack == null) return;
        // A missing renderer, an index at or past the array length, or a null slot leaves both
        // textures unchanged.
        if(nowLev < txtTextures.Length) {
            Texture text = txtTextures[nowLev];
            if (text != null) {
                UpdateMaterial(text);
            }
        }
        else {
            return;
        }
    }

  

    public void OnFxChangeVipLevel() {
        if (renderFront == null) return;
        if (renderBack == null) return;
        if (chgLev >= txtTextures.Length) return;

        Texture chgText = txtTextures[chgLev];
        if (chgText != null) {
            UpdateMaterial(chgText);
        }
    }

    public void OnFxDestroy() {
        isFinish = true;
    }

    void UpdateMaterial(Texture pMaterial) {

        // The texture is assigned only when it differs; reading material gives each renderer its
        // own material instance.
        if (renderFront.material.mainTexture != pMaterial) {
            renderFront.material.mainTexture = pMaterial;
        }

        if (renderBack.material.mainTexture != pMaterial) {
            renderBack.material.mainTexture = pMaterial;
        }

    }
}
