/*
 * Shows one swatch per ChatRefer.SIGNBOARD_COLOR_TAG entry and tracks the chosen one. OnInit sets
 * the board and then builds or refreshes the grid. ActiveEvent records the pick and tints the
 * board's selection image.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExtendScrollChatSignBoardColor : ScrollLimitedController
{
    private GameObject disableObj;
    private ChatSignBoard board;
    [HideInInspector]
    public int selectedIdx = -1;

    public void OnInit(ChatSignBoard pBoard)
    {
        board = pBoard;
        gridMaxAmount = ChatRefer.SIGNBOARD_COLOR_TAG.Length;
        if(isCompleteGridLoad)
        {
            UpdateItems();
        }
        else
        {
            Init(true);
        }
    }

    public void ActiveEvent(int pSelectIdx, GameObject pDisableObj)
    {
        // Reactivates the object passed with the previous pick before replacing it with the new
        // one.
        if(disableObj != null)
        {
            disableObj.SetActive(true);
        }
        selectedIdx = pSelectIdx;
        disableObj = pDisableObj;

        if (board != null)
        {
            GameLib.UIHelper.SetColor(board.imgSelectColor, ChatRefer.SIGNBOARD_COLOR_TAG[selectedIdx]);
        }
    }

    protected override void OnUpdateItemControll(int itemIdx, GameObject obj)
    {
        ItemChatSignBoardColor item = obj.GetComponent<ItemChatSignBoardColor>();
        if(item == null)
        {
            return;
        }
        item.OnInit(itemIdx, this);
    }
}
