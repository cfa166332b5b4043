using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dropdown whose options carry one or more text columns and a text colour.
/// The chosen option is shown in the caption; setting value reports the change.
/// </summary>
public class DropdownControllable : Selectable
{
    public class OptionData
    {
        public List<string> texts;
        public Color color;

        public OptionData(List<string> pTexts) : this(pTexts, Color.white) { }

        public OptionData(List<string> pTexts, Color pColor)
        {
            texts = pTexts;
            color = pColor;
        }
    }

    public Text[] captionTexts;
    public Dropdown.DropdownEvent onValueChanged = new Dropdown.DropdownEvent();

    private List<OptionData> options = new List<OptionData>();
    private int curValue;

    public int value
    {
        get { return curValue; }
        set
        {
            int next = Mathf.Clamp(value, 0, Mathf.Max(0, options.Count - 1));
            if (next == curValue) return;
            curValue = next;
            RefreshShownValue();
            onValueChanged.Invoke(curValue);
        }
    }

    public void ClearOptions()
    {
        options.Clear();
        curValue = 0;
        RefreshShownValue();
    }

    public void AddOptions(List<OptionData> pOptions)
    {
        options.AddRange(pOptions);
        RefreshShownValue();
    }

    public void RefreshShownValue()
    {
        if (captionTexts == null) return;
        OptionData option = curValue < options.Count ? options[curValue] : null;
        for (int i = 0; i < captionTexts.Length; i++)
        {
            if (captionTexts[i] == null) continue;
            captionTexts[i].text = option != null && i < option.texts.Count ? option.texts[i] : string.Empty;
            if (option != null) captionTexts[i].color = option.color;
        }
    }
}
