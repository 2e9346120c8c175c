using System.Collections.Generic;
using UnityEngine;
using XPlugin.Update;

namespace GameClient
{
    /// <summary>
    /// Sprites by atlas and name: the atlas "Atlas/&lt;atlasName&gt;" is loaded through UResources
    /// once and kept. A missing atlas or sprite gives null.
    /// </summary>
    public static class AtlasManager
    {
        private static readonly Dictionary<string, Atlas> atlases = new Dictionary<string, Atlas>();

        public static Atlas GetAtlas(string atlasName)
        {
            if (string.IsNullOrEmpty(atlasName))
                return null;
            if (!atlases.TryGetValue(atlasName, out var atlas) || atlas == null)
            {
                atlas = UResources.Load<Atlas>("Atlas/" + atlasName);
                if (atlas != null)
                    atlases[atlasName] = atlas;
            }
            return atlas;
        }

        public static Sprite GetSprite(string atlasName, string spriteName)
        {
            var atlas = GetAtlas(atlasName);
            return atlas != null ? atlas.GetSprite(spriteName) : null;
        }
    }
}
