using System;
using UnityEngine;

/// <summary>
/// Pages over NTotal items, PerPage at a time: From is the first item of the page. Next and Prev go
/// round and call onRefresh.
/// </summary>
public class Pager
{
    public Action onRefresh;

    public int NTotal { get; set; }

    public int PerPage { get; set; } = 1;

    public int Page { get; private set; }

    public int NPages
    {
        get { return Mathf.Max(1, Mathf.CeilToInt((float)NTotal / Mathf.Max(1, PerPage))); }
    }

    public int From
    {
        get { return Page * Mathf.Max(1, PerPage); }
    }

    public void Set(int nTotal, int perPage)
    {
        NTotal = nTotal;
        PerPage = Mathf.Max(1, perPage);
        Page = Mathf.Clamp(Page, 0, NPages - 1);
        onRefresh?.Invoke();
    }

    public void Next()
    {
        Page = (Page + 1) % NPages;
        onRefresh?.Invoke();
    }

    public void Prev()
    {
        Page = (Page - 1 + NPages) % NPages;
        onRefresh?.Invoke();
    }
}
