/*
 * Item definition row for the sub-island, plus accessors that reach the player's bag entry for the
 * same id. The constructor reads required and optional columns. NowAmount, ChangeAmount and Sync
 * go through Client.Ins.SubBag and create a bag entry when one is missing, and the virtual OnUIGet
 * and OnUse hooks let subclasses add behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameClient
{
    using XPlugin.Data.JsonLiteDB;

    public class SubItemData
    {
        #region 数据
        /// <summary>
        /// 道具Id
        /// </summary>
        public int Id;
        /// <summary>
        /// 道具名字
        /// </summary>
        public string Name;
        /// <summary>
        /// 道具类型
        /// </summary>
        public SubItemType SubItemType;
        /// <summary>
        /// 子岛货币
        /// </summary>
        public SubCurrency Currency;
        /// <summary>
        /// 道具描述
        /// </summary>
        public string Desc;
        /// <summary>
        /// 图标Id
        /// </summary>
        public int Img;
        /// <summary>
        /// 制作时间
        /// </summary>
        public int ProduceTime;

        /// <summary>
        /// 合成所需材料 ===itemID itemAmout
        /// </summary>
        public Dictionary<int, int> ProduceNeedItem = new Dictionary<int, int>();

        /// <summary>
        /// 来自地图 可以是ID也可以是All
        /// </summary>
        public List<int> FromMap = new List<int>();

        /// <summary>
        /// 来自建筑 =====index、内容
        /// </summary>
        public List<int> FromBuild = new List<int>();

        /// <summary>
        /// 可以得到注资的地方
        /// </summary>
        public int ZiplinePoint;
        /// <summary>
        /// 来自坐标 只有一个坐标
        /// </summary>
        public string FromPos;
        /// <summary>
        /// 拾取方式
        /// </summary>
        public int RemoveType;

        /// <summary>
        /// 使用时可以增加的角色满意度的数值
        /// </summary>
        public int SatisfactionPoint;

        /// <summary>
        /// 假图标Id
        /// </summary>
        public int FakeIconId;

        /// <summary>
        /// 解锁任务Id，默认0（表示无任务要求，直接解锁）
        /// </summary>
        public int UnlockTaskIdForExShop;
        public SubItemData(JsonLiteDB.TableReader reader)
        {
            Id = reader["ID"].AsInt();
            Name = reader["Name"].AsString();

            SubItemType = (SubItemType)reader["Item_type"].AsInt();
            Currency = (SubCurrency)reader["ID"].AsInt();

            // Type_par holds one "itemId,amount" pair: "205,3" gives {205: 3}. Only the first two
            // values are used, and an empty or missing value leaves the dictionary empty.
            var produceNeedItem = reader["Type_par"].OptString(null);
            if (!string.IsNullOrEmpty(produceNeedItem))
            {
                var itemIdAndAmout = produceNeedItem.Split(",");
                ProduceNeedItem.Add(int.Parse(itemIdAndAmout[0]), int.Parse(itemIdAndAmout[1]));
            }

            ProduceTime = reader["Time"].OptInt(0);

            Desc = reader["Desc"].AsString();

            Img = reader["Img"].AsInt();

            FromMap = ReadDataHelper.StringToListInt(reader["From_map"].OptString());

            ZiplinePoint = reader["ZipLinePoint"].OptInt();
            FromBuild = ReadDataHelper.StringToListInt(reader["From_build"].OptString());
            // Defaults to an empty string; GetOutPos parses this value into a cell.
            FromPos = reader["From_pos"].OptString("");

            RemoveType = reader["Remove_type"].OptInt();

            SatisfactionPoint = reader["Satisfaction"].OptInt();

            FakeIconId = reader["FakeIconForMerchantItem"].OptInt();

            UnlockTaskIdForExShop = reader["TaskUnlock"].OptInt();
        }
        #endregion

        /// <summary>
        /// Looked up on each access, so it reflects the current bag contents.
        /// </summary>
        public SubBagInfo MyInfo => Client.Ins.SubBag[Id];

        public int NowAmount
        {
            get
            {
                var info = MyInfo;
                // An item with no bag entry counts as 0.
                return info == null ? 0 : info.Amount;
            }
        }

        public bool ChangeAmount(int delta)
        {
            // Creates the bag entry on the first change, then returns the entry's own success
            // result.
            var info = MyInfo ?? Client.Ins.SubBag.AcquireItemInfo(Id);
            return info.ChangeAmount(delta);
        }

        /// <summary>
        /// Adds amount as a delta to the bag entry. A missing entry is created only for a positive
        /// amount, so Sync(0) or Sync(-2) on an absent item changes nothing.
        /// </summary>
        public virtual void Sync(int amount)
        {
            var info = MyInfo;
            if (info == null)
            {
                if (amount <= 0) return;
                info = Client.Ins.SubBag.AcquireItemInfo(Id);
            }
            info.ChangeAmount(amount);
        }

        public virtual void OnUIGet(RewardItemInfo info) { }
        /// <summary>
        /// The default use does nothing and reports failure through onDone(false); subclasses
        /// override it to act.
        /// </summary>
        public virtual void OnUse(int amount, object[] args = null, System.Action<bool> onDone = null)
        {
            onDone?.Invoke(false);
        }

        public Vector3Int GetOutPos()
        {
            return Util.GALTAVIOUtil.ParsePosInt(FromPos);
        }
    }
}
