/*
 * Declares the item and task kind enums that sweet item and task tables parse into.
 */
namespace GameClient
{
    public enum ESweetItemType
    {
        None,
        Mat,
        Tool,
        Check,
        Sweet,
        Fail,
    }

    public enum ESweetTaskType
    {
        Login,
        Topup,
        Merge,
        Physical,
        GameTime,
    }
}
