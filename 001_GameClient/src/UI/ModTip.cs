/*
 * Declares an empty ModTip UI module, plus a component that on Awake writes its sprite's outer
 * atlas UV rectangle into its material's _UVRect.
 */
using UnityEngine;
using UnityEngine.Sprites;
using XUI;

namespace UI
{
    public class ModTip : UIMod<ModTip>
    {

    }

    public class ProgressShaderAtlas : MonoBehaviour
    {
        // 背包的进度条Sprite
        public SpriteRenderer render;
        private void Awake()
        {
            if (render == null || render.sprite == null)
                return;
            Vector4 uv = DataUtility.GetOuterUV(render.sprite);
            render.material.SetVector("_UVRect", uv);
        }
    }
}
