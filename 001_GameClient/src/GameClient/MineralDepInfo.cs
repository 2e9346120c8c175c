/*
 * Tracks the player's runtime state for one mine and answers per-level config questions about it.
 * Every property setter stores its value and then calls Client.Ins.SetAndSaveLocalUploadTime on
 * the mineral module, so any change goes through that call, including changes made during
 * construction or loading. The lookup helpers read the module's MineralDepInfo dictionary and
 * MineralDepData config lists. They pick the config row whose level equals the current star level
 * and index its list columns by counters such as ClearTimes. State moves in and out through paired
 * JSON and protobuf methods that use the same set of fields.
 */
using System.Collections.Generic;
using Auth;
using XPlugin.Data.Json;
using Google.Protobuf;

namespace GameClient
{
    public class MineralDepInfo
    {
        private int mineralID;
        public int MineralID
        {
            get { return mineralID; }
            set
            {
                mineralID = value;
                // Every setter below follows the same pattern: write the backing field first, then
                // report the change to the module.
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MineralDep);
            }
        }

        private MineralDepState mineralDepState;
        public MineralDepState MineralDepState
        {
            get { return mineralDepState; }
            set
            {
                mineralDepState = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MineralDep);
            }
        }

        private int mineralStarLevel;
        public int MineralStarLevel
        {
            get { return mineralStarLevel; }
            set
            {
                mineralStarLevel = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MineralDep);
            }
        }

        private int cutTimes;
        public int CutTimes
        {
            get { return cutTimes; }
            set
            {
                cutTimes = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MineralDep);
            }
        }

        private int clearTimes;
        public int ClearTimes
        {
            get { return clearTimes; }
            set
            {
                clearTimes = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MineralDep);
            }
        }

        private long mineralCutTime;
        public long MineralCutTime
        {
            get { return mineralCutTime; }
            set
            {
                mineralCutTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MineralDep);
            }
        }

        private long remineTime;
        public long RemineTime
        {
            get { return remineTime; }
            set
            {
                remineTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MineralDep);
            }
        }

        public int CutNeedTime
        {
            get { return cutNeedTime; }
            set
            {
                cutNeedTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MineralDep);
            }
        }

        /// <summary>
        /// Neither constructor nor InitData/InitProtobuf assigns this field. It is also absent from
        /// ToJson and ToProtobuf, so this class does not persist it.
        /// </summary>
        private int cutNeedTime = 2;//缩短的时间（现在是写死的 如果要更改需要在科技树或者技能效果里面改）

        private int videoTimes;
        public int VideoTimes
        {
            get { return videoTimes; }
            set
            {
                videoTimes = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MineralDep);
            }
        }

        /// <summary>
        /// Starts as an empty observable list tagged Main_MineralDep. The loaders append to it, so
        /// a freshly constructed instance begins with no rewards.
        /// </summary>
        private ObservableList<int> rewardItemID = new ObservableList<int>(ObserveType.Main_MineralDep);
        public ObservableList<int> RewardItemID
        {
            get { return rewardItemID; }
            set
            {
                rewardItemID = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.MineralDep);
            }
        }

        /// <summary>
        /// Leaves every field at its default without touching Client.Ins. The module uses it before
        /// InitData or InitProtobuf fills in the stored values.
        /// </summary>
        public MineralDepInfo()
        {

        }

        /// <summary>
        /// Sets up a new, locked mine at star level 0 with all counters zeroed. Each assignment
        /// goes through a setter, so this makes nine save-time calls and needs Client.Ins to exist.
        /// </summary>
        public MineralDepInfo(int mineralID)
        {
            this.MineralID = mineralID;
            this.MineralDepState = MineralDepState.Lock;
            this.MineralStarLevel = 0;
            this.CutTimes = 0;
            this.MineralCutTime = 0;
            this.ClearTimes = 0;
            this.RewardItemID = new ObservableList<int>(ObserveType.Main_MineralDep);
            this.VideoTimes = 0;
            this.RemineTime = 0;
        }

        /// <summary>
        /// 获得矿井等级
        /// </summary>
        /// <param name="mineralID"></param>
        /// <returns></returns>
        public int NowMineralLevel(int mineralID)
        {
            // Reads the level from the module's stored entry for mineralID, not from this
            // instance, so the id must already be in that dictionary.
            return Client.Ins.MineralDep.MineralDepInfo[mineralID].MineralStarLevel;
        }

        /// <summary>
        /// 获取挖矿结束的时间 矿井升级挖矿时间重新计算
        /// </summary>
        /// <param name="mineralID"></param> 
        /// <returns></returns>
        public long MineralCutEndTime(int mineralID)
        {
            long nowTime = 0;
            MineralDepInfo mineralDepInfo;
            // If the id is missing, TryGetValue leaves mineralDepInfo null and the next line
            // dereferences it, so callers must pass a known id.
            Client.Ins.MineralDep.MineralDepInfo.TryGetValue(mineralID, out mineralDepInfo);
            nowTime = mineralDepInfo.MineralCutTime;
            // Zero means no end time has been fixed yet. The end time is computed once and stored:
            // server time 1000 plus a cut time of 300 stores 1300. Later calls return 1300 until
            // MineralCutTime is set back to 0.
            if (nowTime == 0)
            {
                nowTime = mineralDepInfo.MineralCutTime = Utility.Ins.ServerTime + GetNowCutTime(mineralID);
            }
            return nowTime;
        }

        /// <summary>
        /// 获取挖到下一个矿时间
        /// </summary>
        /// <param name="mineralID"></param>
        /// <returns></returns>
        public long GetNowCutTime(int mineralID)
        {
            // A nonzero RemineTime on this instance is a cached result and is returned as is.
            // Config, month-card and VIP changes therefore only take effect after RemineTime is
            // reset to 0.
            if (RemineTime != 0)
            {
                return RemineTime;
            }
            MineralDepInfo info;
            Client.Ins.MineralDep.MineralDepInfo.TryGetValue(mineralID, out info);
            List<MineralDepData> mineralDepDatas;
            Client.Ins.MineralDep.MineralDepData.TryGetValue(mineralID, out mineralDepDatas);
            // Finds the row for the current star level. If no row matches, the method returns -1
            // and caches nothing.
            for (int i = 0; i < mineralDepDatas.Count; i++)
            {
                if (mineralDepDatas[i].MineralLevel == NowMineralLevel(mineralID))
                {
                    // ClearTimes selects the entry in the pipe-separated ClearTime list, so it
                    // must stay below that list's length.
                    int needTime = mineralDepDatas[i].ClearTime[info.ClearTimes];
                    if (Client.Ins.Shop.GetMonthBCardIsOpen())
                    {
                        // With the month card active, the time is scaled down and floored: 600
                        // with MonthTicketPerTime 0.2 gives 480.
                        needTime = (int)UnityEngine.Mathf.Floor(needTime * (1f - Client.Ins.MergeForest.MonthTicketPerTime));
                    }
                    // The VIP module may adjust needTime in place after the card reduction, so the
                    // two adjustments apply in this order.
                    Client.Ins.VIP.CalcVIPBuildTime(ref needTime);
                    // Caching the final value also triggers the save-time call through the setter.
                    RemineTime = needTime;
                    return needTime;
                }
            }
            return -1;
        }

        /// <summary>
        /// 获取当前等级挖矿采集的总次数
        /// </summary>
        /// <param name="mineralID"></param>
        /// <returns></returns>
        public int GetAllCutCount(int mineralID)
        {
            List<MineralDepData> mineralDepDatas;
            Client.Ins.MineralDep.MineralDepData.TryGetValue(mineralID, out mineralDepDatas);
            // Uses the same scan as GetNowCutTime: the first row whose level equals the current
            // star level wins, and -1 means no row matched.
            for (int i = 0; i < mineralDepDatas.Count; i++)
            {
                if (mineralDepDatas[i].MineralLevel == NowMineralLevel(mineralID))
                {
                    return mineralDepDatas[i].CutTimes;
                }
            }
            return -1;
        }

        /// <summary>
        /// 查询当前挖矿次数需要的工人数量 Actpoint 
        /// </summary>
        /// <param name="mineralID"></param>
        /// <returns></returns>
        public int GetCutPowers(int mineralID)
        {
            List<MineralDepData> mineralDepDatas;
            Client.Ins.MineralDep.MineralDepData.TryGetValue(mineralID, out mineralDepDatas);
            for (int i = 0; i < mineralDepDatas.Count; i++)
            {
                if (mineralDepDatas[i].MineralLevel == NowMineralLevel(mineralID))
                {
                    // Here the star level itself indexes Actpoint, so level 2 reads Actpoint[2].
                    // That list needs more entries than the highest star level.
                    return mineralDepDatas[i].Actpoint[NowMineralLevel(mineralID)];
                }
            }
            return -1;
        }

        /// <summary>
        /// 获取该等级每次采集矿石获得的经验
        /// </summary>
        /// <param name="mineralID"></param>
        /// <returns></returns>
        public int GetCutExpeir(int mineralID)
        {
            List<MineralDepData> mineralDepDatas;
            Client.Ins.MineralDep.MineralDepData.TryGetValue(mineralID, out mineralDepDatas);
            for (int i = 0; i < mineralDepDatas.Count; i++)
            {
                if (mineralDepDatas[i].MineralLevel == NowMineralLevel(mineralID))
                {
                    // CutExp is a single value per level, whereas FixExp varies with the clear
                    // count.
                    return mineralDepDatas[i].CutExp;
                }
            }
            return -1;
        }

        /// <summary>
        /// 挖到代替 获取一次矿地有的经验
        /// </summary>
        /// <param name="mineralID"></param>
        /// <returns></returns>
        public int GetFixExpeir(int mineralID)
        {
            MineralDepInfo mineralDepInfo;
            Client.Ins.MineralDep.MineralDepInfo.TryGetValue(mineralID, out mineralDepInfo);
            // The clear count comes from the module's stored entry and indexes FixExp, so
            // ClearTimes 1 reads FixExp[1] of the current-level row.
            int time = mineralDepInfo.ClearTimes;

            List<MineralDepData> config;
            Client.Ins.MineralDep.MineralDepData.TryGetValue(mineralID, out config);
            for (int i = 0; i < config.Count; i++)
            {
                if (config[i].MineralLevel == NowMineralLevel(mineralID))
                {
                    return config[i].FixExp[time];
                }
            }
            return -1;
        }

        /// <summary>
        /// Restores state from the local JSON written by ToJson. Any missing key falls back to 0
        /// through OptInt, so a missing State becomes the MineralDepState member with value 0.
        /// </summary>
        public void InitData(JObject json)
        {
            this.MineralID = json["ID"].OptInt(0);
            this.MineralDepState = (MineralDepState)json["State"].OptInt(0);
            this.MineralStarLevel = json["Level"].OptInt(0);
            this.CutTimes = json["CutTimes"].OptInt(0);
            this.MineralCutTime = json["MineralCutTime"].OptInt(0);
            this.RemineTime = json["RemineTime"].OptInt(0);
            this.ClearTimes = json["ClearTimes"].OptInt(0);
            this.VideoTimes = json["VideoTimes"].OptInt(0);
            // Rewards are appended to the existing list rather than replacing it, so calling this
            // on a fresh instance yields exactly the stored ids.
            foreach (var item in json["Rewards"].OptArray())
            {
                this.RewardItemID.Add(item.AsInt());
            }
        }

        /// <summary>
        /// Protobuf counterpart of InitData with the same fields. The state is cast from its stored
        /// int to MineralDepState.
        /// </summary>
        public void InitProtobuf(PbMineralDepInfo pb)
        {
            this.MineralID = pb.MineralID;
            this.MineralDepState = (MineralDepState)pb.MineralDepState;
            this.MineralStarLevel = pb.MineralStarLevel;
            this.CutTimes = pb.CutTimes;
            this.MineralCutTime = pb.MineralCutTime;
            this.RemineTime = pb.RemineTime;
            this.ClearTimes = pb.ClearTimes;
            this.VideoTimes = pb.VideoTimes;
            // Rewards are appended only when the repeated field is present.
            if (pb.Rewards != null)
            {
                foreach (var item in pb.Rewards)
                {
                    this.RewardItemID.Add(item);
                }
            }
        }

        /// <summary>
        /// Writes the same keys that InitData reads back, with the state stored as its int value
        /// and the rewards as a JSON array of ids, so the two round-trip.
        /// </summary>
        public JObject ToJson()
        {
            var json = new JObject();
            json["ID"] = (JToken)this.MineralID;
            json["State"] = (JToken)(int)this.MineralDepState;
            json["Level"] = (JToken)this.MineralStarLevel;
            json["CutTimes"] = (JToken)this.CutTimes;
            json["MineralCutTime"] = (JToken)this.MineralCutTime;
            json["RemineTime"] = (JToken)this.RemineTime;
            json["ClearTimes"] = (JToken)this.ClearTimes;
            json["VideoTimes"] = (JToken)this.VideoTimes;
            JArray array = new JArray();
            foreach (var item in this.RewardItemID)
            {
                array.Add((JToken)item);
            }
            json["Rewards"] = array;
            return json;
        }


        /// <summary>
        /// Builds the upload message from the same fields as ToJson. The collection initializer
        /// adds every reward id to the message's Rewards field in list order.
        /// </summary>
        public PbMineralDepInfo ToProtobuf()
        {
            var pb = new PbMineralDepInfo()
            {
                MineralID = this.MineralID,
                MineralDepState = (int)this.MineralDepState,
                MineralStarLevel = this.MineralStarLevel,
                CutTimes = this.CutTimes,
                MineralCutTime = this.MineralCutTime,
                RemineTime = this.RemineTime,
                ClearTimes = this.ClearTimes,
                VideoTimes = this.VideoTimes,
                Rewards = { this.RewardItemID }
            };
            return pb;
        }
    }
}
