/*
 * Picks keys at random in proportion to integer weights, and adds extension methods that pick a
 * uniform random element from a list or array.
 */
using System;
using System.Collections.Generic;

public class Randomizer<T>
{
    private static System.Random _rand;
    private Dictionary<T, int>  _weight;

    public Randomizer(Dictionary<T, int> pWeight, int pSeed)
    {
        _rand = new System.Random(pSeed);
        _weight = pWeight;
    }

    public T GetResult()
    {
        List<KeyValuePair<T, int>> sortW = GetSortList(_weight);

        int totalW = 0, count;
        for (count = 0; count < sortW.Count; count++)
            totalW += sortW[count].Value;

        // Draws r in [0, total) and walks the ascending weights, subtracting each until r falls
        // inside one; with A=1, B=3, r=0 gives A and r=2 becomes 1 after A, giving B.
        int r = _rand.Next(0, totalW), j;

        // Used when no entry catches r, such as when every weight is zero.
        T t = sortW[sortW.Count - 1].Key;

        for (j = 0; j < sortW.Count; j++)
        {
            if (r < sortW[j].Value)
            {
                t = sortW[j].Key;
                break;
            }
            r -= sortW[j].Value;
        }

        return t;
    }

    private List<KeyValuePair<T, int>> GetSortList(Dictionary<T, int> pWeight)
    {
        List<KeyValuePair<T, int>> sortW = new List<KeyValuePair<T, int>>(pWeight);
        sortW.Sort(delegate (KeyValuePair<T, int> firsrt, KeyValuePair<T, int> next) { return firsrt.Value.CompareTo(next.Value); });

        return sortW;
    }
}

public static class Randomizer
{
    private static Random rng = new Random();

    public static T GetRandomElement<T>(this List<T> pList)
    {
        return pList[rng.Next(pList.Count)];
    }

    public static T GetRandomElement<T>(this T[] pArray)
    {
        return pArray[rng.Next(pArray.Length)];
    }
}
