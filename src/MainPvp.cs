/*
 * Sets up the PVP lobby scene on top of the shared BaseMain behavior. Start fills in the scene,
 * network transition and default page, then runs the base start. On each page change it sets the
 * 3D camera and starts a coroutine that waits until the UDP controller is in the PVP lobby state
 * with a chat object, then moves chat between its main and P2P connections to match the page.
 */
using UnityEngine;
using System.Collections;
using GameLib;

public class MainPvp : BaseMain<MainPvp>
{
    protected override void Start()
    {
        sceneType = UISceneController.Scene.PVPLobby;
        netType = NET_UDP_CONTROLLER_TRANSITION.PVP_LOBBY;
        defaultPage = UISceneController.Page.MAIN_PAGE_LOBBY;
        // The three fields are assigned before base.Start so they are already in place when it
        // runs.
        base.Start();
    }

    protected override void BackEvent()
    {
        // Leaving the scene resets the room search filters to ALL, ALL, IGNORE and 0.
        DynamicEnvironment.UpdatePvpRoomFindOption(UIHelper.PvpMode.ALL, UIHelper.PvpCategory.ALL, UIHelper.PvpRoomQuiteMode.IGNORE, 0);
        base.BackEvent();
    }

    protected override void CheckStateEnd()
    {
        // Chat cleanup happens only when the finish mode is PVP_EXIT.
        if (DynamicEnvironment.FinishMode == UIHelper.GameMode.PVP_EXIT)
        {
            NetUDPController.Instance.chatHandler.chat.SetFireCheck();
            UISceneController.Instance.chatRefer.ClearChatLog(false, ChatRefer.CHAT_TYPE.OBSERVER);
        }
    }

    protected override void SetActiveCam3d(UISceneController.Page onLoadPage)
    {
        // The lobby uses an orthographic camera. The game room and date pages share a perspective
        // setup with different values. Any other page falls back to the base behavior.
        switch (onLoadPage)
        {
            case UISceneController.Page.MAIN_PAGE_LOBBY:
                SetCam3dProjection(true);
                SetActiveCam3dFromPopEnter(UIHelper.Cam3dDepth.BASE, 0f, 0f, -21.075f, 0f, 0f, 0f);
                break;
            case UISceneController.Page.MAIN_PAGE_GAMEROOM:
            case UISceneController.Page.MAIN_PAGE_DATE:
                SetCam3dProjection(false);
                SetActiveCam3dFromPopEnter(UIHelper.Cam3dDepth.BASE, 0f, 6.475f, -22.825f, 14.54f, 0f, 0f);
                break;
            default:
                base.SetActiveCam3d(onLoadPage);
                break;
        }
    }

    public void SetCam3dProjection(bool isOthorahpic)
    {
        cam3D.orthographic = isOthorahpic;
    }

    protected override void OnListennerChangePageEvent(UISceneController.Page onLoadPage)
    {
        base.OnListennerChangePageEvent(onLoadPage);
        StartCoroutine(OnTransitionChat(onLoadPage));
    }

    private IEnumerator OnTransitionChat(UISceneController.Page onLoadPage)
    {
        // Each wait polls once per frame. The waits run in order, and a condition that has passed
        // is not checked again later.
        while (!NetUDPController.Instance.isMainEnabled)
            yield return WaitSecond.EndOfFrame;
        while (NetUDPController.Instance.isStateChanged)
            yield return WaitSecond.EndOfFrame;
        while (NetUDPController.Instance.currentState != NET_UDP_CONTROLLER_STATE.PVP_LOBBY)
            yield return WaitSecond.EndOfFrame;
        while (NetUDPController.Instance.chatHandler.chat == null)
            yield return WaitSecond.EndOfFrame;
        // Chat switches only when its state does not match the page. Any other state is left as it
        // is.
        if (onLoadPage == UISceneController.Page.MAIN_PAGE_GAMEROOM || onLoadPage == UISceneController.Page.MAIN_PAGE_DATE)
        {
            if (NetUDPController.Instance.chatHandler.chat.currentState == ChatState.CONNECT_MAIN)
                NetUDPController.Instance.chatHandler.chat.SetTransition(ChAT_TRANSITION.TO_PVP, false);
        }
        else if (onLoadPage == UISceneController.Page.MAIN_PAGE_LOBBY)
        {
            if (NetUDPController.Instance.chatHandler.chat.currentState == ChatState.CONNECT_P2P)
                NetUDPController.Instance.chatHandler.chat.SetTransition(ChAT_TRANSITION.TO_MAIN, false);
        }
    }
}
