namespace GameClient
{
    /// <summary>
    /// Board people; the number is their index in MergeForest.HumanOwned, one of the slots 1 to 4
    /// that HumanToken.CreateHero marks when their token is merged.
    /// </summary>
    public enum HumanType
    {
        MoPet = 1,
        Girl = 2,
        OldLady = 3,
        OldMan = 4,
    }
}
