namespace GameClient
{
    /// <summary>
    /// Tabs of the activity dialog; Unknown means no tab chosen.
    /// </summary>
    public enum ActivityType
    {
        Unknown = 0,
        Calendar = 1,
        NewbieTask = 2,
        SevenDayGift = 3,
        RichSing = 4,
        GoldBlessing = 5,
        TreeOfWorld = 6,
        HomeStarDesign = 7,
        SweetInvention = 8,
        DrawCard = 9,
        LoseCoin = 10,
        LoseDance = 11,
    }
}
