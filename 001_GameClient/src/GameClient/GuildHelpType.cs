namespace GameClient
{
    /// <summary>
    /// Kind of a guild help request (the server's "type").
    /// </summary>
    public enum GuildHelpType
    {
        Crop = 0,
        OrderSpeed = 1,
        BuildSpeed = 2,
        GrowSpeed = 3,
    }
}
