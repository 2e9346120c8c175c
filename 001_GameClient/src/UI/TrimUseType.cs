namespace cfg
{
    /// <summary>
    /// Values of the trim table's WallType column: where a trim may be put (0 floor, 1 left/front
    /// wall, 2 right wall, 3 table top, shown on the decorate board's last trim tab).
    /// </summary>
    public enum TrimUseType
    {
        Ground = 0,
        WallLeft = 1,
        WallRight = 2,
        Ceiling = 3,
    }
}
