// Stand-in for UnityEngine.EventSystems.EventSystem, UIBehaviour and EventTrigger (Unity UI package), plus the host's pointer simulation.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components: life-cycle methods subclasses may override, and IsActive.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }

        protected virtual void OnRectTransformDimensionsChange() { }
        protected virtual void OnTransformParentChanged() { }
        protected virtual void OnDidApplyAnimationProperties() { }
        protected virtual void OnCanvasGroupChanged() { }
    }

    /// <summary>
    /// The event system: holds the selected object and the object under the pointer. Nothing is ray cast; the
    /// host says what the pointer is over and what it clicks through the static Simulate* helpers (not Unity
    /// API), which send the same handler calls the real input module would.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        private static EventSystem fallbackCurrent;

        static EventSystem()
        {
            EngineLoop.OnReset += () => { hoveredObject = null; fallbackCurrent = null; systems.Clear(); };
        }

        public static EventSystem current
        {
            get
            {
                for (int i = systems.Count - 1; i >= 0; i--)
                {
                    if (systems[i] == null)
                    {
                        systems.RemoveAt(i);
                    }
                }
                if (fallbackCurrent != null)
                {
                    return fallbackCurrent;
                }
                return systems.Count > 0 ? systems[0] : null;
            }
            set
            {
                fallbackCurrent = value;
            }
        }

        [SerializeField]
        private GameObject m_FirstSelected;

        [SerializeField]
        private bool m_sendNavigationEvents = true;

        [SerializeField]
        private int m_DragThreshold = 10;

        private GameObject m_CurrentSelected;

        private bool m_SelectionGuard;

        /// <summary>The object the host last put the pointer on (SimulateHover).</summary>
        private static GameObject hoveredObject;

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        public GameObject lastSelectedGameObject { get; private set; }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!systems.Contains(this))
            {
                systems.Add(this);
            }
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            if (fallbackCurrent == this)
            {
                fallbackCurrent = null;
            }
            base.OnDisable();
        }

        protected override void Start()
        {
            base.Start();
            if (m_FirstSelected != null && m_CurrentSelected == null)
            {
                SetSelectedGameObject(m_FirstSelected);
            }
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected)
                {
                    return;
                }
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                if (m_CurrentSelected != null)
                {
                    lastSelectedGameObject = m_CurrentSelected;
                }
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public bool IsPointerOverGameObject()
        {
            return IsPointerOverGameObject(-1);
        }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return hoveredObject != null && hoveredObject.activeInHierarchy;
        }

        public override string ToString()
        {
            return "<b>Selected:</b>" + (m_CurrentSelected != null ? m_CurrentSelected.name : "null");
        }

        // ------------------------------------------------------------------------------------------------
        // Host simulation (not Unity API)

        private static PointerEventData NewPointerData(GameObject target)
        {
            Vector3 mouse = Input.mousePosition;
            return new PointerEventData(current)
            {
                pointerId = -1,
                button = PointerEventData.InputButton.Left,
                position = new Vector2(mouse.x, mouse.y),
                pointerCurrentRaycast = new RaycastResult { gameObject = target, screenPosition = new Vector2(mouse.x, mouse.y) },
                pointerEnter = hoveredObject
            };
        }

        /// <summary>
        /// Whether the pointer can land on target, as a ray cast would allow: it is active, no CanvasGroup above
        /// it blocks ray casts, and when it (or an active child) has Graphics, at least one of them is enabled with
        /// raycastTarget on. An object with no Graphic at all counts as hit (the stand-in's prefabs may leave out
        /// what is only drawn).
        /// </summary>
        public static bool IsSimulatedHitAllowed(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled)
                {
                    if (!group.blocksRaycasts)
                    {
                        return false;
                    }
                    if (group.ignoreParentGroups)
                    {
                        break;
                    }
                }
            }
            UnityEngine.UI.Graphic[] graphics = target.GetComponentsInChildren<UnityEngine.UI.Graphic>(false);
            if (graphics.Length == 0)
            {
                return true;
            }
            foreach (UnityEngine.UI.Graphic g in graphics)
            {
                if (g.isActiveAndEnabled && g.raycastTarget)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves the pointer onto target (null: off every object), as the input module does: pointer-exit goes to
        /// the object the pointer was on and each of its parents that does not hold target, then pointer-enter to
        /// target and each of its parents that did not hold the previous object.
        /// </summary>
        public static void SimulateHover(GameObject target)
        {
            PointerEventData data = NewPointerData(target);
            for (Transform t = hoveredObject != null ? hoveredObject.transform : null; t != null; t = t.parent)
            {
                if (target != null && target.transform.IsChildOf(t))
                {
                    break;
                }
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
            }
            GameObject previous = hoveredObject;
            hoveredObject = target;
            data.pointerEnter = target;
            for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
            {
                if (previous != null && previous.transform.IsChildOf(t))
                {
                    break;
                }
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
            }
        }

        /// <summary>
        /// Clicks target with the left button, as the input module does: pointer-down goes to the first object
        /// from target up its parents that handles it, the selection follows, then pointer-up goes to the pressed
        /// object and pointer-click to the first object from target up that handles clicks, when that is the
        /// pressed one (Button.onClick runs through Button's own click handler, only when it is active, enabled
        /// and interactable). An object the pointer cannot land on (IsSimulatedHitAllowed) takes no click.
        /// Returns whether a click handler ran.
        /// </summary>
        public static bool SimulateClick(GameObject target)
        {
            return SimulateClick(target, PointerEventData.InputButton.Left);
        }

        public static bool SimulateClick(GameObject target, PointerEventData.InputButton button)
        {
            if (!IsSimulatedHitAllowed(target))
            {
                return false;
            }
            PointerEventData data = NewPointerData(target);
            data.button = button;
            data.eligibleForClick = true;
            data.pressPosition = data.position;
            data.pointerPressRaycast = data.pointerCurrentRaycast;
            data.clickTime = Time.unscaledTime;
            data.clickCount = 1;

            EventSystem system = current;
            if (system != null)
            {
                GameObject selectHandler = ExecuteEvents.GetEventHandler<ISelectHandler>(target);
                if (selectHandler != system.currentSelectedGameObject)
                {
                    system.SetSelectedGameObject(null, data);
                }
            }

            GameObject pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            if (pressed == null)
            {
                pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            }
            data.pointerPress = pressed;
            data.rawPointerPress = target;

            if (data.pointerPress != null)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            }

            bool clicked = false;
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            if (clickHandler != null && data.pointerPress == clickHandler && data.eligibleForClick)
            {
                data.pointerClick = clickHandler;
                clicked = ExecuteEvents.Execute(clickHandler, data, ExecuteEvents.pointerClickHandler);
            }

            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
            return clicked;
        }
    }

    public enum EventTriggerType
    {
        PointerEnter = 0,
        PointerExit = 1,
        PointerDown = 2,
        PointerUp = 3,
        PointerClick = 4,
        Drag = 5,
        Drop = 6,
        Scroll = 7,
        UpdateSelected = 8,
        Select = 9,
        Deselect = 10,
        Move = 11,
        InitializePotentialDrag = 12,
        BeginDrag = 13,
        EndDrag = 14,
        Submit = 15,
        Cancel = 16
    }

    /// <summary>Receives every event and runs the callbacks of its entries for that event type.</summary>
    public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
        IPointerClickHandler, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler,
        IScrollHandler, IUpdateSelectedHandler, ISelectHandler, IDeselectHandler, IMoveHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField]
        private List<Entry> m_Delegates;

        public List<Entry> triggers
        {
            get
            {
                if (m_Delegates == null)
                {
                    m_Delegates = new List<Entry>();
                }
                return m_Delegates;
            }
            set { m_Delegates = value; }
        }

        private void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.ToArray())
            {
                if (entry.eventID == id && entry.callback != null)
                {
                    entry.callback.Invoke(eventData);
                }
            }
        }

        public virtual void OnPointerEnter(PointerEventData eventData) { Execute(EventTriggerType.PointerEnter, eventData); }
        public virtual void OnPointerExit(PointerEventData eventData) { Execute(EventTriggerType.PointerExit, eventData); }
        public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
        public virtual void OnSelect(BaseEventData eventData) { Execute(EventTriggerType.Select, eventData); }
        public virtual void OnDeselect(BaseEventData eventData) { Execute(EventTriggerType.Deselect, eventData); }
    }
}
