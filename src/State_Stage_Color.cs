/*
 * Tints mainObject's material by stage state, with one coroutine per state that tweens to that
 * state's color and then waits each frame until currentState changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class State_Stage_Color : GameLib.ControllerBase<STAGE_STATE> {

    /// <summary>
    /// Read as 1-based: level 1 selects normalColor[0], so level must be from 1 to
    /// normalColor.Length.
    /// </summary>
    public int level;
    public GameObject mainObject;
    public Color[] normalColor;
    public Color feverColor;
    public Color showTimeColor;

    IEnumerator STATE_START()
    {
        // Starts from black, and after one second fades over two seconds to the level's normal
        // color.
        mainObject.GetComponent<MeshRenderer>().material.color = Color.black;
        yield return new WaitForSeconds(1);
        LeanTween.color(mainObject, normalColor[level - 1], 2);
        // Keeps the coroutine alive while the state lasts.
        while(this.currentState == STAGE_STATE.START)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator STATE_NORMAL()
    {
        LeanTween.color(mainObject, normalColor[level - 1], 0.3f);  
        while (this.currentState == STAGE_STATE.NORMAL)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator STATE_FEVER()
    {
        LeanTween.color(mainObject, feverColor, 0.3f);
        while (this.currentState == STAGE_STATE.FEVER)
        {
            yield return new WaitForEndOfFrame();
        }
    }

    IEnumerator STATE_SHOWTIME()
    {
        LeanTween.color(mainObject, showTimeColor, 0.3f);
        while (this.currentState == STAGE_STATE.SHOWTIME)
        {
            yield return new WaitForEndOfFrame();
        }
    }
    
}
