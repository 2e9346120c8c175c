namespace GameClient
{
    /// <summary>
    /// Board people; the number is their index in MergeForest.HumanOwned (1 to 4 are the story
    /// characters).
    /// </summary>
    public enum HumanType
    {
        MoPet = 5,
        Girl = 6,
        OldLady = 7,
        OldMan = 8,
    }
}
