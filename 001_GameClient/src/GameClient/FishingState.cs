namespace GameClient
{
    /// <summary>
    /// Steps of fishing on the side island.
    /// </summary>
    public enum FishingState
    {
        None = 0,
        normal,
        fishIdle,
        fishCast,
        fishLift,
        fishHarvest,
    }
}
