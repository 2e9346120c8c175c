using GameClient;

namespace UI
{
    /// <summary>
    /// Pages of the friend manager dialog (its tabs give the number as text).
    /// </summary>
    public enum EFriendSearchType
    {
        Add = 0,
        Manager = 1,
    }

    /// <summary>
    /// Opening tab of FriendDialog.Show: 1 friends, 2 requests, 3 visitors.
    /// </summary>
    public static class FriendDialogType
    {
        public const int FriendList = (int)EFriendType.Friend;
    }

    /// <summary>
    /// Tabs of the announcement dialog: 0 announcements, 1 previews.
    /// </summary>
    public enum AnnounceTagType
    {
        Announce = 0,
        Preview = 1,
    }

    /// <summary>
    /// Asset bundle index of the hot-fix menu dialogs.
    /// </summary>
    public enum eLayer
    {
        Menu = 3,
    }

    /// <summary>
    /// Reward ids with their own effect: the Item table ids of gold and diamonds.
    /// </summary>
    public enum RewardID
    {
        Coin = (int)ItemType.Gold,
        Diamond = (int)ItemType.Diamond,
    }

    /// <summary>
    /// Items of the diamond shop packs that are treated apart: LoveCoin is the card-draw ticket
    /// (locked while the draw activity is closed), QingXiang the item shown with a bubble.
    /// </summary>
    public enum DiamondShopType
    {
        LoveCoin = (int)ItemType.DrawTicket,
        QingXiang = 160201,
    }

    /// <summary>
    /// Trim cells of the design-contest board: those from the bag and those only shown.
    /// </summary>
    public static class TrimType
    {
        public const TrimCellType TRIMBAG = TrimCellType.HaveGet;
    }
}
