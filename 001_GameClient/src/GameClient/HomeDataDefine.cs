/*
 * Defines the home feature's data shapes in three groups. The first is read-only config rows built
 * from JsonLiteDB table readers: DecorateItemData, DecoratePosData, HomeLevelData, RoomData and
 * TrimData. The second is the player's saved state: bag counters for decorate items and trims,
 * placed items, and a room tree in which RoomInfo holds DecoratePosInfo entries, which hold
 * TrimInfo entries, alongside WallInfo. The third is EatCakeInfo, read from JSON. The bag,
 * position and room types read and write both JSON and protobuf and also accept an older JSON
 * layout with longer key names. Config rows keep parallel lists that share one index, found by
 * GetSupplyPosIndex or GetWallTypeIndex and passed to the sprite and offset lookups.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Security;
using Util;
using cint = XPlugin.Security.AntiCheatValue.cint;

namespace GameClient
{
    #region 背包数据
        
    /// <summary>
    /// Counts held for one decorate item ID: AddNum moves LeftNum and TotalNum together, while
    /// ChangeLeftNum moves LeftNum alone, so the two can drift apart.
    /// </summary>
    public class DecorateItemBagInfo
    {
        public int DecorateItemID;
        public int LeftNum;
        public int TotalNum;
        /// <summary>
        /// NewTag is not copied by the copy constructor and is left out of every serializer below,
        /// so it lives only in memory.
        /// </summary>
        public bool NewTag;

        public DecorateItemBagInfo()
        { }

        /// <summary>
        /// Starts both counts at zero, so the first AddNum on this object triggers the exp grant.
        /// </summary>
        public DecorateItemBagInfo(int ID)
        {
            DecorateItemID = ID;
            LeftNum = 0;
            TotalNum = 0;
        }

        public DecorateItemBagInfo(DecorateItemBagInfo other)
        {
            DecorateItemID = other.DecorateItemID;
            LeftNum = other.LeftNum;
            TotalNum = other.TotalNum;
        }

        /// <summary>
        /// The exp check looks at TotalNum before the change and ignores deltaNum. Example: with
        /// Total 0, AddNum(2) grants the item's Exp once and leaves Left 2, Total 2; a later
        /// AddNum(1) grants nothing. If a negative delta brings TotalNum back to 0, the next call
        /// grants Exp again.
        /// </summary>
        public void AddNum(int deltaNum)
        {
            if (TotalNum == 0)
            {
                // Needs a config row for DecorateItemID, since its Exp is read directly from the
                // returned object.
                var decorateItemData = Client.Ins.Home.GetDecorateItemData(DecorateItemID);
                Client.Ins.Home.AddExp(decorateItemData.Exp);
            }
            LeftNum += deltaNum;
            TotalNum += deltaNum;
        }

        public void ChangeLeftNum(int deltaNum)
        {
            LeftNum += deltaNum;
        }
        
        /// <summary>
        /// 活动植入物品默认一个
        /// </summary>
        public void CreateActivityDefaultNum()
        {
            // Raises TotalNum only: LeftNum stays put and no Exp is granted, unlike AddNum.
            TotalNum+= 1;
        }

        #region Json Protobuf

        /// <summary>
        /// Reads the short keys that ToJson writes, with a missing key becoming 0, so
        /// InitData(ToJson()) restores all three counts.
        /// </summary>
        public void InitData(JObject json)
        {
            DecorateItemID = json["ID"].OptInt(0);
            LeftNum = json["Left"].OptInt(0);
            TotalNum = json["Total"].OptInt(0);
        }

        public JObject ToJson()
        {
            var json = new JObject();
            json["ID"] = DecorateItemID;
            json["Left"] = LeftNum;
            json["Total"] = TotalNum;
            return json;
        }

        /// <summary>
        /// A null message leaves every field as it was.
        /// </summary>
        public void InitProtobuf(Auth.PbDecorateItemBagInfo pb)
        {
            if (pb == null)
                return;
            DecorateItemID = pb.ID;
            LeftNum = pb.Left;
            TotalNum = pb.Total;
        }

        public Auth.PbDecorateItemBagInfo ToProtobuf()
        {
            var pb = new Auth.PbDecorateItemBagInfo();
            pb.ID = DecorateItemID;
            pb.Left = LeftNum;
            pb.Total = TotalNum;
            return pb;
        }

        /// <summary>
        /// 旧版的序列化
        /// </summary>
        public void InitData_OldServer(JObject json) 
        {
            // Older payloads spell out the field names; since ToJson writes the short keys, data
            // loaded here is saved back in the newer layout.
            DecorateItemID = json["DecorateItemID"].OptInt(0);
            LeftNum = json["LeftNum"].OptInt(0);
            TotalNum = json["TotalNum"].OptInt(0);
        }

        #endregion
    }
    
    #endregion
    
    #region 配置数据

    /// <summary>
    /// One DecorateItem config row. SupplyPos, ResourcePath and ImageOffset are parallel lists,
    /// each indexed by the slot that GetSupplyPosIndex returns.
    /// </summary>
    public class DecorateItemData
    {
        public int ID;
        public List<int> SupplyPos;
        public int IsBigMap;
        public List<string> ResourcePath;
        public List<Vector2> ImageOffset;
        public int Thumbnail;
        public int Exp;
        /// <summary>
        /// The price fields use cint, the anti-cheat alias imported at the top, filled by assigning
        /// plain ints read from the table.
        /// </summary>
        public cint SellPrice;
        public int SecondLabel;
        public int UnlockLevel;
        public int IsVIP;
        public int BelongsBox;
        public cint BuyWithPoints;
        public cint BuyWithDiamonds;
        public cint BuyWithCoins;
        public int BoxProbability;
        public int ShopProbability;
        public List<int> BaseScore;
        public List<int> Style;

        public DecorateItemData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].AsInt();
            // List columns are stored as strings and split by ReadDataHelper; the bool argument
            // differs between columns and is passed through unchanged.
            SupplyPos = ReadDataHelper.StringToListInt(reader["SupplyPos"].OptString(), true);
            IsBigMap = reader["IsBigMap"].AsInt();
            ResourcePath = ReadDataHelper.StringToListStr(reader["ResourcePath"].OptString());
            ImageOffset = ReadDataHelper.StringToListVector2(reader["ImageOffset"].OptString());
            Thumbnail = reader["Thumbnail"].AsInt();
            Exp = reader["Exp"].AsInt();
            SellPrice = reader["SellPrice"].AsInt();
            SecondLabel = reader["SecondLabel"].AsInt();
            // HomeConfig leaves 999 here out of every level's count; other values index
            // HomeLevelList as level minus one.
            UnlockLevel = reader["UnlockLevel"].AsInt();
            IsVIP = reader["IsVIP"].AsInt();
            // A value of zero or more makes HomeConfig also build a box reward from this row.
            BelongsBox = reader["BelongsBox"].AsInt();
            BuyWithPoints = reader["BuyWithPoints"].AsInt();
            BuyWithDiamonds = reader["BuyWithDiamonds"].AsInt();
            BoxProbability = reader["BoxProbability"].AsInt();
            ShopProbability = reader["ShopProbability"].AsInt();
            BaseScore = ReadDataHelper.StringToListInt(reader["BaseScore"].OptString(), false);
            Style = ReadDataHelper.StringToListInt(reader["Style"].OptString(), false);
        }

        /// <summary>
        /// 给定放置位置，获取该物品可放置位置的索引
        /// </summary>
        public int GetSupplyPosIndex(int targetPos)
        {
            // Returns the first matching slot, or 0 when targetPos is absent, which callers cannot
            // tell apart from a match at slot 0. Example: SupplyPos [12, 15, 20] gives 1 for 15
            // and 0 for 30.
            var targetPosIndex = 0;
            for (int i = 0; i < SupplyPos.Count; i++)
            {
                if (SupplyPos[i] == targetPos)
                {
                    targetPosIndex = i;
                    break;
                }
            }
            return targetPosIndex;
        }

        public Sprite GetResourceSprite(int targetPosIndex)
        {
            // When IsBigMap is above zero, the ResourcePath entry is a file path loaded as a .png;
            // otherwise the entry must parse as an integer sprite ID, and int.Parse throws if it
            // does not.
            if (IsBigMap > 0)
            {
                var COMPONENT_PLATFORM_RAW_IMAGE = 5;
                return GALTAVIOUtil.Load<Sprite>(ResourcePath[targetPosIndex], ".png", COMPONENT_PLATFORM_RAW_IMAGE);
            }
            else
            {
                return Singleton<Utility>.Ins.GetSpriteHomeByID(int.Parse(ResourcePath[targetPosIndex]));
            }
        }

        /// <summary>
        /// The index is used without a range check, so it must be valid for ImageOffset as well as
        /// ResourcePath.
        /// </summary>
        public Vector2 GetSpriteOffset(int targetPosIndex)
        {
            return ImageOffset[targetPosIndex];
        }

        public Sprite GetThumbnail()
        {
            // Uses the dedicated Thumbnail sprite ID when positive; otherwise it falls back to the
            // sprite for slot 0, which still goes through the IsBigMap branch.
            if (Thumbnail > 0)
            {
                return Singleton<Utility>.Ins.GetSpriteHomeByID(Thumbnail);
            }
            else
            {
                return GetResourceSprite(0);
            }
        }
    }
    
    #endregion
    
    #region 家具数据

    /// <summary>
    /// One placed decorate item instance, told apart from others with the same DecorateItemID by
    /// UID.
    /// </summary>
    public class DecorateItemInfo
    {
        public int DecorateItemID;
        public int UID;					
        public int DecoratePosID;
        public bool NewTag;			//是否为新获得物品,由客户端控制
        
        public DecorateItemInfo()
        { }

        public DecorateItemInfo(int ID, int uid)
        {
            DecorateItemID = ID;
            UID = uid;
            // -1 marks an item that is on no position, but InitData falls back to 0 when the key
            // is missing, so the two paths give different defaults.
            DecoratePosID = -1;
        }
        
        public void InitData(JObject json)
        {
            DecorateItemID = json["DecorateItemID"].OptInt(0);
            UID = json["UID"].OptInt(0);
            DecoratePosID = json["DecoratePosID"].OptInt(0);
        }

        public JObject ToJson()
        {
            var json = new JObject();
            json["DecorateItemID"] = DecorateItemID;
            json["UID"] = UID;
            json["DecoratePosID"] = DecoratePosID;           
            return json;
        }
    }

    #endregion
    
    #region 位置数据
        
    /// <summary>
    /// One DecoratePos config row: a position's default item, unlock level and unlock strength,
    /// plus the wall IDs listed in UnlockWall.
    /// </summary>
    public class DecoratePosData
    {
        public int ID;
        public int DefaultItem;
        public int UnlockLevel;
        //客户端转换
        public int UnlockStrength;
        
        public List<int> UnlockWall;
        
        public DecoratePosData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].AsInt();
            DefaultItem = reader["DefaultItem"].AsInt();
            UnlockLevel = reader["UnlockLevel"].AsInt();
            UnlockStrength = reader["UnlockStrength"].AsInt();
            UnlockWall = ReadDataHelper.StringToListInt(reader["UnlockWall"].OptString(), true);
        }
    }
    
    /// <summary>
    /// Saved state for one decorate position, including the trims attached to whatever item is
    /// placed there.
    /// </summary>
    public class DecoratePosInfo
    {
        //摆放家具的位置
        public int DecoratePosID;
        //是否在家园解锁该位置
        public bool IsUnlock;
        //是否摆放家具
        public int DecorateItemID;
        
        //挂在家具上的植入物
        public List<TrimInfo> TrimInfoList = new List<TrimInfo>();

        public DecoratePosInfo()
        { }

        public DecoratePosInfo(int ID)
        {
            DecoratePosID = ID;
            IsUnlock = false;
            // -1 is the empty value on this path, while a JSON payload missing the item key yields
            // 0 instead.
            DecorateItemID = -1;
        }

        /// <summary>
        /// Builds a new TrimInfo per entry through its copy constructor, so the copy's list is
        /// separate from the original's.
        /// </summary>
        public DecoratePosInfo(DecoratePosInfo other)
        {
            DecoratePosID = other.DecoratePosID;
            IsUnlock = other.IsUnlock;
            DecorateItemID = other.DecorateItemID;
            if (other.TrimInfoList != null)
            {
                foreach (var item in other.TrimInfoList)
                {
                    TrimInfoList.Add(new TrimInfo(item));
                }   
            }
        }

        #region Json Protobuf
        
        /// <summary>
        /// Appends to TrimInfoList without clearing it, so calling this twice on one object doubles
        /// the trims; InitProtobuf and InitData_OldServer behave the same way.
        /// </summary>
        public void InitData(JObject json)
        {
            DecoratePosID = json["PosID"].OptInt(0);
            IsUnlock = json["IsUnlock"].OptBool(false);
            DecorateItemID = json["ItemID"].OptInt(0);
            foreach (var item in json["Trim"].OptArray())
            {
                var data = new TrimInfo();
                data.InitData(item.OptObject());
                TrimInfoList.Add(data);
            }
        }

        public void InitProtobuf(Auth.PbDecoratePosInfo pb)
        {
            if (pb == null)
                return;
            DecoratePosID = pb.PosID;
            IsUnlock = pb.IsUnlock;
            DecorateItemID = pb.ItemID;
            foreach (var item in pb.Trim)
            {
                var data = new TrimInfo();
                data.InitProtobuf(item);
                TrimInfoList.Add(data);
            }
        }

        /// <summary>
        /// Writes the short keys PosID, IsUnlock, ItemID and Trim that InitData reads back, with
        /// trims as an array in list order.
        /// </summary>
        public JObject ToJson()
        {
            var json = new JObject();
            json["PosID"] = DecoratePosID;
            json["IsUnlock"] = IsUnlock;
            json["ItemID"] = DecorateItemID;
            var trimInfoJson = new JArray();
            foreach (var item in TrimInfoList)
            {
                trimInfoJson.Add(item.ToJson());
            }
            json["Trim"] = trimInfoJson;
            return json;
        }

        public Auth.PbDecoratePosInfo ToProtobuf()
        {
            var pb = new Auth.PbDecoratePosInfo();
            pb.PosID = DecoratePosID;
            pb.IsUnlock = IsUnlock;
            pb.ItemID = DecorateItemID;
            foreach (var item in TrimInfoList)
            {
                pb.Trim.Add(item.ToProtobuf());
            }
            return pb;
        }

        /// <summary>
        /// 旧版带序列化
        /// </summary>
        public void InitData_OldServer(JObject json) 
        {
            // The older layout uses full field names, but each trim still goes through
            // TrimInfo.InitData.
            DecoratePosID = json["DecoratePosID"].OptInt(0);
            IsUnlock = json["IsUnlock"].OptBool(false);
            DecorateItemID = json["DecorateItemID"].OptInt(0);
            foreach (var item in json["TrimInfoList"].OptArray())
            {
                var data = new TrimInfo();
                data.InitData(item.OptObject());
                TrimInfoList.Add(data);
            }
        }

        #endregion
        
        #region 其他业务接口

        public void AddTrim(TrimInfo trimInfo)
        {
            TrimInfoList.Add(trimInfo);
        }

        public void RemoveTrim(TrimInfo trimInfo)
        {
            // List.Remove drops only the first entry equal to trimInfo and does nothing when none
            // is found.
            TrimInfoList.Remove(trimInfo);
        }

        #endregion
    }

    #endregion
    
    #region 食谱数据

    /// <summary>
    /// Cake record read from JSON with camelCase keys; Avatar keeps the raw token rather than a
    /// parsed value, and nothing here writes it back.
    /// </summary>
    public class EatCakeInfo
    {
        public int EatCakeLevel;
        public JToken Avatar;
        public string Name;

        public EatCakeInfo()
        { }

        public EatCakeInfo(int level, JToken avatar, string name)
        {
            EatCakeLevel = level;
            Avatar = avatar;
            Name = name;
        }

        public void InitData(JObject json)
        {
            EatCakeLevel = json["eatCakeLevel"].OptInt(0);
            Avatar = json["avatar"];
            Name = json["name"].OptString();
        }
    }
    #endregion

    #region 等级系统数据

    /// <summary>
    /// One HomeLevel config row. HomeConfig keeps these in read order and finds a level at index
    /// level minus one.
    /// </summary>
    public class HomeLevelData
    {
        public int ID;                          //设施等级
        public int MaxExp;                      //达升级经验值
        public int Stone;                       //开启石头
        public int Wood;                        //开启木头
        public int Flower;                      //开启花朵
        public int IslandLevel;                 //开启岛屿等级
        //客户端转换
        public int MaxCake;                     //可收纳食谱数
        //客户端转换
        public int CakeStrength;                //家园食谱累加体力值
        //客户端转换
        public int ShopDiamondItemNum;          //解锁装饰品钻石商店数
        public int ShopPointItemNum;            //解锁装饰品积分商店数
        /// <summary>
        /// Not a table column: the constructor zeroes it, and HomeConfig counts unlockable items
        /// and trims into it after all tables load.
        /// </summary>
        public int UnlockDecorateNum;           //解锁数量
        public int UnlockRoom;

        public int CakeRewardNumMin;
        public int CakeRewardNumMax;
        
        /// <summary>
        /// 获赞奖励统一调整为随机奖励多次金币和木头交互行为，对应调整ID：210012
        /// </summary>
        public int LikeRewardNum;

        public HomeLevelData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].AsInt();
            MaxExp = reader["MaxExp"].AsInt();
            Stone = reader["Stone"].AsInt();
            Wood = reader["Wood"].AsInt();
            Flower = reader["Flower"].AsInt();
            IslandLevel = reader["IslandLevel"].AsInt();
            MaxCake = reader["MaxCake"].AsInt();
            CakeStrength = reader["CakeStrength"].AsInt();
            ShopDiamondItemNum = reader["ShopDiamondItemNum"].AsInt();
            ShopPointItemNum = reader["ShopPointItemNum"].AsInt();
            UnlockDecorateNum = 0;
            UnlockRoom = reader["UnlockRoom"].AsInt();
            CakeRewardNumMin = reader["CakeRewardNumMin"].AsInt();
            CakeRewardNumMax = reader["CakeRewardNumMax"].AsInt();
            LikeRewardNum = reader["LikeRewardNum"].AsInt();
        }
        
        /// <summary>
        /// Example: 3 diamond items and 2 point items give 5.
        /// </summary>
        public int GetShopItemNum()
        {
            return ShopDiamondItemNum + ShopPointItemNum;
        }
    }

    #endregion
    
    #region 房间数据

    /// <summary>
    /// One Room config row; HomeConfig inverts Wall and DecoratePosID into position-to-room and
    /// wall-to-room maps.
    /// </summary>
    public class RoomData
    {
        public int ID;
        public List<int> WallIDList;
        public int UnlockLevel;
        public List<int> DecoratePosID;

        public RoomData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].AsInt();
            // These two columns are read with AsString, while other list columns in this file use
            // OptString.
            WallIDList = ReadDataHelper.StringToListInt(reader["Wall"].AsString(), true);
            UnlockLevel = reader["UnlockLevel"].AsInt();
            DecoratePosID = ReadDataHelper.StringToListInt(reader["DecoratePosID"].AsString(), true);
        }
    }

    /// <summary>
    /// Saved state for one room. Both dictionaries are keyed by the ID stored inside each value,
    /// and the readers below rely on that when rebuilding them.
    /// </summary>
    public class RoomInfo
    {
        //房间ID
        public int RoomID;
        //是否在家园解锁该房间
        public bool IsUnlock;
        //该房间的位置数据集合 <key:deocratePosID, value:DecoratePosInfo>
        public Dictionary<int, DecoratePosInfo> DecoratePosInfoDict = new Dictionary<int, DecoratePosInfo>();
        // 该房间的墙壁数据集合
        public Dictionary<int, WallInfo> WallInfoDict = new Dictionary<int, WallInfo>();   // [20210923][修改][last]房间uid当key不唯一，换成wallid
    
        public RoomInfo()
        { }
        
        public RoomInfo(int ID)
        {
            RoomID = ID;
            IsUnlock = false;
        }

        /// <summary>
        /// Copies each position and wall through its own copy constructor, so the new dictionaries
        /// hold new objects rather than shared ones.
        /// </summary>
        public RoomInfo(RoomInfo other)
        {
            RoomID = other.RoomID;
            IsUnlock = other.IsUnlock;
            foreach (var item in other.DecoratePosInfoDict)
            {
                DecoratePosInfoDict.Add(item.Key, new DecoratePosInfo(item.Value));
            }
            foreach (var item in other.WallInfoDict)
            {
                WallInfoDict.Add(item.Key, new WallInfo(item.Value));
            }
        }
        #region Json Protobuf

        /// <summary>
        /// Replaces both dictionaries rather than adding to them; Dictionary.Add throws if two
        /// entries in the payload share a position or wall ID.
        /// </summary>
        public void InitData(JObject json)
        {
            RoomID = json["RoomID"].OptInt(0);
            IsUnlock = json["IsUnlock"].OptBool(false);
            DecoratePosInfoDict = new Dictionary<int, DecoratePosInfo>();
            foreach (var item in json["DecoratePosInfoDict"].OptArray())
            {
                var data = new DecoratePosInfo();
                data.InitData(item.OptObject());
                DecoratePosInfoDict.Add(data.DecoratePosID, data);
            }
            WallInfoDict = new Dictionary<int, WallInfo>();
            foreach (var item in json["WallInfoDict"].OptArray())
            {
                var data = new WallInfo();
                data.InitData(item.OptObject());
                WallInfoDict.Add(data.WallID, data);
            }
        }

        /// <summary>
        /// Turns the repeated protobuf fields back into dictionaries keyed by each entry's position
        /// or wall ID; a null message changes nothing.
        /// </summary>
        public void InitProtobuf(Auth.PbRoomInfo pb)
        {
            if (pb == null)
                return;
            RoomID = pb.RoomID;
            IsUnlock = pb.IsUnlock;
            DecoratePosInfoDict = new Dictionary<int, DecoratePosInfo>();
            foreach (var item in pb.DecoratePosInfoDict)
            {
                var data = new DecoratePosInfo();
                data.InitProtobuf(item);
                DecoratePosInfoDict.Add(data.DecoratePosID, data);
            }
            WallInfoDict = new Dictionary<int, WallInfo>();
            foreach (var item in pb.WallInfoDict)
            {
                var data = new WallInfo();
                data.InitProtobuf(item);
                WallInfoDict.Add(data.WallID, data);
            }
        }

        /// <summary>
        /// Dictionaries go out as arrays of values with no keys, because the readers take each key
        /// from its entry.
        /// </summary>
        public JObject ToJson()
        {
            var json = new JObject();
            json["RoomID"] = RoomID;
            json["IsUnlock"] = IsUnlock;
            var decoratePosInfoDict = new JArray();
            foreach (var item in DecoratePosInfoDict)
            {
                decoratePosInfoDict.Add(item.Value.ToJson());
            }
            json["DecoratePosInfoDict"] = decoratePosInfoDict;
            
            var wallInfoDict = new JArray();
            foreach (var item in WallInfoDict)
            {
                wallInfoDict.Add(item.Value.ToJson());
            }
            json["WallInfoDict"] = wallInfoDict;
            return json;
        }

        public Auth.PbRoomInfo ToProtobuf()
        {
            var pb = new Auth.PbRoomInfo();
            pb.RoomID = RoomID;
            pb.IsUnlock = IsUnlock;
            foreach (var item in DecoratePosInfoDict)
            {
                pb.DecoratePosInfoDict.Add(item.Value.ToProtobuf());
            }
            foreach (var item in WallInfoDict)
            {
                pb.WallInfoDict.Add(item.Value.ToProtobuf());
            }
            return pb;
        }

        /// <summary>
        /// 旧版带序列化
        /// </summary>
        public void InitData_OldServer(JObject json) 
        {
            // Positions use the old-layout reader, while walls still use WallInfo.InitData.
            RoomID = json["RoomID"].OptInt(0);
            IsUnlock = json["IsUnlock"].OptBool(false);
            DecoratePosInfoDict = new Dictionary<int, DecoratePosInfo>();
            foreach (var item in json["DecoratePosInfoDict"].OptArray())
            {
                var data = new DecoratePosInfo();
                data.InitData_OldServer(item.OptObject());
                DecoratePosInfoDict.Add(data.DecoratePosID, data);
            }
            WallInfoDict = new Dictionary<int, WallInfo>();
            foreach (var item in json["WallInfoDict"].OptArray())
            {
                var data = new WallInfo();
                data.InitData(item.OptObject());
                WallInfoDict.Add(data.WallID, data);
            }
        }
        #endregion
    }

    #endregion
    
    #region 植入物背包数据

    /// <summary>
    /// Bag counts for one trim ID, with the same LeftNum and TotalNum split as DecorateItemBagInfo.
    /// </summary>
    public class TrimBagInfo
    {
        public int TrimID;
        public int LeftNum;
        public int TotalNum;
        public bool NewTag;
                
        public TrimBagInfo()
        { }

        public TrimBagInfo(int ID)
        {
            TrimID = ID;
            LeftNum = 0;
            TotalNum = 0;
        }

        public TrimBagInfo(TrimBagInfo other)
        {
            TrimID = other.TrimID;
            LeftNum = other.LeftNum;
            TotalNum = other.TotalNum;
        }

        /// <summary>
        /// Exp is granted before the shortage check, so when TotalNum is 0 it is granted even if
        /// the call then returns without changing the counts. Example: with Left 2, AddNum(-3) logs
        /// the shortage and leaves both counts unchanged, while AddNum(-2) brings Left to 0.
        /// </summary>
        public void AddNum(int deltaNum)
        {
            if (TotalNum == 0)
            {
                var trimData = Client.Ins.Home.GetTrimData(TrimID);
                Client.Ins.Home.AddExp(trimData.Exp);
            }
            if ( (deltaNum < 0) && (LeftNum + deltaNum <0) )
            {
                Debug.LogError("数量不足");
                return;
            }
            LeftNum += deltaNum;
            TotalNum += deltaNum;
        }

        /// <summary>
        /// Applies deltaNum without the shortage check that AddNum makes.
        /// </summary>
        public void ChangeLeftNum(int deltaNum)
        {
            LeftNum += deltaNum;
        }
        
        #region Json Protobuf

        /// <summary>
        /// The short keys match ToJson, so the counts survive a round trip; missing keys read as 0.
        /// </summary>
        public void InitData(JObject json)
        {
            TrimID = json["ID"].OptInt(0);
            LeftNum = json["Left"].OptInt(0);
            TotalNum = json["Total"].OptInt(0);
        }

        public JObject ToJson() 
        {
            var json = new JObject();
            json["ID"] = TrimID;
            json["Left"] = LeftNum;
            json["Total"] = TotalNum;
            return json;
        }

        public void InitProtobuf(Auth.PbTrimBagInfo pb)
        {
            if (pb == null)
                return;
            TrimID = pb.ID;
            LeftNum = pb.Left;
            TotalNum = pb.Total;
        }

        public Auth.PbTrimBagInfo ToProtobuf()
        {
            var pb = new Auth.PbTrimBagInfo();
            pb.ID = TrimID;
            pb.Left = LeftNum;
            pb.Total = TotalNum;
            return pb;
        }
        

        /// <summary>
        /// 旧版的序列化
        /// </summary>
        public void InitData_OldServer(JObject json) 
        {
            // Older payloads use the full field names; saving again writes the short keys.
            TrimID = json["TrimID"].OptInt(0);
            LeftNum = json["LeftNum"].OptInt(0);
            TotalNum = json["TotalNum"].OptInt(0);
        }

        #endregion
    }
    
    #endregion
    
    #region 植入物数据

    /// <summary>
    /// One TrimItem config row. WallType, ImageResource, ImageOffset, ImageMirror and the two
    /// rotate lists are parallel, indexed by the value GetWallTypeIndex returns. A -1 in
    /// ImageResourceRotate means that slot has no rotated image.
    /// </summary>
    public class TrimData
    {
        public int ID;
        public List<int> WallType;
        public int SizeX;
        public int SizeY;
        public int Height;
        public List<int> ImageResource;
        public List<Vector2> ImageOffset;
        public List<int> ImageMirror;
        public List<int> ImageResourceRotate;
        public List<Vector2> ImageOffsetRotate;
        public int CanRotate;
        public int Exp;
        public cint SellPrice;
        public int UnlockLevel;
        public int IsVIP;
        public int BelongsBox;
        public cint BuyWithPoints;
        public cint BuyWithDiamonds;
        public cint BuyWithCoins;
        public int BoxProbability;
        public int ShopProbability;
        public List<int> BaseScore;
        public List<int> Style;
        public int ImageUI;         // 植入物UI中的展示图片

        public TrimData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].AsInt();
            WallType = ReadDataHelper.StringToListInt(reader["WallType"].OptString(), true);
            SizeX = reader["SizeX"].AsInt();
            SizeY = reader["SizeY"].AsInt();
            Height = reader["Height"].AsInt();
            ImageUI = reader["ImageUI"].AsInt();
            ImageResource = ReadDataHelper.StringToListInt(reader["ImageResource"].OptString(), true);
            ImageOffset = ReadDataHelper.StringToListVector2(reader["ImageOffset"].OptString());
            ImageMirror = ReadDataHelper.StringToListInt(reader["ImageMirror"].OptString(),true);
            ImageResourceRotate = ReadDataHelper.StringToListInt(reader["ImageResourceRotate"].OptString(), true);
            ImageOffsetRotate = ReadDataHelper.StringToListVector2(reader["ImageOffsetRotate"].OptString());
            CanRotate = reader["CanRotate"].AsInt();
            Exp = reader["Exp"].AsInt();
            SellPrice = reader["SellPrice"].AsInt();
            UnlockLevel = reader["UnlockLevel"].AsInt();
            IsVIP = reader["IsVIP"].AsInt();
            BelongsBox = reader["BelongsBox"].AsInt();
            BuyWithPoints = reader["BuyWithPoints"].AsInt();
            BuyWithDiamonds = reader["BuyWithDiamonds"].AsInt();
            BoxProbability = reader["BoxProbability"].AsInt();
            ShopProbability = reader["ShopProbability"].AsInt();
            BaseScore = ReadDataHelper.StringToListInt(reader["BaseScore"].OptString(), true);
            Style = ReadDataHelper.StringToListInt(reader["Style"].OptString(), true);
        }

        /// <summary>
        /// 给定放置位置，获取该物品可放置位置的索引
        /// </summary>
        /// <param name="targetWallType"></param>
        /// <returns></returns>
        public int GetWallTypeIndex(int targetWallType)
        {
            // Same lookup as DecorateItemData.GetSupplyPosIndex: the first match, or 0 when
            // targetWallType is absent.
            var targetPosIndex = 0;
            for (int i = 0; i < WallType.Count; i++)
            {
                if (WallType[i] == targetWallType)
                {
                    targetPosIndex = i;
                    break;
                }
            }
            return targetPosIndex;
        }

        public Sprite GetResourceSprite(int wallTypeIndex = 0, bool isRotate = false, string from = null)
        {
            int resource;
            // The rotated image is used only when isRotate is set, the rotate list exists and its
            // entry is not -1. Example: ImageResourceRotate [-1, 40] at index 0 falls back to
            // ImageResource[0].
            if (isRotate && ImageResourceRotate != null && ImageResourceRotate[wallTypeIndex]!=-1)
            {
                resource = ImageResourceRotate[wallTypeIndex];
            }
            else
            {
                resource = ImageResource[wallTypeIndex];
            }
            // With from equal to "UI", a positive ImageUI wins; resource has already been looked
            // up by then, so wallTypeIndex must be valid either way.
            if (from != null && from == "UI")
            {
                if (ImageUI > 0)
                {
                    return Singleton<Utility>.Ins.GetSpriteHomeByID(ImageUI);
                }
                else
                {
                    return Singleton<Utility>.Ins.GetSpriteHomeByID(resource);
                }
            }
            else
            {
                return Singleton<Utility>.Ins.GetSpriteHomeByID(resource);
            }
        }

        public bool IsRotateMirror(int wallTypeIndex)
        {
            // True exactly when GetResourceSprite with isRotate would fall back to the unrotated
            // image.
            return (ImageResourceRotate == null || ImageResourceRotate[wallTypeIndex]==-1);
        }

        public bool IsImageMirror(int wallTypeIndex)
        {
            // A value of 1 marks the slot as mirrored; any other value does not.
            return ImageMirror[wallTypeIndex] == 1;
        }

        public Vector2 GetImageOffset(int wallTypeIndex, bool isRotate = false)
        {
            // isRotate selects ImageOffsetRotate without the -1 fallback that GetResourceSprite
            // applies to the image.
            if (!isRotate)
            {
                return ImageOffset[wallTypeIndex];
            }
            else
            {
                return ImageOffsetRotate[wallTypeIndex];
            }
        }
    }
    #endregion
}
