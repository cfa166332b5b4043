/*
 * Shows this intro state's object on entry and asks the Connecter singleton whether an account
 * exists; leaving hides it, and each update waits one frame.
 */
using System.Collections;
using GameLib;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class IntroReciveUserData : UIBaseState
{
    public Text txtMent;
    
    public override void OnEnter()
    {
        gameObject.SetActive(true);
        SingletonWithMono<Connecter>.Instance.CallAccountExist();
    }

    public override void OnLeave()
    {
        gameObject.SetActive(false);
    }

    public override IEnumerator OnUpdate()
    {
        yield return WaitSecond.EndOfFrame;
    }
}
