/*
 * Shows a panel that slides into view and whose button tears down the current story or event-story
 * battle state and then switches to the bag page. Show rebinds the button on each call, capturing
 * pStoryStage to choose which teardown runs; Hide only deactivates the root.
 */
using UnityEngine;
using UnityEngine.UI;
using GameLib;
using GameLib.ScriptableData;
 
public class Story_AdvisePanel : MonoBehaviour {

public RectTransform root;

public Button gotoBagBtn;

public void Show(bool pStoryStage = true)
{
    // Clearing first keeps exactly one handler on the button however often Show is called.
    this.gotoBagBtn.onClick.RemoveAllListeners();
    this.gotoBagBtn.onClick.AddListener(delegate () {
            
        if(pStoryStage)
        {
            StoryStage stage = FindObjectOfType<StoryStage>();            
            stage.propManager.Clear();
            StageForm.TeamRelease(false);

            UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_MYBAG, true, true, false);            
        }
        else
        {
            // 안타까운 이벤트스토리 Form. 이벤트가 아니면 쓰지 않아야 함.
            if (EventStoryForm.Check())
            {                
                EventStoryStage evt = FindObjectOfType<EventStoryStage>();
                if (evt != null)
                    evt.propManager.Clear();
                EventStoryForm.EnterTo.enemyTeam.ReleaseTeam();

                EventStoryForm.EnterTo.myTeam.ReleaseMember(1);
                EventStoryForm.EnterTo.myTeam.ReleaseMember(2);
                EventStoryForm.EnterTo.myTeam.ReleaseMember(0);            
                // Minus one clears the selected event story before the page change.
                DynamicEnvironment.SetSelectEventStoryIndex(-1);
            }

            UISceneController.Instance.ChangePage(UISceneController.Page.MAIN_PAGE_MYBAG, true, true, false);
        }
    });

    this.root.gameObject.SetActive(true);
    // Hide never moves the root back, so a later Show tweens from wherever the root was left.
    LeanTween.move(this.root, new Vector3(320f, -15f), 0.5f).setEase(LeanTweenType.easeInOutSine);
}

public void Hide()
{
    this.root.gameObject.SetActive(false);
}

}
