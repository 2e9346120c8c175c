/*
 * Loads side-task configuration, keeps the accepted tasks and every opened task ID, routes game
 * events into task progress, and saves both lists to JSON or protobuf. InitData must run before
 * InitJson or InitProtobuf, because SubTaskInfo seeds its progress from the targets that InitData
 * attaches. TriggerOpenTask adds a task, TriggerCurTask advances targets and raises change or end
 * events, and RecivedReward removes a completed task while its ID stays opened. The four static
 * events are shared by every instance and are emptied in Clear.
 */
using System.Collections.Generic;
using System.Linq;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Data.Json;
using Auth;
using Google.Protobuf;
using System;
namespace GameClient
{
    public class SubTaskModule : BaseModule
    {
        /// <summary>
        /// Task configuration keyed by task ID; filled once by InitData and left untouched by
        /// Clear.
        /// </summary>
        private Dictionary<int, SubTaskData> _viceTaskDatas = new Dictionary<int, SubTaskData>(); 
        /// <summary>
        /// Accepted tasks not yet rewarded. TriggerOpenTask inserts at the front, so the newest
        /// task comes first.
        /// </summary>
        public ObservableList<SubTaskInfo> ViceTaskinfos = new ObservableList<SubTaskInfo>(ObserveType.SubTask);
        /// <summary>
        /// IDs of every task ever opened. They are kept after the reward, which is how TaskHasDone
        /// and TriggerOpenTask tell a task was already taken.
        /// </summary>
        private ObservableList<int> _openedTask = new ObservableList<int>(ObserveType.SubTask);

        public static readonly ClientEvent EventViceTaskOpen = new ClientEvent();
        public static readonly ClientEvent EventViceTaskChange = new ClientEvent();
        public static readonly ClientEvent EventViceTaskEnd = new ClientEvent();
        public static readonly ClientEvent EventViceTaskFinish = new ClientEvent();

        public void Destroy()
        { 
        }

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            JsonLiteDB.TableReader viceTask = db["Land2Task"].GetReader();
            while (viceTask.Read())
            {
                var viceTaskData = new SubTaskData(viceTask);
                _viceTaskDatas.Add(viceTaskData.ID, viceTaskData);
            }

            // Conditions are read after tasks so that each condition can find its task.
            JsonLiteDB.TableReader viceCondition = db["Land2Conditions"].GetReader();
            while (viceCondition.Read())
            {
                var condition = new SubTaskTarget(viceCondition);
                var data = this[condition.TaskId];
                // A condition is attached only when its task exists and lists the condition's ID
                // in Targets.
                if (data != null && data.Targets.Contains(condition.ID))
                {
                    data.SetTargetInfo(condition);
                }
            }
            cb?.Invoke();
        }

        /// <summary>
        /// Returns null for an unknown task ID.
        /// </summary>
        public SubTaskData this[int taskId]
        {
            get
            {
                _viceTaskDatas.TryGetValue(taskId, out var data);
                return data;
            }
        }

        /// <summary>
        /// Linear search over the accepted tasks; returns null when the task is not active.
        /// </summary>
        public SubTaskInfo GetTaskInfo(int taskId)
        {
            foreach (var info in ViceTaskinfos)
            {
                if (info.ID == taskId)
                    return info;
            }

            return null;
        }

        public void Ready()
        {
        }

        public string ToJsonKey()
        {
            return "ViceTask";
        }

        public EDataType GetDataType()
        {
            return EDataType.SubIsland;
        }

        public void InitJson(JObject json)
        {
            // Expects {"taskId": {"targetId": progress}}. A name that fails TryParse becomes 0 and
            // is then looked up as ID 0.
            foreach (JToken temp in json["cur"].OptObject())
            {
                int.TryParse(temp.Name, out int taskId);
                var viceTaskData = this[taskId];
                if (viceTaskData != null)
                {
                    var info = new SubTaskInfo(viceTaskData);
                    ViceTaskinfos.Add(info);
                    //COND
                    foreach (var condition in temp.OptObject())
                    {
                        int.TryParse(condition.Name, out int cid);
                        // Saved values overwrite those seeded by the SubTaskInfo constructor.
                        info.SetParam(cid, condition.OptInt());
                    }
                }
            }

            foreach (JToken task in json["opened"].OptArray())
            {
                _openedTask.Add(task.OptInt());
            }
            RecheckUpgradeBuild();
        }

        //Protobuf数据格式的数据初始化 注意这个方法和Json的初始化方法的区别
        public void InitProtobuf(ByteString msg)
        {
            // A null message returns before RecheckUpgradeBuild, whereas InitJson always runs it;
            // protobuf map keys also arrive as ints, with no parsing.
            if (msg == null)
                return;
            PbSubTask pbTask = new PbSubTask();
            pbTask.MergeFrom(msg);

            foreach (var kv in pbTask.Cur)
            {
                int taskId = kv.Key;
                SubTaskData viceTaskData = this[taskId];
                if (viceTaskData != null)
                {
                    var info = new SubTaskInfo(viceTaskData);
                    ViceTaskinfos.Add(info);
                    foreach (var condition in kv.Value.Progress)
                    {
                        info.SetParam(condition.Key, condition.Value);
                    }
                }
            }

            foreach (var task in pbTask.Opened)
            {
                _openedTask.Add(task);
            }
            RecheckUpgradeBuild();
        }

