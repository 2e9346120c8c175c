// Stand-in for Unity's UnityEngine.Input (engine host, not rebuilt): one finger, played by the host's touch
// screen (TouchScreen.cs) as the mouse's left button and touch 0; no keys or axes pressed. Tests may place the
// pointer through mousePosition.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Return = 13, Pause = 19, Escape = 27, F = 102, W = 119,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Home = 278, F4 = 285,
        RightControl = 305, Menu = 319,
        JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton10 = 340, JoystickButton11 = 341
    }


    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static Touch GetTouch(int index) { return new Touch { fingerId = index, position = mousePosition }; }
        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetMouseButton(int button) { return button == 0 && TouchScreen.s_Held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && TouchScreen.s_Down; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && TouchScreen.s_Up; }
        public static float GetAxis(string axisName) { return 0f; }
    }
}
