// Stand-in for what a player sees of the UI and does with a pointer or pad: the console host prints the active texts and controls, clicks, moves and submits.
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public static class UIScreen
    {
        // One line per shown, non-empty text ("[Name] text") and control ("<Button: Name> interactable"), in hierarchy order.
        public static IEnumerable<string> ActiveTexts()
        {
            var es = EventSystem.current;
            GameObject selected = es != null ? es.currentSelectedGameObject : null;
            foreach (var ui in InHierarchyOrder())
            {
                if (!ui.isActiveAndEnabled || !Shown(ui.transform)) continue;
                string mark = ui.gameObject == selected ? " (selected)" : "";
                switch (ui)
                {
                    case Text t: if (t.text.Length > 0) yield return "[" + t.name + "] " + t.text; break;
                    case TMP_Text t: if (t.text.Length > 0) yield return "[" + t.name + "] " + t.text; break;
                    case Button b: yield return "<Button: " + b.name + "> " + State(b) + mark; break;
                    case Toggle t: yield return "<Toggle: " + t.name + "> " + (t.isOn ? "on" : "off") + ", " + State(t) + mark; break;
                    case Slider s: yield return "<Slider: " + s.name + "> " + s.value.ToString(CultureInfo.InvariantCulture) + ", " + State(s) + mark; break;
                    case Dropdown d: yield return "<Dropdown: " + d.name + "> " + (d.value < d.options.Count ? d.options[d.value].text : "") + ", " + State(d) + mark; break;
                    case InputField f: yield return "<InputField: " + f.name + "> " + f.text + ", " + State(f) + mark; break;
                }
            }
        }

        // Clicks the active control (any Selectable) with this name, else the one whose caption (its first text) reads this, as a
        // pointer does: selects it, then presses it (a Button or Toggle answers). Failing those, the IMGUI button or toggle drawn
        // with this caption in the last frame is pressed on its next draw.
        public static bool Click(string name)
        {
            var selectables = Object.FindObjectsOfType<Selectable>();
            foreach (bool byCaption in new[] { false, true })
                foreach (var s in selectables)
                {
                    if ((byCaption ? Caption(s) : s.name) != name || !s.IsActive()) continue;
                    if (!s.IsInteractable()) return false;
                    s.Select();
                    s.Press();
                    return true;
                }
            return GUI.Click(name);
        }

        static string Caption(Selectable s)
        {
            var text = s.GetComponentInChildren<Text>();
            if (text != null) return text.text;
            var tmp = s.GetComponentInChildren<TMP_Text>();
            return tmp != null ? tmp.text : null;
        }

        // Sends a navigation move to the selected object, as the input module does for arrows and sticks.
        public static void Move(MoveDirection direction)
        {
            var es = EventSystem.current;
            if (es == null || !es.sendNavigationEvents || es.currentSelectedGameObject == null) return;
            var data = new AxisEventData(es) { moveDir = direction };
            foreach (var h in EventSystem.Handlers<IMoveHandler>(es.currentSelectedGameObject)) h.OnMove(data);
        }

        // Presses the selected Button or Toggle, as the submit key does.
        public static void Submit()
        {
            var es = EventSystem.current;
            if (es == null || !es.sendNavigationEvents || es.currentSelectedGameObject == null) return;
            foreach (var s in es.currentSelectedGameObject.GetComponents<Selectable>())
                if (s.isActiveAndEnabled) s.Press();
        }

        static IEnumerable<UIBehaviour> InHierarchyOrder()
        {
            foreach (var go in EngineLoop.AllGameObjects.ToArray())
                if (go && go.transform.parent == null)
                    foreach (var ui in Walk(go.transform)) yield return ui;
        }
        static IEnumerable<UIBehaviour> Walk(Transform t)
        {
            if (!t.gameObject.activeInHierarchy) yield break;
            foreach (var ui in t.GetComponents<UIBehaviour>()) yield return ui;
            foreach (Transform child in t)
                foreach (var ui in Walk(child)) yield return ui;
        }

        static string State(Selectable s) { return s.IsInteractable() ? "interactable" : "not interactable"; }

        // False when a disabled Canvas or a fully transparent CanvasGroup above hides it.
        static bool Shown(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                foreach (var canvas in t.GetComponents<Canvas>()) if (!canvas.enabled) return false;
                foreach (var group in t.GetComponents<CanvasGroup>()) if (group.enabled && group.alpha <= 0f) return false;
            }
            return true;
        }
    }
}
