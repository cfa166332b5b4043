// Stand-in for the device behind the native plugins (Android/iOS side of the N* bridges): delivers the plugins'
// answers one frame later, as the real plugins do through UnitySendMessage, and wires the bridge components onto
// the NPluginController object.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NativeDevice
{
    private static readonly Queue<Action> pending = new Queue<Action>();
    private static bool hooked;

    /// <summary>Runs the answer at the start of the next frame, unless its bridge component was destroyed.</summary>
    internal static void Later(UnityEngine.Object owner, Action answer)
    {
        if (!hooked)
        {
            hooked = true;
            EngineHost.BeforeFrame += Deliver;
        }
        pending.Enqueue(() =>
        {
            if (owner != null)
                answer();
        });
    }

    /// <summary>Like UnitySendMessage: calls the method on the GameObject with that name, at the next frame.</summary>
    internal static void SendMessageLater(UnityEngine.Object owner, string objectName, string method, string message)
    {
        Later(owner, () =>
        {
            GameObject receiver = GameObject.Find(objectName);
            if (receiver != null)
                receiver.SendMessage(method, message);
            else
                Debug.LogWarning("[Native] no receiver object '" + objectName + "' for " + method);
        });
    }

    private static void Deliver()
    {
        int count = pending.Count;
        while (count-- > 0)
        {
            Action answer = pending.Dequeue();
            try
            {
                answer();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    private static readonly Type[] bridgeTypes =
    {
        typeof(NKeyboard), typeof(NDeviceChecker), typeof(GCM), typeof(NIAP), typeof(NIOSIAP), typeof(NInviteFriend),
        typeof(NNativeUtil), typeof(NProfileManager), typeof(NIOSGameCenter), typeof(NNaverLogin), typeof(NPermission),
    };

    /// <summary>
    /// Host: adds the plugin bridge components to the plugin controller's GameObject (where the real prefab had them)
    /// and fills the controller's empty public fields of those types with them.
    /// </summary>
    public static void Attach(MonoBehaviour controller)
    {
        GameObject go = controller.gameObject;
        foreach (System.Reflection.FieldInfo field in controller.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public))
        {
            if (Array.IndexOf(bridgeTypes, field.FieldType) < 0 || field.GetValue(controller) as UnityEngine.Object != null)
                continue;
            Component c = go.GetComponent(field.FieldType);
            if (c == null)
                c = go.AddComponent(field.FieldType);
            field.SetValue(controller, c);
        }
    }
}
