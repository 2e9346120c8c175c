/*
 * Holds one row of a process table, read by column name from a JsonLiteDB table reader: the
 * process ID, its time cost and its reward material count.
 */
using XPlugin.Data.JsonLiteDB;

namespace GameClient {
    /// <summary>
    /// 9150
    /// </summary>
    public class TerrainBuildingProcessData {
        public int ID;    //流程ID

        public int Time;    //消耗时长
        public int RewardNum;    //奖励材料数量

        public TerrainBuildingProcessData(JsonLiteDB.TableReader reader) {
            ID = reader["ID"].AsInt();
            Time = reader["Time"].AsInt();
            RewardNum = reader["RewardNum"].AsInt();
        }
    }
}
