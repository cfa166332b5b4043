/*
 * Hands out one IGLinkNaverId, created as a GLinkNaverIdAndroid the first time sharedInstance runs
 * and returned on every later call.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class GLinkNaverId
{
    static IGLinkNaverId glinkNaverId = null;
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public GLinkNaverId()
    {
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IGLinkNaverId sharedInstance()
    {
        if (glinkNaverId == null)
        {
            glinkNaverId = new GLinkNaverIdAndroid();
        }
        return glinkNaverId;
    }
}
