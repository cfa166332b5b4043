/*
 * Passes each effect event to the bag with an index that cycles from 0 through 7 and then wraps.
 */
using UnityEngine;

public class FxDancerUpReceiver : MonoBehaviour
{
    public MainUIBag scriptBag;

    private int rcvIdx;
    private readonly int MAX_RCV = 8;

    public void OnReceiveSfx()
    {
        scriptBag.OnReceiveAdvanceEvent(rcvIdx);

        ++rcvIdx;

        if (rcvIdx >= MAX_RCV)
        {
            rcvIdx = 0;
        }
    }
}
