/*
 * A UI state that, when entered, shows itself with the server-check text, adjusts the camera rect
 * and starts connecting to the gate server; leaving it only hides it.
 */
using GameLib;
using UnityEngine;
using UnityEngine.UI;

public class IntroConnecter : UIBaseState
{
    public Text txtMent;

    public override void OnEnter()
    {
        gameObject.SetActive(true);
        txtMent.text = NetTable.GetSystemTxt("luncher_checkserver");
        UISceneController.Instance.SetIPhoneXCamRect(true);
        SingletonWithMono<Connecter>.Instance.ConnectGateServer();
    }

    public override void OnLeave()
    {
        gameObject.SetActive(false);
    }

    private void SetTextMent()
    {
        txtMent.text = NetTable.GetSystemTxt("luncher_checkasset");
    }
}
