// Stands in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent, GUISkin, Event)
// and its input devices (Input, Screen, Cursor). Nothing is drawn and there is no pointing device:
// drawing calls do nothing, and input comes from the host through Engine.Click and Engine.Type. A
// button returns true once for a queued click on its label, a toggle flips for one; a click on a label
// drawn over a button or toggle (a list's row) works that control at the next frame; a text or password
// field returns the text queued for its control name; the other controls return the value they are given.
// Engine.Drawn(script) gives the labels a script drew in its last OnGUI. A button or toggle also takes a click on
// the label of the button drawn before it, " +" and its own label (a list's row: "<row> +" for an unlabelled
// toggle, "<row> + <label>" for a button on the row); Engine.Controls(script) gives the buttons and toggles a
// script drew in its last OnGUI.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        public delegate void WindowFunction(int id);
        internal static string next, focus;
        internal static readonly Dictionary<MonoBehaviour, List<string>> drawn = new Dictionary<MonoBehaviour, List<string>>();
        static readonly HashSet<KeyValuePair<MonoBehaviour, int>> rowClicks = new HashSet<KeyValuePair<MonoBehaviour, int>>();
        static MonoBehaviour owner;
        static int controls;
        static Rect row;
        internal static readonly Dictionary<MonoBehaviour, List<string>> buttons = new Dictionary<MonoBehaviour, List<string>>();
        static string last;
        public static Color color { get; set; }
        public static Color backgroundColor { get; set; }
        public static Color contentColor { get; set; }
        public static int depth { get; set; }
        public static bool enabled { get; set; } = true;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static GUISkin skin { get; set; } = new GUISkin();

        // Before each script's OnGUI, as for one Repaint event.
        internal static void Begin(MonoBehaviour script)
        {
            enabled = true; matrix = Matrix4x4.identity; next = null; Event.current = new Event();
            owner = script; controls = 0; row = new Rect(); drawn[script] = new List<string>(); buttons[script] = new List<string>(); last = null;
        }
        // A button or toggle: clicked by its label, by a label drawn over it in the frame before, or as "<row> + <label>".
        // Recorded as [label] ({label} when disabled, [+] unlabelled), a toggle then x when on, _ when off.
        static bool Clicked(Rect position, string text, bool toggle = false)
        {
            row = position;
            string label = text ?? "", after = last == null ? null : last + " +" + (label == "" ? "" : " " + label);
            if (owner != null) buttons[owner].Add((enabled ? "[" : "{") + (label == "" ? "+" : label) + (enabled ? "]" : "}"));
            if (!toggle) last = label;
            return (label != "" && Engine.TakeClick(label)) | Engine.TakeClick(after) | rowClicks.Remove(new KeyValuePair<MonoBehaviour, int>(owner, controls++));
        }
        // A toggle with a blank text shows its style's picture: it flips for a click on the style's name too.
        static bool Toggled(Rect position, bool value, string text, string picture = null)
        {
            bool on = (picture != null && Engine.TakeClick(picture)) | Clicked(position, text, true) ? !value : value;
            if (owner != null) buttons[owner][buttons[owner].Count - 1] += on ? "x" : "_";
            return on;
        }
        internal static string Typed(string text, int maxLength)
        {
            string name = next;
            next = null;
            string t = Engine.TakeText(name, text);
            return maxLength > 0 && t != null && t.Length > maxLength ? t.Substring(0, maxLength) : t;
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void Box(Rect position, GUIContent content, GUIStyle style) { }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { Label(position, content == null ? null : content.text, style); }
        public static void Label(Rect position, string text, GUIStyle style)
        {
            if (owner != null) drawn[owner].Add(text);
            if (controls > 0 && row.Contains(new Vector2(position.x, position.y)) && Engine.TakeClick(text))
                rowClicks.Add(new KeyValuePair<MonoBehaviour, int>(owner, controls - 1));
        }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend) { }
        public static void DragWindow() { }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Clicked(position, content == null ? null : content.text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Clicked(position, text); }
        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) { return Toggled(position, value, content == null ? null : content.text); }
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Toggled(position, value, text, text.Trim() == "" && style != null ? style.name : null); }
        public static int SelectionGrid(Rect position, int selected, GUIContent[] contents, int xCount, GUIStyle style)
        {
            for (int i = 0; i < contents.Length; i++) if (contents[i] != null && Engine.TakeClick(contents[i].text)) return i;
            return selected;
        }
        public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
        public static void SetNextControlName(string name) { next = name; }
        public static void FocusControl(string name) { focus = name; }
        public static string GetNameOfFocusedControl() { return focus ?? ""; }
        public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return Typed(text, maxLength); }
        public static string PasswordField(Rect position, string password, char maskChar, int maxLength, GUIStyle style) { return Typed(password, maxLength); }
        public static Rect Window(int id, Rect clientRect, WindowFunction func, GUIContent content) { func(id); return clientRect; }
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text, GUIStyle style) { func(id); return clientRect; }
    }

    public static class GUILayout
    {
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginVertical(params GUILayoutOption[] options) { }
        public static void EndVertical() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) { return scrollPosition; }
        public static void EndScrollView() { }
        public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { }
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void Space(float pixels) { }
        public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
        public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return Engine.TakeClick(text); }
        public static string TextField(string text, params GUILayoutOption[] options) { return GUI.Typed(text, -1); }
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) { func(id); return screenRect; }
    }

    public sealed class GUILayoutOption { internal GUILayoutOption() { } }

    [Serializable]
    public class GUIContent
    {
        public string text { get; set; } = "";
        public Texture image { get; set; }
        public string tooltip { get; set; } = "";
        public GUIContent() { }
        public GUIContent(string text) { this.text = text; }
    }

    [Serializable]
    public class GUIStyle
    {
        public string name { get; set; } = "";
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public GUIStyleState onNormal { get; set; } = new GUIStyleState();
        public GUIStyleState onHover { get; set; } = new GUIStyleState();
        public GUIStyleState onActive { get; set; } = new GUIStyleState();
        public RectOffset margin { get; set; } = new RectOffset();
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        // No fonts: lines of 20 pixels, characters of about 9, wrapped at width.
        public float CalcHeight(GUIContent content, float width)
        {
            int lines = 0;
            foreach (string l in (content.text ?? "").Split('\n')) lines += Math.Max(1, (int)Math.Ceiling(l.Length * 9f / Math.Max(width, 9f)));
            return lines * 20f;
        }
    }

    [Serializable] public class GUIStyleState { public Texture2D background { get; set; } }
    [Serializable] public class RectOffset { public int right { get; set; } }

    public class GUISkin : Object
    {
        readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();
        public GUIStyle box { get { return GetStyle("box"); } }
        // A style for any name (made on first use): the code dereferences what it gets.
        public GUIStyle GetStyle(string styleName)
        {
            GUIStyle s;
            if (!styles.TryGetValue(styleName ?? "", out s)) styles[styleName ?? ""] = s = new GUIStyle { name = styleName };
            return s;
        }
    }

    public static class GUIUtility { public static void RotateAroundPivot(float angle, Vector2 pivotPoint) { } }

    // The event of an OnGUI call: always a Repaint, with the (absent) mouse outside the screen.
    public class Event
    {
        public static Event current { get; internal set; } = new Event();
        public EventType type { get; set; } = EventType.Repaint;
        public KeyCode keyCode { get; set; }
        public Vector2 mousePosition { get; set; } = new Vector2(-1, -1);
        public void Use() { type = EventType.Used; }
    }
    public enum EventType { KeyUp = 5, Repaint = 7, Used = 12 }
    public enum KeyCode { None = 0, Return = 13, KeypadEnter = 271 }

    // No keyboard or touch screen: nothing is ever pressed. The mouse is where the host's last click at a
    // point of the screen (Engine.Point) put it, its left button up in the frame that took the click.
    public static class Input
    {
        internal static bool up;
        public static string inputString { get { return ""; } }
        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static float GetAxis(string axisName) { return 0; }
        public static bool GetKey(string name) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && up; }
    }
    public struct Touch { public TouchPhase phase; }
    public enum TouchPhase { Began }

    // The resolution the UI was laid out for.
    public static class Screen
    {
        public static int width { get { return 1920; } }
        public static int height { get { return 1280; } }
    }
    public static class Cursor { public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { } }
    public enum CursorMode { Auto }
}
