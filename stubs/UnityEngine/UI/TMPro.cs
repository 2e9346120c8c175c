// Stand-in for the TextMeshPro package (namespace TMPro, not rebuilt): TMP_Text with TextMeshPro (world-space) and
// TextMeshProUGUI (canvas), TMP_FontAsset, and TMP_InputValidator, the base of the project's own TMPro/TMP_*Validator.cs.
// The text components hold their state and draw nothing.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        public virtual string text { get { return m_text; } set { m_text = value ?? ""; } }
        public TMP_FontAsset font { get; set; }
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>Checks one typed character: returns it (moving pos on) to accept, or (char)0 to reject.</summary>
    [System.Serializable]
    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}
