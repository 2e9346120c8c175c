using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Text.RegularExpressions;

/// <summary>
/// Places the tagObjects entries over quad tags written as &lt;quad index=N size=S width=W&gt; and
/// blanks the glyphs those tags produce.
/// </summary>
[RequireComponent(typeof(Text))]
public class TextTagHook : BaseMeshEffect
{
    /// <summary>
    /// The rect transforms for embedded graphics, indexed based on order in text.
    /// </summary>
    public List<RectTransform> tagObjects = new List<RectTransform>();

    private Text _text;
    /// <summary>
    /// The text component this component is attached to.
    /// </summary>
    public Text text
    {
        get
        {
            if (_text == null)
            {
                _text = GetComponent<Text>();
            }
            return _text;
        }
    }

    /// <summary>
    /// Groups: 1 is the index, 2 is the size, and 4 is the optional width multiplier. A value
    /// ending in % matches here, but float.Parse then throws.
    /// </summary>
    private static readonly Regex spriteTagRegex = new Regex(@"<quad\s+index=(\d+)\s+size=(\d*\.?\d+%?)(\s+width=(\d*\.?\d+%?))?\s*>", RegexOptions.Singleline);
    private static readonly Regex spriteTagReplacementRegex = new Regex(@"\{\}", RegexOptions.Singleline);
    private static readonly Regex tagRegex = new Regex(@"<.*?>", RegexOptions.Singleline);
    private static readonly Regex whitespaceRegex = new Regex(@"\s+", RegexOptions.Singleline);

    // Helper class for storing information about embedded graphics.
    public class SpriteTagInfo
    {
        // Index of the embedded graphic, to determine which RectTransform to use.
        public int index;

        // Index in the generated string.
        public int stringIndex;

        // Information about how big the embedded graphics should be, for updating
        // the RectTransform, since the text component ignores the size of the graphics.
        public Vector2 size;

        // If false, the embedded graphic is not visible due to being outside the scroll bounds.
        public bool isVisible = true;
    }

    // Intermediate cached information about embedded graphics.
    private List<SpriteTagInfo> spriteTags = new List<SpriteTagInfo>();

    // Keep track of values to update for the editor.
    private string lastContent;
    private bool lastBestFit;
    private int lastVertexCount;
    private bool isValid;

    private bool isContentDirty
    {
        get
        {
            return true;
        }
    }

