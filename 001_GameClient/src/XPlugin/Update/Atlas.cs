using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sprite atlas asset (e.g. "Atlas/Item" through UResources): GetSprite finds one of its sprites
/// by name, or gives null.
/// </summary>
public class Atlas : ScriptableObject
{
    public Sprite[] Sprites = new Sprite[0];

    private Dictionary<string, Sprite> byName;
    private Sprite[] indexed;

    public Sprite GetSprite(string name)
    {
        if (name == null)
            return null;
        var sprites = Sprites ?? new Sprite[0];
        if (byName == null || sprites != indexed)
        {
            indexed = sprites;
            byName = new Dictionary<string, Sprite>();
            foreach (var sprite in sprites)
            {
                if (sprite != null && !byName.ContainsKey(sprite.name))
                    byName.Add(sprite.name, sprite);
            }
        }

        return byName.TryGetValue(name, out var found) ? found : null;
    }
}
