/*
 * Builds the visible row list for three shop types from configured ShopData rows, the player's
 * owned goods in Client.Ins.Book.HadGoodsItems, and the player's level. Material rows only pass
 * through a filter. Build and special rows are fixed slots whose ItemID is rewritten to the item
 * the player should see; item IDs are formed as the type, then a 0, then the level. For the build
 * shop, the chosen box type and building types are stored on the player as MainShop_BoxID and
 * MainShop_BoxID_Items and reused when isInSix is set. Types whose landmark has three or more
 * stars are dropped from a fresh choice.
 */
using System.Collections.Generic;
using UnityEngine;
using GameClient;

namespace Game
{
    public class ShopManager : Singleton<ShopManager>
    {
        /// <summary>
        /// These level lists define the slot layouts: two human levels for the special shop, and
        /// three box levels and three building levels for the build shop. Their counts fix how many
        /// leading rows count as box or human slots.
        /// </summary>
        private List<int> humLevl = new List<int>() { 1, 2 };
        private List<int> boxLevl = new List<int>() { 1, 2, 3 };
        /// <summary>
        /// Building item types allowed in the build shop, taken from the first building row's
        /// CommodityType on each BuildShop call.
        /// </summary>
        List<int> buildId = new List<int>();
        private List<int> buildLevl = new List<int>() { 2, 3, 5 };

