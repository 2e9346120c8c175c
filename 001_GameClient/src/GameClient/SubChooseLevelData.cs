/*
 * Row of the sub-island level-select table, read field by field from a table reader; only the
 * unlock level is optional, and it defaults to 0 when absent.
 */
using UnityEngine;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class SubChooseLevelData
    {
        public int ID;
        public int LevelName; //卡关名字bundle中的ID

        public int HeadImg; //头像图片、卡关那个框框装饰

        public int UnlockLevel; //解锁主岛等级

        public SubChooseLevelData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].AsInt();
            LevelName = reader["Name"].AsInt();
            HeadImg = reader["HeadImg"].AsInt();
            UnlockLevel = reader["LevelUnlock"].OptInt(0);
        }
    }
}
