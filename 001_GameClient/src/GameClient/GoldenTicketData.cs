/*
 * Holds one row of the GoldenTicket table, read column by column from a JsonLiteDB reader.
 * PassCardModule loads every row and keeps those whose TicketType matches the open pass. It then
 * compares the player's score with TicketScore and the cumulative total, and uses LevelRewards for
 * the level-up dialog.
 */
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    /// <summary>
    /// Score配置表
    /// </summary>
    public class GoldenTicketData
    {
        public int ID;
        public GoldenTicketType TicketType;
        public int TicketLevel;
        /// <summary>
        /// 仅个人等级需要达到该经验
        /// </summary>
        public int TicketScore;
        /// <summary>
        /// PassCardModule compares the player's total score against this value as a running total,
        /// so each row's value must not be below the previous row's.
        /// </summary>
        public int CurLvAllScore;
        /// <summary>
        /// 普通等级奖励模块
        /// </summary>
        public int NormalReward;
        public int RewardAmount;
        /// <summary>
        /// 黄金等级奖励模块
        /// </summary>
        public int SuperReward;
        public int GoldenAmount;
        /// <summary>
        /// 黄金等级单价
        /// </summary>
        public int TicketPrice;
        /// <summary>
        /// 月卡等级奖励
        /// </summary>
        public int MonthlyReward;
        public int MonthlyAmount;
        /// <summary>
        /// 月卡持续天数
        /// </summary>
        public int Days;
        /// <summary>
        /// 月卡价格
        /// </summary>
        public int ExtraPrice;
        /// <summary>
        /// Passed to PassCurrentLevelCompleteDialog when the player finishes this row's level.
        /// </summary>
        public int LevelRewards;
        
        public GoldenTicketData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].OptInt();
            // The type is cast straight from the integer column; InitialCurrentGoldenTicketData
            // keeps only rows whose type equals the module's GoldenTicketType.
            TicketType = (GoldenTicketType)reader["TicketType"].OptInt();
            TicketLevel = reader["TicketLevel"].OptInt();
            TicketScore = reader["TicketScore"].OptInt();
            // This is the one field whose column name differs: CurLvAllScore is read from
            // AllScore.
            CurLvAllScore = reader["AllScore"].OptInt();
            NormalReward = reader["NormalReward"].OptInt();
            RewardAmount = reader["RewardAmount"].OptInt();
            SuperReward = reader["SuperReward"].OptInt();
            GoldenAmount = reader["GoldenAmount"].OptInt();
            TicketPrice = reader["TicketPrice"].OptInt();
            MonthlyReward = reader["MonthlyReward"].OptInt();
            MonthlyAmount = reader["MonthlyAmount"].OptInt();
            Days = reader["Days"].OptInt();
            ExtraPrice = reader["ExtraPrice"].OptInt();
            LevelRewards = reader["LevelRewards"].OptInt();
        }
    }    
}
