// Stand-in for UnityEngine.EventSystems.EventSystem, UIBehaviour and EventTrigger (Unity UI package: a trigger with no entries), plus the host's pointer simulation.
using System.Collections.Generic;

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
    }

    /// <summary>
    /// The event system: holds the object under the pointer. Nothing is ray cast; the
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

        /// <summary>The selectable last clicked: the arrow keys move on it.</summary>
        private GameObject m_CurrentSelected;

        /// <summary>The object the host last put the pointer on (SimulateHover).</summary>
        private static GameObject hoveredObject;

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

        /// <summary>The input module's navigation: an arrow key pressed sends a move to the selected object.</summary>
        protected virtual void Update()
        {
            if (m_CurrentSelected == null)
            {
                return;
            }
            MoveDirection dir = Input.GetKeyDown(KeyCode.LeftArrow) ? MoveDirection.Left
                : Input.GetKeyDown(KeyCode.RightArrow) ? MoveDirection.Right
                : Input.GetKeyDown(KeyCode.UpArrow) ? MoveDirection.Up
                : Input.GetKeyDown(KeyCode.DownArrow) ? MoveDirection.Down : MoveDirection.None;
            if (dir != MoveDirection.None)
            {
                ExecuteEvents.Execute(m_CurrentSelected, new AxisEventData(this) { moveDir = dir }, ExecuteEvents.moveHandler);
            }
        }

        public bool IsPointerOverGameObject()
        {
            return hoveredObject != null && hoveredObject.activeInHierarchy;
        }

        // ------------------------------------------------------------------------------------------------
        // Host simulation (not Unity API)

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
            Vector3 mouse = Input.mousePosition;
            PointerEventData data = new PointerEventData(current) { position = new Vector2(mouse.x, mouse.y) };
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
        /// Clicks target with the button (the left one unless told), as the input module does: pointer-down goes to the first object
        /// from target up its parents that handles it, the selection follows, then pointer-up goes to the pressed
        /// object and pointer-click to the first object from target up that handles clicks, when that is the
        /// pressed one (Button.onClick runs through Button's own click handler, only when it is active, enabled
        /// and interactable). An object the pointer cannot land on (IsSimulatedHitAllowed) takes no click.
        /// Returns whether a click handler ran.
        /// </summary>
        public static bool SimulateClick(GameObject target, PointerEventData.InputButton button = PointerEventData.InputButton.Left)
        {
            if (!IsSimulatedHitAllowed(target))
            {
                return false;
            }
            if (current != null)
            {
                current.m_CurrentSelected = ExecuteEvents.GetEventHandler<IMoveHandler>(target);
            }
            Vector3 mouse = Input.mousePosition;
            PointerEventData data = new PointerEventData(current) { position = new Vector2(mouse.x, mouse.y), button = button };
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            if (pressed == null)
            {
                pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            }
            if (pressed != null)
            {
                ExecuteEvents.Execute(pressed, data, ExecuteEvents.pointerUpHandler);
            }
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            return clickHandler != null && pressed == clickHandler && ExecuteEvents.Execute(clickHandler, data, ExecuteEvents.pointerClickHandler);
        }
    }

    public class EventTrigger : MonoBehaviour
    {
    }
}
