/*
 * Tints every vertex of this object's mesh with shadowColor once in Awake, so later changes to
 * shadowColor have no effect.
 */
using UnityEngine;

namespace Game
{
    public class CharacterShadow: MonoBehaviour
    {
        public Color shadowColor = new Color(0, 0, 0, 0.75f);
        private void Awake()
        {
            Mesh mesh = GetComponent<MeshFilter>().mesh;
            Color[] colors = new Color[mesh.vertexCount];
            for (int i = 0; i < mesh.vertexCount; i++)
            {
                colors[i] = shadowColor;
            }
            mesh.colors = colors;
        }
    }
}
