/*
 * Holds the per-item state of a merge-forest board object and moves a core subset of it to and
 * from a JSON object and an Auth.PbGood protobuf message. Every property setter stores the value
 * and then calls Client.Ins.SetAndSaveLocalUploadTime with Client.Ins.MergeForest, so loading
 * through InitData or InitProtobuf fires that call once per assigned field. ToJson and ToProtobuf
 * build a fresh container and delegate to the virtual WriteJson and WriteProtobuf. Like the two
 * Init methods, these writers cover only seven fields: lock, collect and chop counts, fog lock,
 * eradicate flag, next grow time and finish time. The rest of the state, such as building, reward,
 * grid index and grass values, is not carried by these base methods.
 */
using System;
using GameClient;
using UnityEngine;
using XPlugin.Data.Json;

namespace Game
{
    [Serializable]
    public class GoodsInfo
    {
        /// <summary>
        /// Starts true, so a new item counts as fog-locked until a load or the setter clears it.
        /// </summary>
        private bool isFogAreaLock = true;
        /// <summary>
        /// Set only by the id constructor here; neither Init method nor either writer reads or
        /// writes it.
        /// </summary>
        public int id;
        bool isLock;
        int leftCollectTimes;
        int leftChopTimes;

        int isEradicate;
        long nextGrowTime;//物品下次生长时间

        long nextFinishTime;//物品生长时间

        /// <summary>
        /// Defaults to -1 rather than 0; apart from its own property, nothing in this class uses
        /// it.
        /// </summary>
        long allTimes = -1;

        long targetLeftTime;
        
