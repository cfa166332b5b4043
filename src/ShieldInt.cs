using System;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Stores an int as a float shifted by a random offset.
/// </summary>
[Serializable]
public class ShieldInt
{
    [SerializeField]
    private float _value;

    [SerializeField]
    private float _offSet;

    public int RawValue
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            // Rounding recovers the whole number after the float subtraction; a never-set instance
            // returns 0.
            return Mathf.RoundToInt(this._value - this._offSet);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            // Every write picks a fresh offset between 0 and 1000000.
            this._offSet = UnityEngine.Random.Range(0f, 1000000f);
            this._value = (float)value + this._offSet;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string ToString()
    {
        return base.ToString();
    }
}
