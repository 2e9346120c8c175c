/*
 * Tracks one accepted task's progress for each target ID and decides when the task is complete.
 * The constructor seeds a value for every attached target: fixed starting values for unrecorded
 * targets and the current bag amount for recorded ones. SubTaskModule feeds game events through
 * SetParam(target, args), restores saved values through SetParam(targetId, param) and then calls
 * CheckCompleteTask, which also sets State to Completed. GetJson and ToProtobuf write the progress
 * map out.
 */
using Auth;
using XPlugin.Data.Json;

namespace GameClient
{
    public class SubTaskInfo
    {
        public int ID;
        public SubTaskData Data;
        public TaskState State = TaskState.Doing;
        // Tid-process
        private ObservableDictionary<int, int> _progress;

        /// <summary>
        /// Returns 0 for a target ID that has no entry.
        /// </summary>
        public int this[int targetId]
        {
            get
            {
                _progress.TryGetValue(targetId, out var param);
                return param;
            }
        }

        /// <summary>
        /// Relies on data.TargetInfos already being filled by SubTaskModule.InitData.
        /// </summary>
        public SubTaskInfo(SubTaskData data)
        {
            ID = data.ID;
            Data = data;
            _progress = new ObservableDictionary<int, int>(ObserveType.SubTask);

            foreach (var info in data.TargetInfos)
            {
                //自动满足
                if (info.Record == ESubTargetRecord.None)
                {
                    //满足一次
                    if (info.ConMax == 0)
                    {
                        _progress.Add(info.ID, 100);
                    }
                    else
                    {
                        _progress.Add(info.ID, 0);
                    }
                }
                else
                    SetTargetRecord(info);
            }
        }

        /// <summary>
        /// Progress becomes the larger of the stored value and the bag amount, so it never falls.
        /// For example, stored 5 and bag 3 stays 5, while bag 8 raises it to 8. A missing bag item
        /// counts as 0.
        /// </summary>
        public void SetTargetRecord(SubTaskTarget target)
        {
            var bagItem = Client.Ins.SubBag[target.Target];
            var bagParam = bagItem == null ? 0 : (int)bagItem.Amount;
            var s = _progress.ContainsKey(target.ID) ? _progress[target.ID] : 0;
            if (_progress.ContainsKey(target.ID))
            {
                if (s < bagParam)
                {
                    _progress[target.ID] = bagParam;
                }
            }
            else
            {

                _progress.Add(target.ID, bagParam);
            }
        }

        /// <summary>
        /// 敞开式的 检查任务是否完成
        /// </summary>
        /// <returns></returns>
        public bool CheckCompleteTask()
        {
            // Fails on the first target with no entry, on a target whose ConMax is above its
            // progress, or on a ConMax-0 target whose progress is above 0. If nothing fails, State
            // becomes Completed and the result is true; this includes a task with no targets.
            foreach (var info in Data.TargetInfos)
            {
                if (!_progress.ContainsKey(info.ID))
                    return false;
                //有限定的条件
                if (info.ConMax > 0 && info.ConMax > _progress[info.ID])
                {
                    return false;
                }

                //一次型条件
                if (info.ConMax == 0 && _progress[info.ID] > 0)
                {
                    return false;
                }
            }

            State = TaskState.Completed;
            return true;
        }

        /// <summary>
        /// Returns true when the event addresses this target or the target is already satisfied,
        /// and false otherwise. TriggerCurTask uses this result to decide whether to check for
        /// completion.
        /// </summary>
        public bool SetParam(SubTaskTarget target, params object[] args)
        {
            //是否是该目标
            if ((target.ConMax > 0 && target.ConMax <= _progress[target.ID]) || target.ConMax == _progress[target.ID])
            {
                return true;
            }

            if (target.Record == ESubTargetRecord.None)
            {
                switch (target.ConType)
                {
                    case ESubTargetType.Clean:
                    case ESubTargetType.GetBuild:
                    case ESubTargetType.GetItem:
                    case ESubTargetType.Use:
                    case ESubTargetType.Satisfy:
                        // args[0] must equal Target and args[1] must be a positive amount, which
                        // is added. For example, progress 2 and args (Target, 3) give 5.
                        if ((int)args[0] == target.Target && (int)args[1] > 0)
                        {
                            var i = _progress.ContainsKey(target.ID) ? _progress[target.ID] : 0;
                            _progress[target.ID] = (int)args[1] + i;//work
                            return true;
                        }
                        break;
                    case ESubTargetType.Arrive:
                        // args[0] and args[1] are compared with each stored x,y pair; an entry
                        // with fewer than two values is skipped.
                        foreach (JArray json in target.TargetPos)
                        {
                            if (json.Count >= 2)
                            {
                                if (json[0] == (int)args[0] && json[1] == (int)args[1])
                                {
                                    //一次型的满足型的条件定义为1
                                    _progress[target.ID] = 1;
                                    return true;
                                }
                            }
                        }

                        break;
                    case ESubTargetType.Anger:
                        // Anger stores args[1] directly and does not compare args[0] with Target.
                        _progress[target.ID] = (int)args[1];
                        return true;
                }
            }
            else
            {
                // Recorded targets take the bag amount only when it is higher than stored
                // progress. They return true on a matching ID even when nothing changed.
                if ((int)args[0] == target.Target)
                {
                    var s = _progress.ContainsKey(target.ID) ? _progress[target.ID] : 0;
                    var bagItem = Client.Ins.SubBag[target.Target];
                    var bagParam = bagItem == null ? 0 : (int)bagItem.Amount;
                    if (bagParam > s)
                    {
                        _progress[target.ID] = bagParam;
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Overwrites the value seeded by the constructor, but only for IDs listed in Data.Targets;
        /// any other ID is ignored.
        /// </summary>
        public void SetParam(int targetId, int param)
        {
            if (Data.Targets.Contains(targetId))
            {
                if (_progress.ContainsKey(targetId))
                    _progress[targetId] = param;
                else
                    _progress.Add(targetId, param);
            }
        }
        /// <summary>
        /// Saves local game data once when at least one reward has Type 1, however many such
        /// rewards there are.
        /// </summary>
        public void RecivedReward()
        {
            bool itemChanged = false;
            foreach (var reward in Data.Rewards)
            {
                if (reward.Type == 1)
                {
                    itemChanged = true;
                }
            }

            if (itemChanged)
            {
                Client.Ins.SaveLocalGameData();
            }

        }

        /// <summary>
        /// Keys are target IDs and values are progress.
        /// </summary>
        public JObject GetJson()
        {
            var json = new JObject();
            foreach (var kv in _progress)
            {
                json[kv.Key] = kv.Value;
            }
            return json;
        }

        public PbSubTaskProgress ToProtobuf()
        {
            // The collection initializer copies every entry of _progress into the message's
            // Progress map.
            return new PbSubTaskProgress { Progress = { _progress } };
        }
    }
}
