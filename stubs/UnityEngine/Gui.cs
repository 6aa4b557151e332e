// Stands in for the engine's immediate-mode GUI and gizmos. Nothing is drawn: each call is recorded for
// the frame, with what it shows, so that the start can print the screen.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        public class Record
        {
            public string kind, text;
            public Rect rect;
            public Color color;
            public Matrix4x4 matrix;
        }

        public static GUISkin skin;
        public static Color color, contentColor;
        public static Matrix4x4 matrix;

        // This frame's draws, and the point the start clicks in this frame, if any.
        public static readonly List<Record> drawn = new List<Record>();
        public static Vector2? click;

        public static void Label(Rect position, string text, GUIStyle style) { Add("Label", position, text); }
        public static void Box(Rect position, string text) { Add("Box", position, text); }
        public static void DrawTexture(Rect position, Texture2D image) { Add("Texture", position, null); }

        public static bool Button(Rect position, string text, GUIStyle style)
        {
            Add("Button", position, text);
            return click.HasValue && position.Contains(click.Value);
        }

        static void Add(string kind, Rect rect, string text)
        {
            drawn.Add(new Record { kind = kind, rect = rect, text = text, color = color, matrix = matrix });
        }

        // Each script's OnGUI starts from the defaults.
        internal static void Begin()
        {
            skin = null;
            color = contentColor = Color.white;
            matrix = Matrix4x4.identity;
        }
    }

    public static class GUIUtility
    {
        public static void ScaleAroundPivot(Vector2 scale, Vector2 pivot)
        {
            GUI.matrix = Matrix4x4.Affine(scale.x, 0, 0, scale.y, pivot.x - scale.x * pivot.x, pivot.y - scale.y * pivot.y) * GUI.matrix;
        }

        // Turns clockwise on the screen, whose y runs down.
        public static void RotateAroundPivot(float angle, Vector2 pivot)
        {
            float c = System.MathF.Cos(angle * Mathf.Deg2Rad), s = System.MathF.Sin(angle * Mathf.Deg2Rad);
            GUI.matrix = Matrix4x4.Affine(c, -s, s, c, pivot.x - (c * pivot.x - s * pivot.y), pivot.y - (s * pivot.x + c * pivot.y)) * GUI.matrix;
        }
    }

    public class GUISkin : Object
    {
        public GUIStyle GetStyle(string styleName) { return new GUIStyle(); }
    }

    public class GUIStyle { }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;
        public static readonly List<string> drawn = new List<string>();

        public static void DrawLine(Vector3 from, Vector3 to) { drawn.Add("line " + from + " " + to + " " + color); }
        public static void DrawWireSphere(Vector3 center, float radius) { drawn.Add("wire sphere " + center + " radius " + radius + " " + color); }
        public static void DrawIcon(Vector3 center, string name) { drawn.Add("icon " + name + " " + center); }
    }
}
