/*
 * Two small reward records. LevelRewardItem pairs an ItemData with an amount and can be built from
 * an item id, which is looked up in Client.Ins.Item. FlotageData is built from one table row and
 * holds a type, an amount, a list of reward ids parsed from a string column, and a weight for
 * random selection.
 */
using System.Collections.Generic;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class LevelRewardItem
    {
        public ItemData Data;//数据
        public int Amount;//数量
        /// <summary>
        /// Resolves the id through Client.Ins.Item before delegating, so this constructor needs the
        /// item table to be loaded already.
        /// </summary>
        public LevelRewardItem(int itemId, int amount) : this(Client.Ins.Item[itemId], amount) { }
        /// <summary>
        /// 副本奖励
        /// </summary>
        /// <param name="data">数据</param>
        /// <param name="amount">数量</param>
        public LevelRewardItem(ItemData data, int amount)
        {
            this.Data = data;
            this.Amount = amount;
        }

    }
}

namespace GameClient
{
    public class FlotageData
    {
        public int FlotageType; //对应的漂浮物ID   
        public int FlotageAmount;  //对应的数量

        public List<int> RewardsID;  //对应漂浮物ID

        public int Weight;  //出现几率
        /// <summary>
        /// Every field comes from the current row, so the reader must already be positioned on a
        /// row.
        /// </summary>
        public FlotageData(JsonLiteDB.TableReader reader)
        {
            FlotageType = reader["RewardsType"].OptInt();
            FlotageAmount = reader["Amount"].OptInt();
            // The RewardsID column holds several ids in one string, which
            // ReadDataHelper.StringToListInt turns into a list.
            RewardsID = ReadDataHelper.StringToListInt(reader["RewardsID"].OptString(), true);
            Weight = reader["Weight"].OptInt();
        }
    }
}
