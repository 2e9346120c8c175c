/*
 * Loads a sprite into the Image on the same GameObject, on Awake or from the inspector context
 * menu. It reads either the sprite named spriteName from the Atlas at atlasPath, or a standalone
 * Sprite asset named spriteName.
 */
using UnityEngine;
using UnityEngine.UI;

namespace XPlugin.UI
{
    [DisallowMultipleComponent]
    public class ImageSpriteReassign : MonoBehaviour
    {
        public string atlasPath;
        public string spriteName;
        public bool autoResize = false;

        private Image image;

        private void Awake()
        {
            ReAssign();
        }

        [ContextMenu("ReAssign")]
        public void ReAssign()
        {
            // The Image is looked up once and cached; if none is attached, nothing is assigned.
            if (image == null)
            {
                image = GetComponent<Image>();
            }
            if (image != null)
            {
                if (!string.IsNullOrEmpty(atlasPath))
                {
                    // While playing, loads go through Localization.LResources; outside play mode
                    // they use Resources.Load, so the context menu also works in the editor.
                    if (Application.isPlaying)
                        image.sprite = Localization.LResources.Load<Atlas>(atlasPath)?.GetSprite(spriteName);
                    else
                        image.sprite = Resources.Load<Atlas>(atlasPath)?.GetSprite(spriteName);
                }
                else
                {
                    if (Application.isPlaying)
                        image.sprite = Localization.LResources.Load<Sprite>(spriteName);
                    else
                        image.sprite = Resources.Load<Sprite>(spriteName);
                }

                if (autoResize)
                {
                    image.SetNativeSize();
                }
            }
        }
    }
}
