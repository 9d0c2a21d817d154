// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine.GUILayout/GUIStyle): the game draws a
// debug panel in OnGUI, which is never called here; the calls return "not pressed"/unchanged.
namespace UnityEngine
{
    /// <summary>
    /// Draws nothing: layout calls return their input unchanged and buttons always return false,
    /// unlike Unity, where a click makes Button return true.
    /// </summary>
    public sealed class GUILayoutOption { }

    public class GUIStyle
    {
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { }
        public static implicit operator GUIStyle(string name) => new GUIStyle();
        public TextAnchor alignment { get; set; }
    }

    public static class GUILayout
    {
        public static GUILayoutOption Width(float width) => new GUILayoutOption();
        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption();
        public static GUILayoutOption ExpandHeight(bool expand) => new GUILayoutOption();
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => false;
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static string TextArea(string text, params GUILayoutOption[] options) => text;
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => value;
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
    }
}
