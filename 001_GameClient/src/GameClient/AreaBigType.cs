namespace GameClient
{
    /// <summary>
    /// The four big parts of the board: areas 0-10, 11-15, 16-19 and 20-25.
    /// </summary>
    public enum AreaBigType
    {
        FirstArea = 1,
        SecondArea = 2,
        ThirdArea = 3,
        ForthArea = 4,
    }
}
