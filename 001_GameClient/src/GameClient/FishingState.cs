namespace GameClient
{
    /// <summary>
    /// Steps of fishing on the side island.
    /// </summary>
    public enum FishingState
    {
        None = 0,
        // The rest state: the state machine sets it as None, SubFishingDialog's cast reads it as normal.
        normal = None,
        fishIdle,
        fishCast,
        fishLift,
        fishHarvest,
    }
}
