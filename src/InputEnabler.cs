/*
 * Keeps a stack of input layers ordered by the InputLayer enum; the highest open layer decides who
 * may take input, because a layer can interact only if it is at or above that layer. OpenLayer and
 * CloseLayer count nested opens per layer, so a layer closes only when its count drops to zero,
 * and each change raises onLayerOpen or onLayerClose. After a change, the panel paired with each
 * layer in hideBelowPanelDict is shown on open for every layer up to the target, or hidden on
 * close for layers up to the target that are no longer open. Awake must run before any call, since
 * it builds the layer list and the panel dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class InputEnabler : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the last instance to wake is the one reached through it.
    /// </summary>
    public static InputEnabler Instance;

    [Header("Debug")]
    public bool verbose;

    /// <summary>
    /// Runtime state of one input layer: its UI, its enum value, its open flag and its count of
    /// open requests.
    /// </summary>
    [System.Serializable]
    public class Layer
    {
        public UILayer ui;

        public InputLayer layer;

        public bool open;

        public int nOpen;

        /// <summary>
        /// Sets the open flag and, outside the tutorial scene, enables or disables the layer UI's
        /// InputStopper to match, when one exists.
        /// </summary>
        public void SetOpen(bool choice)
        {
            open = choice;

            if (ui.InputStopper.NotNull() && !Config.IN_TUTORIAL_SCENE)
            {
                ui.InputStopper.enabled = choice;
            }
        }
    }

    /// <summary>
    /// Indexed by the integer value of InputLayer; Awake appends one entry per value below COUNT,
    /// so layers[i].layer equals (InputLayer)i.
    /// </summary>
    public List<Layer> layers = new List<Layer>();

    /// <summary>
    /// Order matters: a higher value is a higher layer, and COUNT only gives the number of real
    /// layers.
    /// </summary>
    public enum InputLayer
    {
        GAME = 0,
        GAME_SUBACTION,
        PANELS_MAIN,
        FRONT_COVER,
        FRONT_COVER_TOP,
        TUTORIAL,
        TOPMOST,
        LOADING,
        COUNT
    }

    [System.Serializable]
    public class PanelsPairing
    {
        public InputLayer layer;

        public SiparioPanelController panel;
    }

    [Header("Data")]
    public PanelsPairing[] hideBelowPanelPairings;

    /// <summary>
    /// Panel shown or hidden for each layer; layers without a key get no panel action.
    /// </summary>
    public Dictionary<InputLayer, SiparioPanelController> hideBelowPanelDict;

    public System.Action onLayerOpen;

    public System.Action onLayerClose;

    public void Awake()
    {
        Instance = this;

        // Each Layer takes the first UILayer in the scene whose layer value matches its index, or
        // null if none does.
        UILayer[] allUILayers = FindObjectsOfType<UILayer>();

        for (int iLayer = 0; iLayer < (int)InputLayer.COUNT; iLayer++)
        {
            // Entries are appended as i rises from 0, so each index equals its enum value; only
            // GAME (0) starts open.
            layers.Add(new Layer());

            layers[iLayer].layer = (InputLayer)iLayer;
            layers[iLayer].open = iLayer == 0;
            layers[iLayer].ui = allUILayers.FirstOrDefault(x => (int)x.layer == iLayer);
        }

        hideBelowPanelDict = new Dictionary<InputLayer, SiparioPanelController>();
        foreach (PanelsPairing pr in hideBelowPanelPairings)
        {
            hideBelowPanelDict[pr.layer] = pr.panel;
        }

        // Do this as a patch fix.
        var panelsFound = FindObjectsOfType<SiparioPanelController>();
        // The TOPMOST and FRONT_COVER_TOP entries are replaced by a panel found in the scene
        // through its own layer field, overriding any serialized pairing, and become null if none
        // is found.
        hideBelowPanelDict[InputLayer.TOPMOST] = panelsFound.FirstOrDefault(x => x.layer == InputLayer.TOPMOST);
        hideBelowPanelDict[InputLayer.FRONT_COVER_TOP] = panelsFound.FirstOrDefault(x => x.layer == InputLayer.FRONT_COVER_TOP);
    }

    /// <summary>
    /// Scans from the top layer down and returns the first open one; with GAME and PANELS_MAIN open
    /// it returns PANELS_MAIN. Falls back to GAME when none is open.
    /// </summary>
    public InputLayer CurrentOpenHighestLayer()
    {
        for (int iLayer = (int) InputLayer.COUNT - 1; iLayer >= 0; iLayer--)
        {
            if (layers[iLayer].open)
            {
                return (InputLayer)iLayer;
            }
        }

        return InputLayer.GAME;
    }

    /// <summary>
    /// With PANELS_MAIN highest open, GAME and GAME_SUBACTION get false, while PANELS_MAIN and
    /// every layer above it get true.
    /// </summary>
    public bool CanInteract(InputLayer layer)
    {
        return layer >= CurrentOpenHighestLayer();
    }

    /// <summary>
    /// True when no Game instance exists; otherwise requires no pause, plus either GAME_SUBACTION
    /// access or being in the tutorial scene.
    /// </summary>
    public bool CanInteractInGame
    {
        get
        {
            if (Game.I.IsNull()) { return true; }

            return
                !Pause.On
                && (CanInteract(InputLayer.GAME_SUBACTION) || // This catches popups such as godman selection and such.
                    Config.IN_TUTORIAL_SCENE);
        }
    }

    /// <summary>
    /// Each call raises nOpen by one, so every OpenLayer needs a matching CloseLayer before the
    /// layer actually closes.
    /// </summary>
    public void OpenLayer(InputLayer targetLayer)
    {
        if (verbose) { Debug.Log($"InputEnabler: OPENING LAYER {targetLayer}"); }
        layers[(int)targetLayer].SetOpen(true);
        layers[(int)targetLayer].nOpen++;

        onLayerOpen.Trigger();

        if (targetLayer == InputLayer.TUTORIAL) { return; } // Tutorial instances in tutorial scene don't support hiding and bringing behind panels yet.

        // Shows the panel of each layer from GAME up to the target, not only the target's own
        // panel.
        RefreshAllHidingPanels(targetLayer, x => x.Show());
    }

    /// <summary>
    /// Opens normally, then calls ForceShown on the same range of panels; for TUTORIAL this step
    /// still runs, since only OpenLayer returns early.
    /// </summary>
    public void ForceOpenLayer(InputLayer layer)
    {
        OpenLayer(layer);
        RefreshAllHidingPanels(layer, x => x.ForceShown());
    }

    /// <summary>
    /// Opened twice, the first close leaves nOpen at 1 and the layer open; the second close
    /// actually closes it.
    /// </summary>
    public void CloseLayer(InputLayer targetLayer)
    {
        if (verbose) { Debug.Log($"InputEnabler: TRYING CLOSING LAYER {targetLayer}"); }

        int iTargetLayer = (int) targetLayer;

        layers[iTargetLayer].nOpen--;
        if (layers[iTargetLayer].nOpen > 0)
        {
            return; // Layer not actually closed, there was more than one instance open.
        }

        if (verbose) { Debug.Log($"InputEnabler: YES! CLOSING LAYER {targetLayer}"); }

        layers[iTargetLayer].SetOpen(false);
        // Resetting to zero means a close without a matching open, which takes nOpen to -1, does
        // not carry over into later opens.
        layers[iTargetLayer].nOpen = 0;
        onLayerClose.Trigger();

        if (targetLayer == InputLayer.TUTORIAL) { return; } // Tutorial instances in tutorial scene don't support hiding and bringing behind panels yet.

        // Hides panels only for layers up to the target that are now closed; lower layers still
        // open, such as GAME, keep their panels.
        for (int iLayer = 0; iLayer <= (int)targetLayer; iLayer++)
        {
            var layer = (InputLayer)iLayer;

            if (!layers[iLayer].open)
            {
                RefreshHidingPanel(layer, x => x.Hide());
            }
        }
    }

    /// <summary>
    /// Zeroing nOpen first makes CloseLayer's decrement reach -1, so the layer closes however many
    /// opens were pending; CloseLayer then resets the count to 0.
    /// </summary>
    public void ForceCloseLayer(InputLayer targetLayer)
    {
        int iTargetLayer = (int)targetLayer;
        layers[iTargetLayer].nOpen = 0;
        CloseLayer(targetLayer);
    }

    /// <summary>
    /// Applies func to the panel of every layer from GAME up to upToLayer inclusive, in ascending
    /// order.
    /// </summary>
    private void RefreshAllHidingPanels(InputLayer upToLayer, System.Action<SiparioPanelController> func)
    {
        for (int iLayer = 0; iLayer <= (int)upToLayer; iLayer++)
        {
            RefreshHidingPanel((InputLayer)iLayer, func);
        }
    }

    /// <summary>
    /// Does nothing for layers without a dictionary entry. A null entry is skipped, except TOPMOST,
    /// which is looked up by object name and cached in the dictionary when found.
    /// </summary>
    private void RefreshHidingPanel(InputLayer layer, System.Action<SiparioPanelController> func)
    {
        if (!hideBelowPanelDict.ContainsKey(layer)) { return; }
        var panel = hideBelowPanelDict[layer];

        if (panel.IsNull())
        {
            Cat.Debug.LogError("NULL panel for " + layer.ToString());
            // Sometimes the Unity editor does not serialize the declaration of the prefab, this is a hotfix.
            if (layer == InputLayer.TOPMOST)
            {
                GameObject topmostPanel = GameObject.Find("SiparioPanel_Topmost");
                if (ObjectUtils.IsNull(topmostPanel)) { return; }

                panel = topmostPanel.GetComponent<SiparioPanelController>();
                hideBelowPanelDict[layer] = panel;
            }
            else
            {
                return;
            }
        }
        func(hideBelowPanelDict[layer]);
    }
}
