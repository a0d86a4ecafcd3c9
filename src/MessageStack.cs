/*
 * Shows one message at a time over a paused game. The first message opens the panel and pauses
 * play, and later ones wait on a stack. Each close either animates the next waiting message in,
 * or, when none remain, closes the panel, runs the stored callback once and unpauses. Initialise
 * must run before Add.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MessageStack : MessagePanel
{
    public override void Initialise()
    {
        hasMessage = false;
        pendingMessages = new Stack<string>();
        PlaceOutOfSight();
        base.Initialise();
    }

    public void Add(string s, bool forceClear = false, Action callback = null)
    {
        string text = "";
        for (int i = 0; i < s.Length; i++)
        {
            text += s[i];
        }
        // Forcing a clear drops every waiting message first, so CloseMessage takes its full
        // close-and-unpause branch before the new message opens.
        if (forceClear)
        {
            pendingMessages.Clear();
            CloseMessage(true);
        }
        if (!hasMessage)
        {
            Game.I.SetPaused(true);
            OpenMenu(false);
            textUI.Text = text;
            this.callback = callback;
            hasMessage = true;
        }
        else
        {
            pendingMessages.Push(text);
        }
    }

    public override void CloseMessage(bool forceClear = false)
    {
        if (pendingMessages.Count != 0)
        {
            StopAllCoroutines();
            StartCoroutine("NextMessageCoroutine");
        }
        else
        {
            base.CloseMessage(forceClear);
            hasMessage = false;
            if (callback != null)
            {
                callback();
                callback = null;
            }
            Game.I.SetPaused(false);
        }
    }

    /// <summary>
    /// Slides the current message off the bottom, swaps in the most recently pushed text, then
    /// brings the panel back in from the top.
    /// </summary>
    public IEnumerator NextMessageCoroutine()
    {
        yield return StartCoroutine("MoveOutOfSightBottomRoutine");
        textUI.Text = pendingMessages.Pop();
        PlaceOutTop();
        yield return StartCoroutine("MoveToTheMiddleRoutine");
    }

    private Stack<string> pendingMessages;

    public TextUI textUI;

    private bool hasMessage;

    private Action callback;
}
