/*
 * Holds one row of the Achievement table read through JsonLiteDB: its ID, its group, the goal type
 * name later used to pick a checker class, and the goal value, kept as cint.
 */
using XPlugin.Data.JsonLiteDB;
using XPlugin.Security.AntiCheatValue;

namespace GameClient
{
    public class AchievementData
    {
        public int ID;
        public int GroupID;                                                                // 成就组ID
        public string GoalType;                                                            // 完成条件目标类型
        public cint Goal;                                                                  // 完成条件目标值
        
        public AchievementData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].AsInt();
            GroupID = reader["GroupID"].AsInt();
            GoalType = reader["GoalType"].AsString();
            Goal = reader["Goal"].AsInt();
        }
    }
}
