// Stand-in for Unity's UnityEngine.UI graphics (uGUI package, not rebuilt): Graphic, MaskableGraphic, Image, Text,
// RawImage, the mesh effects (BaseMeshEffect, Shadow), VertexHelper and UIVertex. They hold their state and draw
// nothing; Text measures itself with the plain TextGenerator (UnityEngine/UI/Text.cs).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Graphic components keep their colour, material, sprite, texture and text settings but build
    /// no mesh, and Text lays its text out with a TextGenerator when asked.
    /// </summary>
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;
        [SerializeField] bool m_RaycastTarget = true;

        protected bool useLegacyMeshGeneration { get; set; } = true;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        public virtual bool raycastTarget { get { return m_RaycastTarget; } set { m_RaycastTarget = value; } }
        public virtual Material material { get { return m_Material; } set { m_Material = value; } }

        RectTransform m_RectTransform;
        public RectTransform rectTransform { get { if (m_RectTransform == null) m_RectTransform = GetComponent<RectTransform>(); return m_RectTransform; } }

        public virtual void SetNativeSize() { }
        /// <summary>
        /// Returns the point unchanged in this stub, whereas Unity snaps it to whole pixels when
        /// the canvas is pixel perfect.
        /// </summary>
        public Vector2 PixelAdjustPoint(Vector2 point) { return point; }

        /// <summary>Nothing is drawn, so the mesh is never built.</summary>
        protected virtual void OnPopulateMesh(VertexHelper vh) { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {

        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public bool preserveAspect { get; set; }
        public float alphaHitTestMinimumThreshold { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }

        /// <summary>Sizes the rect to the sprite's pixel size.</summary>
        public override void SetNativeSize()
        {
            if (m_Sprite == null || rectTransform == null) return;
            rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public Font font { get { return m_Font; } set { m_Font = value; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        public bool resizeTextForBestFit { get; set; }
        /// <summary>
        /// Fixed at 1 in this stub, whereas Unity derives it from the canvas scale factor and the
        /// font.
        /// </summary>
        public float pixelsPerUnit { get { return 1f; } }

        TextGenerator m_Generator;
        /// <summary>The layout of the current text in the current rect.</summary>
        public TextGenerator cachedTextGenerator
        {
            get
            {
                // Each read lays the text out again in this stub, whereas Unity's getter returns
                // the generator as it was last filled during mesh generation.
                if (m_Generator == null) m_Generator = new TextGenerator();
                m_Generator.Populate(m_Text, GetGenerationSettings(rectTransform != null ? rectTransform.rect.size : Vector2.zero));
                return m_Generator;
            }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings { fontSize = m_FontSize, color = color, generationExtents = extents };
        }

        /// <summary>The widest line, unwrapped.</summary>
        public virtual float preferredWidth
        {
            get { return new TextGenerator().GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)); }
        }

        /// <summary>The height of the text wrapped to the rect's width.</summary>
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
        public Vector2 uv1;
        public Vector2 uv2;
        public Vector2 uv3;
    }

    /// <summary>A list of vertices and triangle indices; GetUIVertexStream expands the triangles.</summary>
    public class VertexHelper
    {
        readonly List<UIVertex> m_Verts = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public void Clear() { m_Verts.Clear(); m_Indices.Clear(); }

        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            m_Verts.Add(new UIVertex { position = position, color = color, uv0 = uv0 });
        }

        public void AddTriangle(int idx0, int idx1, int idx2) { m_Indices.Add(idx0); m_Indices.Add(idx1); m_Indices.Add(idx2); }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (var i in m_Indices) stream.Add(m_Verts[i]);
        }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            if (verts == null) return;
            foreach (var v in verts) { m_Indices.Add(m_Verts.Count); m_Verts.Add(v); }
        }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        [SerializeField] Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        public Color effectColor { get { return m_EffectColor; } set { m_EffectColor = value; } }

        /// <summary>Nothing is drawn, so the mesh is left as it is.</summary>
        public override void ModifyMesh(VertexHelper vh) { }
    }
}
