/*
 * Keeps a float in memory shifted by a random whole-number offset, and RawValue undoes the shift
 * when read. Each set picks a new offset, so the stored number changes even when the same value is
 * written again.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;

[Serializable]
public class ShieldFloat
{
    [SerializeField]
    private int _offSet;

    [SerializeField]
    private float _value;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ShieldFloat(float pValue = 0f)
    {
        // _offSet is still 0 here, so the stored value equals pValue until RawValue is set.
        this._value = pValue + (float)this._offSet;
    }

    public float RawValue
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        get
        {
            return this._value - (float)this._offSet;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        set
        {
            // The int overload of Random.Range excludes the upper bound, so the offset falls
            // between -10000 and 9999; for example, 2.5 with an offset of -300 is stored as
            // -297.5.
            this._offSet = UnityEngine.Random.Range(-10000, 10000);
            this._value = value + (float)this._offSet;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override string ToString()
    {
        return base.ToString();
    }
}
