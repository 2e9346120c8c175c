using UnityEngine;
using UnityEngine.UI;

namespace XPlugin.UI
{
    /// <summary>
    /// Marks a Text whose dynamic font atlas may be rebuilt: when TextFontFix reports a rebuilt
    /// font, a Text using that font sets it again so its glyphs are laid out anew.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class TextFontReassign : MonoBehaviour
    {
        private Text text;

        public void UpdateFont(Font font)
        {
            if (text == null)
                text = GetComponent<Text>();
            if (text == null || font == null || text.font != font)
                return;
            text.font = null;
            text.font = font;
        }
    }
}
