namespace GameClient
{
    /// <summary>
    /// Area of a board cell; the number is the MapID of the MapLockCond table and the "area" of
    /// the saved grid. Areas 990 and up are the VIP lands. AreaNull marks a cell with no area.
    /// </summary>
    public enum GridArea
    {
        AreaNull = -1,
        Area0 = 0,
        Area1 = 1,
        Area2 = 2,
        Area3 = 3,
        Area4 = 4,
        Area5 = 5,
        Area6 = 6,
        Area7 = 7,
        Area8 = 8,
        Area9 = 9,
        Area10 = 10,
        Area11 = 11,
        Area12 = 12,
        Area13 = 13,
        Area14 = 14,
        Area15 = 15,
        Area16 = 16,
        Area17 = 17,
        Area18 = 18,
        Area19 = 19,
        Area20 = 20,
        Area21 = 21,
        Area22 = 22,
        Area23 = 23,
        Area24 = 24,
        Area25 = 25,
        Area990 = 990,
        Area991 = 991,
        Area992 = 992,
        Area993 = 993,
        Area994 = 994,
    }
}
