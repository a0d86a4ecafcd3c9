/*
 * Shows short game messages one at a time in a sliding panel and keeps logged ones as a scrollable
 * history. AddMessage enqueues a UIMessage and starts ShowCO if it is not running. ShowCO takes a
 * pooled GameLogInstanceGUI for each message, animates it, waits, and then either returns it to
 * the pool or adds it to currentMessagesList. showChoice decides when the panel is shown: always,
 * only during the turn, or only while the turn passes, with the new-day and end-turn handlers
 * switching the phase. ShowWholeLog widens the shown area to fit the history.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameLogGUI : HidingMenuHandler
{
    #region Show When
    /// <summary>
    /// OnAlways keeps the panel shown; the other two choices are toggled by HandleStartNewDay and
    /// HandleStartPhaseEndTurn.
    /// </summary>
    public enum ShowChoice
    {
        OnAlways, OnDuringPassTurn, OnDuringTurn
    }
    public ShowChoice showChoice = default;
    public bool onAlwaysDuringPlay => showChoice == ShowChoice.OnAlways;
    bool onDuringTurn => showChoice == ShowChoice.OnDuringTurn;
    bool onDuringPassTurn => showChoice == ShowChoice.OnDuringPassTurn;
    #endregion Show In Turn Only


    [Header("Debug")]
    public bool debug;


    #region Toggle/show
    public override void SetPhaseHidden(bool forceHidden = false, bool performAnimation = true, bool testing = false, bool autoBlock = false)
    {
        // The toggle button follows the panel: hidden with it, shown when hinted or shown.
        base.SetPhaseHidden(forceHidden, performAnimation, testing, autoBlock);

        if (UseToggleActionButton) toggleActionButton.Hide();
    }

    public override void SetPhaseHinted(bool resetAutoBlock = false, bool testing = false)
    {
        base.SetPhaseHinted(resetAutoBlock, testing);

        if (UseToggleActionButton) toggleActionButton.Show();
    }

    public override void SetPhaseShown(bool testing = false, bool resetAutoBlock = false)
    {
        base.SetPhaseShown(testing, resetAutoBlock);

        if (UseToggleActionButton) toggleActionButton.Show();
    }
    #endregion Toggle/show


    #region Debug
    public void Update()
    {
        // Debug only: V enqueues a test message with a random number from 0 to 4.
        if (debug && UnityEngine.Input.GetKeyDown(KeyCode.V))
        {
            var m = new ShortMessageGUI.Message() { key = $"TEST {Random.Range(0, 5)}", spriteKey = "research" };
            AddMessage(m);
        }
    }
    #endregion Debug


    #region Parts
    public bool UseToggleActionButton = false;
    public ToggleActionButton toggleActionButton = default;
    public ToggleActionButton toggleActionButton_Controller = default;

    [Space(10)]
    PooledList<GameLogInstanceGUI> gameLogInstanceList;
    public GameLogInstanceGUI gameLogInstancePrefab;

    /// <summary>
    /// Upper bound on queued messages; AddMessage drops the oldest queued one beyond it.
    /// </summary>
    public int maxInstances = 20;

    /// <summary>
    /// Per message in ShowCO: wait waitBeforeShowTime (or the _ShownAlready value if the panel was
    /// already shown), animate, keep for keepShownTime, then wait nextMessageDelayTime; with
    /// defaults a message after a hidden panel takes 0.5 + 5 + 5 = 10.5 seconds.
    /// </summary>
    public float waitBeforeShowTime = 0.5f;
    public float waitBeforeShowTime_ShownAlready = 0.1f;
    public float keepShownTime = 5f;
    public float nextMessageDelayTime = 5f;

    /// <summary>
    /// Cap, in the same units as the prefab's rect height, on how far ShowWholeLog opens the panel.
    /// </summary>
    public int maxShownDelta = 200;
    #endregion Parts


    #region Handling messages
    /// <summary>
    /// Instances of logged messages, kept out of the pool after display; their count sizes
    /// ShowWholeLog.
    /// </summary>
    public List<GameLogInstanceGUI> currentMessagesList = new List<GameLogInstanceGUI>();

    public Queue<UIMessage> messageQueue = new Queue<UIMessage>();

    /// <summary>
    /// Running ShowCO, or null when idle; AddMessage starts a new one only when null.
    /// </summary>
    Coroutine coroutine;
    #endregion Handling messages


    #region Init
    public override void Initialise()
    {
        Game.I.onStartNewDay += HandleStartNewDay;
        Game.I.onStartPhaseEndTurn += HandleStartPhaseEndTurn;

        // The prefab is the pool template and is deactivated so it is not visible itself.
        gameLogInstanceList = new PooledList<GameLogInstanceGUI>(gameLogInstancePrefab);
        gameLogInstancePrefab.SetActive(false);

        base.Initialise();

        // With the intro skipped, an always-on log is shown and held in that phase straight away.
        if (onAlwaysDuringPlay && TConfig.I.skipIntro)
        {
            SetPhaseShown(testing: false);
            KeepCurrentPhase();
        }

        toggleActionButton.actionToggle = ShowWholeLog;
        toggleActionButton_Controller.actionToggle = ShowWholeLog;

        DisableManualControlForever();

        // Each show choice sets its own buildingViewer.manualDeltas; noBuildingViewerHiding
        // overrides them with another value.
        if (showChoice == ShowChoice.OnAlways)
        {
            Game.I.buildingViewer.manualDeltas = new Vector3(300, 0, 0);
        }
        else if (showChoice == ShowChoice.OnDuringPassTurn)
        {
            Game.I.buildingViewer.manualDeltas = new Vector3(300, 30, 30);
        }
        else if (showChoice == ShowChoice.OnDuringTurn)
        {
            Game.I.buildingViewer.manualDeltas = new Vector3(300, 20, 5);
        }

        if (GConfig.I.noBuildingViewerHiding)
        {
            Game.I.buildingViewer.manualDeltas = new Vector3(300, 5, 5);
        }
    }

    /// <summary>
    /// The two timed choices mirror each other: at end turn OnDuringTurn hides and OnDuringPassTurn
    /// shows, after KeepCurrentPhase(false); at a new day the reverse happens, followed by
    /// KeepCurrentPhase().
    /// </summary>
    void HandleStartPhaseEndTurn()
    {
        if (onDuringTurn)
        {
            KeepCurrentPhase(false);
            SetPhaseHidden(forceHidden: false, performAnimation: true);
        }
        else if (onDuringPassTurn)
        {
            KeepCurrentPhase(false);
            SetPhaseShown(testing: false);
        }
    }

    void HandleStartNewDay()
    {
        if (onDuringTurn)
        {
            SetPhaseShown(testing: false);
            KeepCurrentPhase();
        }
        else if (onDuringPassTurn)
        {
            SetPhaseHidden(forceHidden: false, performAnimation: true);
            KeepCurrentPhase();
        }
    }
    #endregion Init


    #region Add message
    public void AddMessage(ShortMessageGUI.Message message)
    {
        // Messages are dropped in the tutorial scene and before the game starts.
        if (Config.IN_TUTORIAL_SCENE) return;
        
        if (!Game.I.GameIsStarted()) return;

        messageQueue.Enqueue(new UIMessage(message));

        // StartCoroutine needs an active object, so it is activated before the coroutine starts.
        gameObject.SetActiveFast(true);

        if (coroutine == null)
        {
            coroutine = StartCoroutine(ShowCO());
        }

        // Overflow drops the oldest queued message: with maxInstances 20 the 21st enqueue removes
        // the head, leaving 20; if that entry has an instance it is freed and deactivated, and
        // each error branch just logs and stops.
        if (messageQueue.Count > maxInstances)
        {
            var uim = messageQueue.Dequeue();
            if (uim == null)
            {
                Debug.LogError($"No msg to remove found");
                return;
            }

            if (uim.instance == null)
            {
                Debug.LogError($"No msg instance to remove found");
                return;
            }

            PooledObject pl = uim.instance.GetComponent<PooledObject>();
            if (pl == null)
            {
                Debug.LogError($"No pooled to remove found");
                return;
            }

            pl.Free(ignoreParent: false);
            uim.instance.SetActive(false);
            uim.instance = null;
        }
    }
    #endregion Add message


    #region Show messages in queue
    IEnumerator ShowCO()
    {
        // Loops until the queue is empty, including messages added while it waits, then clears
        // coroutine so the next AddMessage restarts it.
        while (messageQueue.Count > 0)
        {
            // alreadyShown is read per message: the loop hides the panel again only if this pass
            // was the one that showed it.
            bool alreadyShown = IsPhase(HidingMenuPhase.SHOWN);
            if (!onAlwaysDuringPlay && !alreadyShown) {
                SetPhaseShown(testing: false);
            }

            UIMessage nextMessage = messageQueue.Dequeue();
            GameLogInstanceGUI instance = gameLogInstanceList.Take();
            nextMessage.instance = instance;
            instance.SetActive(true);

            instance.SetMessage(nextMessage);
            instance.ShowEmpty();
            // Sibling order follows hidingDirection: last when hiding up, first otherwise.
            if (hidingDirection == HideDirection.Up)
            {
                instance.transform.SetAsLastSibling();
            }
            else
            {
                instance.transform.SetAsFirstSibling();
            }

            if (!alreadyShown) {
                yield return new WaitForSeconds(waitBeforeShowTime);
            }
            else {
                yield return new WaitForSeconds(waitBeforeShowTime_ShownAlready);
            }

            instance.AnimateMessage();

            yield return new WaitForSeconds(keepShownTime);

            if (!onAlwaysDuringPlay && !alreadyShown) {
                SetPhaseHidden(forceHidden: false, performAnimation: true);
            }

            yield return new WaitForSeconds(nextMessageDelayTime);

            // Unlogged messages return to the pool; logged ones stay active in currentMessagesList
            // as history.
            if (!nextMessage.message.logged)
            {
                gameLogInstanceList.Free(instance);
            }
            else // logging
            {
                currentMessagesList.Add(instance);
            }
        }

        coroutine = null;
    }

    public void StopQueue()
    {

        // Stops display at once, returns every pooled instance and drops all queued messages.
        if (coroutine != null) {
            StopCoroutine(coroutine);
        }
        coroutine = null;

        gameLogInstanceList.FreeAll();
        messageQueue.Clear();
    }
    #endregion Queue


    public void ShowWholeLog(bool choice)
    {
        // Example: with a 40-unit prefab height and 4 logged messages the delta is 40 × 3 = 120;
        // with 10 it would be 360, capped at maxShownDelta 200; one or no messages give 0.
        float shownDelta = Mathf.Min(gameLogInstancePrefab.GetComponent<RectTransform>().rect.height * Mathf.Max(0, currentMessagesList.Count - 1), maxShownDelta);
        // Closing (choice false) resets the delta to 0 but still sets the shown phase.
        SetShownDelta(choice ? shownDelta : 0);

        SetPhaseShown(testing: false);

        // Scrolls to the top of the history; y = 1 is the top in ScrollRect's normalized position.
        GetComponentInChildren<ScrollRect>().normalizedPosition = new Vector2(0, 1.0f);
    }
}
