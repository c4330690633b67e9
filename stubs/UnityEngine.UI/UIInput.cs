// Host-facing pointer input (not Unity API): a tap, press, release, drag or typed text on a UI GameObject, dispatched like Unity's touch input module.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public static class UIInput
    {
        static readonly Dictionary<GameObject, PointerEventData> held = new Dictionary<GameObject, PointerEventData>();

        // Would a real tap reach go: active, its own graphic (if any) a raycast target, no Canvas above it disabled,
        // no CanvasGroup above it with blocksRaycasts = false (up to one that ignores parent groups).
        public static bool CanReach(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            Graphic[] graphics = go.GetComponents<Graphic>();
            if (graphics.Length > 0 && !Array.Exists(graphics, g => g.isActiveAndEnabled && g.raycastTarget)) return false;
            bool groupsDone = false;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled) return false;
                if (groupsDone) continue;
                foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.blocksRaycasts) return false;
                    if (g.ignoreParentGroups) groupsDone = true;
                }
            }
            return true;
        }

        static Vector2 ScreenPos(GameObject go) { Vector3 p = go.transform.position; return new Vector2(p.x, p.y); }

        static void Enter(PointerEventData d, GameObject go)
        {
            d.pointerEnter = go;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (d.hovered.Contains(t.gameObject)) continue;
                d.hovered.Add(t.gameObject);
                ExecuteEvents.Execute(t.gameObject, d, ExecuteEvents.pointerEnterHandler);
            }
        }

        static void ExitAll(PointerEventData d)
        {
            foreach (GameObject g in d.hovered.ToArray()) ExecuteEvents.Execute(g, d, ExecuteEvents.pointerExitHandler);
            d.hovered.Clear();
            d.pointerEnter = null;
        }

        // Press on go and hold: enter, down (to the nearest down handler, else click handler, up the hierarchy), potential drag.
        public static void PointerDown(GameObject go) { Press(go); }

        static bool Press(GameObject go)
        {
            if (!CanReach(go)) return false;
            if (held.ContainsKey(go)) PointerUp(go);
            PointerEventData d = new PointerEventData(EventSystem.current);
            d.pointerId = held.Count;
            d.button = PointerEventData.InputButton.Left;
            d.position = d.pressPosition = ScreenPos(go);
            d.pointerCurrentRaycast = d.pointerPressRaycast = new RaycastResult { gameObject = go, screenPosition = d.position, worldPosition = go.transform.position };
            d.eligibleForClick = true;
            d.clickCount = 1;
            d.clickTime = Time.unscaledTime;
            held[go] = d;
            EventSystem.pointerOverUI = true;
            Enter(d, go);
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerDownHandler);
            if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            d.pointerPress = pressed;
            d.rawPointerPress = go;
            d.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
            if (d.pointerDrag != null) ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.initializePotentialDrag);
            return true;
        }

        // Release a press that began on go (over go): up, click if still on the pressed handler, then exit.
        public static void PointerUp(GameObject go)
        {
            PointerEventData d;
            if (go == null || !held.TryGetValue(go, out d)) return;
            held.Remove(go);
            Release(d, go);
        }

        static void Release(PointerEventData d, GameObject over)
        {
            ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerUpHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (d.pointerPress != null && d.pointerPress == clickHandler && d.eligibleForClick)
                ExecuteEvents.Execute(d.pointerPress, d, ExecuteEvents.pointerClickHandler);
            else if (d.dragging && CanReach(over))
                ExecuteEvents.ExecuteHierarchy(over, d, ExecuteEvents.dropHandler);
            if (d.pointerDrag != null && d.dragging)
                ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.endDragHandler);
            d.eligibleForClick = false;
            d.pointerPress = null;
            d.rawPointerPress = null;
            d.dragging = false;
            d.pointerDrag = null;
            ExitAll(d);
            EventSystem.pointerOverUI = held.Count > 0;
        }

        // A tap: press and release on the same object.
        public static void Click(GameObject go)
        {
            if (Press(go)) PointerUp(go);
        }

        // Press on from, drag to to, release there: down, begin drag, drag, up, drop on to, end drag.
        public static void Drag(GameObject from, GameObject to)
        {
            if (!Press(from)) return;
            PointerEventData d = held[from];
            held.Remove(from);
            if (d.pointerDrag != null)
            {
                d.dragging = true;
                d.eligibleForClick = false;
                ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.beginDragHandler);
                if (to != null)
                {
                    Vector2 p = ScreenPos(to);
                    d.delta = p - d.position;
                    d.position = p;
                    d.pointerCurrentRaycast = CanReach(to) ? new RaycastResult { gameObject = to, screenPosition = p, worldPosition = to.transform.position } : new RaycastResult();
                    ExitAll(d);
                    if (CanReach(to)) Enter(d, to);
                }
                ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.dragHandler);
            }
            Release(d, to);
        }

        // Typing into an input field (InputField or TMP_InputField on go): the text is set, then onEndEdit is raised.
        public static bool Type(GameObject go, string text)
        {
            if (!CanReach(go)) return false;
            InputField field = go.GetComponent<InputField>();
            TMPro.TMP_InputField tmp = go.GetComponent<TMPro.TMP_InputField>();
            try
            {
                if (field != null && field.IsActive() && field.IsInteractable()) { field.text = text; field.onEndEdit.Invoke(field.text); return true; }
                if (tmp != null && tmp.IsActive() && tmp.IsInteractable()) { tmp.text = text; tmp.onEndEdit.Invoke(tmp.text); return true; }
            }
            catch (Exception e) { Debug.LogException(e); return true; }
            return false;
        }
    }
}
