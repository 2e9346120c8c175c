namespace GameClient
{
    /// <summary>
    /// Mail state as the server sends it ("state").
    /// </summary>
    public enum EMailState
    {
        Unread = 0,
        Readed = 1,
    }
}
