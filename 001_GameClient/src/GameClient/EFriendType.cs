namespace GameClient
{
    /// <summary>
    /// Friend lists. Friend, Apply and Visitor are the friend dialog's tabs (FriendDialog.Show and the
    /// tab toggles give 1, 2 and 3); SearchFriend/RecommondFriend are the manager dialog's names for Search
    /// and Recommend.
    /// </summary>
    public enum EFriendType
    {
        Friend = 1,
        Apply = 2,
        Visitor = 3,
        Recommend = 4,
        Search = 5,
        RecommondFriend = Recommend,
        SearchFriend = Search,
    }
}
