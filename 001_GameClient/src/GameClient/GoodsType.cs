namespace GameClient
{
    /// <summary>
    /// Kind of goods shown by the shop description dialog (column "CaptionType" of Shop), and
    /// the catch-stars task parameter.
    /// </summary>
    public enum GoodsType
    {
        Null = 0,
        ComGoods = 1,
        Box = 2,
        Floater = 3,
    }

    /// <summary>
    /// Which table a home shop good comes from: Free is the trim table, Fixed the decoration table.
    /// </summary>
    public enum CaptionType
    {
        Free = 0,
        Fixed = 1,
    }
}
