namespace Game
{
    /// <summary>
    /// How CommonCountDownBanner writes the time left.
    /// </summary>
    public enum CountDownTextFormat
    {
        Two_Param = 0,
        Three_Param,
        All,
        OnlyDay,
        OnlyHours,
        OnlyMinutes,
        OnlySeconds,
        Total_Hour_Minute_Second,
        Total_Minute_Second,
        Total_Second,
    }
}
