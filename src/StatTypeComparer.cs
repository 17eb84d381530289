/*
 * Compares stat types by value and hashes them by their integer value, shared through one static
 * instance.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatTypeComparer : IEqualityComparer<StatType>
{
    public static StatTypeComparer Comparer = new StatTypeComparer();

    public bool Equals(StatType x, StatType y)
    {
        return x == y;
    }

    public int GetHashCode(StatType x)
    {
        return (int)x;
    }
}
