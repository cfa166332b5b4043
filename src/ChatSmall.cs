/*
 * Shows the small chat window, always set to the all-messages chat type, and turns its zoom button
 * into a switch to the expanded chat window. Opening runs the shared base layout, and every resize
 * puts the sign board's picture button back under the zoom button.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChatSmall : ChatWindowBase
{
    #region Inspector
    public Button btnZoom;
    #endregion

    #region Public Method
    public override void OnEnter(AnchorAndPivot anchorpivot, Vector2 anchoredPosition, Vector2 sizeDelta)
    {
        base.gameObject.SetActive(true);
        InitWindow(anchorpivot, anchoredPosition, sizeDelta);
    }

    public override void OnLeave()
    {
        this.gameObject.SetActive(false);
    }
    #endregion

    #region Private Method
    protected override void InitWindow(AnchorAndPivot anchorpivot, Vector2 anchoredPosition, Vector2 sizeDelta)
    {
        base.InitWindow(anchorpivot, anchoredPosition, sizeDelta);
        chatRefer.SetChatType(ChatRefer.CHAT_TYPE.ALL);
        // InitWindow runs on every OnEnter, so old listeners are dropped first; otherwise each
        // reopen would add another zoom handler.
        btnZoom.onClick.RemoveAllListeners();
        btnZoom.onClick.AddListener(() =>
        {
            chatRefer.baseSignBoard.SetPictureBtnParent(null);

            Vector2 newSizeDelta = (chatRefer.ExpandWindowType != ChatRefer.WINDOW_TYPE.MAIN_EXPEND)
            ? new Vector2(1100, 650)
            : new Vector2(771, 720);

            AnchorAndPivot ap = (chatRefer.ExpandWindowType != ChatRefer.WINDOW_TYPE.MAIN_EXPEND)
            ? AnchorAndPivot.LeftBottom
            : AnchorAndPivot.LeftCenter;

            chatRefer.ShowChatWindow(chatRefer.ExpandWindowType, ap, Vector2.zero, newSizeDelta);
        });
    }

    protected override void SetWindowSize(Vector2 size)
    {
        // The base call clamps and applies the size first. This override also runs during
        // InitWindow, because the base init calls it.
        base.SetWindowSize(size);
        chatRefer.baseSignBoard.SetPictureBtnParent(btnZoom.transform);
    }
    #endregion
}