        public bool IsLock
        {
            get => isLock;
            set
            {
                isLock = value;
                // Every setter below follows this same store-then-call pattern. Assigning a
                // backing field directly skips the call, so code that needs the call must go
                // through the property.
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }

        public int LeftCollectTimes
        {
            get => leftCollectTimes;
            set
            {
                leftCollectTimes = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }

        public int LeftChopTimes
        {
            // The value never goes below -1, on both read and write. Setting -5 stores -1, and the
            // getter applies the same floor again.
            get => Mathf.Max(-1, leftChopTimes);
            set
            {
                leftChopTimes = Mathf.Max(-1, value);
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }

        public bool IsFogAreaLock
        {
            get => isFogAreaLock;
            set
            {
                isFogAreaLock = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }

        public int IsEradicate
        {
            get => isEradicate;
            set
            {
                isEradicate = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }

        public long NextGrowTime
        {
            get => nextGrowTime;
            set
            {
                nextGrowTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }

        public long NextFinishTime
        {
            get => nextFinishTime;
            set
            {
                nextFinishTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }

        public long AllTimes
        {
            get => allTimes;
            set
            {
                allTimes = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }

        public long TargetLeftTime
        {
            get => targetLeftTime;
            set
            {
                targetLeftTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }
        /// <summary>
        /// This field and the ones after it are not handled by the base InitData, InitProtobuf,
        /// WriteJson or WriteProtobuf.
        /// </summary>
        bool isBuilding;
        public bool IsBuilding
        {
            get => isBuilding;
            set
            {
                isBuilding = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }
        bool isBuildFinish;
        public bool IsBuildFinish
        {
            get => isBuildFinish;
            set
            {
                isBuildFinish = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }
        bool isChopping;
        public bool IsChopping
        {
            get => isChopping;
            set
            {
                isChopping = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }
        bool isCanGetReward;
        public bool IsCanGetReward
        {
            get => isCanGetReward;
            set
            {
                isCanGetReward = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }
        bool isCheckedWait;
        public bool IsCheckedWait
        {
            get => isCheckedWait;
            set
            {
                isCheckedWait = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }
        int rewardIndex;
        public int RewardIndex
        {
            get => rewardIndex;
            set
            {
                rewardIndex = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }

        /// <summary>
        /// The setter keeps the caller's array reference. Later changes to the array's elements do
        /// not pass through the setter and do not trigger the upload-time call.
        /// </summary>
        int[] rewardsArr;
        public int[] RewardsArr
        {
            get => rewardsArr;
            set
            {
                rewardsArr = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }
        
        bool isCanCollect;
        public bool IsCanCollect
        {
            get => isCanCollect;
            set
            {
                isCanCollect = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }

        bool tokenCanCollect;

        public bool TokenCanCollect
        {
            get => tokenCanCollect;
            set
            {
                tokenCanCollect = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }
        
        int rightDownGridIndex;
        public int RightDownGridIndex
        {
            get => rightDownGridIndex;
            set
            {
                rightDownGridIndex = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }
        
        int leftDownGridIndex;
        public int LeftDownGridIndex
        {
            get => leftDownGridIndex;
            set
            {
                leftDownGridIndex = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }
        
        int rightUpGridIndex;
        public int RightUpGridIndex
        {
            get => rightUpGridIndex;
            set
            {
                rightUpGridIndex = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }
        
        int leftUpGridIndex;
        public int LeftUpGridIndex
        {
            get => leftUpGridIndex;
            set
            {
                leftUpGridIndex = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }

        bool isWithered;
        
        public bool IsWithered
        {
            get => isWithered;
            set
            {
                isWithered = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            } 
        }
        
        bool canCollection;
        public bool CanCollection
        {
            get => canCollection;
            set
            {
                canCollection = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            } 
        }
        
        int grassNum;
        public int GrassNum
        {
            get => grassNum;
            set
            {
                grassNum = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }
        
        /// <summary>
        /// Unlike the long time fields above, this time value is a float.
        /// </summary>
        float grassTime;
        public float GrassTime
        {
            get => grassTime;
            set
            {
                grassTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MergeForest);
            }
        }
        
        /// <summary>
        /// Leaves id at 0 and every field at its initializer or default value.
        /// </summary>
        public GoodsInfo()
        {
        }

        public GoodsInfo(int id)
        {
            this.id = id;
        }

        /// <summary>
        /// Each assignment goes through its property, so one load fires the upload-time call seven
        /// times. The lock flags map 0 to false and any other integer to true; for example, isLock
        /// 2 gives true.
        /// </summary>
        public virtual void InitData(JObject json)
        {
            IsLock = json["isLock"].OptInt() == 0 ? false : true;
            LeftCollectTimes = json["CollectTimes"].OptInt();
            // LeftCollectTimes is passed to OptInt here, so CollectTimes must be loaded on the
            // line above first. The result then gets the -1 floor of the LeftChopTimes setter.
            LeftChopTimes = json["ChopTimes"].OptInt(LeftCollectTimes);
            IsFogAreaLock = json["FogLock"].OptInt() == 0 ? false : true;
            IsEradicate = json["isEradicate"].OptInt();
            NextGrowTime = json["nextGrowTime"].OptLong();
            // The JSON key is finishTime, not nextFinishTime, matching the key WriteJson emits.
            NextFinishTime = json["finishTime"].OptLong();
        }

        /// <summary>
        /// Mirrors InitData field for field, but takes values straight from the message with no
        /// int-to-bool mapping and no OptInt fallback. LeftChopTimes still gets the -1 floor.
        /// </summary>
        public virtual void InitProtobuf(Auth.PbGood pb)
        {
            IsLock = pb.IsLock;//物品是否被锁
            LeftCollectTimes = pb.CollectTimes;
            LeftChopTimes = pb.ChopTimes;
            IsFogAreaLock = pb.FogLock;
            IsEradicate = pb.IsEradicate;
            NextGrowTime = pb.NextGrowTime;
            NextFinishTime = pb.FinishTime;
        }

        /// <summary>
        /// Returns a new JObject filled by the virtual WriteJson, so any keys an override adds also
        /// appear here.
        /// </summary>
        public JObject ToJson()
        {
            JObject jObject = new JObject();
            WriteJson(jObject);
            return jObject;
        }

        /// <summary>
        /// Returns a new message filled by the virtual WriteProtobuf, so an override's extra fields
        /// are included too.
        /// </summary>
        public Auth.PbGood ToProtobuf()
        {
            var pbUser = new Auth.PbGood();
            WriteProtobuf(pbUser);
            return pbUser;
        }
        
        /// <summary>
        /// Writes most keys only when they differ from the default. isLock and FogLock appear only
        /// when true, and are then always 1. CollectTimes, nextGrowTime and finishTime appear only
        /// when nonzero, and isEradicate only when it equals 1. A freshly built item therefore
        /// yields just ChopTimes and FogLock, because isFogAreaLock starts true.
        /// </summary>
        public virtual void WriteJson(JObject json)
        {
            if (IsLock)
                json["isLock"] = IsLock ? 1 : 0;//物品是否被锁
            
            if (LeftCollectTimes != 0)
                json["CollectTimes"] = LeftCollectTimes;
            
            // ChopTimes is the one key written every time, even when it is 0 or -1.
            json["ChopTimes"] = LeftChopTimes;
            
            if (IsFogAreaLock)
                json["FogLock"] = IsFogAreaLock ? 1 : 0;
            
            if (IsEradicate == 1)
                json["isEradicate"] = IsEradicate;
            
            if (NextGrowTime != 0)
                json["nextGrowTime"] = NextGrowTime;
            
            if (NextFinishTime != 0)
                json["finishTime"] = NextFinishTime;
        }

        /// <summary>
        /// Unlike WriteJson, this assigns all seven fields every time, default values included.
        /// </summary>
        public virtual void WriteProtobuf(Auth.PbGood pbGood)
        {
            pbGood.IsLock = IsLock;//物品是否被锁
            pbGood.CollectTimes = LeftCollectTimes;
            pbGood.ChopTimes = LeftChopTimes;
            pbGood.FogLock = IsFogAreaLock;
            pbGood.IsEradicate = IsEradicate;
            pbGood.NextGrowTime = NextGrowTime;
            pbGood.FinishTime = NextFinishTime;
        }
    }
}
