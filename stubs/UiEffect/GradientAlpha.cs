// Stand-in for the uGUI effect pack's GradientAlpha (namespace UiEffect; outside library, not served by NuGet):
// a horizontal alpha gradient over a graphic. Plain: it holds the values the project sets; nothing is drawn.
using UnityEngine;

namespace UiEffect
{
    public class GradientAlpha : MonoBehaviour
    {
        public float alphaLeft = 1f;
        public float alphaRight = 1f;
        public float gradientOffsetHorizontal;
    }
}
