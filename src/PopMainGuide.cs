/*
 * Shows one guide entry (an image plus description text) picked by guide type from a loaded guide
 * asset. Callers use ChangeGuideType, which on first use loads the list, wires the close button
 * and the category grid, scrolls the category list to the chosen button, and then shows that
 * entry. The grid calls ShowGuideForType back when one of its buttons is clicked. nowTab holds the
 * type currently shown, so a repeat request for it only resets the scroll.
 */
using System.Collections.Generic;
using System.Text;
using GameLib;
using GameLib.ScriptableData;
using UnityEngine;
using UnityEngine.UI;

public class PopMainGuide : GameLib.UIBasePopup {
    public delegate void OnGuideButtonClick(int index, bool bForce=false);
    public Image guideImage;
    public Text guideText;
    public Button btnClose;

    public RectTransform contentRect;

    public RectTransform categoryBaseRect;
    public RectTransform categoryContentRect;

    public Scrollbar verticalScroll;

    public ExtendScrollGuideBtns gridGuideInfo;

    private readonly string guideAssetName = "FixGuide";

    /// <summary>
    /// The asset text holds a literal backslash followed by n, and these two fields turn that
    /// two-character sequence into a real line break.
    /// </summary>
    private readonly string CHECK_CH   = "\\n";
    private readonly string CHANGE_CH  = "\n";

	private readonly int    SHOP_GUIDE = 7;
	private readonly float  MARGIN     = 10f;

    private List<GuideInfo> guideList;

    private bool isInit          = false;
    private bool bFirstSizeChange= false;

    /// <summary>
    /// Starts at -1 so the first request never matches the current tab.
    /// </summary>
    private int  nowTab = -1;

	bool InitGuideList() {
		var set = ResourceManager.LoadScriptableObject<GuideObjAsset>(guideAssetName);

		if(set == null) return false;

        // When the iOS option is on, entries of the SHOP_GUIDE type are copied out of the list.
        if(!NetManager.EnableIOSOption) {
            guideList = set.guideList;
        } else {
            guideList = new List<GuideInfo>();
            for(var i=0; i < set.guideList.Count; i++) {
                if(set.guideList[i].guideType != SHOP_GUIDE) {
                    guideList.Add(set.guideList[i]);
                }
            }
        }

		if(guideList == null || guideList.Count == 0) return false;

		return true;
	}

	void SetInteraction() {
        // Clearing listeners first keeps the close handler from being added twice.
        btnClose.onClick.RemoveAllListeners();
		gridGuideInfo.SetCondition(guideList, ShowGuideForType);
		gridGuideInfo.Init();
	
		btnClose.onClick.AddListener(PopupManager.Instance.ClosePopup);	    
	}

    //외부에서 사용할 강제 버전 함수. enum으로 검색
    public void ChangeGuideType(TheGuide.GUIDETYPE index) {
        ChangeGuideType((int)index);
    }

	public void ChangeGuideType(int pGuideType) {
        if(!isInit) {
            // A failed load leaves isInit false and closes the popup, so the next call tries to
            // load again.
            isInit = InitGuideList();
            if(!isInit) { PopupManager.Instance.ClosePopup(); return; }
            SetInteraction();
        }

	    MoveToSelectedGuideBtn(pGuideType);
        ShowGuideForType(pGuideType, true);
    }
	
   	/// <summary>길드 공략 정보 출력</summary>
	/// <param name="pIsForce">탭을 강제로 새로고침함.</param>
	public void ShowGuideForType(int pGuideType, bool pIsForce) {    
        if(nowTab == pGuideType) {
		    if(pIsForce) {
				// A scrollbar value of 1 puts the view at the top.
				verticalScroll.value = 1f;
		    }
		    return;
        }

        nowTab = pGuideType;
        GuideInfo info = null;
        for(var i=0; i<guideList.Count; ++i) {
            // Uses the first entry whose guideType matches.
            if(guideList[i].guideType != nowTab) continue;
            info = guideList[i];
            break;
        }

        gridGuideInfo.SetSelectedIdx(nowTab); 

		string path = UIHelper.GetIconPath(UIHelper.ICO.guide, info.imgName);
		guideImage.sprite = ResourceManager.LoadSpriteICO(path);

        StringBuilder builder = new StringBuilder(info.txtDesc);
        builder.Replace(CHECK_CH, CHANGE_CH);
        guideText.text = builder.ToString();
		
        InitScrollSize();
	}

	void MoveToSelectedGuideBtn(int pGuideType) {
    // With a base height of 400 and an item height of 100, spaceSlot is 4. With 10 entries, types
    // 0 to 5 scroll to type × 100, and higher types use tempSlot + 5 × 100.
    int spaceSlot = (int)( categoryBaseRect.sizeDelta.y / gridGuideInfo.gridItemScale.y );
        if(pGuideType < (guideList.Count - spaceSlot))
            categoryContentRect.anchoredPosition = new Vector2(categoryContentRect.anchoredPosition.x, pGuideType * gridGuideInfo.gridItemScale.y);
        else {
            int overLength = guideList.Count - spaceSlot;
            float tempLength = categoryContentRect.sizeDelta.y % categoryBaseRect.sizeDelta.y;
            float tempSlot   = tempLength % gridGuideInfo.gridItemScale.y;
            categoryContentRect.anchoredPosition = new Vector2(categoryContentRect.anchoredPosition.x, tempSlot + (overLength - 1) * gridGuideInfo.gridItemScale.y);
        }
	}

    void InitScrollSize() {
        // The first sizing waits 0.2 seconds before it reads the preferred heights, and it skips
        // the work if the object is gone. Later calls resize at once.
        if(bFirstSizeChange) {
    	    contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, guideImage.preferredHeight + guideText.preferredHeight + MARGIN);
    	    verticalScroll.value = 1f;            
        } else {
            LeanTween.delayedCall(gameObject, 0.2f, ()=> {
                if(gameObject == null) return;
    	        contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, guideImage.preferredHeight + guideText.preferredHeight + MARGIN);
    	        verticalScroll.value = 1f;            
                bFirstSizeChange = true;
            });
        }
    }
}
