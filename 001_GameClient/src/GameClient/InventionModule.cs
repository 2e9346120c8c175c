/*
 * Runs the client side of a timed crafting activity: a grid bag of items that can be merged, a
 * collection book of discovered items, a task list with rewards, and gifts swapped with friends.
 * Static tables from a local database (ItemDatas, TaskDatas) must be loaded by InitData(db, ...)
 * before anything else resolves item or task ids. CheckServer reads the activity id, day and
 * remaining time, and GetSweetData restores bag, book and tasks from one compressed protobuf blob.
 * Changes go into BagMap, BookMap and TaskList, and SaveSweetData uploads the whole state again.
 * While the activity runs, a one-second update timer drives OnPlayTime, which counts play time,
 * feeds time tasks and detects day changes and expiry.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using Google.Protobuf;
using System.Linq;
using Auth;
using UI;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Request;
using Random = UnityEngine.Random;

namespace GameClient
{
    /// <summary>
    /// 
    /// 甜心发明家
    /// 
    /// </summary>
    public class InventionModule : BaseModule
    {
        /// <summary>
        /// Item definitions keyed by item ID, filled from the "ActivitySweet" table; bag, book and
        /// reward entries whose id is missing here are skipped when loading.
        /// </summary>
        public Dictionary<int, SweetItemData> ItemDatas = new Dictionary<int, SweetItemData>();
        /// <summary>
        /// Task definitions keyed by task ID, filled from the "SweetTask" table; NextID chains and
        /// daily resets look up their replacements here.
        /// </summary>
        public Dictionary<int, SweetTaskData> TaskDatas = new Dictionary<int, SweetTaskData>();
        
        
        /// <summary>
        /// -1 until the first successful CheckServer; CheckServer compares the old value with the
        /// new one to decide whether to reload the saved data.
        /// </summary>
        private int _activityId = -1;
        private int _day = 1;
        /// <summary>
        /// Seconds-style countdown from the server, valid only together with _recordTime, the local
        /// stamp at which it was received; RemainTime subtracts the time passed since then.
        /// </summary>
        private int _remainTime = 0;
        private long _recordTime = 0;
        /// <summary>
        /// Derived by CheckServer: _endTime is the local stamp when the activity ends, and
        /// _startTime is _endTime minus the server's start-to-end span plus 1.
        /// </summary>
        private long _startTime = -1;
        private long _endTime = -1;
        private bool _taskSave = false;
        /// <summary>
        /// Counts OnPlayTime ticks; every 60 ticks one unit of GameTime task progress is added, and
        /// ResetDailyTask sets it back to 0.
        /// </summary>
        public int _gameTime = 0;//游戏时间
        
        /// <summary>
        /// Bag slots are 0 to MaxGrid-1; passing MaxGrid itself to AddItem means "first free slot",
        /// and anything above it is rejected.
        /// </summary>
        public static readonly int MaxGrid = 32;
        /// <summary>
        /// Upper bound checked against HelpNum before a gift to a friend is sent.
        /// </summary>
        public static readonly int HelpMax = 500000000;
        
        /// <summary>
        /// Multicast callbacks added through AddTimeAction, invoked once per OnPlayTime tick while
        /// time remains.
        /// </summary>
        private Action _act;
        public static readonly ClientEvent SweetBookEvent = new ClientEvent();
        public static readonly ClientEvent SweetTaskEvent = new ClientEvent();
        public static readonly ClientEvent SweetGiftEvent = new ClientEvent();
        public static readonly ClientEvent SweetHelpEvent = new ClientEvent();
        public static readonly ClientEvent SweetUpTaskBubbleEvent = new ClientEvent();
        //不能继续制作时需要刷新对应的气泡
        public static readonly ClientEvent SweetUpItemBubbleEvent = new ClientEvent();
        public static readonly ClientEvent SweetRefreshEvent = new ClientEvent();
        public static readonly ClientEvent SweetRewardIsGotEvent = new ClientEvent();
        public static readonly ClientEvent RefreshRecordItems = new ClientEvent();
        public static readonly ClientEvent RefreshFriendSendStateEvent = new ClientEvent();

        #region TaskManage

        /// <summary>
        /// Live task progress, one SweetTaskInfo per task slot; restored by InitTaskProto and
        /// serialized in list order by GetTaskProto.
        /// </summary>
        public List<SweetTaskInfo> TaskList = new List<SweetTaskInfo>();

        #endregion

        #region GeneralMethods

        public List<SweetItemData> GetItemDataByType(ESweetItemType type)
        {
            // Filters all item definitions by type; order follows the dictionary's enumeration of
            // ItemDatas.
            return ItemDatas.Values.Where((data) => data.Type == type).ToList();
        }

        public List<SweetItemData> GetItemDatasInBookIndex(int index)
        {
            // Returns one book page of three Sweet items: page index 2 starts at position 6 and
            // returns items 6, 7 and 8, or fewer when the list ends first.
            var datas = new List<SweetItemData>();
            var start = index * 3;
            var list = GetItemDataByType(ESweetItemType.Sweet);
            for (int i = 0; i < list.Count; i++)
            {
                if (i >= start)
                {
                    datas.Add(list[i]);
                }

                if (datas.Count == 3)
                {
                    return datas;
                }
            }

            return datas;
        }

        public SweetItemData CheckMergeItem(params int[] args)
        {
            // A merge needs at least two ingredient ids; with fewer, no recipe is searched.
            if (args.Length < 2)
            {
                return null;
            }

            // Returns the first item definition whose CheckMerge accepts the given ids, or null
            // when none does.
            foreach (var data in ItemDatas.Values)
            {
                if (data.CheckMerge(args))
                {
                    return data;
                }
            }

            return null;
        }

        private List<SweetTaskData> GetBaseTaskData(bool daily)
        {
            // Daily mode keeps only initial tasks flagged Reset, the ones replaced at each day
            // change; otherwise every initial task is returned.
            if (daily)
            {
                return TaskDatas.Values.Where((data) => data.Init && data.Reset).ToList();
            }

            return TaskDatas.Values.Where((data) => data.Init).ToList();
        }


        #endregion
        
        /// <summary>
        /// 通过ID获取Item信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public SweetItemData GetDataByID(int id)
        {
            // Returns null when the id is unknown instead of throwing.
            ItemDatas.TryGetValue(id, out var ret);
            return ret;
        }

        #region TimeManage

        public void InitData()
        {
            // The activity is only started for players at level 8 or above and after
            // SweetActivityOpenTimes reaches 3; otherwise no server check or timer is set up.
            if (Client.Ins.Experience.NowLevel < 8)
            {
                return;
            }

            if (Client.Ins.Game.SweetActivityOpenTimes < 3)
            {
                return;
            }

            CheckServer(ret =>
            {
                if (ret)
                {
                    // The timer is removed before it is added so that calling InitData again does
                    // not leave two OnPlayTime registrations.
                    Singleton<Utility>.Ins.RemoveUpdateTimer(1f, OnPlayTime);
                    Singleton<Utility>.Ins.AddUpdateTimer(1f, OnPlayTime);
                }
            });
        }
        
        public int SweetId
        {
            get { return _activityId; }
        }

        public int Day
        {
            get { return _day; }
        }

        public long RemainTime
        {
            get
            {
                // Elapsed time since the server value arrived, subtracted from it: remain 1000
                // with 300 elapsed gives 700, and with 1200 elapsed gives 0, never a negative
                // value.
                long cur = SUtility.Stamp_NowDateTime - _recordTime;
                if (_remainTime <= cur)
                {
                    return 0;
                }

                return _remainTime - cur;
            }
        }
        
        /// <summary>
        /// 经过本日结束后的剩余时间
        /// </summary>
        public long RemainDailyTime => RemainTime % 86400;

        public void AddTimeAction(Action act)
        {
            // Callbacks stay attached until RemoveTimeAction is called with the same delegate.
            _act += act;
        }

        public void RemoveTimeAction(Action act)
        {
            _act -= act;
        }
        
        private void OnPlayTime()
        {
            // On expiry the server state is requested again, activity dialogs are closed or
            // switched to the calendar tab, and the timer removes itself, so no further ticks,
            // task progress or callbacks happen.
            if (RemainTime <= 0)
            {
                //获取到服务器最新状态
                CheckServer();
                
                if (ActivityDialog.Ins)
                {
                    ActivityDialog.Ins.RefreshCurrentShowTab();
                    ActivityDialog.Ins.ChooseTab(ActivityType.Calendar);
                }

                if (SweetTipDialog.Ins)
                {
                    SweetTipDialog.Ins.OnClickClose();
                }

                if (SweetHelpDialog.Ins)
                {
                    SweetHelpDialog.Ins.CloseDialog();
                }

                if (SweetBagDialog.Ins)
                {
                    SweetBagDialog.Ins.CloseDialog();
                }

                Singleton<Utility>.Ins.RemoveUpdateTimer(1f, OnPlayTime);
                return;
            }
            _gameTime++;
            _act?.Invoke();
            //校验
            if (RemainTime < _endTime - _startTime - _day * 86400)
            {
                // The right side is the activity span minus _day days. With a span of 604800 and
                // day 2 the threshold is 432000, so once less time remains than that, a new day
                // has started locally and the server is asked for the current day before any task
                // progress is counted.
                CheckServer();
                return;
            }
                
            if (_gameTime >= 60)
            {
                _gameTime -= 60;
                TriggerTask(ESweetTaskType.GameTime,1);
            }
        }

        #endregion
        
        #region DataInit

        private void InitTaskProto(ByteString msg)
        {
            // A null message leaves an empty proto, so the list ends up rebuilt by ResetAllTask
            // below.
            TaskList.Clear();
            PbSweetTaskInfo data = new PbSweetTaskInfo();
            if (msg != null)
            {
                data.MergeFrom(msg);
            }

            if (data.Tasks != null)
            {
                bool reset = false;
                foreach (var task in data.Tasks)
                {
                    // Saved tasks whose id no longer exists in TaskDatas are dropped.
                    if (!TaskDatas.ContainsKey(task.Id))
                    {
                        continue;
                    }

                    var dataTask = TaskDatas[task.Id];
                    var taskInfo = new SweetTaskInfo(dataTask, task);
                    TaskList.Add(taskInfo);
                    // The Login task stores the day number as its progress, so a Rate other than
                    // the current _day means the daily tasks were not yet reset today; the last
                    // Login task in the list decides.
                    if (dataTask.Type == ESweetTaskType.Login)
                    {
                        //当天未重置
                        reset = taskInfo.Rate != _day;
                    }
                }

                if (reset)
                {
                    ResetDailyTask();
                }
            }

            // An empty result, from no data or only unknown ids, starts the full task list from
            // scratch.
            if (TaskList.Count == 0)
            {
                ResetAllTask();
            }
        }
        public void Init101TaskProto()
        {
            // Task 101 must be present in TaskList when this is called.
            SweetTaskInfo taskInfo = TaskList.Find(rdata => rdata.ID == 101);
            taskInfo.State = TaskState.Doing;
        }
        private IMessage GetTaskProto()
        {
            PbSweetTaskInfo pbData = new PbSweetTaskInfo();
            foreach (var task in TaskList)
            {
                pbData.Tasks.Add(task.ToProto());
            }

            return pbData;
        }

        private void ResetAllTask()
        {
            TaskList.Clear();
            // One fresh task per initial definition, then Login progress is set to the current
            // day, which also uploads the new state through TriggerTask.
            foreach (var taskData in GetBaseTaskData(false))
            {
                TaskList.Add(new SweetTaskInfo(taskData));
            }

            TriggerTask(ESweetTaskType.Login,_day);
        }

        private void ResetDailyTask()
        {
            // Each task first gets a chance to pay out a finished reward, which calls
            // SaveSweetData for each task found. Tasks flagged Reset are then replaced by the
            // daily base task of the same type; if several match, the last one applied wins.
            _gameTime = 0;
            var dailyList = GetBaseTaskData(true);
            foreach (var taskInfo in TaskList)
            {
                GetTaskReward(taskInfo.ID);
                if (taskInfo.Data.Reset)
                {
                    foreach (var taskData in dailyList)
                    {
                        if (taskData.Type == taskInfo.Data.Type)
                        {
                            taskInfo.SetNewTask(taskData, true);
                        }
                    }
                }
            }

            // Stamps the Login task with the current day, which is what InitTaskProto and
            // CheckServer compare against _day next time.
            TriggerTask(ESweetTaskType.Login,_day);
        }

        public void TriggerTask(ESweetTaskType type, params object[] args)
        {
            foreach (var task in TaskList)
            {
                // Only the first unrewarded task of the given type gets progress, and args[0] must
                // be an int. Every successful call uploads the whole save.
                if (task.Data.Type == type && task.State != TaskState.Rewarded)
                {
                    task.AddProgress((int) args[0]);
                    SweetTaskEvent.Trigger();
                    _taskSave = true;
                    SaveSweetData();
                    return;
                }
            }
        }

        public void GetTaskReward(int id, Action<SweetItemData> callBack = null,Action<List<SweetItemData>> cb=null)
        {
            foreach (var task in TaskList)
            {
                if (task.ID == id)
                {
                    // Rewards are paid only once the progress Rate reaches the task's Par and the
                    // task is not yet Rewarded.
                    if (task.State != TaskState.Rewarded && task.Rate >= task.Data.Par)
                    {
                        var rewards = task.Data.GetRewardList();
                        List<SweetItemData> rewardList=new List<SweetItemData>();
                        for (int i = 0; i < rewards.Count; i++)
                        {
                            rewardList.Add(ItemDatas[rewards[i]]);
                            if (ItemDatas.ContainsKey(rewards[i]))
                            {
                                // Reward items go to the first free bag slot, or onto their stack
                                // when all MaxGrid slots are taken.
                                AddItem(ItemDatas[rewards[i]], MaxGrid);
                            }
                        }

                        cb?.Invoke(rewardList);
                        
                        // A task with a valid NextID turns into the next task of its chain; the
                        // end of a chain is marked Rewarded and no longer takes progress.
                        if (TaskDatas.ContainsKey(task.Data.NextID))
                        {
                            task.SetNewTask(TaskDatas[task.Data.NextID]);
                        }
                        else
                        {
                            task.State = TaskState.Rewarded;
                        }
                    }

                    // The save runs for any matching id, even when nothing was claimable.
                    _taskSave = true;
                    SaveSweetData();
                    return;
                }
            }
        }

        public void GMGetTaskReward(int id)
        {
            // Adds the item with this id directly, skipping task checks; the id must exist in
            // ItemDatas.
            AddItem(ItemDatas[id], MaxGrid);
            SaveSweetData();
        }
    #endregion

    #region GiftManage

        public List<SweetGiftInfo> GiftList()
        {
            var ret = new List<SweetGiftInfo>();
            // Converts the stored request list into new info objects; every id in _giftList must
            // exist in ItemDatas.
            foreach (var gift in _giftList)
            {
                ret.Add(new SweetGiftInfo(ItemDatas[gift.ID],gift.Send));
            }

            return ret;
        }

        public JArray CheckGiftList(List<SweetGiftInfo> list)
        {
            var ret = new JArray();
            // A change in length alone counts as a change; otherwise entries are compared by
            // position, so saved [(5, false)] against new [(5, true)] counts as changed.
            bool change = list.Count != _giftList.Count;
            for (int i = 0; i < list.Count; i++)
            {
                var gift = list[i];
                // Entries with unknown item ids are left out of the JSON but still count in the
                // length comparison above.
                if (ItemDatas.ContainsKey(gift.ID))
                {
                    var json = new JObject();
                    json.Add("itemId", gift.ID);
                    json.Add("give", gift.Send);
                    ret.Add(json);
                    if (_giftList.Count > i)
                    {
                        var saveGift = _giftList[i];
                        if (!change)
                        {
                            if (gift.ID != saveGift.ID || gift.Send != saveGift.Send)
                            {
                                change = true;
                            }
                        }
                    }
                }
            }

            // Null means the request list matches what was last loaded; SetMyGift returns without
            // sending when given null.
            if (!change)
            {
                return null;
            }

            return ret;
        }

        #endregion

    #region FriendManage

        public List<SweetFriendSendInfo> SendInfo
        {
            get
            {
                // Sorts the shared list in place on every read; false sorts before true, so gifts
                // not yet received come first.
                _sendInfo.Sort((v1, v2) => v1.Recieved.CompareTo(v2.Recieved));
                return _sendInfo;
            }
        }

        public List<SweetFriendWantInfo> WantInfo => _wantInfoMap.Values.ToList();

    #endregion

    #region BagManage

        /// <summary>
        /// Keys 0 and above are bag slots holding one placed item each; a negative key -ID holds
        /// the unplaced stack of that item with its Amount, so item 12 stacks under -12.
        /// GuideBagMap has the same layout and is used instead while Guide25 is in its guide stage.
        /// </summary>
        public IDictionary<int, SweetBagInfo> BagMap = new Dictionary<int, SweetBagInfo>();
        public IDictionary<int, SweetBagInfo> GuideBagMap = new Dictionary<int, SweetBagInfo>();

        public SweetBagInfo GetBagData(int grid)
        {
            BagMap.TryGetValue(grid, out var ret);
            return ret;
        }
        
        public SweetBagInfo GetBagDataGuide(int grid)
        {
            GuideBagMap.TryGetValue(grid, out var ret);
            return ret;
        }

        private void InitBagProto(ByteString msg)
        {
            // A null message gives an empty bag. Each saved entry makes one map entry per grid
            // slot plus, when Amount is above 0, one stack entry under -ID.
            BagMap.Clear();
            var data = new PbSweetBagInfos();
            if (msg != null)
            {
                data.MergeFrom(msg);
            }

            if (data.Bags != null)
            {
                foreach (var bag in data.Bags)
                {
                    if (ItemDatas.ContainsKey(bag.Id))
                    {
                        var item = ItemDatas[bag.Id];
                        foreach (var grid in bag.Grids)
                        {
                            BagMap.Add(grid, new SweetBagInfo(item, grid));
                        }

                        if (bag.Amount > 0)
                        {
                            var amount = -1 * bag.Id;
                            BagMap.Add(amount, new SweetBagInfo(item, amount, bag.Amount));
                        }
                    }
                }
            }
        }

        private IMessage GetBagProto()
        {
            var ret = new PbSweetBagInfos();
            var map = new Dictionary<int, PbSweetBag>();
            // Regroups the flat map by item ID: item 7 at slots 0 and 3 plus a stack of 2 becomes
            // one PbSweetBag with Id 7, Grids [0, 3] and Amount 2.
            foreach (var bagInfo in BagMap.Values)
            {
                var id = bagInfo.Data.ID;
                if (map.ContainsKey(id))
                {
                    var saveBag = map[id];
                    if (bagInfo.Gird >= 0)
                    {
                        saveBag.Grids.Add(bagInfo.Gird);
                    }
                    else
                    {
                        saveBag.Amount = bagInfo.Amount;
                    }
                }
                else
                {
                    var saveBag = new PbSweetBag();
                    saveBag.Id = id;
                    if (bagInfo.Gird >= 0)
                    {
                        saveBag.Grids.Add(bagInfo.Gird);
                    }
                    else
                    {
                        saveBag.Amount = bagInfo.Amount;
                    }
                    
                    map.Add(id, saveBag);
                }
            }
            
            foreach (var bag in map.Values)
            {
                ret.Bags.Add(bag);
            }

            return ret;
        }

        public SweetBagInfo AddItem(SweetItemData data, int grid)
        {
            // Grid meanings: MaxGrid picks the first free slot, 0 to MaxGrid-1 places into that
            // exact slot, and any negative value adds to the item's stack under -ID.
            if (grid > MaxGrid)
            {
                Debug.LogError($"Panda Sweet add Item grid error grid {grid}");
                return null;
            }

            // Every added item is recorded in the book first, which may open the new-item dialog.
            TriggerBook(data);
            //找到空位
            if (grid == MaxGrid)
            {
                // Slots are scanned from 0 upward; when all MaxGrid slots are taken, control falls
                // through to the stacking code below.
                for (int i = 0; i < MaxGrid; i++)
                {
                    if (Client.Ins.Guide.Guide25.IsStayGuide())
                    {
                        if (!GuideBagMap.ContainsKey(i))
                        {
                            var ni = new SweetBagInfo(data, i);
                            GuideBagMap.Add(i, ni);
                            _bagSave = true;
                            return ni;
                        }
                    }else if (!BagMap.ContainsKey(i))
                    {
                        var ni = new SweetBagInfo(data, i);
                        BagMap.Add(i, ni);
                        _bagSave = true;
                        return ni;
                    }
                }
            }
            else
            {
                if (Client.Ins.Guide.Guide25.IsStayGuide())
                {
                    // An occupied slot refuses the item and returns null; a negative grid skips
                    // both branches and reaches the stack code.
                    if ((GuideBagMap.ContainsKey(grid) && grid >= 0) || grid > MaxGrid)
                    {
                        Debug.LogError($"Panda Sweet add grid exit {grid}");
                        return null;
                    }

                    if (grid >= 0)
                    {
                        var ni = new SweetBagInfo(data, grid);
                        GuideBagMap.Add(grid, ni);
                        _bagSave = true;
                        return ni;
                    }
                }
                else
                {
                    if ((BagMap.ContainsKey(grid) && grid >= 0) || grid > MaxGrid)
                    {
                        Debug.LogError($"Panda Sweet add grid exit {grid}");
                        return null;
                    }

                    if (grid >= 0)
                    {
                        var ni = new SweetBagInfo(data, grid);
                        BagMap.Add(grid, ni);
                        _bagSave = true;
                        return ni;
                    }
                }
            }
            
            _bagSave = true;
            // Stack key for the item; an existing stack gains one, otherwise a new stack entry is
            // made.
            var index = -1 * data.ID;
            if (Client.Ins.Guide.Guide25.IsStayGuide())
            {
                if (GuideBagMap.ContainsKey(index))
                {
                    GuideBagMap[index].Amount++;
                }
                else
                {
                    GuideBagMap.Add(index, new SweetBagInfo(data, index));
                }

                return GuideBagMap[index];
            }
            
            if (BagMap.ContainsKey(index))
            {
                BagMap[index].Amount++;
            }
            else
            {
                BagMap.Add(index, new SweetBagInfo(data, index));
            }

            return BagMap[index];
        }

        public SweetBagInfo MoveItem(SweetBagInfo item, int grid)
        {
            // Moving to the same slot changes nothing, and an occupied slot returns null with the
            // item left in place. Otherwise the item is removed first, so its own slot is free for
            // AddItem.
            if (grid == item.Gird)
            {
                return item;
            }

            // The occupancy check uses the same map that RemoveItem and AddItem pick from while
            // the guide is active.
            var targetMap = Client.Ins.Guide.Guide25.IsStayGuide() ? GuideBagMap : BagMap;
            if (grid >= 0 && targetMap.ContainsKey(grid))
            {
                return null;
            }

            // The definition is kept before removal so AddItem can recreate the entry; moving from
            // a stack (negative Gird) takes one unit off it.
            var data = item.Data;
            RemoveItem(item);
            return AddItem(data, grid);
        }

        public void SendItemToFriend(SweetItemData data)
        {
            // Takes one unit of the first BagMap entry, slot or stack, with this item ID;
            // GuideBagMap is not searched.
            foreach (var bag in BagMap.Values)
            {
                if (data.ID == bag.ID)
                {
                    RemoveItem(bag);
                    return;
                }
            }
        }

        public void RemoveItem(SweetBagInfo item)
        {
            SweetBagInfo bag = null;
            if (Client.Ins.Guide.Guide25.IsStayGuide())
            {
                // Entries are found by the item's Gird key, so a stack entry is looked up under
                // -ID and a placed item under its slot.
                GuideBagMap.TryGetValue(item.Gird, out bag);
            }
            else
            {
                BagMap.TryGetValue(item.Gird, out bag);
            }
            if (bag == null)
            {
                return;
            }

            // One unit is taken; the entry disappears when its Amount reaches 0 or below. A
            // missing entry returns early and changes nothing.
            bag.Amount--;
            if (bag.Amount <= 0)
            {
                if (Client.Ins.Guide.Guide25.IsStayGuide())
                {
                    GuideBagMap.Remove(item.Gird);
                }
                else
                {
                    BagMap.Remove(item.Gird);
                }
            }

            _bagSave = true;
        }

        public SweetBagInfo MergeItem(int grid, SweetItemData data, params SweetBagInfo[] args)
        {
            // Ingredients are removed before the result is added, so the result can land in a slot
            // one of them just freed.
            foreach (var bag in args)
            {
                RemoveItem(bag);
            }
            
            return AddItem(data, grid);
        }

        public List<SweetBagInfo> GetItemBagList(bool isGrid = false)
        {
            // true returns placed items with slots 0 and above; false returns only the stacks
            // under negative keys.
            return BagMap.Values.Where(data => isGrid ? data.Gird >= 0 : data.Gird < 0).ToList();
        }

        public List<SweetBagInfo> GetItemBagListByBase()
        {
            // Totals per material: every Mat item starts at 0, except item 101, which starts at 1
            // while Guide26 is below step 3. Then all BagMap amounts with the same ID are summed,
            // so a stack of 2 plus one placed unit gives 3.
            var ret = new Dictionary<int, SweetBagInfo>();
            foreach (var data in GetItemDataByType(ESweetItemType.Mat))
            {
                var bag = new SweetBagInfo(data, -1);
                bag.Amount = 0;
                if (bag.ID == 101 && Client.Ins.Guide.Guide26.IsLessGuide(3))
                {
                    bag = new SweetBagInfo(data, -1);
                    bag.Amount = 1;
                }

                ret.Add(data.ID, bag);
            }

            foreach (var bag in BagMap.Values)
            {
                if (ret.ContainsKey(bag.ID))
                {
                    ret[bag.ID].Amount += bag.Amount;
                }
            }

            return ret.Values.ToList();
        }
        
        public bool IsHaveGift(int id)
        {
            // True when any BagMap entry, placed or stacked, has this item ID.
            foreach (var bag in BagMap.Values)
            {
                if (bag.ID == id)
                {
                    return true;
                }
            }
            return false;
        }

    #endregion

    #region BookManage
        
        /// <summary>
        /// Discovered items keyed by item ID; Reward tells whether the book reward for that entry
        /// has been taken, and false entries light the red point.
        /// </summary>
        public IDictionary<int, SweetBookInfo> BookMap = new Dictionary<int, SweetBookInfo>();

        public bool GetBookUnLock(int id, out bool reward)
        {
            // The return value tells whether the item is discovered; reward is only meaningful
            // when it returns true.
            reward = false;
            if (BookMap.ContainsKey(id))
            {
                reward = BookMap[id].Reward;
                return true;
            }

            return false;
        }

        public SweetBookInfo GetBook1001()
        {
            if (BookMap.ContainsKey(1001))
            {
                // Reading entry 1001 also sets its Reward flag to false.
                BookMap[1001].Reward = false;
                return BookMap[1001];
            }

            return null;
        }

        private void InitBookProto(ByteString msg)
        {
            BookMap.Clear();
            PbSweetBookInfo data = new PbSweetBookInfo();
            // A null message leaves the book empty; saved entries with unknown ids are dropped.
            if (msg != null)
            {
                data.MergeFrom(msg);
            }

            if (data.Books != null)
            {
                foreach (var book in data.Books)
                {
                    if (ItemDatas.ContainsKey(book.Id))
                    {
                        var item = ItemDatas[book.Id];
                        BookMap.Add(item.ID, new SweetBookInfo(item, book.Reward));
                    }
                }
            }
        }

        private IMessage GetBookProto()
        {
            var pb = new PbSweetBookInfo();
            foreach (var book in BookMap.Values)
            {
                var item = new PbSweetBook(); 
                item.Id = book.ID;
                item.Reward = book.Reward;
                pb.Books.Add(item);
            }

            return pb;
        }

        public void TriggerBook(SweetItemData data)
        {
            // Only new items that are neither Mat nor Fail enter the book. Known items and
            // materials show the new-item dialog only once Guide25 is past step 11.
            if (BookMap.ContainsKey(data.ID) || data.Type == ESweetItemType.Mat || data.Type == ESweetItemType.Fail)
            {
                if (Client.Ins.Guide.Guide25.IsMoreGuide(11))
                {
                    SweetBookEvent?.Trigger();
                    UI.SweetOpenNewItemDialog.Show(data);
                }
            }
            else
            {
                var ni = new SweetBookInfo(data);
                BookMap.Add(ni.ID, ni);
                _bookSave = true;
                SweetBookEvent?.Trigger();
                UI.SweetOpenNewItemDialog.Show(data);
            }
            
        }

        public void GetBookReward(int id)
        {
            if (Client.Ins.Guide.Guide25.IsStayGuide())
            {
                return;
            }

            // BookMap must contain id. This only marks the book as changed; Reward itself is not
            // set here.
            if (BookMap[id].Reward)
            {
                return;
            }

            _bookSave = true;
        }
        #endregion

        #region Save
        /// <summary>
        /// Set when bag or book content changes; SaveSweetData still serializes the whole state
        /// regardless.
        /// </summary>
        private bool _bagSave = false;
        private bool _bookSave = false;

        private SweetPB GetSaveDataPro()
        {
            SweetPB ret = new SweetPB();
            //背包
            var msg = GetBagProto();
            // Bag and book are written only when they have entries, so a missing key later means
            // empty; GuideBagMap is never written.
            var bagPb = msg as PbSweetBagInfos;
            if (bagPb != null && bagPb.Bags.Count > 0)
            {
                ret.Data.Add("bag", ByteString.CopyFrom(msg.ToByteArray().Compress()));
            }

            //图鉴
            var book = GetBookProto();
            var bookPb = book as PbSweetBookInfo;
            if (bookPb != null && bookPb.Books.Count > 0)
            {
                ret.Data.Add("book", ByteString.CopyFrom(book.ToByteArray().Compress()));
            }

            //任务
            var task = GetTaskProto();
            // Tasks are always written, even when the list is empty.
            ret.Data.Add("task", ByteString.CopyFrom(task.ToByteArray().Compress()));
            
            return ret;
        }

        private void InitDataPro(string key, SweetPB pbData)
        {
            // A missing key leaves msg null, which the Init methods treat as empty data and clear
            // their state.
            pbData.Data.TryGetValue(key, out var msg);
            if (msg != null)
            {
                msg = ByteString.CopyFrom(msg.ToByteArray().DecompressBytes());
            }

            if (key == "bag")
            {
                InitBagProto(msg);
            }
            else if (key == "book")
            {
                InitBookProto(msg);
            }
            else if (key == "task")
            {
                InitTaskProto(msg);
            }
        }

        /// <summary>
        /// 检查版本
        /// </summary>
        /// <param name="act"></param>
        public void CheckServer(Action<bool> act = null)
        {
            // On success the server's remaining time is stored against the current local stamp.
            // With remain 3600 at stamp 100000, _endTime is 103600, and with a server span of
            // 86400, _startTime is 17201.
            Client.Ins.NewNetWork.Req("Sweet.Check", null, false, (ret) =>
            {
                if (ret.Success && !ret.Ret.IsNull)
                {
                    var json = ret.Ret.OptObject();
                    int sweetId = _activityId;
                    _activityId = json["id"].OptInt();
                    _day = json["day"].OptInt();
                    _remainTime = json["remain"].OptInt();
                    HelpNum = json["helpTimes"].OptInt();
                    _recordTime = SUtility.Stamp_NowDateTime;
                    _endTime = _remainTime + _recordTime;
                    _startTime =_endTime - (json["end"].OptLong() - json["start"].OptLong()) + 1;

                    ActivityModule.SetTimeLimitedActivity(ActivityType.SweetInvention, _startTime.ToDateTime(), _endTime.ToDateTime());
                    ActivityModule.RegisterRedPoint(ActivityType.SweetInvention, IsNeedShowRedTip);

                    Client.Ins.Game.SweetActivityIsOpen = true;
                    // A reload through GetSweetData happens when an id was already held, or when
                    // none was held and the new id is not -1. Only when both stay -1 does the
                    // daily reset branch run.
                    bool changeId = sweetId != -1;
                    bool nextDay = !changeId && sweetId != _activityId;
                    if (changeId || nextDay)
                    {
                        GetSweetData();
                    }
                    else if (!changeId)
                    {
                        //每日重置
                        foreach (var task in TaskList)
                        {
                            // A Login task stamped with another day triggers the daily reset once
                            // and ends the loop.
                            if (task.Data.Type == ESweetTaskType.Login)
                            {
                                if (task.Rate != _day)
                                {
                                    ResetDailyTask();
                                    SweetGiftEvent.Trigger();
                                    return;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A failed or empty answer is treated like the activity ending, and the
                    // activity dialogs are closed.
                    if (ActivityDialog.Ins)
                    {
                        ActivityDialog.Ins.RefreshCurrentShowTab();
                        ActivityDialog.Ins.ChooseTab(ActivityType.Calendar);
                    }

                    if (SweetTipDialog.Ins)
                    {
                        SweetTipDialog.Ins.OnClickClose();
                    }

                    if (SweetHelpDialog.Ins)
                    {
                        SweetHelpDialog.Ins.CloseDialog();
                    }

                    if (SweetBagDialog.Ins)
                    {
                        SweetBagDialog.Ins.CloseDialog();
                    }
                }

                // act gets true only when the request succeeded and returned data.
                act?.Invoke(ret.Success && !ret.Ret.IsNull);
            }, true);
        }

        private bool IsNeedShowRedTip()
        {
            // Shows the red point when any task is claimable or any book entry still has its
            // reward open.
            foreach (var task in TaskList)
            {
                if (task.State != TaskState.Rewarded && task.Rate >= task.Data.Par)
                {
                    return true;
                }
            }

            foreach (var book in BookMap.Values)
            {
                if (!book.Reward)
                {
                    return true;
                }
            }

            return false;
        }

        public void GetSweetData(Action<bool> act = null)
        {
            // Local state is emptied before the request, so a failed request leaves the bag, book
            // and tasks empty.
            TaskList.Clear();
            BagMap.Clear();
            BookMap.Clear();
            Client.Ins.NewNetWork.ReqBytes("Sweet.GetInfo", null, false, (ret) =>
            {
                if (ret.Success)
                {
                    var pbData = new SweetPB();
                    if (ret.Data != null)
                    {
                        pbData.MergeFrom(ret.Data.DecompressBytes());
                    }

                    // Book and bag are restored before tasks, because task loading can reset
                    // tasks, pay rewards into the bag and call SaveSweetData, and that upload
                    // would otherwise send an empty bag and book.
                    InitDataPro("book", pbData);
                    InitDataPro("bag", pbData);
                    InitDataPro("task", pbData);
                }
                else
                {
                    Debug.LogError("甜心发明家获取数据失败");
                }

                act?.Invoke(ret.Success);
            },true);
        }

        public void SaveSweetData(Action<bool> act = null)
        {
            // The full state is rebuilt and compressed on each call.
            var pbData = GetSaveDataPro();
            Client.Ins.NewNetWork.ReqBytes("Sweet.UploadInfo", pbData.ToByteArray().Compress(), false, (ret) =>
            {
                if (ret.Success)
                {
                    Debug.Log("甜心发明家保存数据完成");
                }
                else
                {
                    Debug.LogError("甜心发明家保存数据失败");
                }
                
                act?.Invoke(ret.Success);
            },true);
        }
        #endregion

        /// <summary>
        /// Gifts sent, taken from the server's helpTimes in CheckServer and raised by one per
        /// successful gift.
        /// </summary>
        public int HelpNum = 0;
        public void SendItemToFriend(int fId, int index, int itemId, Action<bool> act)
        {
            // Nothing is sent, and act is not called, when the item is unknown, not in BagMap, or
            // HelpNum has reached HelpMax.
            if (ItemDatas.ContainsKey(itemId) && IsHaveGift(itemId))
            {
                if (HelpNum >= HelpMax)
                {
                    return;
                }

                var json = new JObject()
                {
                    ["sweetId"] = _activityId,
                    ["day"] = _day,
                    ["uid"] = fId,
                    ["itemId"] = itemId,
                    ["index"] =  index
                };
                Client.Ins.NewNetWork.Req("Sweet.Give", json, false, (ret) =>
                {
                    if (ret.Success)
                    {
                        HelpNum++;
                        // On success one unit is taken from the local bag, which is uploaded, and
                        // HelpNum goes up by 1.
                        SendItemToFriend(ItemDatas[itemId]);
                        // Runs after the local removal so the upload already lacks the given unit.
                        SaveSweetData();
                        SweetHelpEvent.Trigger();
                    }
                    else
                    {
                        Debug.LogError("向好友赠送物品");
                    }

                    act?.Invoke(ret.Success);
                }, true);
            }
        }
        
        /// <summary>
        /// 获取我的索要表
        /// </summary>
        /// <param name="act"></param>
        public void GetMyGift(Action<bool> act = null)
        {
            // The list is emptied at once, so it stays empty if the request fails.
            _giftList.Clear();
            var json = new JObject()
            {
                ["sweetId"] = _activityId
            };
            Client.Ins.NewNetWork.Req("Sweet.GetSelfRequest", json, false, ret =>
            {
                if (ret.Success)
                {
                    foreach (var data in ret.Ret.OptArray())
                    {
                        var itemId = data["itemId"].OptInt();
                        if (ItemDatas.ContainsKey(itemId))
                        {
                            _giftList.Add(new SweetGiftInfo(ItemDatas[itemId], data["give"].OptBool()));
                        }
                        
                    }
                }
                else
                {
                    Debug.LogError("获取当天我的索要列表失败");
                }

                act?.Invoke(ret.Success);
            },true);
        }

        /// <summary>
        /// 设置我的索要物品
        /// </summary>
        /// <param name="sweetId"></param>
        /// <param name="day"></param>
        /// <param name="data"></param>
        /// <param name="act"></param>
        public void SetMyGift(int sweetId, int day, JArray data, Action<bool> act = null)
        {
            // Stale activity id or day, or null data from CheckGiftList, ends the call without a
            // request and without calling act.
            if(data == null || sweetId != _activityId || day != _day)
            {
                return;
            }
            
            JObject json = new JObject();
            json["sweetId"] = sweetId;
            json["day"] = day;
            json["items"] = data;
            Client.Ins.NewNetWork.Req("Sweet.Request", json, false, ret =>
            {
                if (ret.Success)
                {
                    // After a successful change the list is reloaded from the server instead of
                    // being edited locally.
                    GetMyGift();
                }
                else
                {
                    Debug.LogError("设置当天我的索要列表失败");
                }
                
                act?.Invoke(ret.Success);
            },true);

        }

        /// <summary>
        /// 获取收到好友赠送物品
        /// </summary>
        /// <param name="act"></param>
        public void GetReceive(Action<bool> act = null)
        {
            // Cleared before the request and refilled in server order; SendInfo sorts it when
            // read.
            _sendInfo.Clear();
            var json = new JObject()
            {
                ["sweetId"] = _activityId,
            };
            Client.Ins.NewNetWork.Req("Sweet.GetReceive", json, false, ret =>
            {
                if (ret.Success)
                {
                    foreach (var jVal in ret.Ret.OptArray())
                    {
                        _sendInfo.Add(new SweetFriendSendInfo(jVal.OptObject()));
                    }
                }
                
                act?.Invoke(ret.Success);
            },true);
        }

        /// <summary>
        /// 获取好友索要信息
        /// </summary>
        /// <param name="act"></param>
        public void GetFriendRequest(Action<bool> act = null)
        {
            // Requests are keyed by their ID, so each ID keeps one entry.
            _wantInfoMap.Clear();
            var json = new JObject()
            {
                ["sweetId"] = _activityId
            };
            Client.Ins.NewNetWork.Req("Sweet.GetFriendRequest", json, false, ret =>
            {
                if (ret.Success)
                {
                    foreach (var jVal in ret.Ret.OptArray())
                    {
                        var wt = new SweetFriendWantInfo(jVal.OptObject());
                        _wantInfoMap.Add(wt.ID, wt);
                    }
                }
                
                act?.Invoke(ret.Success);
            },true);
        }

        public void ReceiveFriendSend(SweetFriendSendInfo info, Action<bool> act = null)
        {
            if(info == null)
            {
                return;
            }
            var json = new JObject()
            {
                ["sweetId"] = _activityId,
                ["day"] = info.Day,
                ["itemId"] = info.Data.ID,
                ["index"] = info.Index
            };
            Client.Ins.NewNetWork.Req("Sweet.Receive", json, false, ret =>
            {
                if (ret.Success)
                {
                    // The item goes into the first free slot or onto its stack, and the full state
                    // is uploaded.
                    info.Recieved = true;
                    AddItem(info.Data, MaxGrid); 
                    SaveSweetData();
                }
                
                act?.Invoke(ret.Success);
            },true);
        }
        #region ModuleInit

        public void Clear()
        {
        }

        public void Destroy()
        {
        }

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            
            // Both tables are reloaded completely before cb runs; every later lookup by item or
            // task id depends on them.
            ItemDatas.Clear();
            var reader = db["ActivitySweet"].GetReader();
            while (reader.Read())
            {
                SweetItemData itemData = new SweetItemData(reader);
                ItemDatas.Add(itemData.ID, itemData);
            }
            
            TaskDatas.Clear();
            reader = db["SweetTask"].GetReader();
            while (reader.Read())
            {
                SweetTaskData taskData = new SweetTaskData(reader);
                TaskDatas.Add(taskData.ID, taskData);
            }

            cb();
        }

        public void InitJson(JObject json)
        {
            
        }

        public void InitProtobuf(ByteString msg)
        {
        }

        public void Ready()
        {
        }

        public string ToJsonKey()
        {
            // The module adds nothing to the general JSON or protobuf save; its state goes through
            // Sweet.UploadInfo instead.
            return "Invention";
        }

        public JObject ToJsonValue()
        {
            return null;
        }

        public IMessage ToProtobuf()
        {
            return null;
        }

        #endregion

        #region Variable

        public bool isCanGetReward = true;
        /// <summary>
        /// My requested items for the current day, in the order the server returned them, compared
        /// by position in CheckGiftList.
        /// </summary>
        private List<SweetGiftInfo> _giftList = new List<SweetGiftInfo>();

        //好友赠送给自己的物品
        public List<SweetFriendSendInfo> _sendInfo = new List<SweetFriendSendInfo>();
        
        //好友询问物品的索引   
        public IDictionary<int, SweetFriendWantInfo> _wantInfoMap = new Dictionary<int, SweetFriendWantInfo>();

        #endregion
    }
}
