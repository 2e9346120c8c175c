namespace GameClient
{
    public enum ESweetItemType
    {
        None,
        Mat,
        Tool,
        Check,
    }

    public enum ESweetTaskType
    {
        Login,
        Topup,
        Merge,
    }
}
