/*
 * Builds reusable coroutine yield objects once, including 101 WaitForSeconds for 0 to 10 seconds
 * in 0.1-second steps, and Get picks from that table.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public static class WaitSecond
{
    public static WaitForEndOfFrame EndOfFrame;
    public static WaitForFixedUpdate FixedUpdate;

    static WaitForSeconds[] lists;

    [MethodImpl(MethodImplOptions.NoInlining)]
    static WaitSecond()
    {
        FixedUpdate = new WaitForFixedUpdate();

        //캐쉬 돌린다..
        lists = new WaitForSeconds[101];
        for (var i = 0; i < lists.Length; i++)
        {
            //0 ~ 10초 까지 0.1초씩..
            lists[i] = new WaitForSeconds(i * 0.1f);
        }

        EndOfFrame = new WaitForEndOfFrame();
    }

    //일단 적당한거 캐싱된걸로 주고 아님 너가 알아서 받아라...
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static WaitForSeconds Get(float time)
    {
        if (time <= 0)
            return null;

        // Truncates to tenths, so 0.25 uses the 0.2 s entry, while 12 gives index 120, past the
        // table, so a new wait is made.
        var index = (int)(time * 10);
        return (index < lists.Length) ? lists[index] : new WaitForSeconds(time);
    }
}
