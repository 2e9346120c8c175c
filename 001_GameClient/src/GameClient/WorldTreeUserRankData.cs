/*
 * Extends the base user info with a world-tree score, a rank and a reward-received flag, which
 * SetRank sets together.
 */
using XPlugin.Data.Json;
namespace GameClient {
    public class WorldTreeUserRankData : BaseUserInfo {
        /// <summary>
        /// 积分
        /// </summary>
        public int Score;

        /// <summary>
        /// 排名
        /// </summary>
        public int Rank;

        /// <summary>
        /// 是否已领取奖励
        /// </summary>
        public bool isReceived;

        public WorldTreeUserRankData() { }

        /// <summary>
        /// Only the base fields come from the JSON; score, rank and the flag keep their defaults
        /// until SetRank is called.
        /// </summary>
        public WorldTreeUserRankData(JObject json) : base(json) {

        }

        /// <summary>
        /// 设置排名数据
        /// </summary>
        public void SetRank(int rank, int score, int vipLevel, bool received = false) {
            Score = score;
            Rank = rank;
            isReceived = received;
            VIPLevel = vipLevel;
        }
    }
}
