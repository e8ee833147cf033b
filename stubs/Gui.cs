// Stand-in for Unity (UnityEngine), not Unity itself: immediate-mode GUI and input events. What GUI draws is
// kept in GUI.drawn for the host to print; a button is pressed by a mouse release inside it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter }

    public enum EventType { MouseDown, MouseUp, MouseDrag, Repaint }

    public class Event
    {
        public static Event current = new Event { type = EventType.Repaint };
        public EventType type;
        public Vector2 mousePosition;
        public Vector2 delta;
        internal bool used;

        public bool isMouse => type == EventType.MouseDown || type == EventType.MouseUp || type == EventType.MouseDrag;
    }

    public class GUIStyle
    {
        public Font font;
        public int fontSize;
        public TextAnchor alignment;
    }

    public class GUISkin
    {
        public Font font;
        public GUIStyle button = new GUIStyle();
        public GUIStyle label = new GUIStyle();
    }

    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static GUISkin skin = new GUISkin();
        public static readonly List<(string kind, string text, Rect rect)> drawn = new List<(string, string, Rect)>();
        static Vector2 origin; // inside a window, rectangles are relative to it

        public static void Label(Rect position, string text)
        {
            Draw("label", text, position);
        }

        public static bool Button(Rect position, string text)
        {
            Rect rect = Draw("button", text, position);
            Event e = Event.current;
            // Unity counts a click only when the press also began on this button; here any unused
            // release inside it presses it.
            if (e.type != EventType.MouseUp || e.used || !rect.Contains(e.mousePosition))
                return false;
            e.used = true;
            return true;
        }

        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            Draw("window", text, clientRect);
            origin = new Vector2(clientRect.x, clientRect.y);
            func(id);
            origin = new Vector2(0f, 0f);
            return clientRect;
        }

        static Rect Draw(string kind, string text, Rect position)
        {
            Rect rect = new Rect(position.x + origin.x, position.y + origin.y, position.width, position.height);
            drawn.Add((kind, text, rect));
            return rect;
        }
    }
}
