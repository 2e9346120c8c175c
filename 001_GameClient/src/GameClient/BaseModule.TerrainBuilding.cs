/*
 * Holds the landmark building state: config rows loaded from database tables, saved progress for
 * each building, a short order list and per-building processing queues, and converts it to and
 * from JSON and protobuf saves. InitData must run first, because InitJson or InitProtobuf then
 * look up that config and create a default info for every configured building the save lacks;
 * ToJsonValue and ToProtobuf write the same fields back. Gameplay moves a building from Locked to
 * Unlock, then rebuilds it to HaveNPC at star 0 and upgrades it up to star 3, keeping PutInWoodID
 * in step with the wood each building still needs. Processing queues take items through
 * AddMaterial, settle finished items into CollectID through RefreshTimeData, and can be sped up
 * through FinishProcess; a day-change event resets the two ad counters.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using XUI;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Data.Json;
using Auth;
using Google.Protobuf;
using Coffee.UIExtensions;
using Game;

namespace GameClient
{
    /// <summary>
    /// 地形建筑
    /// </summary>
    public class TerrainBuildingModule : BaseModule
    {
        /// <summary>
        /// Config rows from the TerrainBuilding table, keyed by building ID. InitData fills this
        /// with Add, so a duplicate ID in the table throws.
        /// </summary>
        public Dictionary<int, TerrainBuildingData> TerrainBuildingDatas = new Dictionary<int, TerrainBuildingData>();
        /// <summary>
        /// Saved progress for each building, keyed by building ID. After InitJson or InitProtobuf
        /// it has an entry for every configured building; entries missing from the save are built
        /// with the ID-only constructor.
        /// </summary>
        public ObservableDictionary<int, TerrainBuildingInfo> TerrainBuildingInfoDict = new ObservableDictionary<int, TerrainBuildingInfo>(ObserveType.Main_TerrainBuilding);
        /// <summary>
        /// Level-to-time pairs from the ProduceSpeedUp table, read through
        /// GetBuildingLevelSpeedUpTime.
        /// </summary>
        public Dictionary<int, float> SpeedUpLevelToTime = new Dictionary<int, float>();
        /// <summary>
        /// Reverse lookup from a config row's HumanID to its building ID, used by the
        /// character-based queries. Two rows sharing a HumanID make InitData throw on Add.
        /// </summary>
        public Dictionary<int, int> CharacterIDFindBuildingIDDict = new Dictionary<int, int>();
        /// <summary>
        /// 地标建筑放入木头的ID
        /// </summary>
        public List<int> PutInWoodID = new List<int>();

        /// <summary>
        /// IDs waiting to be collected. Each finished processing item appends RewardNum copies of
        /// an ID derived from its building; saved and restored in both formats.
        /// </summary>
        public List<int> CollectID = new List<int>();

        /// <summary>
        /// 加工信息
        /// </summary>
        public Dictionary<int, TerrainBuildingProcessInfo> ProcessInfos = new Dictionary<int, TerrainBuildingProcessInfo>();

        /// <summary>
        /// 特殊NPC投掷开关
        /// </summary>
        private bool isSpecialCharacterPutIntoBuilding = false;
        /// <summary>
        /// The setter also calls SetAndSaveLocalUploadTime with this module, so the assignments
        /// made while loading a save run that call as well.
        /// </summary>
        public bool IsSpecialCharacterPutIntoBuilding
        {
            get => isSpecialCharacterPutIntoBuilding;
            set
            {
                isSpecialCharacterPutIntoBuilding = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.TerrainBuilding);
            }
        }
        /// <summary>
        /// Reset to 0 by OnRefreshInfo whenever EventOnTomorrow fires.
        /// </summary>
        public int RefreshOrderADCount = 0;

        /// <summary>
        /// Order config from the TerrainBuildingOrder table, keyed by ID and read through
        /// GetOrderData.
        /// </summary>
        private Dictionary<int, TerrainBuildingOrderData> _orderData = new Dictionary<int, TerrainBuildingOrderData>();
        /// <summary>
        /// The current order list. It is saved in both formats, and GetOrderInfos generates a new
        /// set whenever it is empty.
        /// </summary>
        private List<TerrainBuildingOrderInfo> _orderInfos = new List<TerrainBuildingOrderInfo>();

        /// <summary>
        /// Set when any building is at star 3 during loading or reaches it in UpgradeBuilding;
        /// nothing in this module sets it back to false.
        /// </summary>
        public bool IsHas3Star = false;

        /// <summary>
        /// 加工数据
        /// </summary>
        public Dictionary<int, TerrainBuildingProcessData> ProcessDatas = new Dictionary<int, TerrainBuildingProcessData>();

        /// <summary>
        /// Speed-up seconds for each hammer level, indexed by item level minus one in
        /// ProduceSpeedUpByBuildingMaterial; a level 2 hammer reads index 1 and gives 120 seconds.
        /// Levels outside 1 to 5 index out of range.
        /// </summary>
        private List<int> hammerTime = new List<int>() { 40, 120, 390, 1200, 3600 };


        /// <summary>
        /// Triggered after AddMaterial and FinishProcess change a processing queue.
        /// </summary>
        public static readonly ClientEvent EventProcess = new ClientEvent();//加工状态 
        /// <summary>
        /// Triggered when UpgradeBuilding takes a building to star 3.
        /// </summary>
        public static readonly ClientEvent ShowBuildQuickIcon = new ClientEvent();

        /// <summary>
        /// Reset to 0 together with RefreshOrderADCount on day change.
        /// </summary>
        public int ProcessSpeedUpADCount = 0;
        /// <summary>
        /// Loads the four config tables in turn, registers the day-change handler, then runs the
        /// callback, which may be null. It must run before InitJson or InitProtobuf, which read
        /// TerrainBuildingDatas.
        /// </summary>
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            var reader = db["TerrainBuilding"].GetReader();
            while (reader.Read())
            {
                TerrainBuildingData data = new TerrainBuildingData(reader);
                TerrainBuildingDatas.Add(data.ID, data);
                CharacterIDFindBuildingIDDict.Add(data.HumanID, data.ID);
            }

            var reader2 = db["ProduceSpeedUp"].GetReader();
            while (reader2.Read())
            {
                // Each Level may appear only once, because Add throws on a duplicate key.
                SpeedUpLevelToTime.Add(reader2["Level"].AsInt(), reader2["Time"].AsFloat());
            }
            
            var reader3 = db["TerrainBuildingOrder"].GetReader();
            while (reader3.Read()) 
            {
                TerrainBuildingOrderData data = new TerrainBuildingOrderData(reader3);
                this._orderData.Add(data.ID, data);
            }

            var reader4 = db["TerrainBuildingProcess"].GetReader();
            while (reader4.Read()) 
            {
                TerrainBuildingProcessData data = new TerrainBuildingProcessData(reader4);
                this.ProcessDatas.Add(data.ID, data);
            }

            // OnRefreshInfo resets the daily ad counters whenever EventOnTomorrow fires.
            GameModule.EventOnTomorrow.Register(OnRefreshInfo);

            cb?.Invoke();

        }
        /// <summary>
        /// Restores state from a JSON save. Saved buildings are added with Add, so a save that
        /// lists the same building twice throws, unlike InitProtobuf, which overwrites.
        /// </summary>
        public void InitJson(JObject json)
        {
            foreach (var token in json["Building"].OptArray())
            {
                TerrainBuildingInfo info = new TerrainBuildingInfo();
                info.InitData(token.OptObject());
                TerrainBuildingInfoDict.Add(info.TerrainBuildingID, info);
                // A building that has its NPC, is below star 3 and is not yet full of raw material
                // still needs wood, so the material for its current star goes into PutInWoodID. At
                // star 1 that is UpgradeMaterial[1].
                if (info.BuildingState == TerrainBuildingState.HaveNPC && info.Star < 3 && !info.IsRawMaterialFull())
                {
                    PutInWoodID.Add(GetTerrainBuildingData(info.TerrainBuildingID).UpgradeMaterial[info.Star]);
                }
                if (info.Star == 3)
                {
                    IsHas3Star = true;
                }
            }
            // Buildings absent from the save get a fresh default info, so later lookups by ID
            // succeed for every configured building.
            foreach (var i in TerrainBuildingDatas)
            {
                if (!TerrainBuildingInfoDict.ContainsKey(i.Key))
                {
                    TerrainBuildingInfo info = new TerrainBuildingInfo(i.Key);
                    TerrainBuildingInfoDict.Add(info.TerrainBuildingID, info);
                }
            }

            // Stored as an int in JSON; any nonzero value counts as true.
            IsSpecialCharacterPutIntoBuilding = json["SpecialCharacter"].OptInt() != 0;

            foreach(var token in json["BuildingOrder"].OptArray()) 
            {
                TerrainBuildingOrderInfo info = new TerrainBuildingOrderInfo();
                info.InitData(token.OptObject());
                this._orderInfos.Add(info);
            }
            RefreshOrderADCount = json["RefreshOrderADCount"].OptInt();

            foreach(var t in json["CollectID"].OptArray()) 
            {
                this.CollectID.Add(t.OptInt());
            }

            this.ProcessSpeedUpADCount = json["ProcessSpeedUpADCount"].OptInt();

            // When the save holds two entries for one building, the later one replaces the
            // earlier.
            foreach(var token in json["BuildingProcess"].OptArray()) 
            {
                var info = new TerrainBuildingProcessInfo();
                info.InitData(token.OptObject());
                if (this.ProcessInfos.ContainsKey(info.BuildingID))
                {
                    this.ProcessInfos[info.BuildingID] = info;
                }
                else
                {
                    this.ProcessInfos.Add(info.BuildingID, info);
                }
                
            }

        }
        /// <summary>
        /// Restores state from a protobuf save. A null msg leaves the model empty, so only the
        /// default infos remain.
        /// </summary>
        public void InitProtobuf(ByteString msg)
        {
            // Defaults are created before merging, so saved buildings replace them instead of
            // being added; the second pass below repeats the same check.
            foreach (var i in TerrainBuildingDatas)
            {
                if (!TerrainBuildingInfoDict.ContainsKey(i.Key))
                {
                    TerrainBuildingInfo info = new TerrainBuildingInfo(i.Key);
                    TerrainBuildingInfoDict.Add(info.TerrainBuildingID, info);
                }
            }

            var model = new Auth.PbTerrainBuilding();
            if (msg != null) model.MergeFrom(msg);
            if (model.Building != null)
            {
                foreach (var t in model.Building)
                {
                    TerrainBuildingInfo info = new TerrainBuildingInfo();
                    info.InitData(t);
                    // Normally true here, because defaults were already created above, so the
                    // saved info overwrites the default.
                    if (TerrainBuildingInfoDict.ContainsKey(info.TerrainBuildingID))
                    {
                        TerrainBuildingInfoDict[info.TerrainBuildingID] = info;
                    }
                    else
                    {
                        TerrainBuildingInfoDict.Add(info.TerrainBuildingID, info);
                    }
                    // Same wood rule as in InitJson: an NPC building below star 3 whose raw
                    // material is not full needs the material for its current star.
                    if (info.BuildingState == TerrainBuildingState.HaveNPC && info.Star < 3 && !info.IsRawMaterialFull())
                    {
                        PutInWoodID.Add(GetTerrainBuildingData(info.TerrainBuildingID).UpgradeMaterial[info.Star]);
                    }
                    if (info.Star == 3)
                    {
                        IsHas3Star = true;
                    }
                }
            }
            foreach (var i in TerrainBuildingDatas)
            {
                if (!TerrainBuildingInfoDict.ContainsKey(i.Key))
                {
                    TerrainBuildingInfo info = new TerrainBuildingInfo(i.Key);
                    TerrainBuildingInfoDict.Add(info.TerrainBuildingID, info);
                }
            }

            // Assigning through the property also triggers the upload-time save call.
            IsSpecialCharacterPutIntoBuilding = model.SpecialCharacter;

            if(model.BuildingOrder != null) 
            {
                foreach(var t in model.BuildingOrder) 
                {
                    TerrainBuildingOrderInfo info = new TerrainBuildingOrderInfo();
                    info.InitData(t);
                    this._orderInfos.Add(info);
                }
            }
            RefreshOrderADCount = model.RefreshOrderADCount;

            if(model.CollectID != null) 
            {
                foreach(var i in model.CollectID) 
                {
                    this.CollectID.Add(i);
                }
            }

            this.ProcessSpeedUpADCount = model.ProcessSpeedUpADCount;

            // As in InitJson, a later entry for the same building replaces an earlier one.
            if(model.BuildingProcess != null) 
            {
                foreach(var t in model.BuildingProcess) 
                {
                    var info = new TerrainBuildingProcessInfo();
                    info.InitData(t);
                    if (this.ProcessInfos.ContainsKey(info.BuildingID))
                    {
                        this.ProcessInfos[info.BuildingID] = info;
                    }
                    else
                    {
                        this.ProcessInfos.Add(info.BuildingID, info);
                    }
                }
            }
        }
        public void Ready()
        {

        }
        public void Destroy() { }
        public EDataType GetDataType()
        {
            return EDataType.GameData;
        }
        /// <summary>
        /// Returned as the key for this module's saved JSON value.
        /// </summary>
        public string ToJsonKey()
        {
            return "TerrainBuilding";
        }
        /// <summary>
        /// Writes the same keys that InitJson reads, with SpecialCharacter stored as 1 or 0, so a
        /// save written here loads back through InitJson.
        /// </summary>
        public JObject ToJsonValue()
        {
            JObject json = new JObject();
            JArray BuildingData = new JArray();
            foreach (var i in TerrainBuildingInfoDict)
            {
                BuildingData.Add(i.Value.ToJson());
            }
            json["Building"] = BuildingData;
            json["SpecialCharacter"] = IsSpecialCharacterPutIntoBuilding ? 1 : 0;
            var orderData = new JArray();
            foreach(var info in this._orderInfos) 
            {
                orderData.Add(info.ToJson());
            }
            json["BuildingOrder"] = orderData;
            json["RefreshOrderADCount"] = RefreshOrderADCount;

            var collectID = new JArray();
            foreach(var id in this.CollectID) 
            {
                collectID.Add(id);
            }
            json["CollectID"] = collectID;

            var processInfos = new JArray();
            foreach(var info in this.ProcessInfos.Values)
            {
                processInfos.Add(info.ToJson());
            }
            json["BuildingProcess"] = processInfos;

            json["ProcessSpeedUpADCount"] = this.ProcessSpeedUpADCount;
            return json;
        }
        /// <summary>
        /// Mirrors ToJsonValue field for field in the protobuf model that InitProtobuf reads.
        /// </summary>
        public IMessage ToProtobuf()
        {
            var model = new Auth.PbTerrainBuilding();

            foreach (var i in TerrainBuildingInfoDict)
            {
                model.Building.Add(i.Value.ToProtobuf());
            }

            model.SpecialCharacter = this.IsSpecialCharacterPutIntoBuilding;
            foreach(var data in this._orderInfos) 
            {
                model.BuildingOrder.Add(data.ToProtobuf());
            }
            model.RefreshOrderADCount = this.RefreshOrderADCount;

            foreach(var id in this.CollectID)
            {
                model.CollectID.Add(id);
            }

            foreach(var data in this.ProcessInfos.Values)
            {
                model.BuildingProcess.Add(data.ToProtobuf());
            }

            model.ProcessSpeedUpADCount = this.ProcessSpeedUpADCount;

            return model;
        }
        public void Clear()
        {

        }
        /// <summary>
        /// Its parameters match the event handler shape, and both default to null; it only resets
        /// the two daily ad counters.
        /// </summary>
        private void OnRefreshInfo(ClientEvent args = null, object[] obj = null)
        {
            RefreshOrderADCount = 0;
            ProcessSpeedUpADCount = 0;
        }

        /// <summary>
        /// Logs an error and returns null for an unknown ID, so callers must check the result
        /// before using it.
        /// </summary>
        public TerrainBuildingData GetTerrainBuildingData(int ID)
        {
            if (TerrainBuildingDatas.ContainsKey(ID))
            {
                return TerrainBuildingDatas[ID];
            }
            Debug.LogError($"未找到地标建筑数据表{ID}");
            return null;
        }

        /// <summary>
        /// Logs an error and returns null when no saved info exists for the ID.
        /// </summary>
        public TerrainBuildingInfo GetTerrainBuildingInfo(int ID)
        {
            if (TerrainBuildingInfoDict.ContainsKey(ID))
            {
                return TerrainBuildingInfoDict[ID];
            }
            Debug.LogError($"未找到地标建筑存档{ID}");
            return null;
        }
        /// <summary>
        /// Returns true when no building is mapped to the character, so such characters count as
        /// already placed; otherwise true only when the building is in HaveNPC.
        /// </summary>
        public bool IsCharacterPutIntoBuilding(int characterID)
        {
            var info = GetTerrainBuildingInfoByCharacterID(characterID);
            if(info == null)
            {
                return true;
            }
            return info.BuildingState == TerrainBuildingState.HaveNPC;
        }
        /// <summary>
        /// Logs at info level and returns null when the character has no mapped building.
        /// </summary>
        public TerrainBuildingInfo GetTerrainBuildingInfoByCharacterID(int characterID)
        {
            if (CharacterIDFindBuildingIDDict.ContainsKey(characterID))
            {
                return GetTerrainBuildingInfo(CharacterIDFindBuildingIDDict[characterID]);
            }
            Debug.Log($"未找到角色对应的建筑存档{characterID}");
            return null;
        }
        /// <summary>
        /// Scans every config row's UpgradeMaterial list in dictionary order and returns the first
        /// building whose list holds the ID, with star set to its index. If a list reads [a, b, c]
        /// and b is passed, star is 1. When nothing matches, star is -1 and the result is null.
        /// </summary>
        public TerrainBuildingInfo GetTerrainBuildingInfoByCurrentUpgradeMaterialID(int upgradeMaterialID, out int star)
        {
            foreach (var i in TerrainBuildingDatas)
            {
                for (int j = 0; j < i.Value.UpgradeMaterial.Count; j++) 
                {
                    if(i.Value.UpgradeMaterial[j] == upgradeMaterialID)
                    {
                        star = j;
                        return GetTerrainBuildingInfo(i.Key);
                    }
                }
            }
            Debug.Log($"未找到升级材料对应的建筑存档{upgradeMaterialID}");
            star = -1;
            return null;
        }

        /// <summary>
        /// 获取对应等级建筑的加速时间
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public float GetBuildingLevelSpeedUpTime(int level)
        {
            // Returns 0 and logs an error when the level has no entry.
            if (SpeedUpLevelToTime.ContainsKey(level))
            {
                return SpeedUpLevelToTime[level];
            }
            Debug.LogError($"未找到对应等级建筑的加速时间");
            return 0;
        }
        /// <summary>
        /// 获取锤子加速时间
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        private int GetPropHammerTime(int level)
        {
            // No bounds check, so a level outside 0 to 4 throws ArgumentOutOfRangeException.
            return hammerTime[level];
        }

        /// <summary>
        /// 是否可以用地标加速
        /// </summary>
        /// <param name="buildingInfo"></param>
        /// <returns></returns>
        public bool CanSpeedUpByBuilding(TerrainBuildingInfo buildingInfo, BaseGoods goods)
        {
            // Hammer items are accepted for any building, whatever its state.
            if(goods.item.gameItemInfo.Type == MergeForestItemType.PropHammer)
            {
                return true;
            }

            // Other goods need a building that has its NPC at star 3, goods that are either not
            // buildable or already built, and a process config whose ID equals the goods' id.
            if (buildingInfo.BuildingState == TerrainBuildingState.HaveNPC && buildingInfo.Star == 3)
            {
                if (!goods.isBuildable || goods.goodsInfo.IsBuildFinish)
                {
                    if (ProcessDatas.ContainsKey(goods.goodsInfo.id))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public void RefreshWoodEvent(int goodsID)
        {

            // Finds the item's type and triggers the refresh event registered for that type; when
            // none is registered, TryGetValue leaves the event null and the ?. skips it.
            MergeForestItemData data = Client.Ins.MergeForest.GetItemDataForStr(goodsID);
            ClientEvent clientEvent = null;
            MergeForestGameModule.EventOnRefreshWoodPutInToBuildingIcon.TryGetValue(data.itemType, out clientEvent);
            clientEvent?.Trigger();
        }

        /// <summary>
        /// 解锁建筑
        /// </summary>
        /// <param name="id"></param>
        public void UnlockBuilding(int id)
        {
            // Only a Locked building changes: it moves to Unlock with star and raw material at 0,
            // the scene refreshes its lock display, the icon event fires, and then guide dialogs
            // are queued for it.
            if (TerrainBuildingInfoDict.ContainsKey(id))
            {
                if (TerrainBuildingInfoDict[id].BuildingState == TerrainBuildingState.Locked)
                {
                    TerrainBuildingInfoDict[id].BuildingState = TerrainBuildingState.Unlock;
                    TerrainBuildingInfoDict[id].Star = 0;
                    TerrainBuildingInfoDict[id].RawMaterialNum = 0;
                    Singleton<TerrainBuildingManager>.Ins?.RefreshBuildLockState(id);
                    MergeForestGameModule.EventOnRefreshHumanPutInToBuildingIcon?.Trigger();
                    //协同处理
                    GuidePNCHome(id);

                }
            }
        }
        /// <summary>
        /// 投加木头
        /// </summary>
        /// <param name="buildingInfo"></param>
        public void AddRawMaterialNum(TerrainBuildingInfo buildingInfo)
        {
            // The counter is raised before the fullness check, so the piece that fills the
            // building is the one that triggers the follow-up. Star is not changed here;
            // UpgradeBuilding does that.
            buildingInfo.RawMaterialNum++;
            if (buildingInfo.IsRawMaterialFull())
            {
                // A full Unlock building is ready for its NPC, so only the icon refresh fires.
                if (buildingInfo.BuildingState == TerrainBuildingState.Unlock)
                {
                    MergeForestGameModule.EventOnRefreshHumanPutInToBuildingIcon?.Trigger();
                }
                else if (buildingInfo.BuildingState == TerrainBuildingState.HaveNPC)
                {
                    //木头要减掉 然后做下个建筑的木头
                    int goodsID = GetTerrainBuildingData(buildingInfo.TerrainBuildingID).UpgradeMaterial[buildingInfo.Star];
                    // A full HaveNPC building no longer needs the material for its current star,
                    // so that ID leaves PutInWoodID and its type's icon is refreshed.
                    PutInWoodID.Remove(goodsID);
                    RefreshWoodEvent(goodsID);
                }
            }
        }

        /// <summary>
        /// 重修建筑
        /// </summary>
        /// <param name="id"></param>

        public void RebuildBuilding(int id)
        {
            // Unknown IDs are ignored. Only an Unlock building moves to HaveNPC at star 0, and its
            // star-0 material is added to PutInWoodID.
            if (!TerrainBuildingInfoDict.ContainsKey(id))
            {
                return;
            }
            if (TerrainBuildingInfoDict[id].BuildingState == TerrainBuildingState.Unlock)
            {
                TerrainBuildingInfoDict[id].BuildingState = TerrainBuildingState.HaveNPC;
                TerrainBuildingInfoDict[id].Star = 0;
                TerrainBuildingInfoDict[id].RawMaterialNum = 0;
                Singleton<TerrainBuildingManager>.Ins?.RefreshBuildLockState(id);
                int goodsID = TerrainBuildingDatas[id].UpgradeMaterial[0];
                PutInWoodID.Add(goodsID);
                RefreshWoodEvent(goodsID);

                TerrainBuildingData data = null;
                TerrainBuildingDatas.TryGetValue(id, out data);
                // data comes from TryGetValue; it is non-null only because the ID was already
                // indexed in TerrainBuildingDatas a few lines earlier.
                Client.Ins.Book.SaveHadGoodsID(data.ItemID);
                Client.Ins.SpriteMap.RefreshSpriteMap(null, data.ID, SpriteMapUnLockItemsType.Build);
                // 开启订单
                Client.Ins.Order.RefreshOrderQueue();
                Client.Ins.Order.UnlockOrder(TerrainBuildingDatas[id].UnlockOrderID[TerrainBuildingInfoDict[id].Star]);
                // 任务触发
                switch (id)
                {
                    case 1:
                        var tasksUpgrade1 = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.Upgrade1);
                        for (int i = 0; i < tasksUpgrade1.Count; i++)
                            TaskEvent.EventOnUpgrade1.Trigger(tasksUpgrade1[i]);
                        break;
                    case 2:
                        var tasksUpgrade2 = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.Upgrade2);
                        for (int i = 0; i < tasksUpgrade2.Count; i++)
                            TaskEvent.EventOnUpgrade2.Trigger(tasksUpgrade2[i]);
                        break;
                    case 3:
                        var tasksUpgrade3 = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.Upgrade3);
                        for (int i = 0; i < tasksUpgrade3.Count; i++)
                            TaskEvent.EventOnUpgrade3.Trigger(tasksUpgrade3[i]);
                        break;
                    case 4:
                        var tasksUpgrade4 = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.Upgrade4);
                        for (int i = 0; i < tasksUpgrade4.Count; i++)
                            TaskEvent.EventOnUpgrade4.Trigger(tasksUpgrade4[i]);
                        break;
                }
            }
        }

        /// <summary>
        /// 升级建筑
        /// </summary>
        /// <param name="id"></param>
        public void UpgradeBuilding(int id)
        {
            if (!TerrainBuildingInfoDict.ContainsKey(id))
            {
                return;
            }
            // Only an HaveNPC building below star 3 is upgraded; anything else is left as it is.
            if (TerrainBuildingInfoDict[id].BuildingState == TerrainBuildingState.HaveNPC)
            {
                if (TerrainBuildingInfoDict[id].Star < 3)
                {
                    // Star is raised first, so the bookkeeping below uses the new value. Going
                    // from 1 to 2 adds UpgradeMaterial[2] and removes UpgradeMaterial[1]; going
                    // from 2 to 3 adds nothing and removes UpgradeMaterial[2].
                    TerrainBuildingInfoDict[id].Star++;
                    TerrainBuildingInfoDict[id].RawMaterialNum = 0;
                    Singleton<TerrainBuildingManager>.Ins?.RefreshBuildLockState(id);
                    int goodsID;
                    if(TerrainBuildingInfoDict[id].Star < 3)
                    {
                         goodsID = TerrainBuildingDatas[id].UpgradeMaterial[TerrainBuildingInfoDict[id].Star];
                        PutInWoodID.Add(goodsID);

                    }
                    goodsID = TerrainBuildingDatas[id].UpgradeMaterial[TerrainBuildingInfoDict[id].Star - 1];
                    PutInWoodID.Remove(goodsID);
                    RefreshWoodEvent(goodsID);
                    //开启订单
                    Client.Ins.Order.UnlockOrder(TerrainBuildingDatas[id].UnlockOrderID[TerrainBuildingInfoDict[id].Star]);
                    if (TerrainBuildingInfoDict[id].Star == 3)
                    {
                        IsHas3Star = true;
                        ShowBuildQuickIcon.Trigger();
                    }
                    //超级建筑升级
                    if (!Client.Ins.Guide.Guide29.IsStayGuide() && !Client.Ins.Guide.Guide29.IsGuideEnd())
                    {
                        if(TerrainBuildingInfoDict[id].Star == 3)
                        {
                            Client.Ins.Guide.Guide29.SetBuildIndex(id);
                            Client.Ins.DialogQueue.Enqueue(() => {
                                Client.Ins.Guide.JudgeIsGuiding(28);
                            }, DialogType.Guide, "地标引导");
                        }
                    }
                    // 任务触发
                    switch (id)
                    {
                        case 1:
                            var tasksUpgrade1 = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.Upgrade1);
                            for (int i = 0; i < tasksUpgrade1.Count; i++)
                                TaskEvent.EventOnUpgrade1.Trigger(tasksUpgrade1[i]);
                            break;
                        case 2:
                            var tasksUpgrade2 = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.Upgrade2);
                            for (int i = 0; i < tasksUpgrade2.Count; i++)
                                TaskEvent.EventOnUpgrade2.Trigger(tasksUpgrade2[i]);
                            break;
                        case 3:
                            var tasksUpgrade3 = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.Upgrade3);
                            for (int i = 0; i < tasksUpgrade3.Count; i++)
                                TaskEvent.EventOnUpgrade3.Trigger(tasksUpgrade3[i]);
                            break;
                        case 4:
                            var tasksUpgrade4 = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.Upgrade4);
                            for (int i = 0; i < tasksUpgrade4.Count; i++)
                                TaskEvent.EventOnUpgrade4.Trigger(tasksUpgrade4[i]);
                            break;
                    }
                }
            }
        }

        public void VIPSpeedUp()
        {
            foreach (var i in TerrainBuildingInfoDict)
            {
                if (i.Value.Star > 0)
                {
                    if (!i.Value.HasSpeedUpByVIP)
                    {
                    }
                }
            }
        }
        /// <summary>
        /// 开始生产
        /// </summary>
        /// <param name="buildingInfo"></param>
        public void BuildingProduce(TerrainBuildingInfo buildingInfo)
        {
            if (!buildingInfo.CanProduce())
            {
                Debug.Log($"不可生产");
                return;
            }
        }

        public void ResetProduceTime(TerrainBuildingInfo buildingInfo)
        {
        }

        /// <summary>
        /// 用道具加速
        /// </summary>
        /// <param name="buildingInfo"></param>
        /// <param name="itemData"></param>
        public void ProduceSpeedUpByBuildingMaterial(TerrainBuildingInfo buildingInfo, MergeForestItemData itemData)
        {
            // Item levels start at 1 while hammerTime starts at index 0, hence the minus one; the
            // seconds found are passed to FinishProcess as the speed-up amount.
            int time = GetPropHammerTime(itemData.level - 1);
            FinishProcess(buildingInfo.TerrainBuildingID, time);
        }

        public bool CanPutInSpecialCharacter(BaseGoods goods)
        {
            // True only while the special character has not been placed and the goods' id equals
            // the HumanID of the first entry in TokenHumanDatas.
            return !IsSpecialCharacterPutIntoBuilding && Client.Ins.MergeForest.TokenHumanDatas[0].HumanID == goods.goodsInfo.id;
        }
        /// <summary>
        /// 重新建造特殊建筑
        /// </summary>
        public void RebuildSpecialBuilding()
        {
            // Setting the property also runs the upload-time save. The scene then refreshes the
            // special building and its character, the order queue refreshes, any open guide tip
            // closes, and success dialog 0 is shown.
            IsSpecialCharacterPutIntoBuilding = true;
            Singleton<TerrainBuildingManager>.Ins?.SpecialBuilding.RefreshBuilding();
            Singleton<TerrainBuildingManager>.Ins?.SpecialBuilding.RefreshSpecialCharacter();
            Client.Ins.Order.RefreshOrderQueue();
            //关闭引导气泡框
            if (SingleUiBehaviour<GuideTalkTip>.Ins)
            {
                SingleUiBehaviour<GuideTalkTip>.Ins.HideClose();
            }
            //特殊建筑引导 角色入库的后续处理
            GuideSuccessDialog.Show(0);
        }

        /// <summary>
        /// Treats building IDs as the keys 1 to Count and walks them from highest to lowest,
        /// returning the first building found in HaveNPC; returns 0 when none is.
        /// </summary>
        public int GetPutNPCID()
        {
            int id = 0;
            for(int i = TerrainBuildingInfoDict.Count;i>0;i--)
            {
                if (TerrainBuildingInfoDict[i].BuildingState == TerrainBuildingState.HaveNPC)
                {
                    return TerrainBuildingInfoDict[i].TerrainBuildingID;
                }
            }
            return id;
        }

        /// <summary>
        /// Returns null when the ID has no order config.
        /// </summary>
        public TerrainBuildingOrderData GetOrderData(int id) 
        {
            TerrainBuildingOrderData result = null;
            this._orderData.TryGetValue(id, out result);
            return result;
        }

        /// <summary>
        /// Passing isGuide clears the list, so a new set is always generated. When the list is
        /// empty, three orders are built with a top star of 3, 4 for VIP 3 to 6, or 5 for VIP 7 and
        /// up. A VIP 5 player outside the guide gets three orders, each with a random star from 1
        /// to 4.
        /// </summary>
        public List<TerrainBuildingOrderInfo> GetOrderInfos(bool isGuide = false)
        {
            if (isGuide)
            {
                this._orderInfos.Clear();
            }
            if(this._orderInfos.Count == 0)
            {
                // A new list object replaces the old one, so a list reference a caller kept from
                // an earlier call no longer changes with this module.
                this._orderInfos = new List<TerrainBuildingOrderInfo>();
                int vipLevel = (int)Client.Ins.Player.Me.VipLevel.Level;
                for (int i = 0;i < 3; i++)
                {
                    int star = 3;
                    if (vipLevel >= 3 && vipLevel < 7)
                    {
                        star = 4;
                    }
                    else if(vipLevel >= 7)
                    {
                        star = 5;
                    }
                    // In the guide, the second order is limited to star 1 and below gets the Gold
                    // reward type; every other order passes 0.
                    if(i==1 && isGuide)
                    {
                        star = 1;
                    }
                    TerrainBuildingOrderInfo info = null;
                    // The int Random.Range excludes its upper bound, so star + 1 yields a value
                    // from 1 to star inclusive.
                    info = new TerrainBuildingOrderInfo(UnityEngine.Random.Range(1, star + 1), i == 1 & isGuide ? TerrainBuildingOrderInfo.RewareType.Gold : 0);
                    this._orderInfos.Add(info);
                }
            }
            return _orderInfos;
        }
        /// <summary>
        /// Clearing the list makes GetOrderInfos generate a fresh set of three.
        /// </summary>
        public List<TerrainBuildingOrderInfo> GetRefreshOrderInfos()
        {
            this._orderInfos.Clear();
            return GetOrderInfos();
        }

        /// <summary>
        /// Only building 1 queues a guide: guide 12 when HumanOwned[1] equals 1, otherwise guide
        /// 13.
        /// </summary>
        private void GuidePNCHome(int id)
        {
            if (id == 1)
            {
                if (Client.Ins.MergeForest.HumanOwned[1] == 1)
                {
                    Client.Ins.DialogQueue.Enqueue(() => {
                        Client.Ins.Guide.JudgeIsGuiding(12);
                        }, DialogType.Guide, "有人有地标");
                    //有人 继续引导
                }
                else
                {
                    Client.Ins.DialogQueue.Enqueue(() => {
                        Client.Ins.Guide.JudgeIsGuiding(13);
                    }, DialogType.Guide, "没人有地标");
                    //无人 引导第一个npc
                }
            }
        }

        /// <summary>
        /// Returns the end timestamp of the item at the head of the building's queue, or 0 when the
        /// building has no queue. Its time comes from that item's process config, passed by ref
        /// through CalcVIPProcessTime before being added to the start time.
        /// </summary>
        public long RefreshTimeData(int id) 
        {
            TerrainBuildingProcessInfo info = null;
            this.ProcessInfos.TryGetValue(id, out info);
            if(info == null) 
            {
                return 0;
            }
            TerrainBuildingProcessData data = this.ProcessDatas[info.ProcessID[0]];
            int processTime = data.Time;//物品加工时间
            Client.Ins.VIP.CalcVIPProcessTime(ref processTime);
            long endTime = info.StartProcessTime + processTime;
            // When the head item is due, it is popped, its rewards are queued for collection, and
            // the scene refreshes the building's produce display.
            if (DateTimeExt.ToTimeStamp(DateTime.Now) >= endTime) 
            {
                info.ProcessID.RemoveAt(0);
                for(int i = 0; i < data.RewardNum; i++) 
                {
                    // The collect ID is derived from the building ID: building 2 adds 19 and
                    // building 3 adds 20.
                    this.CollectID.Add(18 + id - 1);
                }
                if(Singleton<TerrainBuildingManager>.Ins != null) 
                {
                    Singleton<TerrainBuildingManager>.Ins.RefreshBuildProduceState(id);
                }
                // The next item starts at the previous end time, not at now, and the recursion
                // settles every item that finished meanwhile. From start 1000 with two 60 second
                // items and now at 1130, assuming the VIP call leaves 60 unchanged, both end by
                // 1120, so the queue is removed and 0 is returned.
                if(info.ProcessID.Count > 0) 
                {
                    info.StartProcessTime = endTime;
                    endTime = RefreshTimeData(id);
                }
                else 
                {
                    endTime = 0;
                    Client.Ins.TerrainBuilding.ProcessInfos.Remove(id);
                }
            }
            return endTime;
        }

        /// <summary>
        /// 加速物品加工
        /// </summary>
        /// <param name="time">加速时长, 加速x分钟传值x*60, 默认传0为使用现在的时间将当前加工的物品加工结束</param>
        public void FinishProcess(int id, int time = 0) 
        {
            TerrainBuildingProcessInfo info = null;
            this.ProcessInfos.TryGetValue(id, out info);
            if (info == null)
            {
                return;
            }
            TerrainBuildingProcessData data = this.ProcessDatas[info.ProcessID[0]];
            long processEndTime = info.StartProcessTime + data.Time;
            long timeStamp = DateTimeExt.ToTimeStamp(DateTime.Now);
            // With a positive time, the item finishes when now plus time passes its end; otherwise
            // its start moves back by time. With end 5000, now 4800 and a 120 second hammer, 4920
            // is short of 5000, so start drops by 120 and the item now ends 120 seconds sooner.
            if(time > 0) 
            {
                if(timeStamp + time > processEndTime) 
                {
                    if(info.ProcessID.Count > 0) 
                    {
                        info.ProcessID.RemoveAt(0);
                        for(int i = 0; i < data.RewardNum; i++) 
                        {
                            this.CollectID.Add(18 + id - 1);
                        }
                        if(info.ProcessID.Count == 0) 
                        {
                            Client.Ins.TerrainBuilding.ProcessInfos.Remove(id);
                        }
                        else 
                        {
                            // The next queued item starts from now, because the finished one ended
                            // early.
                            info.StartProcessTime = DateTimeExt.ToTimeStamp(DateTime.Now);
                        }
                        if(Singleton<TerrainBuildingManager>.Ins != null)
                        {
                            Singleton<TerrainBuildingManager>.Ins.RefreshBuildProduceState(id);
                        }
                    }
                }
                else 
                {
                    info.StartProcessTime -= time;
                }
            }
            else 
            {
                if(info.ProcessID.Count > 0)
                {
                    info.ProcessID.RemoveAt(0);
                    for (int i = 0; i < data.RewardNum; i++)
                    {
                        this.CollectID.Add(18 + id - 1);
                    }
                    if (info.ProcessID.Count == 0)
                    {
                        Client.Ins.TerrainBuilding.ProcessInfos.Remove(id);
                    }
                    else
                    {
                        info.StartProcessTime = DateTimeExt.ToTimeStamp(DateTime.Now);
                    }
                    if (Singleton<TerrainBuildingManager>.Ins != null)
                    {
                        Singleton<TerrainBuildingManager>.Ins.RefreshBuildProduceState(id);
                    }
                }
            }
            // Settles any further items now due and recalculates timing, then notifies listeners
            // of the change.
            RefreshTimeData(id);
            EventProcess.Trigger();
        }

        /// <summary>
        /// 投加材料
        /// </summary>
        /// <param name="id">建筑id</param>
        /// <returns></returns>
        public bool AddMaterial(int id, Item item) 
        {
            // Refuses the item when the building's queue is full. Without a queue, a new one is
            // created starting now; otherwise the item is appended and waits behind the items
            // already there, leaving the start time unchanged.
            if (!this.CheckProcessCanUse(id)) 
            {
                return false;
            }
            Dictionary<int, TerrainBuildingProcessInfo> processDict = null;
            processDict = Client.Ins.TerrainBuilding.ProcessInfos;
            TerrainBuildingProcessInfo info = null;
            int processID = id;
            if (!processDict.ContainsKey(processID)) 
            {
                info = new TerrainBuildingProcessInfo();
                info.BuildingID = processID;
                info.ProcessID = new List<int>();
                info.StartProcessTime = DateTimeExt.ToTimeStamp(DateTime.Now);
                processDict.Add(processID, info);
            }
            else 
            {
                info = processDict[processID];
            }
            info.ProcessID.Add(item.gameItemInfo.ID);
            // The item is added to the queue by its ID, then cleared from its grid and from itself
            // and despawned.
            item.ClearGridData();
            item.ClearSelfData();
            item.DespawnItem();
            RefreshTimeData(id);
            EventProcess.Trigger();
            return true;
        }

        /// <summary>
        /// A building with no queue always accepts an item. Otherwise the queue holds 3 items, one
        /// more at VIP 5 and one more again at VIP 7, so a VIP 6 player gets 4 slots.
        /// </summary>
        public bool CheckProcessCanUse(int buildId) 
        {
            Dictionary<int, TerrainBuildingProcessInfo> processDict = null;
            processDict = Client.Ins.TerrainBuilding.ProcessInfos;
            int processID = buildId;
            int vipLevel = (int)Client.Ins.Player.Me.VipLevel.Level;
            int vip = 5;
            int svip = 7;
            if (!processDict.ContainsKey(processID)) 
            {
                return true;
            }
            else 
            {
                int processNum = 3;
                if(vipLevel >= vip) 
                {
                    processNum += 1;
                }
                if(vipLevel >= svip) 
                {
                    processNum += 1;
                }
                if (processDict[processID].ProcessID.Count < processNum)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only when the building has a queue holding at least one item.
        /// </summary>
        public bool CheckCanSpeedUp(int buildId) 
        {
            Dictionary<int, TerrainBuildingProcessInfo> processDict = Client.Ins.TerrainBuilding.ProcessInfos;
            int processID = buildId;
            if (!processDict.ContainsKey(processID)) 
            {
                return false;
            }
            else 
            {
                if (processDict[processID].ProcessID.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// One row of the TerrainBuildingOrder table, built from the table reader.
    /// </summary>
    public class TerrainBuildingOrderData 
    {
        public int ID;
        public int Star;
        public int MaterialNum;
        public List<int> RewardID;
        public int Min;
        public int Max;
        public TerrainBuildingOrderData(JsonLiteDB.TableReader reader) 
        {
            this.ID = reader["ID"].AsInt();
            this.Star = reader["Star"].AsInt();
            this.MaterialNum = reader["Material"].AsInt();
            // RewardID and RewardNum are read as strings and parsed into int lists by
            // ReadDataHelper.
            this.RewardID = ReadDataHelper.StringToListInt(reader["RewardID"].AsString(), true);
            var numList = ReadDataHelper.StringToListInt(reader["RewardNum"].AsString(), true);
            // The first two RewardNum values become Min and Max, so the column needs at least two
            // numbers or this indexing throws.
            this.Min = numList[0];
            this.Max = numList[1];
        }
    }
}
