/*
 * Holds the state of one board cell (whether it is a cell at all, three lock flags, emptiness,
 * area, index and the UID of the item on it) and converts it to and from a JSON object and an
 * Auth.PbGrids protobuf message. Each property setter calls Client.Ins.SetAndSaveLocalUploadTime
 * with MergeForest when that board exists. So every change, including those made by the
 * constructors and the two Init methods, marks the board as locally modified. The item UID is kept
 * in tempItemId so it can be stored and restored without an Item object being attached.
 */
using System;
using GameClient;
using XPlugin.Data.Json;

namespace Game
{
    [Serializable]
    public class GridInfo
    {
        private bool isGrid; //是否是格子
        private bool isLock; //grid是否加锁
        private bool isAreaLock; //Area是否加锁
        private bool isFogLock; //Fog是否加锁
        private GridArea area; //区域
        private int index; //索引

        private bool isEmpty; //是否为空
        /// <summary>
        /// Private, but Unity's serializer still stores it because of this attribute.
        /// </summary>
        [UnityEngine.SerializeField]
        private Item currentItem; //格子上的物品
        public Item CurrentItem
        {
            get { return currentItem; }
            set
            {
                currentItem = value;
                // The UID is mirrored into tempItemId because both serializers read tempItemId,
                // not the Item; null maps to -1, the "no item" value.
                if (currentItem != null)
                {
                    tempItemId = currentItem.gameItemInfo.UID;
                }
                else
                {
                    tempItemId = -1;
                }
                // 对棋盘数据进行修改，调用保存方法;
                if (Client.Ins != null && Client.Ins.MergeForest != null)
                {
                    Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
                }
            }
        }

        /// <summary>
        /// InitData and InitProtobuf assign this directly, leaving CurrentItem null after loading.
        /// A direct assignment skips the save call that the properties make.
        /// </summary>
        public int tempItemId = -1;

        public bool IsGrid
        {
            get { return isGrid; }
            set
            {
                isGrid = value;
                if (Client.Ins.MergeForest != null)
                {
                    Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
                }
            }
        }

        public bool IsLock
        {
            get { return isLock; }
            set
            {
                isLock = value;
                // 对棋盘数据进行修改，调用保存方法;
                if (Client.Ins != null && Client.Ins.MergeForest != null)
                {
                    Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
                }
            }
        }

        public bool IsAreaLock
        {
            get { return isAreaLock; }
            set
            {
                isAreaLock = value;
                // 对棋盘数据进行修改，调用保存方法;
                if (Client.Ins != null && Client.Ins.MergeForest != null)
                {
                    Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
                }
            }
        }

        public bool IsFogLock
        {
            get { return isFogLock; }
            set
            {
                isFogLock = value;
                // 对棋盘数据进行修改，调用保存方法;
                if (Client.Ins != null && Client.Ins.MergeForest != null)
                {
                    Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
                }
            }
        }

        public GridArea Area
        {
            get { return area; }
            set
            {
                area = value;
                // 对棋盘数据进行修改，调用保存方法;
                if (Client.Ins != null && Client.Ins.MergeForest != null)
                {
                    Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
                }
            }
        }

        public int Index
        {
            get { return index; }
            set
            {
                index = value;
                // 对棋盘数据进行修改，调用保存方法;
                if (Client.Ins != null && Client.Ins.MergeForest != null)
                {
                    Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
                }
            }
        }

        public bool IsEmpty
        {
            get { return isEmpty; }
            set
            {
                isEmpty = value;
                // 对棋盘数据进行修改，调用保存方法;
                if (Client.Ins != null && Client.Ins.MergeForest != null)
                {
                    Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
                }
            }
        }

        /// <summary>
        /// New cells start locked under all three locks and empty, with isGrid false. The flags are
        /// set through the properties, so constructing a cell can trigger saves.
        /// </summary>
        public GridInfo()
        {
            IsLock = true;
            IsAreaLock = true;
            IsFogLock = true;
            IsEmpty = true;
        }

        public GridInfo(int index)
        {
            Index = index;
            IsLock = true;
            IsAreaLock = true;
            IsFogLock = true;
            IsEmpty = true;
        }

        /// <summary>
        /// Each flag is read back as "nonzero means true", and UID falls back to -1. This mirrors
        /// ToJson, which leaves out false flags, a zero area or index, and a -1 UID. Every
        /// assignment runs through a saving setter, apart from tempItemId.
        /// </summary>
        public void InitData(JObject eachGrid)
        {
            IsGrid = eachGrid["Grid"].OptInt() != 0;
            IsLock = eachGrid["Lock"].OptInt() != 0;
            IsAreaLock = eachGrid["AreaLock"].OptInt() != 0;
            IsFogLock = eachGrid["FogLock"].OptInt() != 0;
            IsEmpty = eachGrid["Empty"].OptInt() != 0;
            Area = (GridArea)eachGrid["area"].OptInt();
            Index = eachGrid["index"].OptInt();
            tempItemId = eachGrid["UID"].OptInt(-1);
        }

        /// <summary>
        /// Copies every field from the message; as in InitData, the item UID goes to tempItemId
        /// rather than to CurrentItem.
        /// </summary>
        public void InitProtobuf(Auth.PbGrids pb)
        {
            IsGrid = pb.Grid;
            IsLock = pb.Lock;
            IsAreaLock = pb.AreaLock;
            IsFogLock = pb.FogLock;
            IsEmpty = pb.Empty;
            Area = (GridArea)pb.Area;
            Index = pb.Index;
            tempItemId = pb.UID;
        }
        
        /// <summary>
        /// Writes only values that differ from the defaults InitData assumes. For example, a cell
        /// with IsGrid and IsEmpty true, the lock flags false, Area 0, Index 5 and tempItemId -1
        /// becomes {"Grid":1,"Empty":1,"index":5}.
        /// </summary>
        public JObject ToJson()
        {
            var eachGrid = new JObject();
            if (IsGrid)
            {
                eachGrid["Grid"] = 1;
            }
            if (IsLock)
            {
                eachGrid["Lock"] = 1;
            }
            if (IsAreaLock)
            {
                eachGrid["AreaLock"] = 1;
            }
            if (IsFogLock)
            {
                eachGrid["FogLock"] = 1;
            }
            if (IsEmpty)
            {
                eachGrid["Empty"] = 1;
            }
            // Area is an enum; it is written as its integer value only when that value is nonzero.
            if (Area != 0)
            {
                eachGrid["area"] = (int)Area;
            }
            if (Index != 0)
            {
                eachGrid["index"] = Index;
            }

            if (tempItemId != -1)
            {
                eachGrid["UID"] = tempItemId;
            }

            return eachGrid;
        }

        /// <summary>
        /// Unlike ToJson, every field is set unconditionally, so an empty cell carries UID -1 in
        /// the message.
        /// </summary>
        public Auth.PbGrids ToProtobuf()
        {
            var eachGrid = new Auth.PbGrids()
            {
                Grid = IsGrid, Lock = IsLock, AreaLock = IsAreaLock, FogLock = IsFogLock, Empty = IsEmpty,
                Area = (int)Area,Index = Index,UID = tempItemId
            };
            return eachGrid;
        }
    }
}
