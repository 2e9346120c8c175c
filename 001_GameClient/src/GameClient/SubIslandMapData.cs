/*
 * Reads one row of the side-island stage table into fields. Tile positions, the hero's spawn pose,
 * map and cloud bounds, display and merchant item ids, camera drag limits and fish positions are
 * parsed from delimited strings. An empty optional column leaves its field at its default. Stage
 * detail materials are resolved from the stored item ids through Client.Ins.SubItem on the first
 * request and then cached.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using XPlugin.Data.JsonLiteDB;
using Util;
using XPlugin.Data.Json;

namespace GameClient
{
    //分岛沙盒中的关卡数据结构
    public class SubIslandMapData
    {
        public readonly int Id;
        public int NameId;
        public int MapDescId;
        public int PassStageAvatar;
        public SubIslandWinType WinType;
        public string WinParam;
        /// <summary>
        /// Starts as an empty set, so it is not null even when ForceOpenPoints is empty; the
        /// constructor replaces it only when the column has text.
        /// </summary>
        public HashSet<Vector3Int> ForceOpenPoints = new HashSet<Vector3Int>();
        public Vector3Int StartPoint;
        public Vector3 DefaultHeroPos;
        public Quaternion DefaultHeroRotation;
        public JObject Extra;
        public BoundsInt MapBounds;
        public BoundsInt CloudBounds;
        public string HoneyTreeInfoId;

        /// <summary>
        /// Item ids from MapItem_Res; GetStageDetailMaterials turns them into item data on demand.
        /// </summary>
        private List<int> StageDetailShowItems = new List<int>();
        public List<SubItemData> StageDetailMaterials;
        public int BonfireMaxLevel;

        /// <summary>
        /// Stays null unless CameraLimit holds exactly four '|'-separated entries.
        /// </summary>
        public Vector2[] CameraDragLimit;

        /// <summary>
        /// Both fish positions are null when FishPos is empty, and are otherwise set together from
        /// its two ';'-separated parts.
        /// </summary>
        public Vector3Int? FishIconPos;
        public Vector3Int? HeroFishPos;

        /// <summary>
        /// 商人出售物品ID列表
        /// </summary>
        public List<int> MerchantItemIdList = new List<int>();
        /// <summary>
        /// Read from the LevelUnlock column; 0 when absent.
        /// </summary>
        public int UnlockLevel;

        public SubIslandMapData(JsonLiteDB.TableReader db)
        {
            Id = db["ID"].AsInt();
            NameId = db["Name"].OptInt();
            MapDescId = db["MapDesc"].OptInt();
            PassStageAvatar = db["HeadImg"].AsInt();
            WinType = (SubIslandWinType)db["WinType"].OptInt();
            WinParam = db["WinPar"].OptString();
            var strTiles = db["ForceOpenPoints"].OptString();
            if (!string.IsNullOrEmpty(strTiles))
            {
                ForceOpenPoints = GALTAVIOUtil.GetTilePosListFromString(strTiles).ToHashSet();
            }
            StartPoint = GALTAVIOUtil.ParsePosInt(db["StartPoint"].OptString());
            DefaultHeroPos = GALTAVIOUtil.ParsePos(db["HeroSpawnPos"].OptString());
            DefaultHeroRotation = GALTAVIOUtil.ParseRotation(db["HeroSpawnRotation"].OptString());
            Extra = JObject.OptParse(db["Extra"].OptString());

            var boundsStr = db["MapBounds"].OptString();
            if (!string.IsNullOrEmpty(boundsStr))
            {
                // Six comma-separated ints in the order the BoundsInt constructor takes: xMin,
                // yMin, zMin, then sizeX, sizeY and sizeZ. For example, "0,0,0,10,10,1" gives a
                // 10x10x1 box at the origin. Fewer than six values throws, and a non-numeric value
                // makes int.Parse throw.
                var arr = boundsStr.Split(",");
                MapBounds = new BoundsInt(int.Parse(arr[0]), int.Parse(arr[1]), int.Parse(arr[2]), int.Parse(arr[3]), int.Parse(arr[4]), int.Parse(arr[5]));
            }

            var cloudBoundsStr = db["CloudBounds"].OptString();
            if (!string.IsNullOrEmpty(cloudBoundsStr))
            {
                var arr = cloudBoundsStr.Split(",");
                // Same six-int format as MapBounds; an empty string leaves default bounds.
                CloudBounds = new BoundsInt(int.Parse(arr[0]), int.Parse(arr[1]), int.Parse(arr[2]), int.Parse(arr[3]), int.Parse(arr[4]), int.Parse(arr[5]));
            }
            HoneyTreeInfoId = db["HoneyTreeInfoId"].OptString();
            var showStr = db["MapItem_Res"].OptString();
            if (!string.IsNullOrEmpty(showStr))
            {
                // '|'-separated ids; for example, "101|102" gives [101, 102].
                var strs = showStr.Split("|");
                this.StageDetailShowItems = strs.ToList().ConvertAll(int.Parse);
            }
            SetCameraLimit(db);

            BonfireMaxLevel = db["BonfireMaxLevel"].OptInt();
            // The MapItem_Revive column feeds MerchantItemIdList in the same '|'-separated int
            // format.
            var merchantItemStr = db["MapItem_Revive"].OptString();
            if (!string.IsNullOrEmpty(merchantItemStr))
            {
                var strs = merchantItemStr.Split("|");
                this.MerchantItemIdList = strs.ToList().ConvertAll(int.Parse);
            }
            var fishPos = db["FishPos"].OptString();
            if (!string.IsNullOrEmpty(fishPos))
            {
                // Expects at least two ';'-separated positions. The first is the hero's fishing
                // tile and the second is the fish icon tile.
                var strs = fishPos.Split(";");
                HeroFishPos = GALTAVIOUtil.ParsePosInt(strs[0]);
                FishIconPos = GALTAVIOUtil.ParsePosInt(strs[1]);
            }
            UnlockLevel = db["LevelUnlock"].OptInt();
        }

        public Sprite GetAvatar() => Singleton<Utility>.Ins.GetSpriteByResourcesID(this.PassStageAvatar);

        /// <summary>
        /// 获取关卡详情界面展示的素材
        /// </summary>
        /// <returns></returns>
        public List<SubItemData> GetStageDetailMaterials()
        {
            // Built on the first call and cached. Ids for which Client.Ins.SubItem returns null
            // are skipped, so the list can be shorter than the id list. Because the field is
            // public, a list assigned from outside is returned as is.
            if (StageDetailMaterials == null)
            {
                StageDetailMaterials = new List<SubItemData>();
                foreach (var i in this.StageDetailShowItems)
                {
                    var data = Client.Ins.SubItem[i];
                    if (data != null)
                    {
                        this.StageDetailMaterials.Add(data);
                    }
                }
            }
            return this.StageDetailMaterials;
        }

        /// <summary>
        /// 设置相机视野限制
        /// </summary>
        /// <param name="db"></param>
        private void SetCameraLimit(JsonLiteDB.TableReader db)
        {
            // Any entry count other than four leaves CameraDragLimit unset.
            var str = db["CameraLimit"].OptString().Split("|");
            if (str.Length == 4)
            {
                CameraDragLimit = new Vector2[4];
                CameraDragLimit[0] = GALTAVIOUtil.ParsePosVector2(str[0]);
                CameraDragLimit[1] = GALTAVIOUtil.ParsePosVector2(str[1]);
                CameraDragLimit[2] = GALTAVIOUtil.ParsePosVector2(str[2]);
                CameraDragLimit[3] = GALTAVIOUtil.ParsePosVector2(str[3]);
            }
        }
    }
}
