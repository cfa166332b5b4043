using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using GameLib.ScriptableData;
using GameLib;

/// <summary>
/// A single guide menu button with a selected and an unselected sprite.
/// </summary>
public class ItemGuideButton : MonoBehaviour
{
    public Sprite sprBtnSel, sprBtnNotSel;
    public Text guideButtonText;
    public Button guideButton;

    public void OnUpdate(GuideInfo guideObj, PopMainGuide.OnGuideButtonClick onGuidebuttonClick)
    {
        guideButtonText.text = NetTable.GetUITxt(guideObj.buttonTextKey);
        guideButton.onClick.RemoveAllListeners();
        // The click always passes false as the second argument.
        guideButton.onClick.AddListener(()=> 
        {
            if (onGuidebuttonClick != null)
            {
                onGuidebuttonClick(guideObj.guideType, false);
            }
        });
    }

    /// <summary>
    /// Changes the sprite on a button to the select or non select
    /// </summary>
    /// <param name="isClick">If set to <c>true</c> change the button to select state.</param>
    public void ChangeSprite(bool isClick)
    {
        switch (isClick)
        {
        case true: 
            guideButton.image.sprite = sprBtnSel;
            break;

        case false: 
            guideButton.image.sprite = sprBtnNotSel;
            break;
        }
    }
}