    public override void ModifyMesh(VertexHelper vh)
    {
        if (!IsActive())
        {
            return;
        }
        if (isContentDirty)
        {
            lastContent = text.text;
            lastBestFit = text.resizeTextForBestFit;
            lastVertexCount = text.cachedTextGenerator.vertexCount;

            spriteTags.Clear();
            try
            {
                // Parse content to find where quads will be added, and info about
                // their index in the object array and size.
                foreach (Match match in spriteTagRegex.Matches(lastContent))
                {
                    SpriteTagInfo spriteTag = new SpriteTagInfo();
                    spriteTag.index = int.Parse(match.Groups[1].Value);
                    spriteTag.stringIndex = match.Index;
                    // Size is square unless a width is given. For example, size=20 width=2 gives
                    // (40, 20).
                    spriteTag.size = new Vector2(float.Parse(match.Groups[2].Value), float.Parse(match.Groups[2].Value));
                    if (match.Groups[4].Success)
                    {
                        spriteTag.size.x *= float.Parse(match.Groups[4].Value);
                    }

                    // Determine if the embedded graphic is both supposed to be rendered
                    // and if it will actually be rendered with the text. This depends on
                    // if the quad is visible, i.e. the text does not overflow, and also
                    // if "best fit" is enabled, that the text does not scale too small.
                    spriteTag.isVisible = text.cachedTextGenerator.vertexCount / 4 > spriteTag.stringIndex;
                    spriteTags.Add(spriteTag);
                }

                // Detect if font size has changed between frames, to keep updating the
                // layout in case quads go out of the scroll view bounds and need to be
                // marked as invisible.
                if ((text.cachedTextGenerator.vertexCount / 4 != text.cachedTextGenerator.characterCount))
                {
                    // Find 'holes' in quad string indices, to detect which characters
                    // exceed the text bounds (empty vertices).
                    string output = spriteTagRegex.Replace(lastContent, "{}");
                    output = tagRegex.Replace(output, string.Empty);
                    output = whitespaceRegex.Replace(output, string.Empty);
                    int offset = 0;
                    foreach (Match match in spriteTagReplacementRegex.Matches(output))
                    {
                        // Each earlier {} is two characters but becomes one quad, so the running
                        // offset is subtracted. In "ab{}c{}" the matches at 2 and 5 give quad
                        // indices 2 and 4.
                        spriteTags[offset].stringIndex = match.Index - offset;
                        spriteTags[offset].isVisible = text.cachedTextGenerator.vertexCount / 4 > spriteTags[offset].stringIndex;
                        offset++;
                    }
                }

                isValid = true;
            }
            catch (System.Exception)
            {
                // Any parse failure skips layout for this pass. The images stay hidden because of
                // the scale reset below.
                isValid = false;
            }
        }

        // Hide all images, which have the right index but are not between the start
        // and end index used in the string it was maybe used before. This needs to
        // be done every frame, as a new string tag can be added anywhere in the
        // string, and the index will change for the rest of the sprite images later.
        for (int i = tagObjects.Count - 1; i >= 0; i--)
        {
            if (tagObjects[i] != null)
                tagObjects[i].localScale = Vector3.zero;
        }

        if (isValid)
        {
            // Update layout, as visibility depends on size information which don't
            // have proper values until after the text is layed out.
            for (int i = 0; i < spriteTags.Count; i++)
            {
                SpriteTagInfo spriteTag = spriteTags[i];

                // A tag index beyond the list has no image to place.
                if (tagObjects.Count <= spriteTag.index)
                    continue;

                RectTransform imageObject = tagObjects[spriteTag.index];
                if (imageObject == null)
                    continue;

                if (!spriteTag.isVisible)
                    continue;

                // Update rect transforms for images, so they match the text lines.
                float scale = 1f / text.pixelsPerUnit;
                IList<UIVertex> verts = text.cachedTextGenerator.verts;
                // The first vertex's pixel-snapping shift is applied to every image so they snap
                // together with the text.
                Vector2 offset = new Vector2(verts[0].position.x, verts[0].position.y) * scale;
                offset = text.PixelAdjustPoint(offset) - offset;
                // Vertices 3 and 2 of the character's four give the image position, and their x
                // distance gives the rendered width.
                var position = verts[spriteTag.stringIndex * 4 + 3].position;
                var corner = verts[spriteTag.stringIndex * 4 + 2].position;
                if (offset != Vector2.zero)
                {
                    position *= scale;
                    position.x += offset.x;
                    position.y += offset.y;
                    corner *= scale;
                    corner.x += offset.x;
                    corner.y += offset.y;
                }
                else
                {
                    position *= scale;
                    corner *= scale;
                }
                imageObject.localPosition = position;
                // The scale maps the authored size to the rendered width. A width of 30 with
                // size.x 20 gives a scale of 1.5.
                imageObject.localScale = Vector3.one * (corner.x - position.x) / spriteTag.size.x;
            }

            // The triangle stream holds six vertices per character (two triangles), hence the
            // factor stringIndex * 6.
            var verts2 = new List<UIVertex>();
            vh.GetUIVertexStream(verts2);

            for (int i = 0; i < spriteTags.Count; i++)
            {
                SpriteTagInfo spriteTag = spriteTags[i];
                if (spriteTag.isVisible)
                {
                    for (int tri = spriteTag.stringIndex * 6; tri < spriteTag.stringIndex * 6 + 6; tri++)
                    {
                        UIVertex vert = verts2[tri];
                        // Clearing UVs and colour stops the quad's placeholder glyph from drawing
                        // under the image.
                        vert.uv0 = vert.uv1 = vert.uv2 = vert.uv3 = Vector2.zero;
                        vert.color = Color.clear;
                        verts2[tri] = vert;
                    }
                }
            }

            vh.Clear();
            vh.AddUIVertexTriangleStream(verts2);
        }
    }
}
