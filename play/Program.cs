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
///   hover [NAME]     put the pointer on an active object (pointer enter/exit), or off every object
///   rclick NAME|PATH the side (right) click on an active object
///   frames N         run N frames
///   show             print the active objects that show a text or can be clicked, the world's pieces and sprites,
///                    the camera, and the music that plays
///   quit             close the game (as the player would: the game gets OnApplicationQuit) and end the run
/// </summary>
public static class Program
{
    private const int BOOT_FRAMES_MAX = 10000;

    public static int Main()
    {
        Console.WriteLine(Boot() ? $"ready after {Time.frameCount} frames" : "the game did not get ready");
        string line;
        while ((line = Console.ReadLine()) != null && Execute(line))
        {
        }
        return 0;
    }

    /// <summary>
    /// Creates the scene's root with Game on it and runs frames until the boot is done.
    /// </summary>
    public static bool Boot()
    {
        GameObject root = new GameObject("Game");
        root.AddComponent<Game>();

        int frames = 0;
        while (!Game.Ready && frames < BOOT_FRAMES_MAX)
        {
            EngineLoop.RunFrame();
            frames++;
        }
        return Game.Ready;
    }

    /// <summary>
    /// Runs one typed line; false when it ends the run.
    /// </summary>
    public static bool Execute(string line)
    {
        string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            return true;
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
                case "hover":
                    GameObject hovered = argument.Length > 0 ? FindActive(argument) : null;
                    if (argument.Length > 0 && hovered == null)
                    {
                        Console.WriteLine($"no active object '{argument}'");
                        break;
                    }
                    EventSystem.SimulateHover(hovered);
                    EngineLoop.RunFrame();
                    break;
                case "rclick":
                    GameObject sideTarget = FindActive(argument);
                    if (sideTarget == null)
                    {
                        Console.WriteLine($"no active object '{argument}'");
                        break;
                    }
                    EventSystem.SimulateClick(sideTarget, PointerEventData.InputButton.Right);
                    EngineLoop.RunFrame();
                    break;
                case "frames":
                    EngineLoop.RunFrames(int.Parse(argument));
                    break;
                case "show":
                    Show();
                    break;
                case "quit":
                    // The player closes the game: Unity's quit (OnApplicationQuit saves the story),
                    // and the host's run ends by returning, not by ending the process.
                    Application.QuitHook ??= exitCode => { };
                    Application.Quit();
                    return false;
                default:
                    Console.WriteLine("commands: key KEYCODE | click NAME | rclick NAME | hover [NAME] | frames N | show | quit");
                    break;
            }
        }
        catch (Exception e)
        {
            Console.WriteLine($"error: {e.Message}");
        }
        return true;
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
        // The world under the view: its pieces (the map's tiles, the villagers, the elder...) counted by kind.
        Transform world = Game.I != null ? Game.I.WorldTransform : null;
        if (world != null)
        {
            var kinds = ActiveTree(world).Where(t => t.parent == world || t.parent != null && t.parent.parent == world)
                .Select(t => t.GetComponents<Component>().FirstOrDefault(c => !(c is Transform) && !(c is PixelTransform)))
                .Where(c => c != null).GroupBy(c => c.GetType().Name).Select(g => $"{g.Count()} {g.Key}");
            Console.WriteLine($"{PathOf(world)}: {string.Join(", ", kinds)}");
            // Its look: the sprites its pieces show, by name.
            var sprites = ActiveTree(world).Select(t => t.GetComponent<SpriteRenderer>()).Where(r => r != null && r.sprite != null)
                .GroupBy(r => r.sprite.name).Select(g => $"{g.Count()} {g.Key}");
            Console.WriteLine($"{PathOf(world)} shows: {string.Join(", ", sprites)}");
            // Its villagers' moves: the step each one plays (its movement, by name).
            var moves = ActiveTree(world).Select(t => t.GetComponent<Creature>()).Where(c => c != null)
                .Select(c => c.transform.Find("Movements")).Where(m => m != null && m.childCount > 0)
                .Select(m => $"{m.parent.name} {m.GetChild(0).name.Replace("(Clone)", "")}");
            if (moves.Any())
            {
                Console.WriteLine($"{PathOf(world)} moves: {string.Join(", ", moves)}");
            }
        }
        // The view: what the camera frames (its size) and where the world is moved to.
        if (Game.I != null && Game.I.MainCamera != null)
        {
            Console.WriteLine($"{PathOf(Game.I.MainCamera.transform)}: size {Game.I.MainCamera.orthographicSize:0.##}, world at {(Vector2)Game.I.WorldPos}");
        }
        // What is heard: the looping sources (the music) that play, and whether they are muted.
        foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.isPlaying && a.loop))
        {
            Console.WriteLine($"{PathOf(source.transform)} plays: {source.clip.name}{(source.mute ? " (muted)" : "")}");
        }
    }
}
