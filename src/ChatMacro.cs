/*
 * Lets the player send one of up to fifteen stored chat phrases, each optionally paired with a
 * motion ID, to the channel that ChatRefer reports. UpdateData copies phrases and motions from
 * GameConfiguration and fills blank phrases with UI text looked up from DefaultMacroKey. It then
 * hands both lists to gridMacro with callbacks for sending, editing a phrase and opening the
 * motion picker. Edits come back through UpdateMacroMsg and UpdateMotion, which rewrite the whole
 * fifteen-entry array in GameConfiguration. UpdateMotion then reruns UpdateData, so the grid is
 * rebuilt from the saved values.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ChatMacro : ChatPopBase
{
    /// <summary>
    /// Set in the scene; UpdateData indexes macroList by its length, so it must hold no more than
    /// fifteen keys.
    /// </summary>
    [SerializeField]
    private string[] DefaultMacroKey;

    public GameObject panelMotion;

    public ChatRefer chatRefer;

    public Button btnOK;

    public ExtendScrollChatMacro gridMacro;
    public ExtendScrollMacroMotion gridMotionSelect;

    /// <summary>
    /// Used only by the WHISPER branch of OnSendMacro and cleared by OnLeave, so it must be set
    /// again through SetTargetNickName after a leave before a whisper can reach anyone.
    /// </summary>
    private string targetNickName;
    private List<string> macroList;
    private List<string> motionList;

    public override void OnEnter()
    {
        gameObject.SetActive(true);
        SetBtns();
        UpdateData();
    }

    public void SetTargetNickName(string target)
    {
        targetNickName = target;
    }

    public override void OnLeave()
    {
        gameObject.SetActive(false);
        targetNickName = string.Empty;
    }

    void UpdateData()
    {
        // Hides the motion picker on every rebuild, including the rebuild that follows a motion
        // choice in UpdateMotion.
        panelMotion.SetActive(false);
        // 입력용 글귀, 개인 모션 셋팅
        macroList = new List<string>(GameLib.GameConfiguration.Instance.MacroMsgs);
        motionList = new List<string>(GameLib.GameConfiguration.Instance.MacroMotions);

        // 숫자가 있는 모션 초기화 
        int id = 0;
        // Any motion entry that parses as an integer is cleared and saved. UpdateMotion reruns
        // UpdateData, which rereads the configuration and finds that slot empty, so the chain
        // stops once no numeric entries remain. Example: a stored "12" in slot 3 becomes "" and is
        // saved before the grid is built.
        for(int i = 0; i < motionList.Count; i++)
        {
            if (int.TryParse(motionList[i], out id))
            {
                motionList[i] = string.Empty;
                UpdateMotion(i, motionList[i]);
            }
        }
        // 비어있는 글귀 셋팅
        for (int i = 0; i < DefaultMacroKey.Length; i++)
        {
            // Only blank slots get a default, so a phrase the player typed is kept.
            if(string.IsNullOrEmpty(macroList[i]))
            {
                macroList[i] = GameLib.NetTable.GetUITxt(DefaultMacroKey[i]);
            }
        }
        // 세팅
        gridMacro.SetSelectMacroCallBack (new ExtendScrollChatMacro.OnSelectMacroCallBack (OnSendMacro));
        gridMacro.SetCompleteInputCallBack(new ExtendScrollChatMacro.OnCompleteInputCallBack(UpdateMacroMsg));
        gridMacro.SetOpenMotionCallBack (new ExtendScrollChatMacro.OnOpenMotionCallBack (OnOpenMotionPanel));
        // Both lists become the grid's data, together with the player's vipStatus.macro value.
        gridMacro.SetCondition(macroList, motionList, GameLib.NetManager.vipStatus.macro);
        gridMacro.Init (true, null);
    }

    void SetBtns()
    {
        btnOK.onClick.RemoveAllListeners();
        btnOK.onClick.AddListener (OnClose);
    }

    /// <summary>
    /// Called by the grid with the chosen phrase and its motion ID. An empty phrase sends nothing,
    /// and so does a channel type outside the four handled here, but the popup closes in every
    /// case.
    /// </summary>
    void OnSendMacro(string msg, string pMotionID)
    {
        // 글귀, 모션 발송
        if (!string.IsNullOrEmpty (msg))
        {
            // Motions go out only on the ALL or COMMON channel; whisper, family and couple sends
            // drop pMotionID.
            if (chatRefer.GetChatType () == ChatRefer.CHAT_TYPE.ALL || chatRefer.GetChatType () == ChatRefer.CHAT_TYPE.COMMON)
            {
                if (!string.IsNullOrEmpty(pMotionID))
                {
                    chatRefer.SendMotionMacroToServer(pMotionID, msg);
                }
                else
                {
                    chatRefer.SendChatToServer(true, msg);
                }
            }
            else if (chatRefer.GetChatType () == ChatRefer.CHAT_TYPE.WHISPER) 
            {
                chatRefer.SendWhisperToServer (true, targetNickName, msg);
            }
            else if (chatRefer.GetChatType () == ChatRefer.CHAT_TYPE.FAM) 
            {
                chatRefer.SendFamChatToServer (true, msg);
            }
            else if (chatRefer.GetChatType () == ChatRefer.CHAT_TYPE.COUPLE) 
            {
                chatRefer.SendCoupleChatToServer (true, msg);
            }
        }

        chatRefer.ClosePopup();
    }

    void OnClose()
    {
        chatRefer.ClosePopup();
    }

    // 모션 입력 버튼 클릭됨.
    void OnOpenMotionPanel(int idx)
    {
        // A motion can be attached only to a slot that already has a phrase; otherwise a confirm
        // alert is shown and the picker stays hidden.
        if(!string.IsNullOrEmpty(macroList[idx]))
        {
            panelMotion.gameObject.SetActive (true);   
            // The picker reports its choice through UpdateMotion, using the slot index given by
            // SetCondition.
            gridMotionSelect.SetCompleteMotionSetCallBack (UpdateMotion);
            gridMotionSelect.SetCondition (idx);
        }
        else
        {
            UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2 (700f, 400f),  GameLib.NetTable.GetUITxt("chatting_macro_motion_selectban"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty));
        }
    }

    // 단축 글귀
    void UpdateMacroMsg(int idx, string msg)
    {
        // The array is rebuilt from slots 0 to 14, so macroList must hold at least fifteen
        // entries, and any beyond fifteen are not saved.
        macroList[idx] = msg;
        GameLib.GameConfiguration.Instance.MacroMsgs = new string[]
        {
            macroList[0], macroList[1], macroList[2], macroList[3], macroList[4],
            macroList[5], macroList[6], macroList[7], macroList[8], macroList[9],
            macroList[10], macroList[11], macroList[12], macroList[13], macroList[14]
        };

        // Clearing a phrase also clears its motion, so an empty slot never keeps a motion.
        if (string.IsNullOrEmpty(msg))
        {
            ResetMotion(idx);
        }
    }

    /// <summary>
    /// 단축 모션 설정
    /// </summary>
    void UpdateMotion(int idx, string pMotionID)
    {
        // Same fifteen-slot rebuild as UpdateMacroMsg. The UpdateData call afterwards rereads both
        // lists from configuration and refreshes the grid.
        motionList[idx] = pMotionID;

        GameLib.GameConfiguration.Instance.MacroMotions = new string[]
        {
            motionList[0], motionList[1], motionList[2], motionList[3], motionList[4],
            motionList[5], motionList[6], motionList[7], motionList[8], motionList[9],
            motionList[10], motionList[11], motionList[12], motionList[13], motionList[14]
        };
        UpdateData();
    }

    void ResetMotion(int idx)
    {
        // Shows the same alert as the empty-phrase branch of OnOpenMotionPanel before clearing the
        // slot's motion.
        UISceneController.Instance.AlertBox(new AlertBox.AlertParam(AlertBox.AlertType.CONFIRM, new Vector2 (700f, 400f),  GameLib.NetTable.GetUITxt("chatting_macro_motion_selectban"), 32, "message_btn_confirm", "message_btn_cancel", string.Empty, string.Empty));
        UpdateMotion(idx, string.Empty);
    }
}
