using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The host: creates the scene root with Game on it, runs frames, and reads typed lines that
/// stand in for the player's hands:
///   key KEYCODE      press a key (down in one frame, up in the next)
///   click NAME|PATH  click an active object, by name or by path from its root ("GuiMain/Menu/Play")
///   frames N         run N frames
///   show             print the active objects that show a text or can be clicked
///   quit             end the run
/// </summary>
public static class Program
{
    private const int BOOT_FRAMES_MAX = 10000;

    public static int Main()
    {
        GameObject root = new GameObject("Game");
        root.AddComponent<Game>();

        int frames = 0;
        while (!Game.Ready && frames < BOOT_FRAMES_MAX)
        {
            EngineLoop.RunFrame();
            frames++;
        }
        Console.WriteLine(Game.Ready ? $"ready after {frames} frames" : "the game did not get ready");

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                continue;
            }
            string argument = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (parts[0])
                {
                    case "key":
                        Input.SimulateKeyPress(Enum.Parse<KeyCode>(argument, true));
                        EngineLoop.RunFrames(2);
                        break;
                    case "click":
                        GameObject target = FindActive(argument);
                        if (target == null)
                        {
                            Console.WriteLine($"no active object '{argument}'");
                            break;
                        }
                        EventSystem.SimulateClick(target);
                        EngineLoop.RunFrame();
                        break;
                    case "frames":
                        EngineLoop.RunFrames(int.Parse(argument));
                        break;
                    case "show":
                        Show();
                        break;
                    case "quit":
                        return 0;
                    default:
                        Console.WriteLine("commands: key KEYCODE | click NAME | frames N | show | quit");
                        break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"error: {e.Message}");
            }
        }
        return 0;
    }

    private static IEnumerable<Transform> Roots()
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null);
    }

    private static IEnumerable<Transform> ActiveTree(Transform t)
    {
        if (!t.gameObject.activeInHierarchy)
        {
            yield break;
        }
        yield return t;
        for (int i = 0; i < t.childCount; i++)
        {
            foreach (Transform child in ActiveTree(t.GetChild(i)))
            {
                yield return child;
            }
        }
    }

    private static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    private static GameObject FindActive(string nameOrPath)
    {
        foreach (Transform t in Roots().SelectMany(ActiveTree))
        {
            if (t.name == nameOrPath || PathOf(t) == nameOrPath || PathOf(t).EndsWith("/" + nameOrPath))
            {
                return t.gameObject;
            }
        }
        return null;
    }

    private static void Show()
    {
        foreach (Transform t in Roots().SelectMany(ActiveTree))
        {
            Text text = t.GetComponent<Text>();
            TMP_Text tmp = t.GetComponent<TMP_Text>();
            bool clickable = t.GetComponents<MonoBehaviour>().Any(c => c is Selectable || c is IPointerClickHandler);
            string shown = text != null ? text.text : tmp != null ? tmp.text : null;
            if (shown != null || clickable)
            {
                Console.WriteLine($"{PathOf(t)}{(clickable ? " [click]" : "")}{(shown != null ? ": " + shown : "")}");
            }
        }
    }
}
