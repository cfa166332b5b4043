using System;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Stores an int as a double shifted by a random offset.
/// </summary>
[Serializable]
public class ShieldInt
{
    [SerializeField]
    private double _value;

    [SerializeField]
    private double _offSet;

    public int RawValue
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            // Rounding recovers the whole number after the subtraction (a double holds any int
            // plus the offset to well under a half); a never-set instance returns 0.
            return (int)Math.Round(this._value - this._offSet);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            // Every write picks a fresh offset between 0 and 1000000.
            this._offSet = UnityEngine.Random.Range(0f, 1000000f);
            this._value = (double)value + this._offSet;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string ToString()
    {
        return base.ToString();
    }
}
