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
        }

        // Press on go and hold: enter, down (to the nearest down handler, else click handler, up the hierarchy).
        public static void PointerDown(GameObject go) { Press(go); }

        static bool Press(GameObject go)
        {
            if (!CanReach(go)) return false;
            if (held.ContainsKey(go)) PointerUp(go);
            PointerEventData d = new PointerEventData(EventSystem.current);
            d.button = PointerEventData.InputButton.Left;
            d.position = ScreenPos(go);
            d.eligibleForClick = true;
            held[go] = d;
            Enter(d, go);
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(go, d, ExecuteEvents.pointerDownHandler);
            if (pressed == null) pressed = ExecuteEvents.GetEventHandler<IPointerClickHandler>(go);
            d.pointerPress = pressed;
            d.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(go);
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
            ExitAll(d);
        }

        // A tap: press and release on the same object.
        public static void Click(GameObject go)
        {
            if (Press(go)) PointerUp(go);
        }

        // Press on from, drag to to, release there: down, drag (entering to), up.
        public static void Drag(GameObject from, GameObject to)
        {
            if (!Press(from)) return;
            PointerEventData d = held[from];
            held.Remove(from);
            if (d.pointerDrag != null)
            {
                d.eligibleForClick = false;
                if (to != null)
                {
                    Vector2 p = ScreenPos(to);
                    d.position = p;
                    ExitAll(d);
                    if (CanReach(to)) Enter(d, to);
                }
                ExecuteEvents.Execute(d.pointerDrag, d, ExecuteEvents.dragHandler);
            }
            Release(d, to);
        }

        // Typing into an input field (InputField or TMP_InputField on go): the text is set.
        public static bool Type(GameObject go, string text)
        {
            if (!CanReach(go)) return false;
            InputFieldBase field = go.GetComponent<InputFieldBase>();
            if (field == null || !field.IsActive() || !field.IsInteractable()) return false;
            field.text = text;
            return true;
        }
    }
}
