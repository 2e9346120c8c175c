namespace Game
{
    /// <summary>
    /// Guide indexes of GuideModule (GuideN is N - 1) that the board code checks.
    /// </summary>
    public enum GuideBigStep
    {
        _2MakeMoney = 2, //Guide3 获得免费格子
    }
}
