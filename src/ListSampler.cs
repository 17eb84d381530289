using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Returns random items without repeating until every item has been returned once, then starts
/// over.
/// </summary>
[Serializable]
public class ListSampler<T>
{
    public List<T> Original;
    public List<T> Clone;

    public ListSampler(List<T> original)
    {
        // Copies the list, so later changes to the caller's list do not affect the sampler.
        this.Original = new List<T>(original);
        // Clone is left null for zero or one item, and GetRandomSampled returns early in those
        // cases.
        if (original.Count > 1)
            this.Clone = new List<T>(original);
    }

    public T GetRandomSampled()
    {
        if (this.Original.Count == 0)
        {
            return default(T);
        }

        if (this.Original.Count == 1)
        {
            return this.Original[0];
        }

        int index = UnityEngine.Random.Range(0, this.Clone.Count);
        T retVal = this.Clone[index];
        this.Clone.RemoveAt(index);

        // Refills once emptied, so the next pick can repeat the previous round's last item.
        if (this.Clone.Count == 0)
        {
            this.Clone.AddRange(this.Original);
        }

        return retVal;
    }

    /// <summary>
    /// Removes only the first matching occurrence in each list. If Clone is emptied this way, it
    /// is refilled from Original so the next pick has items to choose from.
    /// </summary>
    public void RemoveItem(T item)
    {
        this.Original.Remove(item);
        if (this.Clone != null)
        {
            this.Clone.Remove(item);
            if (this.Clone.Count == 0)
                this.Clone.AddRange(this.Original);
        }
    }
}

[Serializable]
public class ListSamplerInt : ListSampler<int>
{
    public ListSamplerInt(List<int> list) : base(list)
    {
    }
}
