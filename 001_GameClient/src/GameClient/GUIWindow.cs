/*
 * Describes a GUI window: title, rectangle, drag and modal flags, and callbacks for drawing,
 * opening and closing.
 */
using System;
using UnityEngine;


namespace GameClient
{
    public class GUIWindow
    {
        public int WinID = -1;

        public string WinTitle;
        public Rect WinRect;
        public bool Dragable;
        public bool IsModel;

        public Action WinFunc;
        public Action OnWinOpen;
        public Action OnWinClose;

        public GUIWindow(string title, float width, float height, bool dragable = true)
        {
            WinTitle = title;
            // The window starts at (0,0); only its size comes from the arguments.
            WinRect = new Rect(0, 0, width, height);
            Dragable = dragable;
        }

        public void SetSize(float width, float height)
        {
            // Keeps the center fixed: a 100x50 rect at the origin resized to 200x50 gets x = -50.
            var centerPos = WinRect.center;
            WinRect.size = new Vector2(width, height);
            WinRect.center = centerPos;
        }
    }
}
