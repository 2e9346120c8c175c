/*
 * Holds the persistent fields of one merge-forest board item and converts them to and from JSON
 * and protobuf. Every property setter, the grid setter included, calls
 * Client.Ins.SetAndSaveLocalUploadTime for the MergeForest module, so loading through the setters
 * triggers it as well. GoodsInfoFactory builds the type-specific goodsInfo from ID and Type, and
 * that object then fills itself from the nested data. CorrectChopData repairs chop items that have
 * no chops left and no collectable reward.
 */
using System;
using Auth;
using GameClient;
using UnityEngine;
using XPlugin.Data.Json;

namespace Game
{
    /// <summary>
    /// 存储神奇森林里具体物品的信息
    /// </summary>
    [Serializable]
    public class GameItemInfo
    {
        /// <summary>
        /// Stays -1 until assigned.
        /// </summary>
        private int uid = -1; //本对象的UID，兼容协议V3以后
        private int id;
        private int level;
        private int shape;
        private MergeForestItemType type;
        /// <summary>
        /// 是否处于云朵盖着的状态
        /// </summary>
        public bool IsUnderCloud;

        private Vector3 oldPosition;
        /// <summary>
        /// Serialized by Unity and changed through CurrentGridItem, which keeps nowIndex in step
        /// with it.
        /// </summary>
        [SerializeField] private GridItem currentGridItem;

        /// <summary>
        /// GoodsInfo只有基于GoodsInfo基类的具体类型才会有实例化值
        /// </summary>
        public GoodsInfo goodsInfo;

        /// <summary>
        /// 内容变化为临时的内容
        /// </summary>
        public int nowIndex = -1;

