namespace GameClient
{
    /// <summary>
    /// Column "CurrencyType" of the Shop table.
    /// </summary>
    public enum CurPayType
    {
        Free = 0,
        Coins = 1,
        Diamod = 2,
    }
}
