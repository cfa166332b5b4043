/*
 * Runs a callback after a delay in seconds, or once another routine has been stepped to its end.
 * It does this by starting a short coroutine on a host MonoBehaviour, which owns it. If the host
 * is destroyed or its GameObject is deactivated, the wait stops and the callback never runs.
 */
using System.Collections;
using UnityEngine;
using System.Runtime.CompilerServices;
namespace GameLib
{
    public class GameTimer
    {
        public delegate void TimerCallback();

        public static GameTimer Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Each access builds a new object, but the class holds no state, so results are
                // the same.
                return new GameTimer();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator Interval(float pInterval, TimerCallback pCallback)
        {
            yield return WaitSecond.Get(pInterval);
            pCallback();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Interval(MonoBehaviour pThis, float pInterval, TimerCallback pCallback)
        {
            pThis.StartCoroutine(Interval(pInterval, pCallback));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerator IntervalIEnumerator(float pInterval, TimerCallback pCallback)
        {
            yield return WaitSecond.Get(pInterval);
            pCallback();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CallInterval(MonoBehaviour pThis, float pInterval, TimerCallback pCallback)
        {
            pThis.StartCoroutine(IntervalIEnumerator(pInterval, pCallback));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static IEnumerator IntervalIEnumerator(IEnumerator pRoutine, TimerCallback pCallback)
        {
            // The routine is advanced by hand, one step per frame, and the values it yields are
            // not waited on. A null routine ends the loop at once, so the callback runs
            // immediately.
            while (null != pRoutine && pRoutine.MoveNext())
                yield return null;

            pCallback();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CallInterval(IEnumerator pRoutine, TimerCallback pCallback)
        {
            // This overload uses UISceneController.Instance as the host instead of a behaviour
            // given by the caller.
            CallInterval(UISceneController.Instance, pRoutine, pCallback);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CallInterval(MonoBehaviour pThis, IEnumerator pRoutine, TimerCallback pCallback)
        {
            pThis.StartCoroutine(IntervalIEnumerator(pRoutine, pCallback));
        }
    }
}
