using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    /// <summary>
    /// 宝箱奖励配置. One row of a box's reward: opening box BoxID gives NumMin..NumMax rewards drawn
    /// from reward library RewardID; TitleID/TitlePicID name and picture the row in the preview.
    /// </summary>
    public class BoxData
    {
        public int ID;
        public int BoxID;
        public int RewardID;
        public int NumMin;
        public int NumMax;
        public int TitleID;
        public int TitlePicID;

        public BoxData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].OptInt();
            BoxID = reader["BoxID"].AsInt();
            RewardID = reader["RewardID"].AsInt();
            NumMin = reader["NumMin"].OptInt();
            NumMax = reader["NumMax"].OptInt();
            TitleID = reader["TitleID"].OptInt();
            TitlePicID = reader["TitlePicID"].OptInt();
        }
    }
}
