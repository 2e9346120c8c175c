namespace GameClient
{
    /// <summary>
    /// What a fly-to-column collect effect carries (the resource columns of the top bar).
    /// </summary>
    public enum CollectType
    {
        Coin = 0,
        Diamond,
        Key,
        Energy,
        Experience,
        Wood,
        Stone,
        ExpHome,
        ExchangePoint,
        SubStamina,
        VIPExp,
        Order,
        Decoration,
    }
}
