namespace FX
{
    /// <summary>
    /// Full-level light effects shown on board items (EffectManager.ShowFX_FullLight).
    /// </summary>
    public enum FXType
    {
        FullStarLight,
        FullCurrencyLight,
    }
}
