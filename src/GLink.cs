/*
 * Hands out one IGLink, created as a GLinkAndroid on the first sharedInstance call and reused
 * afterwards.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class GLink
{
    static IGLink glink = null;
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public GLink()
    {
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static IGLink sharedInstance()
    {
        // Stays null until the first call.
        if (glink == null)
        {
            glink = new GLinkAndroid();
        }
        return glink;
    }
}
