// Engine stand-in (not Unity): immediate-mode GUI calls made from OnGUI. Styles keep what is set; nothing is drawn.
namespace UnityEngine
{
    public sealed class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public sealed class GUIStyle
    {
        public GUIStyleState normal { get; } = new GUIStyleState();
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public Font font { get; set; }
    }

    public sealed class GUILayoutOption { }

    // No screen to draw on: labels and textures go nowhere and no button is ever clicked.
    public class GUI
    {
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static bool Button(Rect position, string text) => false;
        public static void Label(Rect position, string text, GUIStyle style) { }
        public static void DrawTexture(Rect position, Texture image) { }
    }

    public class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
    }
}
