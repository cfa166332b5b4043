/*
 * A touch-note button: SetEventTrigger wires its EventTrigger so a pointer press passes
 * inputKeyNum to a caller-supplied callback. Update spins two decorations every frame. While
 * MusicStation reports fever or showtime, it also pulses a ring and an arrow, and otherwise resets
 * them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class MusicStation_Prop_TouchNote : MonoBehaviour
{
	public GameObject rot1;
    public GameObject rot2;
    public Image arrow;
    public Image feverRing;
    public RawImage imgMaskBtn;
    public EventTrigger eventTrigger;
    public string inputKeyNum;
    
    public void SetEventTrigger(Action<string> pCallback)
    {
        if(eventTrigger != null)
        {
            // Clearing first means repeated calls replace the press handler rather than stacking
            // several.
            eventTrigger.triggers.Clear();

            EventTrigger.Entry entry = new EventTrigger.Entry();
            entry.eventID = EventTriggerType.PointerDown;
            // The lambda reads inputKeyNum at press time, so a later change to the field is what
            // gets reported.
            entry.callback.AddListener((data)=>{ pCallback(inputKeyNum); });
            eventTrigger.triggers.Add(entry);
        }
    }
    
    void Update()
    {
        if(rot1 != null)
        {
            rot1.transform.Rotate(0f, 0f, -30f * Time.deltaTime);
        }

        if(rot2 != null)
        {
            rot2.transform.Rotate(0f, 0f, 100f * Time.deltaTime);
        }


        if(MusicStation.isFever || MusicStation.isShowtimeMode)
        {
            if(feverRing != null)
            {
                // Alpha follows |sin(5t)|, so it peaks about every 0.63 seconds.
                feverRing.color = new Color(1f, 1f, 1f, Mathf.Abs( Mathf.Sin(Time.time * 5.0f) ));
            }

            if(arrow != null)
            {
                // newPos rises from 0 to 0.3 and back; at 0.15 the arrow scales to 1.15 with alpha
                // 0.5.
                var newPos = Mathf.PingPong(Time.time * 1f, 0.3f);
                arrow.transform.localScale = new Vector3(1f+newPos, 1f+newPos, 1f);
                arrow.color = new Color(1f, 1f, 1f, (0.3f-newPos)/0.3f);
            }
        }
        else
        {
            if(feverRing != null)
            {
                feverRing.color = new Color(1f, 1f, 1f, 0f);
            }

            if(arrow != null)
            {
                arrow.transform.localScale = Vector3.one;
                arrow.color = new Color(1f, 1f, 1f, 1f);
            }
        }

	}
}
