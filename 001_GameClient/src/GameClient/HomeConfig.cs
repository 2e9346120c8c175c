/*
 * Loads the home feature's static tables from a JsonLiteDB into dictionaries and lists, then
 * answers two queries against the player's live home state. InitConfig reads Room, DecoratePos,
 * DecorateItem, TrimItem and HomeLevel in that order. While reading, it builds reverse maps from
 * position and wall IDs to room IDs and mirrors every item and trim into a shared box list. Once
 * HomeLevel is loaded, it counts how many items and trims unlock at each level. Both query methods
 * read Client.Ins.Home.Vo, so that state must exist when they are called.
 */
using System.Collections.Generic;
using UnityEngine;
using XPlugin.Data.JsonLiteDB;
using Util;

namespace GameClient
{
    public class HomeConfig : BaseConfig
    {
        // 无效DecorateID
        private const int Skip = 999;
        
        public Dictionary<int, RoomData> RoomDataDict = new Dictionary<int, RoomData>();
        public Dictionary<int, DecoratePosData> DecoratePosDataDict = new Dictionary<int, DecoratePosData>();
        public Dictionary<int, DecorateItemData> DecorateItemDataDict = new Dictionary<int, DecorateItemData>();
        public Dictionary<int, TrimData> TrimDataDict = new Dictionary<int, TrimData>();
        public List<HomeLevelData> HomeLevelList = new List<HomeLevelData>();
        /// <summary>
        /// Filled from each room's DecoratePosID list, and WallID2RoomID from its WallIDList, so an
        /// ID finds its room without scanning RoomDataDict; an ID listed under two rooms makes Add
        /// throw during loading.
        /// </summary>
        public Dictionary<int, int> DecoratePosID2RoomID = new Dictionary<int, int>();
        public Dictionary<int, int> WallID2RoomID = new Dictionary<int, int>();

        /// <summary>
        /// Gets one entry per DecorateItem row and one per TrimItem row, whatever BelongsBox holds;
        /// IsTrim tells which table the ID and Exp came from.
        /// </summary>
        public List<BoxDecorateItemData> BoxDecorateItemDatas = new List<BoxDecorateItemData>();
        /// <summary>
        /// Only rows with BelongsBox of zero or more land here, DecorateItem rows before TrimItem
        /// rows, which is the order GetBoxDecorateRewardDataByID scans.
        /// </summary>
        public List<BoxDecorateReward> BoxDecorateRewards = new List<BoxDecorateReward>();

        /// <summary>
        /// Must run once on empty collections: every dictionary is filled with Add, so a repeated
        /// ID in a table, or a second call, throws.
        /// </summary>
        public override void InitConfig(JsonLiteDB db)
        {
            var roomReader = db["Room"].GetReader();
            while (roomReader.Read())
            {
                var roomData = new RoomData(roomReader);
                RoomDataDict.Add(roomData.ID, roomData);
                foreach (var id in roomData.DecoratePosID)
                {
                    DecoratePosID2RoomID.Add(id, roomData.ID);
                }
                foreach (var wallId in roomData.WallIDList)
                {
                    WallID2RoomID.Add(wallId, roomData.ID);
                }
            }
            var decoratePosReader = db["DecoratePos"].GetReader();
            while (decoratePosReader.Read())
            {
                var decoratePosData = new DecoratePosData(decoratePosReader);
                DecoratePosDataDict.Add(decoratePosData.ID, decoratePosData);
            }
            var decorateItemReader = db["DecorateItem"].GetReader();
            while (decorateItemReader.Read())
            {
                var decorateItemData = new DecorateItemData(decorateItemReader);
                DecorateItemDataDict.Add(decorateItemData.ID, decorateItemData);
                var boxDecorateItemData = new BoxDecorateItemData();
                boxDecorateItemData.ID = decorateItemData.ID;
                boxDecorateItemData.Exp = decorateItemData.Exp;
                boxDecorateItemData.IsTrim = false;
                BoxDecorateItemDatas.Add(boxDecorateItemData);
                
                if (decorateItemData.BelongsBox >= 0)
                {
                    // Built from the same reader while it still sits on this row, so the reward
                    // reads its columns from the item just parsed.
                    var boxDecorateRewardData = new BoxDecorateReward(decorateItemReader);
                    BoxDecorateRewards.Add(boxDecorateRewardData);
                }
            }

            var trimItemReader = db["TrimItem"].GetReader();
            while (trimItemReader.Read())
            {
                var decorateItemData = new TrimData(trimItemReader);
                TrimDataDict.Add(decorateItemData.ID, decorateItemData);
                var boxDecorateItemData = new BoxDecorateItemData();
                boxDecorateItemData.ID = decorateItemData.ID;
                boxDecorateItemData.Exp = decorateItemData.Exp;
                boxDecorateItemData.IsTrim = true;
                BoxDecorateItemDatas.Add(boxDecorateItemData);
                                
                if (decorateItemData.BelongsBox >= 0)
                {
                    var boxDecorateRewardData = new BoxDecorateReward(trimItemReader);
                    BoxDecorateRewards.Add(boxDecorateRewardData);
                }
            }

            // Rows are appended in table order and later indexed by level minus one, so the table
            // must list level 1 first with no gaps.
            var homeLevelReader = db["HomeLevel"].GetReader();
            while (homeLevelReader.Read())
            {
                var homeLevelData = new HomeLevelData(homeLevelReader);
                HomeLevelList.Add(homeLevelData);
            }

            // 预解析UnlockDecorateNum
            foreach (var item in DecorateItemDataDict)
            {
                // An UnlockLevel equal to Skip (999) keeps the row out of the count; any other
                // value must lie between 1 and HomeLevelList.Count or the indexer throws. Example:
                // UnlockLevel 3 adds one to HomeLevelList[2].
                if (item.Value.UnlockLevel != Skip)
                {
                    HomeLevelList[item.Value.UnlockLevel - 1].UnlockDecorateNum += 1;
                }
            }
            foreach (var item in TrimDataDict)
            {
                if (item.Value.UnlockLevel != Skip)
                {
                    HomeLevelList[item.Value.UnlockLevel - 1].UnlockDecorateNum += 1;
                }
            }
        }
        
        /// <summary>
        /// Returns false as soon as either bag holds the id with TotalNum above zero, checking the
        /// trim bag first; returns true when the id is absent from both or has only zero totals.
        /// </summary>
        public bool CurrentDecorateIsHave(int id)
        {
            if (Client.Ins.Home.Vo.TrimBagInfoDict.ContainsKey(id) && Client.Ins.Home.Vo.TrimBagInfoDict[id].TotalNum > 0)
                return false;
            if (Client.Ins.Home.Vo.DecorateItemBagInfoDict.ContainsKey(id) && Client.Ins.Home.Vo.DecorateItemBagInfoDict[id].TotalNum > 0)
                return false;
            return true;
        }

        /// <summary>
        /// Linear scan returning the first reward whose ID matches and whose UnlockLevel is at or
        /// below the player's home level, or null when none qualifies. Example: at level 4, a match
        /// needing level 5 is skipped.
        /// </summary>
        public BoxDecorateReward GetBoxDecorateRewardDataByID(int id)
        {
            for(int i = 0; i < BoxDecorateRewards.Count; i++)
            {
                if (BoxDecorateRewards[i].ID == id && Client.Ins.Home.Vo.Level >= BoxDecorateRewards[i].UnlockLevel )
                    return BoxDecorateRewards[i];
            }
            return null;
        }
    }
}