        /// <summary>
        /// 内容变化为临时的内容
        /// </summary>
        public GridItem CurrentGridItem
        {
            get => currentGridItem;
            set
            {
                // Assigning a grid copies its index into nowIndex; assigning null resets nowIndex
                // to -1.
                currentGridItem = value;

                if (currentGridItem != null)
                {
                    nowIndex = currentGridItem.gridInfo.Index;
                }
                else
                {
                    nowIndex = -1;
                }

                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }

        public int UID
        {
            get => uid;
            set
            {
                uid = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }

        public int ID
        {
            get => id;
            set
            {
                id = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }

        public int Level
        {
            get => level;
            set
            {
                level = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }

        public int Shape
        {
            get => shape;
            set
            {
                shape = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }

        public MergeForestItemType Type
        {
            get => type;
            set
            {
                type = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }

        /// <summary>
        /// UIDs of related items; loading appends to this list.
        /// </summary>
        public ObservableList<int> otherItemUIds = new ObservableList<int>(ObserveType.Main_MergeForest);

        public Vector3 OldPosition
        {
            get => oldPosition;
            set
            {
                oldPosition = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }
        
        
        
        public void InitData(JObject json)
        {
            // Loading goes through the setters, so each assignment also calls
            // SetAndSaveLocalUploadTime.
            UID = json["UID"].OptInt();
            ID = json["id"].OptInt();
            Level = json["level"].OptInt();
            Shape = json["shape"].OptInt();
            Type = (MergeForestItemType) json["type"].OptInt();

            var goodsInfoJson = json["goodsInfo"].OptObject();
            //GoodsInfo根据类型来创建不同的对象
            goodsInfo = GoodsInfoFactory.CreateGoodsInfo(ID, Type);
            // The factory picks the GoodsInfo subclass from ID and Type, and that object reads its
            // own nested data.
            goodsInfo.InitData(goodsInfoJson);
            foreach (var token in json["otherUIds"].OptArray())
            {
                otherItemUIds.Add(token.OptInt());
            }
            // A missing index loads as -1, which matches ToJson leaving out negative indexes.
            nowIndex = json["nowIndex"].OptInt(-1);
            // Positions are stored as whole hundredths. ToJson floors them, so x = -1.234 saves as
            // -124 and loads back as -1.24.
            OldPosition = new Vector3(json["PosX"].OptInt() / 100f, json["PosY"].OptInt() / 100f, json["PosZ"].OptInt() / 100f);
            
        }
        
        public void InitProtobuf(PbGameItem pb)
        {
            UID = pb.UID;
            ID = pb.Id;
            Level = pb.Level;
            Shape = pb.Shape;
            Type = (MergeForestItemType)pb.Type;
            PbGood goodsInfoJson = pb.GoodsInfo;
            //GoodsInfo根据类型来创建不同的对象
            goodsInfo = GoodsInfoFactory.CreateGoodsInfo(ID, Type);
            goodsInfo.InitProtobuf(goodsInfoJson);
            foreach (var token in pb.OtherUIds)
            {
                otherItemUIds.Add(token);
            }
            // Protobuf always carries nowIndex, -1 included.
            nowIndex = pb.NowIndex;
            OldPosition = new Vector3(pb.PosX / 100f, pb.PosY / 100f, pb.PosZ / 100f);
        }

        public void CorrectChopData(BaseGoods goods)
        {
            //只检查需要砍伐的枯萎树和树桩
            switch (type)
            {
                case MergeForestItemType.TreeStump:
                case MergeForestItemType.StumpMermaid:
                case MergeForestItemType.StumpCinderella:
                case MergeForestItemType.StumpFrog:
                case MergeForestItemType.SeedTreeStump:
                case MergeForestItemType.PotMermaidStump:
                case MergeForestItemType.PotStumpCinderella:
                case MergeForestItemType.PotStumpFrog:
                    // Stumps with no chops left are marked collectable and keep whatever
                    // RewardsArr already holds.
                    if (goodsInfo.LeftChopTimes == 0 && goodsInfo.IsCanGetReward == false)
                    {
                        goodsInfo.IsCanGetReward = true;
                        //WARN:有概率会是原始奖励数据，那不需要重新生成树枝和对应的奖励记录
                    }

                    break;
                case MergeForestItemType.WitherCandy:
                case MergeForestItemType.WitherWheat:
                case MergeForestItemType.WitherStrawberry:
                case MergeForestItemType.WitherCorn:
                case MergeForestItemType.WitherTomato:
                case MergeForestItemType.WorldTreeWither:
                    if (goodsInfo.LeftChopTimes == 0 && goodsInfo.IsCanGetReward == false)
                    {
                        goodsInfo.IsCanGetReward = true;
                        // Withered plants also get a freshly rolled reward array, but only when
                        // the live goods object is a BaseWitheredPlant.
                        if (goods is BaseWitheredPlant plant)
                        {
                            goodsInfo.RewardsArr = plant.GetClearRewards();
                        }
                    }
                    break;
            }
        }

        public JObject ToJson()
        {
            JObject jObject = new JObject();
            jObject["UID"] = UID;
            jObject["id"] = ID;
            if (Level != 0)
            {
                jObject["level"] = Level;
            }

            if (Shape != 0)
            {
                jObject["shape"] = Shape;
            }

            if (Type != 0)
            {
                jObject["type"] = (int) Type;
            }

            //云朵状态有值才存储（1是未消除状态，0是消除状态）
            if (IsUnderCloud)
            {
                // Written only when true, so the stored value is always 1.
                jObject["UnderCloud"] = IsUnderCloud ? 1 : 0;
            }

            //当前在数组中的位置有值才存储
            if (nowIndex >= 0)
            {
                jObject["nowIndex"] = nowIndex;
            }

            // Floored rather than rounded, so 1.239 saves as 123.
            jObject["PosX"] = (int) Mathf.Floor(OldPosition.x * 100);
            jObject["PosY"] = (int) Mathf.Floor(OldPosition.y * 100);
            jObject["PosZ"] = (int) Mathf.Floor(OldPosition.z * 100);
            //商品信息
            jObject["goodsInfo"] = goodsInfo.ToJson();
            var otherUIdsJArray = new JArray();
            foreach (var otherItemUId in otherItemUIds)
            {
                otherUIdsJArray.Add(otherItemUId);
            }

            jObject["otherUIds"] = otherUIdsJArray;

            return jObject;
        }
        
        /// <summary>
        /// Unlike ToJson, every field is written, including zeros and a nowIndex of -1.
        /// </summary>
        public PbGameItem ToProtobuf()
        {
            return new PbGameItem()
            {
                UID = UID,
                Id = ID,
                Level = Level,
                Shape = Shape,
                Type = (int) Type,
                NowIndex = nowIndex,
                PosX = (int) Mathf.Floor(OldPosition.x * 100),
                PosY = (int) Mathf.Floor(OldPosition.y * 100),
                PosZ = (int) Mathf.Floor(OldPosition.z * 100),
                GoodsInfo = goodsInfo.ToProtobuf(),
                OtherUIds = {otherItemUIds},
            };
        }
    }
}
