/*
 * Produces indices below a maximum, from Unity's random generator or, when a key array is set, by
 * cycling through the key and adding each entry to the caller's offset.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using URandom = UnityEngine.Random;

public class RandomIndexGenerator
{
    public int[] genKey;
    public int lotation;
    public int latestOffset;

    public RandomIndexGenerator() { }

    public RandomIndexGenerator(int[] pGenKey)
    {
        this.genKey = pGenKey;
    }

    public bool isEnabled
    {
        [MethodImpl(MethodImplOptions.NoInlining)] get
        {
            return this.genKey != null && this.genKey.Length > 0;
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public int GetValue(int pOffest, int pMax)
    {
      if (!this.isEnabled)
        return URandom.Range(0, pMax);
      // With key {3,7}, offset 5 and max 5, successive calls return 3 then 2.
      return this.latestOffset = (int) Mathf.Repeat(pOffest + this.genKey[(int) Mathf.Repeat(this.lotation++, this.genKey.Length)], pMax);
    }
}
