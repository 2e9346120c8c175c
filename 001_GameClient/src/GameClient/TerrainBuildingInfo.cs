/*
 * Holds one static table row for a terrain building, plus the building's mutable save state.
 * TerrainBuildingData copies a table row into fields and parses its list-valued columns with
 * ReadDataHelper.StringToListInt. TerrainBuildingInfo keeps the saved state behind properties
 * whose setters all call Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.TerrainBuilding), so each
 * assignment stamps the terrain building data. That state round-trips through JSON and through
 * Auth.PbBuilding with matching InitData and To methods. The placement checks compare a material
 * star with the building's Star and its raw material count.
 */
using System.Collections.Generic;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Data.Json;

namespace GameClient
{
    public class TerrainBuildingData
    {
        public int ID;
        public int HumanID;
        public List<int> UpgradeMaterial;
        public List<int> MapID;
        public List<int> MapGridID;
        public int MaxGrid;
        public int PicID;
        public List<int> SpriteLv;
        public int ItemID;
        public List<int> BoxID;
        public List<int> UnlockOrderID;

        /// <summary>
        /// Reads columns by name from the current row. UpgradeMaterial, MapID, MapGridID, SpriteLv,
        /// BoxID and UnlockOrderID are stored as text and parsed into int lists, and the other
        /// columns are read as ints.
        /// </summary>
        public TerrainBuildingData(JsonLiteDB.TableReader reader)
        {
            ID = reader["ID"].AsInt();
            HumanID = reader["HumanID"].AsInt();
            UpgradeMaterial = ReadDataHelper.StringToListInt(reader["UpgradeMaterial"].AsString());
            MapID = ReadDataHelper.StringToListInt(reader["MapID"].AsString());
            MapGridID = ReadDataHelper.StringToListInt(reader["MapGridID"].AsString());
            PicID = reader["PicID"].AsInt();
            MaxGrid = reader["MaxGrid"].AsInt();
            SpriteLv = ReadDataHelper.StringToListInt(reader["SpriteLv"].AsString());
            ItemID = reader["ItemID"].AsInt();
            BoxID = ReadDataHelper.StringToListInt(reader["BoxID"].AsString());
            UnlockOrderID = ReadDataHelper.StringToListInt(reader["UnlockOrderID"].AsString());
        }
    }

    public class TerrainBuildingInfo
    {
        private int terrainBuildingID;
        public int TerrainBuildingID
        {
            get => terrainBuildingID;
            set
            {
                terrainBuildingID = value;
                // Assigning stamps the upload time even when the value is unchanged, and both
                // InitData overloads go through each setter, so one load causes seven such calls.
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.TerrainBuilding);
            }
        }

