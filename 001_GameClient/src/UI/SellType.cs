namespace UI
{
    /// <summary>
    /// Numbers differ from DecorateFirstTabType (Wall is 2 here, 1 there), so map by name.
    /// </summary>
    public enum SellType
    {
        All = 0,       //全部
        Decorate = 1,  //装饰
        Wall = 2,      //墙纸
        Table = 3,     //桌子
        Floor = 4,     //地板
    }
}
