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
        // The gold blessing and the song of abundance (dance) under the names ActivityModule
        // registers their weeks with; CalendarPrefab's tap reads them as GoldBlessing and RichSing.
        LoseCoin = GoldBlessing,
        LoseDance = RichSing,
    }
}
