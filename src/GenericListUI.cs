/*
 * Shows a list of data items in reused child UI elements, with optional paging. Init gathers the
 * child U components once, hides them and marks each one free in uiStates. Add takes the first
 * free one, or clones the first gathered one, records the data and UI pair in assignments, and
 * lets the subclass fill it through AssignToUI. The order of assignments decides which page each
 * entry falls on, and RefreshPage activates only the current page's slice. Removing an entry hides
 * its UI and frees it for reuse; gathered UIs are never destroyed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Subclasses supply only AssignToUI. Add needs at least one U among the children, because it
/// clones the first gathered one when none is free.
/// </summary>
public abstract class GenericListUI<U, D> : InteractableUIElement where U : GameUIElement
{
    /// <summary>
    /// Links one data item to the UI element that shows it; assignments keeps these pairs in
    /// display order.
    /// </summary>
    public class Pair<T2, T3>
    {
        public T3 data;
        public T2 ui;
    }


    [Header("List")]
    public bool ShowMessageIfEmpty;
    public GameObject EmptyMessageUI;
    /// <summary>
    /// Zero-based index of the page being shown; every Init call resets it to 0.
    /// </summary>
    public int page;
    public ActionButton nextPageButton;
    public ValuedIconUI nextPageNumberUI;
    /// <summary>
    /// When false, RefreshPage leaves the page number UI and the active state of every assigned UI
    /// untouched.
    /// </summary>
    public bool LimitPages = true;
    public int NMaxPerPage = 6;


    /// <summary>
    /// True while a UI shows an assignment and false while Add may reuse it; Add never picks a UI
    /// that is missing from this map.
    /// </summary>
    private Dictionary<U, bool> uiStates = new Dictionary<U, bool>();
    /// <summary>
    /// Every gathered or cloned UI, used or free; it is null until the first Init.
    /// </summary>
    private List<U> spawnedUIs;
    private List<Pair<U, D>> assignments = new List<Pair<U, D>>();
    /// <summary>
    /// Cached lookups for RefreshFitters. isSet records that a lookup ran even when it found
    /// nothing, so each GetComponent search runs only once; since Ref is a struct, Set changes
    /// these fields in place.
    /// </summary>
    private Ref<ActualContentFitter> fitter;
    private Ref<ActualContentFitter> infoContainerUIFitter;

    /// <summary>
    /// Integer division rounds down. With 6 per page, 13 entries give 1 + 12 / 6 = 3 pages and 12
    /// entries give 1 + 11 / 6 = 2. An empty list gives 1 + (-1) / 6 = 1, because C# truncates
    /// toward zero.
    /// </summary>
    public int NPages
    {
        get
        {
            return 1 + ((assignments.Count - 1) / NMaxPerPage);
        }
    }

    public int Count
    {
        get
        {
            return assignments.Count;
        }
    }


    /// <summary>
    /// Returns all gathered UIs, including free ones, not only the ones in use.
    /// </summary>
    public List<U> UIItems
    {
        get
        {
            return spawnedUIs;
        }
    }

    /// <summary>
    /// Children are gathered only when forced or when nothing was gathered yet. The empty message
    /// is hidden and page is reset to 0 on every call, so Add, Clear and AssignList all return to
    /// the first page.
    /// </summary>
    public void Init(bool forced = false)
    {
        if (EmptyMessageUI != null)
        {
            EmptyMessageUI.SetActiveFast(false);
        }
        page = 0;

        if (forced || !spawnedUIs.HasElements())
        {
            spawnedUIs = spawnedUIs ?? new List<U>();
            spawnedUIs.Clear();
            if (nextPageButton != null)
            {
                nextPageButton.action = NextPage;
            }
            // Passing true includes inactive children, so entries that were hidden earlier are
            // gathered too.
            List<U> componentsInChildren = gameObject.GetComponentsInChildren<U>(true).ToList();
            for (int j=0; j<componentsInChildren.Count; j++)
            {
                U child = componentsInChildren[j];
                // Skips ResourcePopUp components and any child named title in any letter case, so
                // they are never reused as list entries.
                if (!(child is ResourcePopUp) && !(child.name.Equals("title", StringComparison.OrdinalIgnoreCase)))
                {
                    spawnedUIs.Add(child);
                }
            }
            for (int i = 0; i < spawnedUIs.Count; i++)
            {
                U element = spawnedUIs[i];
                element.Hide();
                uiStates[element] = false;
            }
            RefreshPage();
        }
    }

    /// <summary>
    /// Wraps back to the first page after the last one: with 3 pages, page 2 goes to 0.
    /// </summary>
    void NextPage()
    {
        page++;
        if (page >= NPages)
        {
            page = 0;
        }
        RefreshPage();
    }

    /// <summary>
    /// Adds each item without a per-item refresh, then marks the layout and refreshes the page once
    /// for the whole batch.
    /// </summary>
    public void AssignList(IEnumerable< D> datas)
    {
        Init();
        Clear();
        foreach (D data in datas)
        {
            Add(data, false);
        }
        Refresh();
        RefreshPage();
    }

    /// <summary>
    /// The UI is marked used and the pair is appended before AssignToUI runs, so the new entry is
    /// last in display order.
    /// </summary>
    void ExternalAssign(D data, U ui, bool refresh)
    {
        uiStates[ui] = true;
        assignments.Add(new Pair<U, D> { data = data, ui = ui });
        ui.Show();
        AssignToUI(data, ui);

        if (refresh)
        {
            Refresh();
        }
    }

    /// <summary>
    /// Fills one UI from one data item; the UI has already been shown when this is called.
    /// </summary>
    protected abstract void AssignToUI(D data, U ui);

    /// <summary>
    /// Only marks uiRectTr for a rebuild; Unity applies it at its next layout pass.
    /// </summary>
    private void Refresh()
    {
        LayoutRebuilder.MarkLayoutForRebuild(uiRectTr);
    }

    public void Add(D data, bool refresh = true)
    {
        Init();

        U ui = default(U);

        // Takes the first free UI in gathered order. Destroyed UIs compare equal to null through
        // the UnityEngine.Object cast, so they are skipped.
        for (int j=0; j < spawnedUIs.Count; j++)
        {
            U u = spawnedUIs[j];
            if ((UnityEngine.Object)u != null && uiStates.ContainsKey(u) && uiStates[u] == false)
            {
                ui = u;
                break;
            }
        }

        // When none is free, a copy of the first gathered UI is placed at local position zero,
        // added to the pool and used.
        if (ObjectUtils.IsNull(ui))
        {
            ui = spawnedUIs[0].Clone();
            ui.transform.localPosition = Vector3.zero;
            spawnedUIs.Add(ui);
            uiStates[ui] = false;
        }

        ExternalAssign(data, ui, refresh);

        // An entry now exists, so the empty message is hidden; EmptyMessageUI must be set whenever
        // ShowMessageIfEmpty is on.
        if (ShowMessageIfEmpty)
        {
            EmptyMessageUI.SetActiveFast(false);
        }

        // When refresh is false the caller refreshes the page itself, as AssignList does.
        if (refresh)
        {
            RefreshPage();
        }
    }

    public void Clear()
    {
        Init();
        assignments.Clear();
        for (int i = 0; i < spawnedUIs.Count; i++)
        {
            spawnedUIs[i].Hide();
        }
        // Rebuilding the map from spawnedUIs drops the keys of any UIs that are no longer in the
        // list.
        uiStates.Clear();
        for (int j = 0; j < spawnedUIs.Count; j++)
        {
            U u = spawnedUIs[j];
            uiStates[u] = false;
        }

        if (ShowMessageIfEmpty)
        {
            EmptyMessageUI.SetActiveFast(true);
        }

        // Passing false skips the fitters; only the page state is refreshed.
        RefreshPage(false);
    }

    /// <summary>
    /// Returns the UI of the first assignment, in display order, whose UI meets the constraint.
    /// </summary>
    public U GetUI(Func<U, bool> constraint)
    {
        Pair<U,D> pair = null;
        foreach (var p in assignments)
        {
            if (constraint(p.ui))
            {
                pair = p;
                break;
            }
        }

        return pair.ui;
    }

    /// <summary>
    /// The predicate runs twice for each pair, once to hide and free its UI and once inside
    /// List.RemoveAll, so it must give the same answer both times.
    /// </summary>
    public void RemoveAll(Predicate<Pair<U, D>> constraint)
    {
        foreach (var p in assignments)
        {
            if (constraint(p))
            {
                p.ui.Hide();
                uiStates[p.ui] = false;
            }

        }

        assignments.RemoveAll(constraint);
        RefreshAfterRemoval();
    }

    /// <summary>
    /// Removes only the first pair whose data matches under object.Equals; an item that is not in
    /// the list changes nothing.
    /// </summary>
    public void Remove(D data)
    {

        Pair<U, D> pair = null;

        foreach (var p in assignments)
        {
            if (object.Equals(p.data, data))
            {
                pair = p;
                break;
            }
        }
        if (pair != null)
        {
            pair.ui.Hide();
            assignments.Remove(pair);
            uiStates[pair.ui] = false;
            RefreshAfterRemoval();
        }
    }

    /// <summary>
    /// Keeps the page within the pages left and shows the empty message once nothing is left.
    /// </summary>
    private void RefreshAfterRemoval()
    {
        // With 6 per page, removing the seventh entry while on page 1 leaves 6 entries and one
        // page, so page drops to 0.
        if (page >= NPages)
        {
            page = NPages - 1;
        }
        if (ShowMessageIfEmpty && assignments.Count == 0)
        {
            EmptyMessageUI.SetActiveFast(true);
        }
        RefreshPage();
    }

    /// <summary>
    /// Yields the assigned UIs lazily in display order, reading assignments afresh at each step.
    /// </summary>
    public IEnumerable<U> EnumerateAssignedUIs()
    {
        for (int iAssignment = 0; iAssignment < assignments.Count; iAssignment++)
        {
            var pair = assignments[iAssignment];
            yield return pair.ui;
        }
    } 

    /// <summary>
    /// Example: on page 1 with 6 per page, entries at indices 6 to 11 are active and the number UI
    /// reads 2/3 when there are 3 pages. This happens only when nextPageNumberUI is set and
    /// LimitPages is true.
    /// </summary>
    public void RefreshPage(bool fittersToo = true)
    {
        if (nextPageNumberUI != null && LimitPages)
        {
            nextPageNumberUI.SetActive(NPages > 1);
            nextPageNumberUI.SetText($"{page + 1}/{NPages}");

            for (int iAssignment = 0; iAssignment < assignments.Count; iAssignment++)
            {
                var pair = assignments[iAssignment];
                bool active = !LimitPages || (iAssignment >= page * NMaxPerPage) && (iAssignment < (page + 1) * NMaxPerPage);
                pair.ui.SetActive(active);
            }
        }
        if (fittersToo)
        {
            RefreshFitters();
        }
    }

    /// <summary>
    /// Triggers this list's own fitter, then the fitter of the nearest InfoContainerUI up the
    /// hierarchy, skipping the second one when both are the same component.
    /// </summary>
    private void RefreshFitters()
    {
        if (!fitter.isSet)
        {
            fitter.Set(GetComponent<ActualContentFitter>());
        }

        if (fitter.reference != null) fitter.reference.Trigger();

        if (!infoContainerUIFitter.isSet)
        {
            var infoContainerUI = GetComponentInParent<InfoContainerUI>();
            if (infoContainerUI != null)
            {
                infoContainerUIFitter.Set(infoContainerUI.GetComponent<ActualContentFitter>());
            }
            else
            {
                infoContainerUIFitter.Set(null);
            }
        }

        if (infoContainerUIFitter.reference != null && infoContainerUIFitter.reference != fitter.reference)
        {
            infoContainerUIFitter.reference.Trigger();
        }
    }
}
