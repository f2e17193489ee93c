// Stands in for Unity's immediate-mode GUI (GUI, GUILayout, GUIStyle, GUIContent, GUISkin, Event)
// and its input devices (Input, Screen, Cursor). Nothing is drawn and there is no pointing device:
// drawing calls do nothing, and input comes from the host through Engine.Click and Engine.Type. A
// button returns true once for a queued click on its label, a toggle flips for one; a click queued for the
// text of a label drawn in a scroll view points at it, and the toggle under that point (a list's row) flips
// the next frame; a text or password field returns the text queued for its control name; the other
// controls return the value they are given.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        public delegate void WindowFunction(int id);
        internal static string next, focus;
        static int scrolls;
        static Vector2? point, pointed;
        public static Color color { get; set; }
        public static Color backgroundColor { get; set; }
        public static Color contentColor { get; set; }
        public static int depth { get; set; }
        public static bool enabled { get; set; } = true;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
        public static GUISkin skin { get; set; } = new GUISkin();

        // Before each script's OnGUI, as for one Repaint event.
        internal static void Begin() { enabled = true; matrix = Matrix4x4.identity; next = null; scrolls = 0; Event.current = new Event(); }
        // Before the frame's OnGUI calls: the point a label's click made the frame before.
        internal static void Frame() { pointed = point; point = null; }
        static bool Pointed(Rect position)
        {
            if (pointed == null || !position.Contains(pointed.Value)) return false;
            pointed = null;
            return true;
        }
        internal static string Typed(string text, int maxLength)
        {
            string name = next;
            next = null;
            string t = Engine.TakeText(name, text);
            return maxLength > 0 && t != null && t.Length > maxLength ? t.Substring(0, maxLength) : t;
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { scrolls++; return scrollPosition; }
        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar) { scrolls++; return scrollPosition; }
        public static void EndScrollView() { scrolls--; }
        public static void Box(Rect position, GUIContent content, GUIStyle style) { }
        public static void Label(Rect position, GUIContent content, GUIStyle style) { }
        public static void Label(Rect position, string text, GUIStyle style)
        {
            if (scrolls > 0 && Engine.TakeClick(text)) point = new Vector2(position.x + 1, position.y + 1);
        }
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend) { }
        public static void DragWindow() { }
        public static bool Button(Rect position, GUIContent content, GUIStyle style) { return content != null && Engine.TakeClick(content.text); }
        public static bool Button(Rect position, string text, GUIStyle style) { return Engine.TakeClick(text); }
        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style) { return Pointed(position) || content != null && Engine.TakeClick(content.text) ? !value : value; }
        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) { return Engine.TakeClick(text) ? !value : value; }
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

    // No keyboard, mouse or touch screen: nothing is ever pressed.
    public static class Input
    {
        public static string inputString { get { return ""; } }
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }
        public static Touch[] touches { get { return new Touch[0]; } }
        public static float GetAxis(string axisName) { return 0; }
        public static bool GetKey(string name) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButtonDown(int button) { return false; }
        public static bool GetMouseButtonUp(int button) { return false; }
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
