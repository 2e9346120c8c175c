/*
 * Combines one world-tree task's table row with its runtime bookkeeping in two observable tables
 * keyed by task ID, one for progress and one for state. Both tables are created with the
 * Main_WorldTree observe type. Rows read from the table start with empty tables, while the copy
 * constructor clones a row's fields and seeds its own ID with progress 0 and state 1. Progress is
 * raised through SetParam, completion is checked against TaskSchedule, and state changes notify
 * Client.Ins.WorldTree. Both tables can be exported as JSON objects or as PbCurrentInfo messages.
 */
using Auth;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace GameClient {
    /// <summary>
    /// 3604世界树任务
    /// </summary>
    public class TreeWorldTaskData {
        /// <summary>任务ID</summary>
        public int ID;
        /// <summary>任务类型</summary>
        public int TaskType;
        /// <summary>奖励领取图标ID</summary>
        public int RewardsIcon;
        /// <summary>触发指标</summary>
        public int TaskParam;
        /// <summary>统计记录类型</summary>
        public int RecordType;
        /// <summary>完成记录值</summary>
        public int TaskSchedule;
        /// <summary>任务奖励</summary>
        public int TaskRewards;
        /// <summary>
        /// 奖励资源数量
        /// </summary>
        public int RewardsAmount;
        /// <summary>
        /// 任务描述
        /// </summary>
        public string TaskDescribe;

        /// <summary>
        /// 当前条目记录
        /// </summary>
        public int this[int targetID] {
            get {
                // A target ID with no entry reads as 0, because TryGetValue leaves the default
                // value in the out variable.
                _Schedule.TryGetValue(targetID, out int recrodNum);
                return recrodNum;
            }
        }

        /// <summary>任务进度表</summary>
        private ObservableDictionary<int, int> _Schedule = new ObservableDictionary<int, int>(ObserveType.Main_WorldTree);//任务进度<根ID，当前进度>

        /// <summary>任务状态表</summary>
        private ObservableDictionary<int, int> _State = new ObservableDictionary<int, int>(ObserveType.Main_WorldTree); //任务状态<根ID，当前状态>

        /// <summary>
        /// 获取指定目标的当前进度
        /// </summary>
        public int CurrentSchedule(int targetID) {
            return this[targetID];
        }

        public int GetTaskState(int targetID) {
            _State.TryGetValue(targetID, out int state);
            return state;
        }

        /// <summary>
        /// Reads the config columns, taking the ID from the TaskID column; absent integers default
        /// to 0. The progress and state tables stay empty here, so CheckCompleteTask is false for
        /// such a row.
        /// </summary>
        public TreeWorldTaskData(JsonLiteDB.TableReader reader) {
            ID = reader["TaskID"].OptInt(0);
            TaskType = reader["TaskType"].OptInt(0);
            RewardsIcon = reader["RewardsIcon"].OptInt(0);
            TaskParam = reader["TaskParam"].OptInt(0);
            RecordType = reader["RecordType"].OptInt(0);
            TaskSchedule = reader["TaskSchedule"].OptInt(0);
            RewardsAmount = reader["RewardsAmount"].OptInt(0);
            TaskRewards = reader["TaskRewards"].OptInt(0);
            TaskDescribe = reader["TaskDescribe"].OptString();
        }

        public TreeWorldTaskData(TreeWorldTaskData data) {
            ID = data.ID;
            TaskType = data.TaskType;
            RewardsIcon = data.RewardsIcon;
            TaskParam = data.TaskParam;
            RecordType = data.RecordType;
            TaskSchedule = data.TaskSchedule;
            RewardsAmount = data.RewardsAmount;
            TaskRewards = data.TaskRewards;
            TaskDescribe = data.TaskDescribe;

            // New tables are built so that the copy shares no progress or state with the row it
            // came from.
            _Schedule = new ObservableDictionary<int, int>(ObserveType.Main_WorldTree);
            _Schedule.Add(ID, 0);

            _State = new ObservableDictionary<int, int>(ObserveType.Main_WorldTree);
            _State.Add(ID, 1);
        }

        /// <summary>
        /// 检查该任务是否完成
        /// </summary>
        public bool CheckCompleteTask() {
            // Completion needs an entry for this task's own ID whose value equals TaskSchedule
            // exactly; the args overload of SetParam clamps at TaskSchedule, so its increments can
            // reach that value but never pass it.
            if (_Schedule.ContainsKey(ID) && TaskSchedule == _Schedule[ID]) {
                return true;
            }
            return false;
        }

        public void SetTaskState(int taskID, TaskState taskState) {
            _State[taskID] = (int)taskState;

            // Only the Rewarded state raises the world tree's completed count, while the red point
            // is refreshed on every state change.
            if (taskState == TaskState.Rewarded) {
                Client.Ins.WorldTree.AddCompleteTaskAmount();
            }

            Client.Ins.WorldTree.SetWorldTreeRedPoint();
        }

        /// <summary>
        /// 获取指定任务的状态
        /// </summary>
        public TaskState GetCurrentTaskState(int targetID) {
            // A missing ID yields TaskState cast from 0.
            _State.TryGetValue(targetID, out int state);
            return (TaskState)state;
        }


        public bool SetParam(TreeWorldTaskData data, params object[] args) {
            // args[0] must be a boxed int compared with TaskParam, and args[1] a boxed int to add.
            // Example: with TaskSchedule 10 and progress 8, args {TaskParam, 5} gives 13, which is
            // clamped to 10, and the method returns true.
            if ((int)args[0] == data.TaskParam) {
                _Schedule[data.ID] += (int)args[1];
                if (_Schedule[data.ID] >= data.TaskSchedule) {
                    _Schedule[data.ID] = data.TaskSchedule;
                }
                return true;
            }
            else {
                return false;
            }
        }

        /// <summary>
        /// 设置当前进度
        /// </summary>
        public void SetParam(int targetID, int param) {
            // Overwrites or inserts without clamping, so a value above TaskSchedule is stored as
            // given.
            if (_Schedule.ContainsKey(targetID)) {
                _Schedule[targetID] = param;
            }
            else {
                _Schedule.Add(targetID, param);
            }
        }

        /// <summary>
        /// 设置任务状态
        /// </summary>
        public void SetStateParam(int targetID, int param) {
            if (_State.ContainsKey(targetID)) {
                _State[targetID] = param;
            }
            else {
                _State.Add(targetID, param);
            }
        }

        /// <summary>
        /// 获取进度信息
        /// </summary>
        public JObject GetJson() {
            JObject json = new JObject();

            // Writes one property per progress entry, keyed by task ID.
            foreach (var item in _Schedule) {
                json[item.Key] = item.Value;
            }

            return json;
        }

        /// <summary>
        /// 任务进度
        /// </summary>
        public PbCurrentInfo TaskProtobuf() {
            PbCurrentInfo pb = new PbCurrentInfo();

            // Puts the whole progress table into Infos, with every ID and its current value.
            pb.Infos.Add(_Schedule);
            return pb;
        }

        /// <summary>
        /// 获取状态信息
        /// </summary>
        public JObject GetState() {
            JObject json = new JObject();

            foreach (var item in _State) {
                json[item.Key] = item.Value;
            }

            return json;
        }

        /// <summary>
        /// 完成状态
        /// </summary>
        public PbCurrentInfo StateProtobuf() {
            PbCurrentInfo pb = new PbCurrentInfo();

            // Puts the whole state table into Infos, with every ID and its current state value.
            pb.Infos.Add(_State);
            return pb;
        }

    }
}
