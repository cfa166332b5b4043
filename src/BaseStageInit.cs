/*
 * Defines an empty Unity MonoBehaviour component whose empty constructor is never inlined.
 */
using UnityEngine;

public class BaseStageInit : MonoBehaviour {
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public BaseStageInit()

    {
        
    }
    
    
}
