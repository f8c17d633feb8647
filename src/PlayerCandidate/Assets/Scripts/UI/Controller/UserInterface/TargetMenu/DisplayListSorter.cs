using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// Orders a list's items on screen (their sibling order) by a comparison; the list itself keeps its order.
public class DisplayListSorter<T> where T : Component
{
    private readonly List<T> items_;
    private readonly Comparison<T> comparison_;

    public DisplayListSorter(List<T> items, Comparison<T> comparison)
    {
        items_ = items;
        comparison_ = comparison;
    }

    public void Sort()
    {
        foreach (T item in items_.OrderBy(i => i, Comparer<T>.Create(comparison_)).ToList())
        {
            item.transform.SetAsLastSibling();
        }
    }
}
