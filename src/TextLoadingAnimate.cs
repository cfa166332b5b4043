/*
 * Animates a loading label by adding a cycling count of dots to the text captured when the
 * coroutine starts. The captured text is put back when the component is disabled.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TextLoadingAnimate : UIBehaviour
{
    public Text textHolder = null;
    public float repeatTick = 0;
    public int length = 0;

    int current = 0;
    string orginalText = null;

    protected override void OnEnable()
    {
        StartCoroutine("UpdateTick");
    }
    protected override void OnDisable()
    {
        StopCoroutine("UpdateTick");
        textHolder.text = orginalText;
    }
    IEnumerator UpdateTick()
    {
        // Captures the text only when there is some; otherwise it waits a frame and builds on the
        // previous capture, which is null on a first run.
        if (textHolder && !string.IsNullOrEmpty(textHolder.text) == true)
        {
            current = 0;
            orginalText = textHolder.text;
            textHolder.text = string.Empty;
        }
        else
        {
            yield return WaitSecond.EndOfFrame;
        }

        while (true)
        {
            current++;
            // The count runs 1 to length, then 0. With length 3 the label shows 1, 2, 3, then 0
            // dots, and repeats.
            if (current > length) { current = 0; }
            UpdateText();
            yield return WaitSecond.Get(repeatTick);
        }
    }
    void UpdateText()
    {
        StringBuilder str = new StringBuilder();
        str.Append(orginalText);
        for (int i = 0; i < current; i++)
        {
            str.Append(".");
        }
        textHolder.text = str.ToString();
    }
}
