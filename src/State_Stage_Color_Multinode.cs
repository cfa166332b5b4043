/*
 * Tints a list of mesh renderers to match the stage state. Each STATE_ coroutine picks a color and
 * then waits frame by frame while currentState still equals its own state. START and NORMAL use
 * normalColor[level - 1], so level 1 selects the first entry. FEVER and SHOWTIME use their own
 * single colors. Colors go through sharedMaterial, so every renderer sharing that material is
 * tinted too.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GameLib;

public class State_Stage_Color_Multinode : ControllerBase<STAGE_STATE> {
    public int level = 0;
    
    public List<MeshRenderer> meshRenderers;
    public Color[] normalColor = null;
    public Color feverColor;
    public Color showTimeColor;

    protected override void OnEnable() {
        SetColor( Color.white );
    }

    void SetColor(Color pColor) {
        if (meshRenderers == null) return;
        int iCount = meshRenderers.Count;
        for (int i = 0; i < iCount; i++) {
            MeshRenderer mr = meshRenderers[i];
            if (mr == null) continue;
            // Null entries in the list are skipped rather than stopping the loop.
            mr.sharedMaterial.color = pColor;
        }
    }

    void SetColorTween(Color pColor, float pTime) {
        if (meshRenderers == null) return;
        int iCount = meshRenderers.Count;
        for (int i = 0; i < iCount; i++) {
            MeshRenderer mr = meshRenderers[i];
            if (mr == null) continue;
            mr.sharedMaterial.color = pColor;
            LeanTween.color(mr.gameObject, pColor, pTime);
        }
    }
    IEnumerator STATE_START() {
        // Alpha is forced to 1 so colors set in the inspector stay fully opaque.
        showTimeColor.a = 1;
        feverColor.a = 1;
        if (normalColor != null) {
            for(int i = 0; i < normalColor.Length;i++) {
                normalColor[i].a = 1f;
            }
        }
        SetColor( Color.black );
        yield return new WaitForSeconds(1f);
        // With level 3, a length of at least 3 is needed to read normalColor[2].
        if (normalColor.Length > level - 1) {
            SetColorTween( normalColor[level -1], 2f );
        }
        while (currentState == STAGE_STATE.START ) {
            yield return new WaitForEndOfFrame();
        }
    }
    IEnumerator STATE_NORMAL() {
        if (normalColor.Length > level - 1) {
            SetColorTween( normalColor[level -1], 0.3f );
        }
        while (currentState == STAGE_STATE.NORMAL) {
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator STATE_FEVER() {
        SetColorTween( feverColor, 0.3f );
        while (currentState == STAGE_STATE.FEVER) {
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator STATE_SHOWTIME() {
        SetColorTween( showTimeColor, 0.3f );
        while (currentState == STAGE_STATE.SHOWTIME) {
            yield return new WaitForEndOfFrame();
        }
    }
}
