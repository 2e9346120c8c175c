/*
 * While the component exists, it listens to Unity's global Font.textureRebuilt event and passes
 * each rebuilt font to every TextFontReassign below its GameObject.
 */
using UnityEngine;
using UnityEngine.UI;

namespace XPlugin.UI
{
    /// <summary>
    /// 静态字库修复
    /// </summary>
    public class TextFontFix : MonoBehaviour
    {
        void Awake()
        {
            Font.textureRebuilt += OnTextureRebuilt;
        }

        private void OnDestroy()
        {
            // Unsubscribing keeps the static event from calling back into a destroyed component.
            Font.textureRebuilt -= OnTextureRebuilt;
        }

        public void OnTextureRebuilt(Font font)
        {
            //刷新自己树下的动态字库引用
            var children = GetComponentsInChildren<TextFontReassign>();
            if (children != null && children.Length > 0)
            {
                foreach (var tfr in children)
                {
                    tfr.UpdateFont(font);
                }
            }
        }
    }
}