        /// <summary>
        /// Returns a new list, but the build and special branches overwrite ItemID on the passed-in
        /// rows themselves, so the caller's rows change. Every branch keeps a row only when the
        /// player's level is at least its UnLock.
        /// </summary>
        public List<GameClient.ShopData> CheckSpecialShop(ShopsType type, List<GameClient.ShopData> data, bool isInSix)
        {
            List<GameClient.ShopData> getshopdata = new List<ShopData>();

            switch (type)
            {
                case ShopsType.MaterialShop:

                    // Material shop: a row is shown only if the player already has an entry for
                    // that item and meets its unlock level.
                    for (int i = 0; i < data.Count; i++)
                    {
                        if (GameClient.Client.Ins.Book.HadGoodsItems.ContainsKey(data[i].ItemID) && GameClient.Client.Ins.Experience.NowLevel >= data[i].UnLock)
                        {
                            getshopdata.Add(data[i]);
                        }
                    }
                    break;
                case ShopsType.BuildShop:
                    for (int i = 0; i < data.Count; i++)
                    {
                        // Every slot starts at -1 so that slots left unfilled below can be dropped
                        // at the end.
                        data[i].ItemID = -1;
                    }
                    List<int> commondityType = new List<int>();
                    List<ShopData> boxLevelData = new List<ShopData>();
                    List<ShopData> buildLevelData = new List<ShopData>();
                    // The first three rows are box slots in level order; the rest are building
                    // slots, three per building type. boxLevelData[0] and buildLevelData[0] are
                    // read unconditionally, so data needs at least four rows.
                    for (int i = 0; i < data.Count; i++)
                    {
                        if (i < boxLevl.Count)
                        {
                            boxLevelData.Add(data[i]);
                        }
                        else
                        {
                            buildLevelData.Add(data[i]);
                        }
                    }
                    buildId = buildLevelData[0].CommodityType;

                    List<int> itemId = new List<int>();
                    List<int> boxType = boxLevelData[0].CommodityType;
                    for (int i = 0; i < boxType.Count; i++)
                    {
                        for (int j = 0; j < boxLevl.Count; j++)
                        {
                            // Box item IDs are built as type, "0", level. Example: type 12 with
                            // level 3 gives 1203.
                            int id = int.Parse(boxType[i].ToString() + "0" + boxLevl[j].ToString());
                            itemId.Add(id);
                        }
                    }

                    // Only composed IDs the player already has count. They are then reduced to
                    // distinct merge item types.
                    List<int> hadBuyBoxType = new List<int>();
                    for (int i = 0; i < itemId.Count; i++)
                    {
                        if (GameClient.Client.Ins.Book.HadGoodsItems.ContainsKey(itemId[i]))
                        {
                            hadBuyBoxType.Add(itemId[i]);
                        }
                    }

                    List<int> hadBuyBoxTypes = new List<int>();
                    for (int i = 0; i < hadBuyBoxType.Count; i++)
                    {
                        GameClient.MergeForestItemData mergeItem = GameClient.Client.Ins.MergeForest.GetItemDataForStr(hadBuyBoxType[i]);
                        if (!hadBuyBoxTypes.Contains((int)mergeItem.itemType))
                        {
                            hadBuyBoxTypes.Add((int)mergeItem.itemType);
                        }
                    }
                    // commondityType keeps the unfiltered owned box types as the fallback for when
                    // star filtering removes all of them.
                    foreach (int a in hadBuyBoxTypes)
                    {
                        commondityType.Add(a);
                    }
                    if (hadBuyBoxTypes.Count > 0)
                    {
                        int typeCount = 0;
                        // With isInSix and a stored box type, the earlier choice is kept;
                        // otherwise a new type is drawn and stored.
                        if (GameClient.Client.Ins.Player.MainShop_BoxID != 0 && isInSix)
                        {
                            typeCount = GameClient.Client.Ins.Player.MainShop_BoxID;
                        }
                        else
                        {
                            // Types whose landmark, matched on BoxID[0], has three or more stars
                            // are removed. The i-- keeps the next element from being skipped after
                            // the removal shifts the list. A type with no landmark stays in the
                            // list and only logs an error.
                            for (int i = 0; i < hadBuyBoxTypes.Count; i++)
                            {
                                int id = GetBoxIdToBuildId(hadBuyBoxTypes[i], "Box");
                                if (id > 0)
                                {
                                    if (GameClient.Client.Ins.TerrainBuilding.TerrainBuildingInfoDict[id].Star >= 3)
                                    {
                                        hadBuyBoxTypes.Remove(hadBuyBoxTypes[i]);
                                        i--;
                                    }
                                }
                                else
                                {
                                    Debug.LogError("没有对应的地标！");
                                }
                            }
                            // One type is picked at random from what is left; if nothing is left,
                            // the last owned type is used. Either way the result is saved as
                            // MainShop_BoxID.
                            int random = hadBuyBoxTypes.Count > 0 ? Utility.GetRandomElementFromArray<int>(hadBuyBoxTypes) : commondityType[commondityType.Count - 1];
                            GameClient.Client.Ins.Player.MainShop_BoxID = random;
                            typeCount = random;
                        }

                        // Box slot i gets level boxLevl[i] of the chosen type.
                        for (int i = 0; i < boxLevl.Count; i++)
                        {
                            string typesId = typeCount.ToString() + "0" + boxLevl[i].ToString();
                            // Only levels the player already had are filled, as for the buildings
                            // below (ShopItems reads each listed goods' purchase counts from its
                            // Book entry). The slot still needs the level unlock.
                            if (hadBuyBoxType.Contains(int.Parse(typesId)))
                            {
                                boxLevelData[i].ItemID = int.Parse(typesId);

                                if (GameClient.Client.Ins.Experience.NowLevel >= boxLevelData[i].UnLock)
                                {
                                    getshopdata.Add(boxLevelData[i]);
                                }
                            }
                        }
                    }

                    //建造id
                    List<int> hadBuildNo = new List<int>();

                    ObservableDictionary<int, HadGoodsData> hadShopItems = GameClient.Client.Ins.Book.HadGoodsItems;

                    List<int> haveBuildTypes = new List<int>();

                    // Every owned item is mapped to its merge item type, and each type listed in
                    // buildId is collected once.
                    foreach (int key in hadShopItems.Keys)
                    {
                        MergeForestItemData mergeItem = GameClient.Client.Ins.MergeForest.GetItemDataForStr(key);

                        if (mergeItem != null)
                        {
                            if (buildId.Contains((int)mergeItem.itemType) && !haveBuildTypes.Contains((int)mergeItem.itemType))
                            {
                                haveBuildTypes.Add((int)mergeItem.itemType);
                            }
                        }
                    }

                    haveBuildTypes = Utility.SortArrInt(haveBuildTypes);
                    // hadBuildNo keeps the sorted owned types for the fallback below.
                    foreach (int a in haveBuildTypes)
                    {
                        hadBuildNo.Add(a);
                    }

                    if (haveBuildTypes.Count > 0)
                    {
                        // With isInSix and a non-empty saved list, the saved building types are
                        // reused with duplicates dropped and no star filtering.
                        if (GameClient.Client.Ins.Player.MainShop_BoxID_Items != null && GameClient.Client.Ins.Player.MainShop_BoxID_Items.Count > 0 && isInSix)
                        {
                            haveBuildTypes.Clear();
                            foreach (var str in GameClient.Client.Ins.Player.MainShop_BoxID_Items)
                            {
                                if (!haveBuildTypes.Contains(str))
                                {
                                    haveBuildTypes.Add(str);
                                }
                            }
                        }
                        else
                        {
                            // Otherwise only types whose landmark, matched on BoxID[1], is below
                            // three stars are kept, at most three of them. When the saved list
                            // exists, it is replaced with them.
                            haveBuildTypes = GetHadBuildType(haveBuildTypes);
                            if (haveBuildTypes.Count > 3)
                            {
                                haveBuildTypes = Utility.GetAppointedLengthArrayFromArray<int>(haveBuildTypes, 3);
                            }
                            if (haveBuildTypes.Count > 0)
                            {
                                if (GameClient.Client.Ins.Player.MainShop_BoxID_Items != null)
                                {
                                    GameClient.Client.Ins.Player.MainShop_BoxID_Items.Clear();
                                    foreach (var str in haveBuildTypes)
                                    {
                                        GameClient.Client.Ins.Player.MainShop_BoxID_Items.Add(str);
                                    }
                                }
                            }
                            else
                            {

                                // If every type was filtered out, the last entry of hadBuildNo
                                // becomes the only type, and the saved list is reset to hold just
                                // that type.
                                List<int> datas = new List<int>();
                                datas.Add(hadBuildNo[hadBuildNo.Count - 1]);
                                haveBuildTypes.Clear();
                                GameClient.Client.Ins.Player.MainShop_BoxID_Items.Clear();
                                foreach (var str in datas)
                                {
                                    if (!haveBuildTypes.Contains(str))
                                    {
                                        haveBuildTypes.Add(str);
                                    }
                                    if (!GameClient.Client.Ins.Player.MainShop_BoxID_Items.Contains(str))
                                    {
                                        GameClient.Client.Ins.Player.MainShop_BoxID_Items.Add(str);
                                    }
                                }
                            }
                        }
                    }

                    // The building slot index is the type position times the levels per type, plus
                    // the level position. Example: the second type (i = 1) at level 5 (j = 2)
                    // fills slot 1 * 3 + 2 = 5. A slot is filled only when the composed ID is
                    // owned, and its ItemID comes from the item data named after the type's enum
                    // name and the level.
                    for (int i = 0; i < haveBuildTypes.Count; i++)
                    {
                        for (int j = 0; j < buildLevl.Count; j++)
                        {
                            int id = int.Parse(haveBuildTypes[i].ToString() + "0" + buildLevl[j].ToString());
                            if (hadShopItems.ContainsKey(id))
                            {
                                string str = ((MergeForestItemType)haveBuildTypes[i]).ToString() + "_" + buildLevl[j].ToString();

                                MergeForestItemData mergeiteam;
                                GameClient.Client.Ins.MergeForest.ItemDatas.TryGetValue(str, out mergeiteam);
                                buildLevelData[i * buildLevl.Count + j].ItemID = mergeiteam.id;
                            }
                        }
                    }

                    // Slots still at -1 are dropped, and the rest must pass the unlock level
                    // check.
                    List<GameClient.ShopData> getdatas = new List<ShopData>();
                    for (int i = 0; i < buildLevelData.Count; i++)
                    {
                        if (buildLevelData[i].ItemID != -1)
                        {
                            getdatas.Add(buildLevelData[i]);
                        }
                    }
                    for (int i = 0; i < getdatas.Count; i++)
                    {
                        if (GameClient.Client.Ins.Experience.NowLevel >= getdatas[i].UnLock)
                        {
                            getshopdata.Add(getdatas[i]);
                        }
                    }

                    break;
                case ShopsType.SpecialShop:
                    List<GameClient.ShopData> humanData = new List<GameClient.ShopData>();
                    List<GameClient.ShopData> zero = new List<GameClient.ShopData>();

                    // The first two rows are human slots, one per entry in humLevl; the remaining
                    // rows are ordinary and are filtered as in the material shop.
                    for (int i = 0; i < data.Count; i++)
                    {
                        if (i < humLevl.Count)
                        {
                            humanData.Add(data[i]);
                        }
                        else
                        {
                            zero.Add(data[i]);
                        }
                    }
                    int[] humanOwned = GameClient.Client.Ins.MergeForest.HumanOwned;
                    // The next human is the first index in HumanOwned that holds 0; that index's
                    // token gives the item type for both human slots.
                    int checkIndex = GetNextPeoIndex(humanOwned);

                    // When every human is owned, no human slot is shown and an error is logged;
                    // the remaining rows are still processed.
                    if (checkIndex >= 0)
                    {
                        GameClient.TokenHumanData token = GameClient.Client.Ins.MergeForest.TokenHumanDatas[checkIndex];

                        for (int i = 0; i < humLevl.Count; i++)
                        {
                            string str = ((MergeForestItemType)token.tokenID).ToString() + "_" + humLevl[i].ToString();

                            MergeForestItemData mergeItem;
                            GameClient.Client.Ins.MergeForest.ItemDatas.TryGetValue(str, out mergeItem);
                            // If no item data matches the type_level name, the slot keeps whatever
                            // ItemID the row already had.
                            if (mergeItem != null)
                            {
                                humanData[i].ItemID = mergeItem.id;
                            }
                        }

                        for (int i = 0; i < humanData.Count; i++)
                        {
                            if (GameClient.Client.Ins.Book.HadGoodsItems.ContainsKey(humanData[i].ItemID) && GameClient.Client.Ins.Experience.NowLevel >= humanData[i].UnLock)
                            {
                                getshopdata.Add(humanData[i]);
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("人物已全部解锁！");
                    }

                    for (int i = 0; i < zero.Count; i++)
                    {
                        if (GameClient.Client.Ins.Book.HadGoodsItems.ContainsKey(zero[i].ItemID) && GameClient.Client.Ins.Experience.NowLevel >= zero[i].UnLock)
                        {
                            getshopdata.Add(zero[i]);
                        }
                    }

                    break;
            }
            return getshopdata;
        }

        /// <summary>
        /// Returns the first index whose value is 0, or -1 when there is none; an empty array gives
        /// -1.
        /// </summary>
        private int GetNextPeoIndex(int[] unLockPeo)
        {
            for (int i = 0; i < unLockPeo.Length; i++)
            {
                if (unLockPeo[i] == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first building key whose BoxID entry matches the item type, checking index 0
        /// for "Box" and index 1 for "Box_Builds". Any other mode string, or no match, returns -1,
        /// and callers treat only keys above 0 as found.
        /// </summary>
        private int GetBoxIdToBuildId(int itemType, string type)
        {
            if (type == "Box")
            {
                foreach (int k in GameClient.Client.Ins.TerrainBuilding.TerrainBuildingDatas.Keys)
                {
                    GameClient.TerrainBuildingData building;
                    GameClient.Client.Ins.TerrainBuilding.TerrainBuildingDatas.TryGetValue(k, out building);

                    if (building.BoxID[0] == itemType)
                    {
                        return k;
                    }
                }
            }
            else if (type == "Box_Builds")
            {
                foreach (int k in GameClient.Client.Ins.TerrainBuilding.TerrainBuildingDatas.Keys)
                {
                    GameClient.TerrainBuildingData building;
                    GameClient.Client.Ins.TerrainBuilding.TerrainBuildingDatas.TryGetValue(k, out building);

                    if (building.BoxID[1] == itemType)
                    {
                        return k;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Keeps, in input order, the building types whose landmark has fewer than three stars.
        /// Types without a landmark are logged and dropped.
        /// </summary>
        private List<int> GetHadBuildType(List<int> hadBuildType)
        {
            //先获取当前可购买的地标
            List<int> getDatas = new List<int>();
            for (int i = 0; i < hadBuildType.Count; i++)
            {
                int exist = GetBoxIdToBuildId(hadBuildType[i], "Box_Builds");
                if (exist > 0)
                {
                    if (GameClient.Client.Ins.TerrainBuilding.TerrainBuildingInfoDict[exist].Star < 3)
                    {
                        getDatas.Add(hadBuildType[i]);
                    }
                }
                else
                {
                    Debug.LogError("没有对应的地标！");
                }
            }
            return getDatas;
        }
    }
}
