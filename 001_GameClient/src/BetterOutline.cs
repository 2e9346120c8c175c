using UnityEngine.UI;

/// <summary>
/// Text outline effect. Callers set effectColor (and may switch it off with enabled); colour and
/// distance are those of the Shadow it extends.
/// </summary>
public class BetterOutline : Shadow
{
}
