using XPlugin.Data.Json;

namespace GameClient
{
    /// <summary>
    /// 家园设计大赛排行榜的一行: the user of the rank list entry with rank and score.
    /// </summary>
    public class HomeStarUserRankData : BaseUserInfo
    {
        public int Rank;
        public int Score;

        public HomeStarUserRankData()
        {
        }

        public HomeStarUserRankData(JObject json) : base(json)
        {
            Rank = json["rank"].OptInt(0);
            Score = json["score"].OptInt(0);
        }
    }
}
