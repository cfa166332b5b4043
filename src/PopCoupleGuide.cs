/*
 * Shows a tabbed guide popup with one tab per Tab value. Clicking a tab button highlights that
 * tab's sprite, swaps in the matching guide texture and localized text, and starts a coroutine
 * that resizes the scroll content. OnEnter wires the buttons first and then forces the first tab
 * to draw.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PopCoupleGuide : GameLib.UIBasePopup
{
    public enum Tab
    {
        bonus,
        grade,
        ranking,
        garden,
        score,
    }
    
    public Sprite sprAble;
    public Sprite sprEnable;

    private Tab nowTab;

    public Texture[] textureGuideImage;
    public Image[] imgTabs;
    public RawImage rawGuideImage;
    public Text txtGuide;
    public Button[] btnTabs;
    public Button btnClose;
    public RectTransform rectContent;
    public Scrollbar scrollbar;

    private static readonly int MARGIN = 50;
    private static readonly string GUIDE_KEY = "couple_guide_{0}_text";

    public override void OnEnter()
    {
        SetInteraction();
        
        // The force flag is needed because nowTab starts at its default, bonus (index 0), so the
        // early return in UpdateTab would otherwise skip the first draw.
        UpdateTab(0, true);
    }
    
    private void SetInteraction()
    {
        for (int i = 0; i < btnTabs.Length; i++)
        {
            // Copying to a local gives each lambda its own index rather than the loop variable's
            // final value.
            int idx = i;
            btnTabs[i].onClick.RemoveAllListeners();
            btnTabs[i].onClick.AddListener(()=> UpdateTab(idx));
        }
        
        btnClose.onClick.RemoveAllListeners();
        btnClose.onClick.AddListener(SingletonWithMono<PopupManager>.Instance.ClosePopup);
    }
    
    private void UpdateTab(int pIdx, bool pIsForce = false)
    {
        // The same index also selects entries in imgTabs and textureGuideImage, so those arrays
        // must follow the enum's order.
        Tab select = (Tab) pIdx;
        if(nowTab == select && pIsForce == false)
            return;

        nowTab = select;
        for (int i = 0; i < btnTabs.Length; i++)
        {
            bool isSelect = pIdx == i;
            imgTabs[i].sprite = isSelect ? sprAble : sprEnable;
        }
        
        rawGuideImage.texture = textureGuideImage[pIdx];
        // The key uses the enum name: for example, index 1 gives "couple_guide_grade_text".
        txtGuide.text = GameLib.NetTable.GetUITxt(string.Format(GUIDE_KEY, nowTab));

        StartCoroutine(InitScrollSize());
    }

    IEnumerator InitScrollSize()
    {
        // Waiting until the end of the frame means sizes set during this frame are in place before
        // they are read.
        yield return WaitSecond.EndOfFrame;

        // The content height is the image height plus the text height plus the 50-unit margin.
        // Only the height changes; the width is kept.
        rectContent.sizeDelta = new Vector2(rectContent.sizeDelta.x, rawGuideImage.rectTransform.sizeDelta.y + txtGuide.rectTransform.sizeDelta.y + MARGIN);
            
        // Each tab change resets the scrollbar to value 1.
        scrollbar.value = 1;
    }
}
