using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The hints: which were unlocked (by name), warned and shown (by UUID), and the flow that shows
/// the unlocked ones one after the other. A new story starts with none of them.
/// </summary>
public class InstructionsHandler : MonoBehaviour, IClearable
{
    private readonly HashSet<string> unlocked = new HashSet<string>();
    private readonly HashSet<int> shown = new HashSet<int>();
    private readonly HashSet<int> warned = new HashSet<int>();
    private readonly List<InstructionMessage> queue = new List<InstructionMessage>();

    public InstructionMessage Current { get; private set; }

    /// <summary>
    /// The hint of that name becomes due (its InstructionMessage, named "...-hintName", is triggered).
    /// </summary>
    public void UnlockHint(string hintName)
    {
        if (string.IsNullOrEmpty(hintName) || !unlocked.Add(hintName))
        {
            return;
        }
        foreach (var hint in FindObjectsOfType<InstructionMessage>(true))
        {
            if (hint.name.Contains("-") && hint.GetInstructionName() == hintName)
            {
                hint.triggered = true;
                if (!queue.Contains(hint))
                {
                    queue.Add(hint);
                }
            }
        }
    }

    /// <summary>
    /// The hints' input during a story: the hint shown goes to the next due one, else the next due
    /// hint shows.
    /// </summary>
    private void Update()
    {
        if (!Game.Ready || !Game.I.GameIsStarted() || !StaticInput.InputDown(GameInput.optionHints))
        {
            return;
        }
        if (Current != null && Current.IsShown())
        {
            Current.AdvanceInstruction();
        }
        else
        {
            TriggerPlayHints();
        }
    }

    /// <summary>
    /// Shows the next due hint, when none is shown (a hint closed by its own button is not).
    /// </summary>
    public void TriggerPlayHints()
    {
        if (Current != null && Current.IsShown())
        {
            return;
        }
        ShowNext();
    }

    public void TutorialFlowAdvanceToNext()
    {
        CloseCurrent();
        ShowNext();
    }

    public void TutorialFlowCloseCurrent(int n)
    {
        for (int i = 0; i < n; i++)
        {
            CloseCurrent();
            if (queue.Count == 0)
            {
                break;
            }
        }
    }

    private void CloseCurrent()
    {
        if (Current == null)
        {
            return;
        }
        InstructionMessage closing = Current;
        Current = null;
        closing.CloseMessage();
    }

    private void ShowNext()
    {
        while (queue.Count > 0)
        {
            InstructionMessage next = queue[0];
            queue.RemoveAt(0);
            if (next != null && next.ShouldBeShown())
            {
                Current = next;
                next.SetShown(true);
                next.ShowInstruction(0f, fromLeft: true);
                return;
            }
        }
    }

    public void Clear()
    {
        CloseCurrent();
        unlocked.Clear();
        shown.Clear();
        warned.Clear();
        queue.Clear();
    }

    public bool GetInstructionShown(int uuid)
    {
        return shown.Contains(uuid);
    }

    public void SetInstructionShown(int uuid, bool choice)
    {
        if (choice)
        {
            shown.Add(uuid);
        }
        else
        {
            shown.Remove(uuid);
        }
    }

    public bool GetInstructionWarned(int uuid)
    {
        return warned.Contains(uuid);
    }

    public void SetInstructionWarned(int uuid, bool choice)
    {
        if (choice)
        {
            warned.Add(uuid);
        }
        else
        {
            warned.Remove(uuid);
        }
    }
}