        private TerrainBuildingState buildingState;
        public TerrainBuildingState BuildingState
        {
            get => buildingState;
            set
            { 
                buildingState = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.TerrainBuilding);
            }
        }

        private int star;
        public int Star
        {
            get => star;
            set
            {
                star = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.TerrainBuilding);
            }
        }

        private int rawMaterialNum;
        public int RawMaterialNum
        {
            get => rawMaterialNum;
            set
            {
                rawMaterialNum = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.TerrainBuilding);
            }
        }

        private TerrainBuildingProduceState produceState;
        public TerrainBuildingProduceState ProduceState
        {
            get => produceState;
            set
            {
                produceState = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.TerrainBuilding);
            }
        }

        private float produceCD;
        public float ProduceCD
        {
            get => produceCD;
            set
            {
                produceCD = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.TerrainBuilding);
            }
        }

        //今天已经通过vip加速了，则修改为true,今天过不久后就清除为false，
        private bool hasSpeedUpByVIP;
        public bool HasSpeedUpByVIP
        {
            get => hasSpeedUpByVIP;
            set
            {
                hasSpeedUpByVIP = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.TerrainBuilding);
            }
        }

        /// <summary>
        /// Changes to this list do not pass through a setter, so they stamp no upload time here.
        /// InitData replaces the instance, so a reference taken before loading keeps the old list.
        /// </summary>
        public ObservableList<int> RewardsList = new ObservableList<int>(ObserveType.Main_TerrainBuilding);

        //1条原料 的需求量
        public const int TotalNeedRawMaterialNum =1;

        /// <summary>
        /// Bypasses the setters, so all fields stay at their defaults and no upload time is
        /// stamped.
        /// </summary>
        public TerrainBuildingInfo()
        {

        }

        /// <summary>
        /// Sets the ID and the Lock state through the setters, which stamps the upload time twice.
        /// </summary>
        public TerrainBuildingInfo(int ID)
        {
            TerrainBuildingID = ID;
            BuildingState = TerrainBuildingState.Lock;
        }

        //判断角色是否能够放置
        public bool HasPutMaterial(int materialStar)
        {
            // Only a building in the HaveNPC state can pass. For example, with Star 3, material
            // star 2 gives false and 4 gives true, while 3 gives true only once RawMaterialNum has
            // reached TotalNeedRawMaterialNum.
            if (BuildingState == TerrainBuildingState.HaveNPC)
            {
                if(Star < materialStar)
                {
                    return false;
                }
                else if (Star == materialStar)
                {
                    return IsRawMaterialFull();
                }
                else
                    return true;
            }
            else
            {
                return false;
            }
        }

        //判断角色是否可以放置当前材料
        public bool IsCurrentNeedMaterial(int materialStar)
        {
            //有npc 星级合适 还能放置材料
            if (BuildingState == TerrainBuildingState.HaveNPC && Star == materialStar && !IsRawMaterialFull())
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //判断该角色是否已放完原料
        public bool IsRawMaterialFull()
        {
            // With the requirement at 1, a count of 1 or more is full, and 0 or a negative count
            // is not.
            return RawMaterialNum >= TotalNeedRawMaterialNum;
        }

        public bool CanProduce()
        {
            return true;
        }

        public void ClearProduceCD()
        {
            // Goes through the ProduceCD setter, so clearing the cooldown also stamps the upload
            // time.
            ProduceCD = 0;
        }

        #region data

        public void InitData(JObject json)
        {
            // Keys match those written by ToJson. Enum fields are stored as their int values and
            // cast back without range checks.
            TerrainBuildingID = json["ID"].OptInt();
            BuildingState = (TerrainBuildingState)json["State"].OptInt();
            Star = json["star"].OptInt();
            RawMaterialNum = json["MaterialNum"].OptInt();
            ProduceState = (TerrainBuildingProduceState)json["PState"].OptInt();
            json["lastTime"].OptLong();
            ProduceCD = json["CD"].OptFloat();
            // Any nonzero VIP value loads as true, and ToJson writes 1 or 0.
            HasSpeedUpByVIP = json["VIP"].OptInt() == 0 ? false : true;
            // A new list is made before filling, so a second load replaces the rewards rather than
            // appending to them.
            RewardsList = new ObservableList<int>(ObserveType.Main_TerrainBuilding);
            foreach (var rewardID in json["Rewards"].OptArray())
            {
                RewardsList.Add(rewardID.OptInt());
            }
        }

        public void InitData(Auth.PbBuilding pb)
        {
            TerrainBuildingID = pb.ID;
            BuildingState = (TerrainBuildingState)pb.State;
            Star = pb.Star;
            RawMaterialNum = pb.MaterialNum;
            ProduceState = (TerrainBuildingProduceState)pb.PState;
            var LastTime = pb.LastTime;
            ProduceCD = pb.CD;
            HasSpeedUpByVIP = pb.VIP;
            RewardsList = new ObservableList<int>(ObserveType.Main_TerrainBuilding);
            // A null Rewards collection leaves the list empty instead of throwing.
            if (pb.Rewards != null)
            {
                foreach (var rewardID in pb.Rewards)
                {
                    RewardsList.Add(rewardID);
                }
            }
        }

        public JObject ToJson()
        {
            var json = new JObject();
            json["ID"] = TerrainBuildingID;
            json["State"] = (int)BuildingState;
            json["star"] = Star;
            json["MaterialNum"] = RawMaterialNum;
            json["PState"] = (int)ProduceState;
            json["CD"] = ProduceCD;
            json["VIP"] = HasSpeedUpByVIP ? 1 : 0;

            // Rewards are copied one by one into a JArray in list order.
            var rewards = new JArray();
            foreach (var item in RewardsList)
            {
                rewards.Add(item);
            }
            json["Rewards"] = rewards;

            return json;
        }

        public Auth.PbBuilding ToProtobuf()
        {
            var pb = new Auth.PbBuilding();
            pb.ID = TerrainBuildingID;
            pb.State = (int)BuildingState;
            pb.Star = Star;
            pb.MaterialNum = RawMaterialNum;
            pb.PState = (int)ProduceState;
            pb.CD = ProduceCD;
            // VIP stays a bool in the protobuf form, unlike the 1 or 0 used in JSON.
            pb.VIP = HasSpeedUpByVIP;
            foreach (var rewardID in RewardsList)
            {
                pb.Rewards.Add(rewardID);
            }
            return pb;
        }


        #endregion
    }
}
