/*
 * Collects one selection-box choice per event box by opening a PopObtainInfo child popup for each
 * box in turn and waiting for the player's pick. Each pick becomes a SelectSbox entry, and its id
 * and quantity go into a dictionary shared with every child, which lets later children refuse
 * repeated picks. The completion callback receives the list only if every box got a pick.
 * Cancelling any child stops the sequence.
 */
using System.Collections;
using System.Collections.Generic;
using GameLib;
using static GameLib.NetData;
using UnityEngine;

public class PopObtainSelect : UIBasePopup
{
    public delegate void OnCompleteCallback(List<SelectSbox> pSboxList);

    private OnCompleteCallback onCompleteCallBack = null;

    private List<SelectSbox> sboxList = new List<SelectSbox>();
    private Dictionary<string, int> selectDic = new Dictionary<string, int>(); // 중복 선택 여부 체크.. 같은걸 누를 경우 체크
    private Coroutine coroutineWait = null;
    /// <summary>
    /// OnLeave compares this with sboxList.Count. With 3 boxes and a cancel at the second, 1 entry
    /// exists and the callback is skipped.
    /// </summary>
    private int needCount = 0;

    public override void OnLeave()
    {
        // Stops the waiting loop so no further child popups open after this popup leaves.
        if (coroutineWait != null) StopCoroutine(coroutineWait);

        if (needCount == sboxList.Count && onCompleteCallBack != null)
        {
            onCompleteCallBack(sboxList);
        }

        base.OnLeave();
    }

    public void Init(string pEventBoxId, int pEventBoxCount, OnCompleteCallback pCompleteCallBack)
    {
        EventBoxParam param = NetTable.GetEventBoxParam(pEventBoxId);
        if (param == null)
        {
            // An unknown box id closes the popup without starting the selection loop.
            SingletonWithMono<PopupManager>.Instance.ClosePopup();
            return;
        }

        var pList = new List<EventBoxParam>();
        // The same box parameters are repeated pEventBoxCount times, one child popup each.
        for (int i = 0; i < pEventBoxCount; i++)
        {
            pList.Add(param);
        }

        Init(pList, pCompleteCallBack);
    }

    public void Init(List<EventBoxParam> pEventBoxList, OnCompleteCallback pCompleteCallBack)
    {
        needCount = pEventBoxList.Count;
        onCompleteCallBack = pCompleteCallBack;
        coroutineWait = StartCoroutine(WaitForSelectSbox(pEventBoxList));
    }

    private IEnumerator WaitForSelectSbox(List<EventBoxParam> pList)
    {
        sboxList.Clear();
        selectDic.Clear();

        bool bExit = false;
        for (int i = 0; i < pList.Count; i++)
        {
            bool bSelect = false;
            PopObtainInfo popup = SingletonWithMono<PopupManager>.Instance.OpenChildPopup<PopObtainInfo>();
            popup.SetSelectListener(selectDic, (ObtainObj pSelectItem, string pItemName) =>
            {
                // A null pick means the child was closed without choosing, which ends the loop
                // below.
                if (pSelectItem != null)
                {
                    SelectSbox selectSbox = new SelectSbox();
                    // i still points at the current box here because the loop waits on bSelect
                    // before advancing.
                    selectSbox.id = pList[i].eventbox_id;

                    if (UIHelper.ToEnumObtain(pSelectItem.type) == UIHelper.ObtainType.costume)
                    {
                        string costume_id = pSelectItem.id;
                        AvatarCostumeParam avatarParam = NetTable.GetAvatarCostumeParam(costume_id);
                        // Costumes in a set (set_id above 0) are recorded by set id as a string;
                        // other costumes, and costumes with no parameters, are recorded by their
                        // own item id.
                        selectSbox.sel = avatarParam == null || avatarParam.set_id <= 0 ? pSelectItem.id : avatarParam.set_id.ToString();
                    }
                    else
                        selectSbox.sel = pSelectItem.id;

                    sboxList.Add(selectSbox);
                    selectDic.AddCheck(pSelectItem.id, pSelectItem.qty_days);
                }
                else
                {
                    bExit = true;
                }

                bSelect = true;
            });
            popup.Init(PopObtainInfo.CallType.SBOX, pList[i].view, pList[i].eventbox_id, new List<ObtainObj>(pList[i].GetObtainList()));

            // Polls on each yield until the child's select callback has run.
            while (false == bSelect)
            {
                yield return WaitSecond.EndOfFrame;
            }

            if (bExit)
            {
                break;
            }
        }

        // Runs both after the last box and after a cancel.
        SingletonWithMono<PopupManager>.Instance.ClosePopup();
    }
}
