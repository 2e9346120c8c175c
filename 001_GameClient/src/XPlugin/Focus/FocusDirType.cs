/*
 * Four focus directions, numbered 0–3 as left, right, up and down.
 */
namespace XPlugin.Focus
{
    public enum FocusDirType
    {
        Left = 0,
        Right = 1,
        Up = 2,
        Down = 3,
    }
}
