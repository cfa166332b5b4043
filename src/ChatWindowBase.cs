/*
 * Base for chat windows that lays out a RectTransform from one of three left-edge anchor presets
 * and remembers two layouts: the origin one given on entry and the latest resize. Subclasses call
 * InitWindow from OnEnter. That must come before any resize or restore, because InitWindow fetches
 * the RectTransform. Each layout change sets anchor, then position, then size. The size step
 * clamps to the minimum, shows the log only when the height exceeds the minimum, and passes the
 * log and billboard areas to the scene's chat controller.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class ChatWindowBase : UIBehaviour
{
    #region Enum_Type
    public enum AnchorAndPivot
    {
        LeftTop, LeftCenter, LeftBottom
    }

    public enum WindowStat
    {
        Origin, Resized
    }
    #endregion

    #region Inspector_Public
    public ChatRefer chatRefer;
    public Vector2 minSize;
    public RectTransform billBoardRect;
    public RectTransform logRect;
    public GameObject alertNewWhisper;
    public GameObject alertNewCouple;
    #endregion

    #region Private
    protected WindowStat windowStat = WindowStat.Origin;
    protected RectTransform rectTransform;

    protected AnchorAndPivot originAnchor;
    protected Vector2 originPosition;
    protected Vector2 originSize;

    protected AnchorAndPivot resizedAnchor;
    protected Vector2 resizedPosition;
    protected Vector2 resizedSize;
    #endregion

    #region Public_Action
    public abstract void OnEnter(AnchorAndPivot anchorpivot, Vector2 anchoredPosition, Vector2 sizeDelta);
    public abstract void OnLeave();

    protected virtual void InitWindow(AnchorAndPivot anchorpivot, Vector2 anchoredPosition, Vector2 sizeDelta)
    {
        rectTransform = this.GetComponent<RectTransform>();

        // The entry width becomes the minimum width, so later resizes cannot make the window
        // narrower than it opened. The minimum height keeps its inspector value.
        minSize.x = sizeDelta.x;
        windowStat = WindowStat.Origin;

        originAnchor = anchorpivot;
        originPosition = anchoredPosition;
        originSize = sizeDelta;

        SetAnchorAndPivot(anchorpivot);
        SetWindowPosition(anchoredPosition);
        SetWindowSize(sizeDelta);
    }

    public void ResizeWindow(AnchorAndPivot anchorPivot, Vector2 anchordPosition, Vector2 sizeDelta)
    {
        windowStat = WindowStat.Resized;

        resizedAnchor = anchorPivot;
        resizedPosition = anchordPosition;
        resizedSize = sizeDelta;

        // Anchor and pivot go first because anchoredPosition is measured from the anchor; setting
        // the position before them would place the window against the old anchor.
        SetAnchorAndPivot(anchorPivot);
        SetWindowPosition(anchordPosition);
        SetWindowSize(sizeDelta);
    }

    public void BackToPreviousWindow()
    {
        this.gameObject.SetActive(true);
        if (windowStat == WindowStat.Resized)
        {
            ResizeWindow(resizedAnchor, resizedPosition, resizedSize);
        }
        else
        {
            // With no resize on record, the window is rebuilt through the subclass's OnEnter from
            // the stored origin values.
            OnEnter(originAnchor, originPosition, originSize);
        }
    }

    public void ReturnToOriginSize()
    {
        windowStat = WindowStat.Origin;
        SetAnchorAndPivot(originAnchor);
        SetWindowPosition(originPosition);
        SetWindowSize(originSize);
    }

    protected void SetAnchorAndPivot(AnchorAndPivot anchorPivot)
    {
        switch (anchorPivot)
        {
            case AnchorAndPivot.LeftTop:
                rectTransform.anchorMin = new Vector2(0, 1);
                rectTransform.anchorMax = new Vector2(0, 1);
                rectTransform.pivot = new Vector2(0, 1);
                break;
            case AnchorAndPivot.LeftCenter:
                rectTransform.anchorMin = new Vector2(0, 0.5f);
                rectTransform.anchorMax = new Vector2(0, 0.5f);
                rectTransform.pivot = new Vector2(0, 0.5f);
                break;
            case AnchorAndPivot.LeftBottom:
                rectTransform.anchorMin = Vector2.zero;
                rectTransform.anchorMax = Vector2.zero;
                rectTransform.pivot = Vector2.zero;
                break;
        }
    }

    public virtual void SetNewWhisper(bool isNew)
    {
        alertNewWhisper.SetActive(isNew);
    }

    public virtual void SetNewCoupleChat(bool isNew)
    {
        alertNewCouple.SetActive(isNew);
    }
    #endregion

    #region Protected_Method
    protected void SetWindowPosition(Vector2 position)
    {
        rectTransform.anchoredPosition = position;
    }

    protected virtual void SetWindowSize(Vector2 size)
    {
        // Example: with minSize (400, 120), a request of (300, 200) becomes (400, 200), and since
        // 200 is above 120 the log is shown; any height of 120 or less hides it.
        if (size.x < minSize.x) size.x = minSize.x;
        if (size.y < minSize.y) size.y = minSize.y;
        rectTransform.sizeDelta = size;

        logRect.gameObject.SetActive(size.y > minSize.y);

        // activeInHierarchy also needs every parent to be active, so the log is handed over only
        // when it is actually shown.
        if (logRect.gameObject.activeInHierarchy)
        {
            UISceneController.Instance.chatRefer.ActivateChatLog(logRect);
        }
        UISceneController.Instance.chatRefer.ActivateBillBoard(billBoardRect);
    }
    #endregion

}
