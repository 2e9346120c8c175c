namespace GameClient
{
    /// <summary>
    /// State of the pass season as the server sends it ("state"; 0 when absent).
    /// </summary>
    public enum EPassCardState
    {
        Close = 0,
        PreOpen = 1,
        Playing = 2,
    }

    /// <summary>
    /// Kind of a merge gift pack, from the merged item's type: 1001 coins, 80xx tokens, 83xx
    /// buildings (the hot-fix part calls the building packs Item).
    /// </summary>
    public enum MergeGiftType
    {
        Coin = 0,
        Token = 1,
        Building = 2,
        Item = Building,
    }
}
