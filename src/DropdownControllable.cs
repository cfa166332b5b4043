using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dropdown whose options carry a list of texts and a background sprite; the caption shows the
/// first text of the chosen option.
/// </summary>
public class DropdownControllable : Dropdown
{
    public new class OptionData : Dropdown.OptionData
    {
        public List<string> texts;
        public Sprite sprite;

        public OptionData(List<string> pTexts, Sprite pSprite = null) : base(pTexts.Count > 0 ? pTexts[0] : string.Empty)
        {
            texts = pTexts;
            sprite = pSprite;
        }
    }

    public void AddOptions(List<OptionData> pOptions)
    {
        AddOptions(pOptions.ConvertAll(option => (Dropdown.OptionData)option));
    }
}
