namespace Game
{
    /// <summary>
    /// Title of a reward row of a box preview (BoxData.TitleID): which kind of goods it gives.
    /// </summary>
    public enum RewardType
    {
        Crop = 1,
        Fruit = 2,
        Common = 3,
        Role = 4,
        Build = 5,
    }
}
