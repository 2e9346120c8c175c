/*
 * Rank reward kinds and loadable scenes; LoadingScene starts at 1, so its default 0 names no
 * scene.
 */
namespace UI
{
    public enum RewardType
    {
        TodayRankReard = 0,
        SeasonRankReward = 1
    }

    public enum LoadingScene
    {
        TileScene = 1,
        HomeScene = 2,
        SubislandScene = 3,
        HomeStarDesignScene = 4,
        HomeCallForIdeasScene=5,

    }
}
