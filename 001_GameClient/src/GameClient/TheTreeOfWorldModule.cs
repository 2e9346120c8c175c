/*
 * Runs a timed, ranked world-tree event on the client. InitData loads the task, tier and reward
 * tables from the local database, and InitJson or InitProtobuf then restore saved progress on top
 * of those templates, so the table load has to come first. InitOver either restarts the schedule
 * or pulls the server's schedule, rank and grow points. The current rank's Schedule value picks
 * which grow-reward and ranking-reward lists are current. Grow points move reward boxes in
 * RewardsCollectState from 0 to 1 when a stage target is reached, and to 2 once collected. Most
 * persisted setters also call SetAndSaveLocalUploadTime, and state goes back out through
 * ToJsonValue or ToProtobuf.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Auth;
using Google.Protobuf;
using UI;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Request;
using Action = System.Action;
using Random = UnityEngine.Random;

namespace GameClient
{
    /// <summary>
    /// Holds both the static table data (task templates, tiers, reward rows) and the per-player
    /// event state that is saved under the "WTTask" key.
    /// </summary>
    public class TheTreeOfWorldModule : BaseModule
    {
        /// <summary>
        /// Compared with the version literal in InitOver, ResetSchedule, CheckCanSettle and
        /// ReqCheckIsSettled; a saved value that differs makes InitOver reset the whole schedule on
        /// load.
        /// </summary>
        public string CurVersion;
        
        private bool _firstOpenedWorldTree;
        /// <summary>
        /// Starts at -1 and is written through CurTreeLevelUp with the level held before grow
        /// points are added.
        /// </summary>
        public int curTreeLevelUp = -1;
        /// <summary>
        /// Every reward row, keyed by its ID; Dictionary.Add throws if the table repeats an ID.
        /// </summary>
        private Dictionary<int, WorldTreeRewardData> WorldTreeRewardDatas = new Dictionary<int, WorldTreeRewardData>();
        /// <summary>
        /// Keys 2, 3 and 5 are created in InitData and match the Schedule value of a tier row;
        /// InitDataListByCurRankSchedule copies one of these lists into CurGrowRewardDataList.
        /// </summary>
        public Dictionary<int, List<WorldTreeRewardData>> AllGrowRewardData = new Dictionary<int, List<WorldTreeRewardData>>();//世界树成长对应的奖励数据
        /// <summary>
        /// Filled once from the WorldTreeTier table, one row per rank; GetRankDataByRank reads it
        /// with a fallback row.
        /// </summary>
        private Dictionary<WorldTreeRank,WorldTreeRankData> AllWorldTreeRankData = new Dictionary<WorldTreeRank, WorldTreeRankData>();//全部排行对应的数据
        /// <summary>
        /// Same keys as AllGrowRewardData; the list chosen by the rank's Schedule becomes
        /// CurRankRewardDataList, indexed by ranking position.
        /// </summary>
        private Dictionary<int, List<WorldTreeRewardData>> AllRankingRewardData = new Dictionary<int, List<WorldTreeRewardData>>();//全部排名奖励数据
        /// <summary>
        /// Stages of the current schedule in table order; list position i lines up with
        /// RewardsCollectState[i] in ClickBoxGetRewards and GetCanGetRewards.
        /// </summary>
        public List<WorldTreeRewardData> CurGrowRewardDataList = new List<WorldTreeRewardData>();//当前成长奖励数据
        public List<WorldTreeRewardData> CurRankRewardDataList = new List<WorldTreeRewardData>();
        public List<WorldTreeRewardData> WorldTreeCollect = new List<WorldTreeRewardData>();
        /// <summary>
        /// Rows scanned in table order by GetNutrientsOnCut; the first row whose MaxParameter
        /// covers the input wins.
        /// </summary>
        private List<WorldTreeRewardData> CutData = new List<WorldTreeRewardData>();
        /// <summary>
        /// Rows scanned in table order by GetWeederOnBuild, using the same first-match rule as
        /// CutData.
        /// </summary>
        private List<WorldTreeRewardData> BuildData = new List<WorldTreeRewardData>();
        
        /// <summary>
        /// Total tasks per schedule; RangeOpenTask subtracts TaskCompleteAmount from it and opens
        /// at most five at a time.
        /// </summary>
        public int WorldTreeTaskAmount = 10;
        /// <summary>
        /// Overwritten by InitDataListByCurRankSchedule with the StageTarget of the last current
        /// grow stage.
        /// </summary>
        public int MaxGrowPoint = 4000;
        /// <summary>
        /// Not read or written by any method in this class.
        /// </summary>
        public int MinimemScoreInRank = 20;
        /// <summary>
        /// Task templates read from the table; TreeWorldTasks holds per-player copies made with the
        /// copy constructor, so progress never lands on a template.
        /// </summary>
        private Dictionary<int, TreeWorldTaskData> treeWorldTasks = new Dictionary<int, TreeWorldTaskData>();
        // 临时存储全部ID
        private List<int> tempTasks = new List<int>();
        /// <summary>
        /// Pool of task IDs still available for random opening; RangeOpenTask rebuilds it from
        /// tempTasks and TriggerOpenTask removes each ID it opens.
        /// </summary>
        private List<int> temporary = new List<int>();
        /// <summary>
        /// Currently open tasks for this player, keyed by task ID; this collection is what gets
        /// saved and restored.
        /// </summary>
        public ObservableDictionary<int, TreeWorldTaskData> TreeWorldTasks = new ObservableDictionary<int, TreeWorldTaskData>(ObserveType.Main_WorldTree);
        private List<int> treeWorldTasksOpenedList = new List<int>();

        /// <summary>
        /// One day in seconds (86400); GetNetInfoToLocal adds it to the server's end time to get
        /// the settle end.
        /// </summary>
        private long _settleTime = 1 * 24 * 60 * 60;
        /// <summary>
        /// One day in seconds, added after the settle end to get the end of the preheat phase.
        /// </summary>
        private long _preHeatTime = 1 * 24 * 60 * 60;

        private int taskCompleteAmount;
        /// <summary>
        /// Server start time of the current schedule, passed to the end-of-schedule dialog in
        /// ReqSettle.
        /// </summary>
        private long _curScheduleStartTime;
        
        private long _curScheduleSettleStartTime;
        private long _curScheduleSettleEndTime;
        private long _curPreHeatEndTime;

        /// <summary>
        /// Seconds from server time to settle start, cast to int; it goes negative once settlement
        /// has begun and is only recomputed when times are loaded.
        /// </summary>
        public int TimeLeftToSettle;
        /// <summary>
        /// Seconds from server time to the end of preheat, computed the same way and likewise only
        /// refreshed on load.
        /// </summary>
        public int TimeLeftToPreHeatEnd;
        
        /// <summary>
        /// Set by the settle checks and cleared by ResetSchedule; RefreshRankData switches to
        /// snapshot scores while it is true.
        /// </summary>
        public bool IsSettled;
        private WorldTreeRank _curRank = WorldTreeRank.Newbie;
        /// <summary>
        /// Cleared whenever GetNetInfoToLocal succeeds.
        /// </summary>
        public bool IsNextScheduleReadyConfirm = false;
        
        /// <summary>
        /// This player's server id, taken from the GetInfo response; RefreshRankData uses it to
        /// find and tie-break the player's own row.
        /// </summary>
        private int _curUID;
        private int _curGrowPoint;
        private int _curRankScore;
        
        /// <summary>
        /// One entry per current grow stage, read at index Level - 1 in
        /// CheckWorldTreeLevelUpAndRewardState: 0 not yet earned, 1 claimable, 2 collected.
        /// </summary>
        public ObservableList<int> RewardsCollectState = new ObservableList<int>(ObserveType.Main_WorldTree);
        
        /// <summary>
        /// Recomputed by SetWorldTreeRedPoint and returned to the activity module through
        /// RegisterWorldTreeRedPoint.
        /// </summary>
        public bool IsHaveRedPoint = false;

        /// <summary>
        /// SetTaskRewards replaces this field with another list instance rather than adding to the
        /// existing one.
        /// </summary>
        public ObservableList<int> TaskRewardsList = new ObservableList<int>(ObserveType.Main_WorldTree); //收集的任务奖励道具
        
        private bool cultivateStateEnd = false;

        public static readonly ClientEvent EventTreeWorldTaskOpen = new ClientEvent();
        public static readonly ClientEvent EventTreeWorldTaskChange = new ClientEvent();
        public static readonly ClientEvent EventTreeWorldTaskEnd = new ClientEvent();
        public static readonly ClientEvent EventTreeRankReward = new ClientEvent();
        
        /// <summary>
        /// Saved flag that stops ReqSettle from queuing the coin-transfer dialog a second time.
        /// </summary>
        private bool coinTransferView = false; //第一次结算金币转化弹窗
        
        /// <summary>
        /// Saved flag; ShowEnterRankView sets it on the first grow-point change and ResetSchedule
        /// clears it for a new schedule.
        /// </summary>
        private bool firstShowInRankView = false;

        public int CreateGrassTime = 5; //创建草地调用

        private bool getNewGoodsShowDialogGuide = false;
        
        public bool WorldTreeCanCollect = false;
        public bool CanCreateGrass = false;
        public int Residue;

        /// <summary>
        /// Team ranking rows rebuilt by RefreshRankData, ordered by rank position.
        /// </summary>
        public List<WorldTreeUserRankData> RankingData = new List<WorldTreeUserRankData>();
        /// <summary>
        /// The player's own row, filled at the end of RefreshRankData and read by the
        /// end-of-schedule dialog in ReqSettle.
        /// </summary>
        public WorldTreeUserRankData SelfRankingData = new WorldTreeUserRankData();
        /// <summary>
        /// Snapshot of member id to score. RefreshRankData keeps it up to date outside the settle
        /// phase and reads scores from it during settlement, so the shown ranking stays fixed while
        /// the server moves on.
        /// </summary>
        public ObservableDictionary<int, int> RankingDataAfterSettle = new ObservableDictionary<int, int>(ObserveType.Main_WorldTree);

        /// <summary>
        /// Written by AddWorldTreeGrowPoint with the level before new points are added.
        /// </summary>
        public int CurTreeLevelUp
        {
            set
            {
                curTreeLevelUp = value; 
            }
            get
            {
                return curTreeLevelUp++;
            }
        }
        
        /// <summary>
        /// Setting this, like the other persisted flags below, also records a save time for the
        /// world-tree module.
        /// </summary>
        public bool FirstOpenedWorldTree {
            get {
                return _firstOpenedWorldTree;
            }
            set { 
                _firstOpenedWorldTree = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.WorldTree);
            }
        }
        
        /// <summary>
        /// Count of tasks finished this schedule; RangeOpenTask takes it from WorldTreeTaskAmount,
        /// and ResetSchedule puts it back to 0.
        /// </summary>
        public int TaskCompleteAmount
        {
            get
            {
                return taskCompleteAmount;
            }
            set
            {
                taskCompleteAmount = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.WorldTree);
            }
        }
        
        public long CurScheduleStartTime
        {
            get
            {
                return _curScheduleStartTime;
            }
            set
            {
                _curScheduleStartTime = value;
            }
        }

        /// <summary>
        /// Server time at which growth stops and settlement begins; IsWorldTreeGrowStop and
        /// IsStaySettle both compare against it.
        /// </summary>
        public long CurScheduleSettleStartTime
        {
            get
            {
                return _curScheduleSettleStartTime;
            }
            set
            {
                _curScheduleSettleStartTime = value;
            }
        }

        /// <summary>
        /// Server time at which settlement ends; it is the only schedule time both save formats
        /// store, and the loaders derive settle start from it.
        /// </summary>
        public long CurScheduleSettleEndTime
        {
            get
            {
                return _curScheduleSettleEndTime;
            }
            set
            {
                _curScheduleSettleEndTime = value; 
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.WorldTree);
            }
        }

        /// <summary>
        /// Server time at which the preheat phase ends; IsNextScheduleReady compares against it.
        /// </summary>
        public long CurPreHeatEndTime
        {
            get
            {
                return _curPreHeatEndTime;
            }
            set
            {
                _curPreHeatEndTime = value; 
            }
        }

        /// <summary>
        /// Grow points gained this schedule; ReqAddGrowPoint adds to it only after the server
        /// accepts the points.
        /// </summary>
        public int CurGrowPoint
        {
            get
            { 
                return _curGrowPoint;
            }
            set
            {
                _curGrowPoint = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.WorldTree);
            }
        }
        
        /// <summary>
        /// Current tier; GetRankDataByRank maps it to the tier row whose Schedule picks the current
        /// reward lists.
        /// </summary>
        public WorldTreeRank CurRank
        {
            get
            {
                return _curRank;
            }
            set
            {
                _curRank = value; 
            }
        }
        
        public int CurRankScore
        {
            get
            {
                return _curRankScore;
            }
            set
            {
                _curRankScore = value; 
            }
        }

        /// <summary>
        /// The getter writes a debug log line on every read.
        /// </summary>
        public bool CultivateStateEnd
        {
            get
            {
                Debug.Log(cultivateStateEnd.ToString() + "  cultivateStateEnd");
                return cultivateStateEnd;
            }
            set
            {
                cultivateStateEnd = value; 
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.WorldTree);
            }
        }

        public bool CoinTransferView
        {
            get
            {
                return coinTransferView;
            }
            set
            {
                coinTransferView = value; 
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.WorldTree);
            }
        }
        
        public bool FirstShowInRankView
        {
            get
            {
                return firstShowInRankView;
            }
            set
            {
                firstShowInRankView = value; 
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.WorldTree);
            }
        }
        
        public bool GetNewGoodsShowDialogGuide
        {
            get
            {
                return getNewGoodsShowDialogGuide;
            }
            set
            {
                getNewGoodsShowDialogGuide = value; 
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.WorldTree);
            }
        }
        
        /// <summary>
        /// One above the highest current stage whose target has been reached; stages with a target
        /// of 0 are ignored. Example: targets 100 (Level 1) and 300 (Level 2) with 150 points: the
        /// first stage sets level to 2, the second fails, so the result is 2. GetWorldTreeLevel
        /// gives 1 for the same input.
        /// </summary>
        public int CurTreeLevel
        {
            get
            {
                int level = 1;
                foreach (var t in CurGrowRewardDataList)
                {
                    if (_curGrowPoint >= t.StageTarget && level <= t.Level && t.StageTarget > 0)
                    {
                        level = t.Level + 1;
                    }
                }

                return level;
            }
        }

        /// <summary>
        /// Looks up a template by task ID; gives null when the table has no such task.
        /// </summary>
        public TreeWorldTaskData this[int taskID]
        {
            get
            {
                TreeWorldTaskData taskData;
                treeWorldTasks.TryGetValue(taskID, out taskData);
                
                return taskData;
            }
        }

        /// <summary>
        /// Fills the static tables once, then calls cb synchronously. A second call would throw,
        /// because both the dictionaries and the preset reward-list keys are added with Add.
        /// </summary>
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            TableReader reader = db["WorldTreeTask"].GetReader();
            while (reader.Read())
            {
                TreeWorldTaskData data = new TreeWorldTaskData(reader);
                // Looked up before the Add below, so it can only be non-null if the table itself
                // repeats an ID.
                TreeWorldTaskData ctData = this[data.ID];
                treeWorldTasks.Add(data.ID, data);
                tempTasks.Add(data.ID);
                if (ctData != null)
                    ctData.SetParam(data);
            }

            TableReader tierReader = db["WorldTreeTier"].GetReader();
            while (tierReader.Read())
            {
                WorldTreeRankData worldTreeRankData = new WorldTreeRankData(tierReader);
                AllWorldTreeRankData.Add(worldTreeRankData.Rank, worldTreeRankData);
            }

            TableReader treeReader =  db["EventRewards"].GetReader();
            
            // Keys 2, 3 and 5 are created before the read loop so the type routing can index them
            // directly. Rows with a type not handled below are kept only in WorldTreeRewardDatas.
            AllGrowRewardData.Add(2, new List<WorldTreeRewardData>());
            AllGrowRewardData.Add(3, new List<WorldTreeRewardData>());
            AllGrowRewardData.Add(5, new List<WorldTreeRewardData>());
            AllRankingRewardData.Add(2, new List<WorldTreeRewardData>());
            AllRankingRewardData.Add(3, new List<WorldTreeRewardData>());
            AllRankingRewardData.Add(5, new List<WorldTreeRewardData>());
            while (treeReader.Read())
            {
                WorldTreeRewardData worldTreeRewardData = new WorldTreeRewardData(treeReader);
                WorldTreeRewardDatas.Add(worldTreeRewardData.ID, worldTreeRewardData);
                // Types 11, 12 and 13 go to grow lists 2, 3 and 5; types 31, 32 and 33 go to the
                // ranking lists under the same keys; types 2, 4 and 5 go to the collect, cut and
                // build lists.
                if (worldTreeRewardData.Type == 11)
                {
                    AllGrowRewardData[2].Add(worldTreeRewardData);
                }
                else if (worldTreeRewardData.Type == 12)
                {
                    AllGrowRewardData[3].Add(worldTreeRewardData);
                }
                else if (worldTreeRewardData.Type == 13)
                {
                    AllGrowRewardData[5].Add(worldTreeRewardData);
                }
                else if (worldTreeRewardData.Type == 31)
                {
                    AllRankingRewardData[2].Add(worldTreeRewardData);
                }
                else if (worldTreeRewardData.Type == 32)
                {
                    AllRankingRewardData[3].Add(worldTreeRewardData);
                }
                else if (worldTreeRewardData.Type == 33)
                {
                    AllRankingRewardData[5].Add(worldTreeRewardData);
                }
                else if (worldTreeRewardData.Type == 2)
                {
                    WorldTreeCollect.Add(worldTreeRewardData);
                }
                else if (worldTreeRewardData.Type == 4)
                {
                    CutData.Add(worldTreeRewardData);
                }
                else if (worldTreeRewardData.Type == 5)
                {
                    BuildData.Add(worldTreeRewardData);
                }
            }

            cb?.Invoke();
        }
        
        /// <summary>
        /// Restores the saved JSON form written by ToJsonValue. Unlike InitProtobuf, it normalises
        /// every task state as it loads, and then hands off to InitOver.
        /// </summary>
        public void InitJson(JObject json)
        {
            CurVersion = json["CurVer"].OptString("");
            JObject curTree = json["WT"].OptObject();
            JObject curTreeState = json["TS"].OptObject();
            
            JObject RankingDataAfterSettle1 = json["RankingDataAfterSettle"].OptObject();//世界树快照排行前20名排行
            // Cleared before loading, so entries from an earlier load are not mixed in.
            RankingDataAfterSettle.Clear();
            foreach (var t in RankingDataAfterSettle1)
            {
                // A key that fails to parse becomes id 0.
                int.TryParse(t.Name, out int id);
                RankingDataAfterSettle.Add(id,t.OptInt(0));
            }
            
            // Saved tasks whose ID no longer exists in the task table are skipped, because the
            // indexer returns null for them.
            TreeWorldTasks.Clear();
            foreach (var t in curTree)
            {
                int.TryParse(t.Name, out int key);
                TreeWorldTaskData data = this[key];
                if (data != null)
                {
                    // A copy is made so that saved progress is written onto player data and never
                    // onto the shared template.
                    TreeWorldTaskData newData = new TreeWorldTaskData(data);
                    TreeWorldTasks.Add(newData.ID, newData);
                    //设置当前任务状态
                    foreach (var value in t.OptObject())
                    {
                        int.TryParse(value.Name, out int taskKey);
                        newData.SetParam(taskKey, value.OptInt(0));
                    }

                    //设置当前状态方法
                    foreach (var value in curTreeState)
                    {
                        int.TryParse(value.Name, out int taskKey);
                        newData.SetStateParam(taskKey, (int)value[taskKey]);
                        
                        if (newData.GetCurrentTaskState(taskKey) == TaskState.Rewarded)
                        {
                            newData.SetParam(taskKey, newData.TaskSchedule);
                            continue;
                        }
                        if (newData[taskKey] < newData.TaskSchedule)
                        {
                            newData.SetStateParam(taskKey, (int)TaskState.Doing);
                        }
                        else
                        {
                            newData.SetParam(taskKey, newData.TaskSchedule);
                            newData.SetStateParam(taskKey, (int)TaskState.Completed);
                        }
                    }
                }
            }

            // Entries are appended to whatever RewardsCollectState already holds, in saved order.
            JArray stateArray = json["ColSta"].OptArray();
            for (int i = 0; i < stateArray.Count; i++)
            {
                RewardsCollectState.Add(stateArray[i].OptInt(0));
            }
            
            JArray rewardList = json["ColTaskRewards"].OptArray();
            foreach (var t in rewardList)
            {
                TaskRewardsList.Add(t.OptInt(0));
            }

            // Flags are saved as 0/1 integers; assigning them through the properties also triggers
            // the save-time update.
            FirstOpenedWorldTree = json["IsOpened"].OptInt(0) == 1;
            TaskCompleteAmount = json["TaskComAm"].OptInt(0);
            GetNewGoodsShowDialogGuide = json["TreeGuide"].OptInt(0) == 1;
            CultivateStateEnd = json["CulStaEnd"].OptInt(0) == 1;
            CurGrowPoint = json["CurScore"].OptInt(0);
            CoinTransferView = json["CoinTrans"].OptInt(0) == 1;
            CurPreHeatEndTime = json["SerTime"].OptLong(0);
            CurScheduleSettleEndTime = json["CurEndTime"].OptLong();
            // Settle start is derived as one day before the saved settle end. Example: end
            // 1,000,000 gives start 913,600.
            CurScheduleSettleStartTime = CurScheduleSettleEndTime - 1 * 24 * 60 * 60;
            // Seconds until settle start from current server time; negative if that moment has
            // already passed.
            TimeLeftToSettle = (int)(CurScheduleSettleStartTime - Singleton<Utility>.Ins.ServerTime);
            TimeLeftToPreHeatEnd = (int)(CurPreHeatEndTime - Singleton<Utility>.Ins.ServerTime);
            FirstShowInRankView = json["FirstShow"].OptInt(0) == 1;

            // InitOver is started without being awaited, so this method returns once InitOver
            // reaches its first await.
            InitOver();
        }
        
        /// <summary>
        /// Restores the protobuf form written by ToProtobuf. A null message merges nothing, so
        /// every field keeps its protobuf default. Task states are taken as saved; ToProtobuf
        /// normalises them on the way out instead.
        /// </summary>
        public void InitProtobuf(ByteString msg)
        {
            PbWTTask curTreeTask = new PbWTTask();
            
            if (msg != null)
                curTreeTask.MergeFrom(msg);
            
            CurVersion = curTreeTask.CurVer;
            
            RankingDataAfterSettle.Clear();
            if (curTreeTask.RankingDataAfterSettle != null)
            {
                foreach (var t in curTreeTask.RankingDataAfterSettle)
                {
                    // The indexer overwrites rather than adds, so a repeated key keeps its last
                    // value.
                    RankingDataAfterSettle[t.Key] = t.Value;
                }
            }
            
            TreeWorldTasks.Clear();
            if (curTreeTask.WT != null)
            {
                foreach (var task in curTreeTask.WT)
                {
                    int key = task.Key;
                    TreeWorldTaskData data = this[key];
                    if (data != null)
                    {
                        TreeWorldTaskData newData = new TreeWorldTaskData(data);
                        foreach (var value in task.Value.Infos)
                        {
                            newData.SetParam(value.Key, value.Value);
                        }

                        // A task's states are only applied when the state map has an entry for
                        // that same task ID.
                        if (curTreeTask.TS != null && curTreeTask.TS.ContainsKey(key))
                        {
                            foreach (var value in curTreeTask.TS[key].Infos)
                            {
                                newData.SetStateParam(value.Key, value.Value);
                            }
                        }
                        // If the same task ID appears twice, the later entry replaces the earlier
                        // one and an error is logged.
                        if (TreeWorldTasks.ContainsKey(newData.ID))
                        {
                            Debug.LogError($"Rowan WorldTree Load error {newData.ID}");
                            TreeWorldTasks[newData.ID] = newData;
                        }
                        else
                        {
                            TreeWorldTasks.Add(newData.ID,newData);
                        }
                    }
                }
            }
            
            if (curTreeTask.ColSta != null)
            {
                var stateArray = curTreeTask.ColSta;
                for (int i = 0; i < stateArray.Count; i++)
                {
                    RewardsCollectState.Add(stateArray[i]);
                }
            }

            if (curTreeTask.ColTaskRewards != null)
            {
                foreach (var t in curTreeTask.ColTaskRewards)
                {
                    TaskRewardsList.Add(t);
                }
            }

            FirstOpenedWorldTree = curTreeTask.IsOpened;
            TaskCompleteAmount = curTreeTask.TaskComAm;
            GetNewGoodsShowDialogGuide = curTreeTask.TreeGuide;
            CultivateStateEnd = curTreeTask.CulStaEnd;
            CurGrowPoint = curTreeTask.CurScore;
            CoinTransferView = curTreeTask.CoinTrans;
            CurPreHeatEndTime = curTreeTask.SerTime;
            CurScheduleSettleEndTime = curTreeTask.CurEndTime;
            // Settle start is derived from the saved end time in the same way as the JSON path.
            CurScheduleSettleStartTime = CurScheduleSettleEndTime - 1 * 24 * 60 * 60;
            TimeLeftToSettle = (int)(CurScheduleSettleStartTime - Singleton<Utility>.Ins.ServerTime);
            TimeLeftToPreHeatEnd = (int)(CurPreHeatEndTime - Singleton<Utility>.Ins.ServerTime);
            FirstShowInRankView = curTreeTask.FirstShow;
            
            InitOver();
        }

        /// <summary>
        /// Runs after either load path. It opens random tasks if none were restored and recomputes
        /// the red point. Once the event area is unlocked, a version mismatch triggers a full
        /// reset; otherwise server info is fetched and the current reward lists are rebuilt.
        /// </summary>
        private async Task InitOver()
        {
            if (TreeWorldTasks.Count <= 0)
                RangeOpenTask();
            
            SetWorldTreeRedPoint();


            if (IsUnlock())
            {
                if (!CurVersion.Equals("1.6.0"))
                {
                    // Yields repeatedly until the main dialog exists, so the events and dialogs
                    // below have a UI to act on.
                    while (!MainDialog.Ins)
                    {
                        await Task.Yield();
                    }
                    MergeForestGameModule.EventOnWorldTreeSettle.Trigger();
                    MergeForestGameModule.EventOnMergeWorldTree?.Trigger();
                    // ResetSchedule checks CurVersion before the next line stamps it, so on this
                    // path the schedule-open dialog that ResetSchedule queues for a matching
                    // version is not queued.
                    ResetSchedule();
                    CurVersion = "1.6.0";
                }
                else
                {
                    GetNetInfoToLocal(() =>
                    {
                        InitDataListByCurRankSchedule();
                        // The box count no longer matches when the rank's schedule uses a
                        // different number of stages than the saved state, or when nothing was
                        // saved; in either case all boxes go back to 0.
                        if (RewardsCollectState.Count == 0 ||
                            RewardsCollectState.Count != CurGrowRewardDataList.Count)
                        {
                            ResetGrowRewardBoxState();
                        }
                    });
                }
            }
        }

        public void Ready()
        {
        }

        public void Destroy()
        {
        }

        public EDataType GetDataType()
        {
            return EDataType.GameData;
        }

        #region SAVE

        public string ToJsonKey()
        {
            return "WTTask";
        }

        /// <summary>
        /// Writes the same keys InitJson reads. Only the settle end time is stored, because start
        /// is derived from it on load.
        /// </summary>
        public JObject ToJsonValue()
        {
            JObject json = new JObject();
            
            json["CurVer"] = CurVersion;

            JObject curTreeTask = new JObject();
            foreach (var data in TreeWorldTasks.Values)
            {
                // Each open task is written under its ID twice: its progress here, and its state
                // in the TS object below.
                curTreeTask[data.ID] = data.GetJson();
            }

            json["WT"] = curTreeTask;//已解锁的世界树内容

            JObject RankingDataAfterSettle1 = new JObject();//世界树快照排行前20名排行
            foreach (var data in RankingDataAfterSettle)
            {
                RankingDataAfterSettle1[data.Key] = data.Value;
            }
            json["RankingDataAfterSettle"] = RankingDataAfterSettle1;
            
            JObject curTreeState = new JObject();//状态
            foreach (TreeWorldTaskData data in TreeWorldTasks.Values)
            {
                curTreeState[data.ID] = data.GetState();
            }

            json["TS"] = curTreeState;

            JArray stateArray = new JArray();//奖励状态
            foreach (var state in RewardsCollectState)
            {
                stateArray.Add(state);
            }

            json["ColSta"] = stateArray;
            
            JArray rewardArray = new JArray();//奖励道具
            for (int i = 0; i < TaskRewardsList.Count; i++)
            {
                rewardArray.Add(TaskRewardsList[i]);
            }
            json["ColTaskRewards"] = rewardArray;
            
            json["IsOpened"] = FirstOpenedWorldTree ? 1 : 0;

            json["TreeGuide"] = GetNewGoodsShowDialogGuide ? 1 : 0;
            
            json["TaskComAm"] = TaskCompleteAmount;
            
            json["CurEndTime"] = CurScheduleSettleEndTime;

            json["CulStaEnd"] = CultivateStateEnd ? 1 : 0;
            
            json["CurScore"] = CurGrowPoint;
            
            json["SerTime"] = CurPreHeatEndTime;

            json["FirstShow"] = FirstShowInRankView ? 1 : 0;
            
            json["CoinTrans"] = CoinTransferView ? 1 : 0;
            
            return json;
        }

        /// <summary>
        /// Normalises each open task's state before saving, using the same rule InitJson applies on
        /// load. This changes the live task data, not just the saved copy.
        /// </summary>
        public IMessage ToProtobuf()
        {
            PbWTTask curTreeTask = new PbWTTask();
            
            curTreeTask.CurVer = CurVersion;
           
            
            foreach (TreeWorldTaskData data in TreeWorldTasks.Values)
            {
                // Only the task's own ID is checked. Example: TaskSchedule 5 and progress 3 while
                // not rewarded gives Doing; progress 5 gives Completed with progress held at 5.
                if (data.GetCurrentTaskState(data.ID) == TaskState.Rewarded)
                {
                    data.SetParam(data.ID, data.TaskSchedule);
                }
                else
                {
                    if (data[data.ID] < data.TaskSchedule)
                    {
                        data.SetStateParam(data.ID, (int)TaskState.Doing);
                    }
                    else
                    {
                        data.SetParam(data.ID,data.TaskSchedule);
                        data.SetStateParam(data.ID, (int)TaskState.Completed);
                    }
                }
                curTreeTask.WT.Add(data.ID, data.TaskProtobuf());
                curTreeTask.TS.Add(data.ID, data.StateProtobuf());
            }

            foreach (var value in RewardsCollectState)
            {
                curTreeTask.ColSta.Add(value);
            }
            
            foreach (var saveData in RankingDataAfterSettle)
            {
                // The indexer overwrites, so each snapshot id is written once.
                curTreeTask.RankingDataAfterSettle[saveData.Key] = saveData.Value;
            }

            for (int i = 0; i < TaskRewardsList.Count; i++)
            {
                curTreeTask.ColTaskRewards.Add(TaskRewardsList[i]);
            }
            
            curTreeTask.IsOpened = FirstOpenedWorldTree;
            
            curTreeTask.TreeGuide = GetNewGoodsShowDialogGuide;
            
            curTreeTask.TaskComAm = TaskCompleteAmount;
            
            curTreeTask.CurEndTime = CurScheduleSettleEndTime;
            
            curTreeTask.CulStaEnd = CultivateStateEnd;
            
            curTreeTask.CurScore = CurGrowPoint;

            curTreeTask.SerTime = CurPreHeatEndTime;

            curTreeTask.FirstShow = FirstShowInRankView;
            
            curTreeTask.CoinTrans = CoinTransferView;

            return curTreeTask;
        }

        public void Clear()
        {
        }
        
        #endregion


        // 世界树活动是否解锁
        public bool IsUnlock()
        {
            return Client.Ins.MergeForest.allUnlockFogArea.Contains(GridArea.Area6);
        }

        #region 活动开启结束
        /// <summary>
        /// Sets the persisted first-open flag; the property setter also records the save time.
        /// </summary>
        public void RenewFirstOpen()
        {
            FirstOpenedWorldTree = true;
        }
        #endregion

        #region 世界树活动

        /// <summary>
        /// First opening of the event. The version is stamped first so later version checks pass.
        /// The server start request and then the info fetch run asynchronously, while the reward
        /// lists are rebuilt immediately from the CurRank already loaded.
        /// </summary>
        public void FirstOpenWorldTree()
        {
            Client.Ins.WorldTree.CurVersion = "1.6.0";
            RecordScheduleStartTime(() =>
            {
                GetNetInfoToLocal();
            });
            RenewFirstOpen();
            InitDataListByCurRankSchedule();
            Client.Ins.DialogQueue.Enqueue(() => { Client.Ins.Guide.JudgeIsGuiding((int)GuideEvent.WT_OpenDialog); },
                DialogType.Guide, "世界树引导");
        }
        
        //重置世界树活动
        public void ResetSchedule()
        {
            RecordScheduleStartTime(() =>
            {
                GetNetInfoToLocal(() =>
                {
                    InitDataListByCurRankSchedule();
                    ResetGrowRewardBoxState();
                });
            });
            IsSettled = false;
            FirstShowInRankView = false;
            TaskCompleteAmount = 0;
            // Clears all open tasks and draws a fresh set; TaskCompleteAmount was zeroed just
            // before, so up to five are opened.
            ResetTheTreeTask();
            Client.Ins.MergeForest.SetIsHaveWorldTree(false);
            SetWorldTreeRedPoint();
            RenovateCoinTransferView(false);
            MergeForestGameModule.EventOnMergeWorldTree?.Trigger();
            
            if (CurVersion.Equals("1.6.0"))
            {
                Client.Ins.DialogQueue.Enqueue(() => { TheTreeOfWorldOpenDialog.Show(); },
                    DialogType.Second, "世界树活动");
            }
        }

        /// <summary>
        /// Registers the event as a long-term activity and gives the activity module a red-point
        /// callback that reads IsHaveRedPoint.
        /// </summary>
        public void RegisterWorldTreeActivity(int time)
        {
            ActivityModule.SetLongTermActivity(ActivityType.TreeOfWorld);
            ActivityModule.RegisterRedPoint(ActivityType.TreeOfWorld, RegisterWorldTreeRedPoint);
        }

        /// <summary>
        /// The red point shows if any grow box is claimable. Before growth stops, and only when the
        /// merge-forest module reports no world tree, a Completed task also turns it on.
        /// </summary>
        public void SetWorldTreeRedPoint()
        {
            IsHaveRedPoint = false;
            for (int i = 0; i < RewardsCollectState.Count; i++)
            {
                if (RewardsCollectState[i] == 1)
                {
                    IsHaveRedPoint = true;
                }
            }
            if (!Client.Ins.MergeForest.IsHaveWorldTree && !IsWorldTreeGrowStop())
            {
                foreach (var data in TreeWorldTasks)
                {    
                    if (data.Value.GetCurrentTaskState(data.Value.ID) == TaskState.Completed)
                    {
                        IsHaveRedPoint = true;
                    }
                }
            }
        }

         // 停留在世界树界面检查是否有要结算的内容
        public void StayTreeWorldHot(Action cb)
        {
            if (Client.Ins.WorldTree.IsUnlock() && FirstOpenedWorldTree && !IsNextScheduleReady() && (IsWorldTreeGrowStop()))
            {
                CheckCanSettle(() =>
                {
                    IsSettled = true;
                    Settle();
                }, () =>
                {
                    if(IsWorldTreeGrowStop())
                    {
                        IsSettled = true;
                        if (IsSettleEnd())
                        {
                            cb?.Invoke();
                        }
                    }
                });
            }
        }

        private bool RegisterWorldTreeRedPoint()
        {
            return IsHaveRedPoint;
        }
        #endregion

        #region 世界树任务

        /// <summary>
        /// Opens random tasks until the open count reaches the limit: remaining tasks, capped at
        /// five. Example: 7 of 10 completed gives 3; 2 completed gives 8, capped to 5. If enough
        /// tasks are already open, nothing is drawn.
        /// </summary>
        public void RangeOpenTask()
        {
            temporary.Clear();
            for (int i = 0; i < tempTasks.Count; i++)
            {
                temporary.Add(tempTasks[i]);
            }

            int addAmount = WorldTreeTaskAmount - TaskCompleteAmount;
            if (addAmount > 5)
            {
                addAmount = 5;
            }
            // Each draw removes the drawn ID from the pool, so successive draws pick different
            // tasks.
            while (TreeWorldTasks.Count < (addAmount))
            {
                RangeGeTask();
            }
        }

        private void RangeGeTask()
        {
            // The integer form of Random.Range excludes the upper bound, so the index always falls
            // inside the pool.
            int taskRange = Random.Range(0, temporary.Count);
            int taskID = temporary[taskRange];
            TriggerOpenTask(taskID);
        }
        
        /// <summary>
        /// Opens one task by copying its template into TreeWorldTasks, taking the ID out of the
        /// random pool and raising the open event with the task ID.
        /// </summary>
        public void TriggerOpenTask(int taskID)
        {
            TreeWorldTaskData treeWorldTaskData = this[taskID];
            if (treeWorldTasksOpenedList.Contains(taskID) == false && treeWorldTaskData != null)
            {
                TreeWorldTaskData newTreeWorldTaskData = new TreeWorldTaskData(treeWorldTaskData);
                
                TreeWorldTasks.Add(newTreeWorldTaskData.ID, newTreeWorldTaskData);
                temporary.Remove(taskID);
                //打开任务提示
                EventTreeWorldTaskOpen.Trigger(taskID);
            }
        }
        
        public void AddCompleteTaskAmount()
        {
            TaskCompleteAmount += 1;
        }

        /// <summary>
        /// Forwards game event arguments to every open task while the event is unlocked. SetParam
        /// returns true only when a task's progress changed. The first time a Doing task meets its
        /// target, the end event fires and the task moves to Completed; any other change raises the
        /// change event.
        /// </summary>
        public void TriggerCurrentTask(params object[] args)
        {
            if (!IsUnlock())
            {
                return;
            }

            foreach (TreeWorldTaskData data in TreeWorldTasks.Values)
            {
                //因为被触发到了参数改变，才会重新计算
                if (data.SetParam(data, args) == true)
                {
                    //放奖励外面不然会导致一直触发
                    if (data.CheckCompleteTask() == true && data.GetCurrentTaskState(data.ID) == TaskState.Doing)
                    {   
                        Debug.Log("任务完成");
                        EventTreeWorldTaskEnd.Trigger(data.ID);
                        //修改状态
                        data.SetTaskState(data.ID, TaskState.Completed);
                    }
                    else
                    {
                        EventTreeWorldTaskChange.Trigger(data.ID);
                    }
                }
            }
        }

        /// <summary>
        /// Orders open tasks for display: Completed first, then Doing, then Rewarded. Each group
        /// keeps dictionary enumeration order, and tasks in any other state are left out.
        /// </summary>
        public List<TreeWorldTaskData> SortTheTreeOfWorldTask() 
        {
            List<TreeWorldTaskData> all = new List<TreeWorldTaskData>();
            List<TreeWorldTaskData> doList = new List<TreeWorldTaskData>();
            List<TreeWorldTaskData> completeList = new List<TreeWorldTaskData>();
            List<TreeWorldTaskData> rewardedList = new List<TreeWorldTaskData>();
            foreach (var data in TreeWorldTasks)
            {    
                if (data.Value.GetCurrentTaskState(data.Value.ID) == TaskState.Completed)
                {
                    completeList.Add(data.Value);
                }

                if (data.Value.GetCurrentTaskState(data.Value.ID) == TaskState.Doing)
                {
                    doList.Add(data.Value);
                }

                if (data.Value.GetCurrentTaskState(data.Value.ID) == TaskState.Rewarded)
                {
                    rewardedList.Add(data.Value);
                }
            }

            for (int i = 0; i < completeList.Count; i++)
            {
                all.Add(completeList[i]);
            }
            for (int i = 0; i < doList.Count; i++)
            {
                all.Add(doList[i]);
            }
            for (int i = 0; i < rewardedList.Count; i++)
            {
                all.Add(rewardedList[i]);
            }
            return all;
        }

        public void ResetTheTreeTask() 
        {
            TreeWorldTasks.Clear();
            RangeOpenTask();
        }
        
        /// <summary>
        /// Moves every Completed task to Rewarded and adds its TaskRewards item RewardsAmount
        /// times. Example: RewardsAmount 3 adds that item ID three times. The resulting list then
        /// replaces TaskRewardsList rather than being appended to it.
        /// </summary>
        public void MergeWorldTree()
        {
            ObservableList<int> rewardList = new ObservableList<int>(ObserveType.Main_WorldTree);
            
            foreach (var data in TreeWorldTasks)
            {    
                if (data.Value.GetCurrentTaskState(data.Value.ID) == TaskState.Completed)
                {
                    data.Value.SetTaskState(data.Value.ID,TaskState.Rewarded);
                    for (int i = 0; i < data.Value.RewardsAmount; i++)
                    {
                        rewardList.Add(data.Value.TaskRewards);
                    }
                }
            }
            
            SetTaskRewards(rewardList);
        }

        /// <summary>
        /// With isClear the current list is emptied and the argument is ignored; otherwise the
        /// field is pointed at the caller's list.
        /// </summary>
        public void SetTaskRewards(ObservableList<int> list, bool isClear = false)
        {
            if (isClear == true)
            {
                TaskRewardsList.Clear();
                return;
            }
            TaskRewardsList = list;
        }

        #endregion

        #region 单机实验中的部分实现
        /// <summary>
        /// True while the event is unlocked and either growth is still running or settlement has
        /// not yet ended.
        /// </summary>
        public bool isPreview
        {
            get
            {
                return IsUnlock() && (!IsWorldTreeGrowStop() || !IsSettleEnd());
            }
        }
        
        //一次性的获取信息并单机同步
        private void GetNetInfoToLocal(Action callback = null)
        {
            ReqGetNetInfo(response =>
            {
                if (response.Success)
                {
                    JObject obj = response.Ret.OptObject();
                    _curUID = obj["uid"].AsInt();
                    // The rank field is read by its name as an enum value through AsEnum.
                    CurRank = obj["rank"].AsEnum<WorldTreeRank>();
                    CurScheduleStartTime = obj["startTime"].OptLong();
                    CurScheduleSettleStartTime = obj["endTime"].OptLong();
                    CurScheduleSettleEndTime = CurScheduleSettleStartTime + _settleTime;
                    CurPreHeatEndTime = CurScheduleSettleEndTime + _preHeatTime;
                    CurGrowPoint = obj["exp"].OptInt();
                    CurRankScore = obj["score"].OptInt();
                    TimeLeftToSettle = (int)(CurScheduleSettleStartTime - Singleton<Utility>.Ins.ServerTime);
                    TimeLeftToPreHeatEnd = (int)(CurPreHeatEndTime - Singleton<Utility>.Ins.ServerTime);
                    RegisterWorldTreeActivity((int)(CurScheduleSettleEndTime - Singleton<Utility>.Ins.ServerTime));
                    IsNextScheduleReadyConfirm = false;   //注册红点及倒计时结束变成未确定
                    
                    callback?.Invoke();
                }
                else
                {
                    Debug.Log("获取世界树信息失败，10秒后重新获取");
                    Singleton<Utility>.Ins.Delay(() => GetNetInfoToLocal(callback),10f);
                }
            });
        }

        //记录开始时间
        private void RecordScheduleStartTime(System.Action callback)
        {
            ReqRecordStartTime(() =>
            {
                callback?.Invoke();
            });
        }

        //世界树成长是否阻塞到结算
        public bool IsWorldTreeGrowStop()
        {
            return Singleton<Utility>.Ins.ServerTime >= CurScheduleSettleStartTime;
        }

        //是否结算完成
        public bool IsSettleEnd()
        {
            return Singleton<Utility>.Ins.ServerTime >= CurScheduleSettleEndTime;
        }
        
        //是否处于结算阶段
        public bool IsStaySettle()
        {
            return Singleton<Utility>.Ins.ServerTime >= CurScheduleSettleStartTime;
        }

        //check是否可以结算
        public void CheckCanSettle(System.Action canSettleCb, System.Action cannotCb = null)
        {
            if (Client.Ins.MergeForest.IsHaveWorldTree == false || !CurVersion.Equals("1.6.0") ||IsWorldTreeGrowStop() == false)
            {
                if (cannotCb != null)
                {
                    cannotCb();
                    return;
                }
                return;
            }
            ReqCheckIsSettled(cannotCb, canSettleCb);
        }

        //可以再世界树系统结算，会成为第二天目标
        public void Settle()
        {
            ReqSettle();
        }

        //是否接入了预热期
        public bool IsNextScheduleReady()
        {
            return Singleton<Utility>.Ins.ServerTime >= CurPreHeatEndTime;
        }

        //增加当前周期的世界树成长值
        public void AddWorldTreeGrowPoint(int point, Action callback = null)
        {
            CurTreeLevelUp = CurTreeLevel;
            ReqAddGrowPoint(point, () =>
            {
                CheckWorldTreeLevelUpAndRewardState();
                ShowEnterRankView();
                callback?.Invoke();
            });
        }

        public void RefreshRewardsCollectState()
        {
            CheckWorldTreeLevelUpAndRewardState();
        }
        
        /// <summary>
        /// Scans stages from last to first. Every stage whose target is reached and whose box is
        /// still 0 becomes 1, and each such stage fires the upgrade event and shows a level-up
        /// dialog. Crossing two stages in one gain therefore shows two dialogs. The box index is
        /// Level - 1, guarded by the count check.
        /// </summary>
        private void CheckWorldTreeLevelUpAndRewardState()
        {
            for (int i = CurGrowRewardDataList.Count - 1; i >= 0; i--)
            {
                if (CurGrowPoint >= CurGrowRewardDataList[i].StageTarget 
                    && RewardsCollectState.Count > CurGrowRewardDataList[i].Level - 1
                    && RewardsCollectState[CurGrowRewardDataList[i].Level - 1] == 0)
                {
                    RewardsCollectState[CurGrowRewardDataList[i].Level - 1] = 1;//可领取
                    Debug.Log("升级世界树");
                    MergeForestGameModule.EventOnUpgradeWorldTree.Trigger();

                    SetWorldTreeRedPoint();
                    TheTreeOfWorldLevelUpDialog.Show();
                }
            }
        }

        /// <summary>
        /// Queues the describe dialog on the first grow-point change of a schedule; the flag stops
        /// it from being queued again.
        /// </summary>
        private void ShowEnterRankView()
        {
            if (FirstShowInRankView == false)
            {
                //第一次积分变动
                FirstShowInRankView = true;
                Client.Ins.DialogQueue.Enqueue(() => { TheTreeDescribeDialog.Show(1); }, DialogType.Second, "世界树描述");
            }
        }

        /// <summary>
        /// Level of the last stage (scanning down) whose target is met, or 0 if none is. Example:
        /// targets 100 and 300 with 150 points gives 1.
        /// </summary>
        public int GetWorldTreeLevel()
        {
            int level = 0;
            for (int i = CurGrowRewardDataList.Count-1; i >= 0 ; i--)
            {
                if (CurGrowPoint >= CurGrowRewardDataList[i].StageTarget)
                {
                    level = CurGrowRewardDataList[i].Level;
                    return level;
                }
            }
            return level;
        }

        //重置奖励领取状态
        public void ResetGrowRewardBoxState()
        {
            RewardsCollectState.Clear();
            for (int i = 0; i < CurGrowRewardDataList.Count; i++)
            {
                RewardsCollectState.Add(0);
            }
        }

        //获取当前周期的世界树奖励
        public List<int> GetWorldTreeReward()
        {
            List<int> rewardList = new List<int>();
            if (CurGrowRewardDataList.Count == 0)
            {
                CurGrowRewardDataList.AddRange(AllGrowRewardData[GetRankDataByRank(CurRank).Schedule]);
            }
            for (int i = 0; i < CurGrowRewardDataList.Count; i++)
            {
                for (int j = 0; j < CurGrowRewardDataList[i].NumMin.Count; j++)
                {
                    if (!rewardList.Contains(CurGrowRewardDataList[i].ItemID[j]))
                    {
                        rewardList.Add(CurGrowRewardDataList[i].ItemID[j]);
                    }
                }
            }
            return rewardList;
        }

        /// <summary>
        /// Gives the stage whose Level equals index; if several match, the last one wins, and null
        /// means none matched.
        /// </summary>
        public WorldTreeRewardData GetBoxRewardForView(int index)
        {
            WorldTreeRewardData worldTreeRewardData =null;
            foreach (var rewardData in CurGrowRewardDataList)
            {
                if (rewardData.Level == index)
                {
                    worldTreeRewardData = rewardData;
                }
            }

            return worldTreeRewardData;
        }

        /// <summary>
        /// Rolls rewards for every claimable box, marks each one collected (2) and refreshes the
        /// red point. Box i is matched with CurGrowRewardDataList[i] by position.
        /// </summary>
        public List<int> ClickBoxGetRewards()
        {
            List<int> rewards = new List<int>();
            for (int i = 0; i < RewardsCollectState.Count; i++)
            {
                if (RewardsCollectState[i] == 1)
                {
                    var list = GetRewards(CurGrowRewardDataList[i].Level);
                    for (int j = 0; j < list.Count; j++)
                    {
                        rewards.Add(list[j]);
                    }
                    RewardsCollectState[i] = 2;
                }
            }
            
            Client.Ins.WorldTree.SetWorldTreeRedPoint();
            return rewards;
        }
        //获取可以领取的奖励
        public List<int> GetCanGetRewards()
        {
            List<int> rewards = new List<int>();
            for (int i = 0; i < RewardsCollectState.Count; i++)
            {
                if (RewardsCollectState[i] == 1)
                {
                    var list = GetRewards(CurGrowRewardDataList[i].Level);
                    for (int j = 0; j < list.Count; j++)
                    {
                        rewards.Add(list[j]);
                    }
                }
            }
            return rewards;
        }
        
        /// <summary>
        /// For each item of the stage at this level, adds its ID a random number of times. The
        /// upper bound is raised by one to make NumMax inclusive: NumMin 2 and NumMax 4 call
        /// Random.Range(2, 5), giving 2 to 4 copies.
        /// </summary>
        private List<int> GetRewards(int level)
        {
            List<int> rewards = new List<int>();
            for (int i = 0; i < CurGrowRewardDataList.Count; i++)
            {
                if (CurGrowRewardDataList[i].Level == level)
                {
                    for (int j = 0; j < CurGrowRewardDataList[i].NumMin.Count; j++)
                    {
                        int amount = Random.Range(CurGrowRewardDataList[i].NumMin[j], CurGrowRewardDataList[i].NumMax[j] + 1);
                        for (int k = 0; k < amount; k++)
                        {
                            rewards.Add(CurGrowRewardDataList[i].ItemID[j]);
                        }
                    }
                }
            }
            return rewards;
        }

        /// <summary>
        /// Sets every box back to 0 and keeps the count, unlike ResetGrowRewardBoxState, which
        /// rebuilds the list from the stages.
        /// </summary>
        private void ResetRewardState()
        {
            for (int i = 0; i < RewardsCollectState.Count; i++)
            {
                RewardsCollectState[i] = 0;
            }
        }

        //根据排行榜天级获取该段位数据
        public WorldTreeRankData GetRankDataByRank(WorldTreeRank rank)
        {
            WorldTreeRankData worldTreeRankData = null;
            if (AllWorldTreeRankData.ContainsKey(rank))
            {
                AllWorldTreeRankData.TryGetValue(rank, out worldTreeRankData);
                return worldTreeRankData;
            }
            //获取失败返回initial1
            AllWorldTreeRankData.TryGetValue(WorldTreeRank.Newbie1, out worldTreeRankData);
            return worldTreeRankData;
        }

        /// <summary>
        /// Compares the server rank with CurRank and queues a rank-up or rank-down dialog.
        /// endCallback runs only when the request succeeds, whether or not the rank changed.
        /// </summary>
        public void CheckRankChange(Action endCallback)
        {
            ReqGetNetInfo(response =>
            {
                if (response.Success)
                {
                    JObject obj = response.Ret.OptObject();
                    WorldTreeRank newRank = obj["rank"].AsEnum<WorldTreeRank>();
                    
                    WorldTreeRank oldRank = CurRank;
                    // Tiers compare by enum value. CurRank changes immediately, while the rewards
                    // for every tier above oldRank through newRank are granted only when the queued
                    // dialog runs.
                    if (newRank > CurRank)
                    {
                        //段位升级，会把新段位设为当前段位
                        CurRank = newRank;
                        Client.Ins.DialogQueue.Enqueue(()=>
                        {
                            GetTreeReward(oldRank,CurRank);
                            TheTreeOfWorldRankUpDialog.Show(oldRank);
                        }, DialogType.First, "世界树段位升级");
                        
                    }
                    else if (newRank < CurRank)
                    {
                        //段位降级
                        CurRank = newRank;
                        Client.Ins.DialogQueue.Enqueue(()=>
                        {
                            Client.Ins.Player.RefreshAvatarRank();
                            TheTreeOfWorldRankDownDialog.Show(oldRank);
                        }, DialogType.First, "世界树段位降级");
                    }
                    endCallback();
                }
            });
        }
        
        /// <summary>
        /// Returns r1 as a number and the count of defined rank values in [r1, r2). Example: if the
        /// defined values between them were 10, 11 and 20, then r1 10 and r2 20 give count 2. Gaps
        /// in the enum are not counted.
        /// </summary>
        public int[] GetRankDV(WorldTreeRank r1, WorldTreeRank r2)
        {
            int count = 0;
            int[] arr = new int[2];
            for (int i = (int)r1; i < (int)r2; i++)
            {
                if(Enum.IsDefined(typeof(WorldTreeRank), i))
                    count++;
            }
            arr[0] = (int)r1;
            arr[1] = count;
            
            return arr;
        }
        
        /// <summary>
        /// Index 0 adds up the first reward count of each tier and index 1 the second;
        /// GetTreeReward pays them out as coins and diamonds. Avatar IDs follow from index 2 on.
        /// </summary>
        public List<int> GetTreeRewardData(WorldTreeRank r1,WorldTreeRank r2)
        {
            List<int> rewards = new List<int>();
            rewards.Add(0);
            rewards.Add(0);

            // r1 is left out, as its rewards were given when it was reached; r2 is included. Newbie
            // adds no coin or diamond count but can still add its avatar; -1 means the tier has no
            // avatar.
            for (int i = (int)r1 + 1; i <= (int)r2; i++)
            {
                if(Enum.IsDefined(typeof(WorldTreeRank), i))
                {
                    if(i != (int)WorldTreeRank.Newbie)
                    {
                        rewards[0] += AllWorldTreeRankData[(WorldTreeRank)i].RewardCountList[0];
                        rewards[1] += AllWorldTreeRankData[(WorldTreeRank)i].RewardCountList[1];
                    }
                    if (AllWorldTreeRankData[(WorldTreeRank) i].RewardAvatarID != -1)
                    {
                        rewards.Add(AllWorldTreeRankData[(WorldTreeRank) i].RewardAvatarID);
                    }
                    
                }
            }
            //获取套装奖励
            return rewards;
        }
        
        /// <summary>
        /// Pays out the coin and diamond totals for the tiers gained and refreshes the avatar rank;
        /// the avatar IDs in the list are not used here.
        /// </summary>
        public void GetTreeReward(WorldTreeRank r1,WorldTreeRank r2)
        {
            List<int> rewards = GetTreeRewardData(r1, r2);
            Client.Ins.Player.AddCoinFly(rewards[0], false);
            Client.Ins.Player.AddDiamondFly(rewards[1], false, null);
            Client.Ins.Player.RefreshAvatarRank();
        }

        //获取用剪枝产出的营养液
        public WorldTreeRewardData GetNutrientsOnCut(int usePhysical)
        {
            //找出目标要求的树枝收集点数要求
            foreach (var wareHouseData in CutData)
            {
                if (usePhysical <= wareHouseData.MaxParameter)
                {
                    return wareHouseData;
                }
            }
            Debug.LogError("错误的体力传入世界树"+usePhysical);
            return null;
        }
        
        //获取建造除草
        public WorldTreeRewardData GetWeederOnBuild(int buildTime)
        {
            //找出目标要求的树枝收集点数要求
            foreach (var wareHouseData in BuildData)
            {
                if (buildTime <= wareHouseData.MaxParameter)
                {
                    return wareHouseData;
                }
            }
            Debug.LogError("错误的体力传入世界树"+buildTime);
            return null;
        }

        #endregion
        
        #region 计时器

        //设置可以获取新道具
        public void SetGetNewWorldTreeGoods(bool isGot)
        {
            GetNewGoodsShowDialogGuide = isGot;
        }
        
        //设置是否创建草地
        public void SetCanCreateGrass(bool isCanCreate)
        {
            CanCreateGrass = isCanCreate;
        }
        
        //获取当前排行的奖励
        public WorldTreeRewardData GetRankingReward(int ranking)
        {
            if (CurRankRewardDataList.Count == 0)
            {
                InitDataListByCurRankSchedule();
            }
            
            if (ranking > CurRankRewardDataList.Count)
            {
                Debug.LogError($"排行{ranking}，奖励数据出错");
            }
            
            return CurRankRewardDataList[ranking - 1];
        }

        //获取当前等级的积分
        public int GetCurrentLevelScore(int level)
        {
            if (level - 1 >= CurGrowRewardDataList.Count)
            {
                return CurGrowRewardDataList[CurGrowRewardDataList.Count - 1].StageTarget;
            }
            return CurGrowRewardDataList[level - 1].StageTarget;
        }

        public void RenovateCoinTransferView(bool isTransfer)
        {
            CoinTransferView = isTransfer;    
        }

        #endregion

        #region 初始化数据

        //通过段位初始化当前周期
        public void InitDataListByCurRankSchedule()
        {
            WorldTreeRankData _curRankData = GetRankDataByRank(CurRank);
            if (_curRankData == null)
            {
                Debug.Log($"当前段位数据出错：{CurRank}");
                return;
            }
            CurGrowRewardDataList.Clear();
            CurGrowRewardDataList.AddRange(AllGrowRewardData[_curRankData.Schedule]);
            MaxGrowPoint = CurGrowRewardDataList[CurGrowRewardDataList.Count - 1].StageTarget;
            
            CurRankRewardDataList.Clear();
            CurRankRewardDataList.AddRange(AllRankingRewardData[_curRankData.Schedule]);

        }
        #endregion
        
        #region 排行信息

        /// <summary>
        /// Uses the team-rank endpoint; the callback runs only on success.
        /// </summary>
        public void LoadRankingData(Action callback)
        {
            ReqGetRankingTeam((success, teamData) =>
            {
                if (success)
                {
                    RefreshRankData(teamData);
                    callback?.Invoke();
                }
            });
        }

        //记录开始时间
        private void ReqRecordStartTime(System.Action callback)
        {
            Client.Ins.NewNetWork.Req("WorldTree.Start", null, false, response =>
            {
                if (response.Success)
                {
                    Debug.Log("世界树活动StartTime标记");
                    ReqGetRankingTeamGroup((success, teamData) =>
                    {
                        if (success)
                        {
                            RefreshRankData(teamData);
                            callback?.Invoke();
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Builds the ranking rows. It sorts by live score descending, with the player placed first
        /// among equal scores. Example: scores 80 (self), 80 and 50 give self 1st, the other 80 2nd
        /// and 50 3rd. The snapshot is then used or refreshed, and the player's own row is filled
        /// last.
        /// </summary>
        private void RefreshRankData(JArray teamData)
        {
            RankingData.Clear();
            SelfRankingData.SetRank(0, 0, 0, false);
            // Stays 8 unless the player's id is found in the team.
            int selfRank = 8;
            //当前排名，积分相同时自己排在前面
            var jArrayList = teamData.ToList();
            jArrayList.Sort((JToken player1, JToken player2) =>
            {
                int exp1 = player1.OptObject()["exp"].OptInt();
                int exp2 = player2.OptObject()["exp"].OptInt();
                int id1 = player1.OptObject()["id"].OptInt();
                if (exp1 > exp2)
                {
                    return -1;
                }
                if (exp1 == exp2)
                {
                    return id1 == _curUID ? -1 : 0;
                }
                return 1;
            });

            // Stays true only if every team member is in the snapshot; a missing member clears the
            // snapshot so the live scores below refill it.
            bool isJsonDataChange = true;
            //如果时前期就不从快照读取
            for (int i = 0; i < jArrayList.Count; i++)
            {
                var obj = jArrayList[i].OptObject();
                int id = obj["id"].OptInt();
                if (RankingDataAfterSettle.ContainsKey(id) == false)
                {
                    isJsonDataChange = false;
                }
            }
            if (isJsonDataChange == false)
            {
                RankingDataAfterSettle.Clear();
            }
            else
            {
                // With a complete snapshot and the schedule settled, the order is recomputed from
                // snapshot scores so positions match the frozen values.
                if(IsSettled == true)
                {
                    jArrayList.Sort((JToken p1, JToken p2) =>
                    {
                        int id2 = p2.OptObject()["id"].OptInt();
                        int id1 = p1.OptObject()["id"].OptInt();
                        int exp2 = RankingDataAfterSettle[id2];
                        int exp1 = RankingDataAfterSettle[id1];
                        if (exp1 > exp2)
                        {
                            return -1;
                        }
                        if (exp1 == exp2)
                        {
                            return id1 == _curUID ? -1 : 0;
                        }
                        return 1;
                    });
                }
            }
            for (int i = 0; i < jArrayList.Count; i++)
            {
                var obj = jArrayList[i].OptObject();
                WorldTreeUserRankData saveData = new WorldTreeUserRankData(obj);
                int ranking = i + 1;
                int id = obj["id"].OptInt();
                if(id == _curUID)
                {
                    selfRank = ranking;
                }
                int exp = obj["exp"].OptInt();
                int vipLevel = obj["vipLevel"].OptInt();
                // During the settle phase a complete snapshot supplies the shown score; otherwise
                // the live score is shown and written into the snapshot.
                if(isJsonDataChange == true && IsStaySettle() && !IsSettleEnd())
                {
                    exp = RankingDataAfterSettle[id];
                }
                else
                {
                    if (RankingDataAfterSettle.ContainsKey(id))
                    {
                        RankingDataAfterSettle[id] = exp;
                    }
                    else
                    {
                        RankingDataAfterSettle.Add(id,exp);
                    }
                }
                saveData.SetRank(ranking, exp, vipLevel, false);
                RankingData.Add(saveData);
            }

            // Once settled, the player's own score comes from the snapshot; before that it comes
            // from local grow points.
            if (IsSettled == true)
            {
                SelfRankingData.SetRank(selfRank, RankingDataAfterSettle[_curUID], Client.Ins.Player.Me.VIPLevel, true);
            }
            else
            {
                SelfRankingData.SetRank(selfRank, CurGrowPoint, Client.Ins.Player.Me.VIPLevel, false);
            }

        }

        /// <summary>
        /// Raw GetInfo request; the callers parse the response themselves.
        /// </summary>
        private void ReqGetNetInfo(OnHttpResp callback)
        {
            Client.Ins.NewNetWork.Req("WorldTree.GetInfo", null, false, callback);
        }

        //是否已经可以结算下一个周期了
        private void ReqCheckIsSettled(Action yesCallback = null, Action noCallback = null)
        {
            Client.Ins.NewNetWork.Req("WorldTree.isSettled", null, false, response =>
            {
                if (response.Success)
                {
                    if (response.Ret.OptBool() == true || !CurVersion.Equals("1.6.0"))
                    {
                        IsSettled = true;
                        yesCallback?.Invoke();
                    }
                    else
                    {
                        noCallback?.Invoke();
                    }
                }
            });
        }
        
        //结算
        private void ReqSettle()
        {
            LoadRankingData(() =>
            {
                Client.Ins.NewNetWork.Req("WorldTree.FetchSettle", null, false, response =>
                {
                    if (response.Success)
                    {
                        MergeForestGameModule.EventOnWorldTreeSettle.Trigger();

                        if (!Client.Ins.WorldTree.CoinTransferView && Client.Ins.Book.CanShowTransferView)
                        {
                            Client.Ins.DialogQueue.Enqueue(() => { UI.TheTreeOfWorldTransferCoinNewDialog.Show(); },
                                DialogType.Second, "金币转换弹窗");
                            Client.Ins.Book.SetCanShowTransferView(false);
                            Client.Ins.WorldTree.RenovateCoinTransferView(true);
                        }
                    }
                });
                Client.Ins.DialogQueue.Enqueue(() => { TheTreeOfWorldEndDialog.Show(SelfRankingData.Rank,RankingData,CurScheduleStartTime); },
                    DialogType.Second, "领取结算奖励");
            });
        }

        //增加积分
        private void ReqAddGrowPoint(int point, Action callback = null)
        {
            JObject obj = new JObject();
            obj.Add("exp",point);
            Client.Ins.NewNetWork.Req("WorldTree.AddExp", obj, false, ret =>
            {
                if (ret.Success)
                {
                    Debug.Log("世界树积分上传成功！");
                    CurGrowPoint += point;
                    callback?.Invoke();
                }
            });
        }
        
        private void ReqGetRankingTeam(Action<bool, JArray> act)
        {
            // Passes the success flag and the response as an array to act.
            Client.Ins.NewNetWork.Req("WorldTree.getTeamRank", null, false
            , ret =>
            {
                act?.Invoke(ret.Success, ret.Ret.OptArray());
            });
        }
        private void ReqGetRankingTeamGroup(Action<bool, JArray> act)
        {
            // Same shape as ReqGetRankingTeam, but calls the team endpoint used right after the
            // start request.
            Client.Ins.NewNetWork.Req("WorldTree.getTeam", null, false
            , ret =>
            {
                act?.Invoke(ret.Success, ret.Ret.OptArray());
            });
        }
        
        /// <summary>
        /// Sends the request without a callback, so its result is not checked.
        /// </summary>
        public void ReqDel()
        {
            Client.Ins.NewNetWork.Req("WorldTree.deleteRobotHomeInfo", null, false);
        }
        #endregion
    }
}
