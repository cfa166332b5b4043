/*
 * Sets up the tournament lobby scene and keeps its chat connection matched to the page being
 * shown. Start assigns the scene, network transition and default page, then runs the base start.
 * Each page change runs the base handler and then starts a coroutine. The coroutine waits frame by
 * frame until the network controller is ready and in the PVP lobby state with a chat object, then
 * moves chat between its main and PVP routes depending on the page. The matching room page also
 * gets its own perspective 3D camera placement.
 */
using UnityEngine;
using System.Collections;
using GameLib;

public class MainTournament : BaseMain<MainTournament>
{
    protected override void Start()
    {
        sceneType = UISceneController.Scene.TournamentLobby;
        netType = NET_UDP_CONTROLLER_TRANSITION.PVP_LOBBY;
        defaultPage = UISceneController.Page.MAIN_DEFAULT;

        // The three fields are assigned first so they are already set when base.Start runs.
        base.Start();
    }

    protected override void CheckStateEnd()
    {
        // Only a PVP exit finish sets the chat fire check and clears the observer chat log; other
        // finish modes leave chat alone.
        if (DynamicEnvironment.FinishMode == UIHelper.GameMode.PVP_EXIT)
        {
            NetUDPController.Instance.chatHandler.chat.SetFireCheck();
            UISceneController.Instance.chatRefer.ClearChatLog(false, ChatRefer.CHAT_TYPE.OBSERVER);
        }
    }

    protected override void SetActiveCam3d(UISceneController.Page onLoadPage)
    {
        switch (onLoadPage)
        {
            case UISceneController.Page.MAIN_PAGE_MATCHINGROOM:
                {
                    // The matching room switches to a perspective camera and returns early, so the
                    // base camera setup is skipped for this page only. Every other page falls
                    // through to the base.
                    SetCam3dProjection(false);
                    SetActiveCam3dFromPopEnter(UIHelper.Cam3dDepth.BASE, 0f, 6.475f, -22.825f, 14.54f, 0f, 0f);
                    return;
                }
        }
        base.SetActiveCam3d(onLoadPage);
    }

    public void SetCam3dProjection(bool isOthorahpic)
    {
        cam3D.orthographic = isOthorahpic;
    }

    public void UpdateBackText(string txt)
    {
        topLeftLabel.text = txt;
    }

    protected override void OnListennerChangePageEvent(UISceneController.Page onLoadPage)
    {
        base.OnListennerChangePageEvent(onLoadPage);

        // Runs as a coroutine so the chat transition can wait for the network without blocking the
        // page change itself.
        StartCoroutine(OnTransitionChat(onLoadPage));
    }

    IEnumerator OnTransitionChat(UISceneController.Page onLoadPage)
    {
        while (NetUDPController.Instance.isMainEnabled == false)
        {
            yield return WaitSecond.EndOfFrame;
        }

        while (NetUDPController.Instance.isStateChanged)
        {
            yield return WaitSecond.EndOfFrame;
        }

        while (NetUDPController.Instance.currentState != NET_UDP_CONTROLLER_STATE.PVP_LOBBY)
        {
            yield return WaitSecond.EndOfFrame;
        }

        while (NetUDPController.Instance.chatHandler.chat == null)
        {
            yield return WaitSecond.EndOfFrame;
        }

        // The four waits above must all pass, in order, before this point. Tournament pages move
        // chat to main only when it is still in P2P. The matching room moves chat to PVP only from
        // main. Any other page leaves chat as it is.
        switch (onLoadPage)
        {
            case UISceneController.Page.MAIN_PAGE_USER_TOURNAMENT:
            case UISceneController.Page.MAIN_PAGE_TOURNAMENT:
                {
                    //채팅 이전 상황이 p2p 상황이라면
                    if (NetUDPController.Instance.chatHandler.chat.currentState == ChatState.CONNECT_P2P)
                        NetUDPController.Instance.chatHandler.chat.SetTransition(ChAT_TRANSITION.TO_MAIN, false);

                    if (NetStageForm.Check())
                        NetStageForm.EnterTo = null;
                    break;
                }
            case UISceneController.Page.MAIN_PAGE_MATCHINGROOM:
                {
                    if(NetUDPController.Instance.chatHandler.chat.currentState == ChatState.CONNECT_MAIN)
                        NetUDPController.Instance.chatHandler.chat.SetTransition(ChAT_TRANSITION.TO_PVP, false);
                    break;
                }
        }
    }
}