        /// <summary>
        /// Mirrors the shape InitJson reads: "cur" maps task IDs to their progress objects, and
        /// "opened" lists every opened ID.
        /// </summary>
        public JObject ToJsonValue()
        {
            JObject data = new JObject();
            JObject curTask = new JObject();
            foreach (var info in ViceTaskinfos)
            {
                curTask[info.ID] = info.GetJson();
            }

            data["cur"] = curTask;

            JArray jArray = new JArray();
            foreach (var task in _openedTask)
            {
                jArray.Add(task);
            }

            data["opened"] = jArray;
            return data;
        }

        public IMessage ToProtobuf()
        {
            PbSubTask pbTask = new PbSubTask();
            foreach (var info in ViceTaskinfos)
            {
                pbTask.Cur.Add(info.ID, info.ToProtobuf());
            }

            foreach (var task in _openedTask)
            {
                pbTask.Opened.Add(task);
            }

            return pbTask;
        }

        /// <summary>
        /// On stage 3, when building 183 is among the upgraded builds, replays a GetBuild event for
        /// it with amount 1 so that restored tasks count it.
        /// </summary>
        private void RecheckUpgradeBuild()
        {
            if (Client.Ins.SubIsland.CurrentStage == 3 && Client.Ins.SubIsland.UpgradedBuild.Values.Contains(183))
            {
                TriggerCurTask(ESubTargetType.GetBuild, 183, 1);
            }
        }

        /// <summary>
        /// Clears the active and opened lists and removes every listener of the four static events;
        /// the configuration stays loaded.
        /// </summary>
        public void Clear()
        {
            ViceTaskinfos.Clear();
            _openedTask.Clear();
            EventViceTaskOpen.RemoveAll();
            EventViceTaskChange.RemoveAll();
            EventViceTaskEnd.RemoveAll();
            EventViceTaskFinish.RemoveAll();
        }

        /// <summary>
        /// 任务打开 任务接取
        /// </summary>
        /// <param name="taskId"></param>
        public void TriggerOpenTask(int taskId)
        {
            var config = this[taskId];
            // Opens a task only once and only if it is configured. A second call with the same ID
            // does nothing, even after the task was rewarded.
            if (!_openedTask.Contains(taskId) && config != null)
            {
                SubTaskInfo info = new SubTaskInfo(config);
                ViceTaskinfos.Insert(0, info);
                _openedTask.Add(taskId);
                UI.AudioManager.Ins.SfxPlayer.Play(UI.AudioManager.Ins.NewTask);
                EventViceTaskOpen.Trigger(taskId);
            }
        }

        /// <summary>
        /// Visits every target of every active task. Targets recorded as All are refreshed from the
        /// bag on each call, whatever the event type. Targets of the given type go through
        /// SetParam; a match then either completes the task or raises EventViceTaskChange.
        /// </summary>
        public void TriggerCurTask(ESubTargetType type, params object[] args)
        {
            List<int> endTasks = new List<int>();
            foreach (var task in ViceTaskinfos)
            {
                foreach (var target in task.Data.TargetInfos)
                {
                    if (target.Record == ESubTargetRecord.All)
                        task.SetTargetRecord(target);
                    if (target.ConType == type)
                        if (task.SetParam(target, args))
                        {
                            if (task.CheckCompleteTask())
                            {
                                endTasks.Add(task.ID);
                            }
                            else
                            {
                                EventViceTaskChange.Trigger(task.ID);
                            }
                        }
                }
            }

            // End events fire after both loops finish, so their listeners run outside the
            // enumeration of ViceTaskinfos.
            foreach (var t in endTasks)
            {
                EventViceTaskEnd.Trigger(t);
            }
        }


        /// <summary>
        /// Acts only on a task in Completed state. It removes the task, fires EventViceTaskFinish
        /// and saves.
        /// </summary>
        public void RecivedReward(int id)
        {
            foreach (var info in ViceTaskinfos)
            {
                if (info.ID == id && info.State == TaskState.Completed)
                {
                    info.RecivedReward();
                    ViceTaskinfos.Remove(info);
                    EventViceTaskFinish.Trigger(id);
                    //触发SaveData
                    Client.Ins.SaveDataSub(); 
                    // Stops at the first match, so the loop does not go on over the list it has
                    // just changed.
                    break;
                }
            }
        }

        /// <summary>
        /// CheckCompleteTask sets State to Completed on every task it passes, so calling this also
        /// marks those tasks.
        /// </summary>
        public List<int> GetOffTasks()
        {
            List<int> ids = new List<int>();
            foreach (var task in ViceTaskinfos)
            {
                if (task.CheckCompleteTask())
                {
                    ids.Add(task.ID);
                }
            }

            return ids;
        }

        /// <summary>
        /// True once the task was opened and is no longer active, that is, after its reward was
        /// taken.
        /// </summary>
        public bool TaskHasDone(int id)
        {
            return _openedTask.Contains(id) && ViceTaskinfos.All(info => info.ID != id);
        }

        /// <summary>
        /// True for a task that is active now or was opened at any time.
        /// </summary>
        public bool HasOpenedTask(int id)
        {
            return _openedTask.Contains(id) || ViceTaskinfos.Any(info => info.ID == id);
        }
    }
}
