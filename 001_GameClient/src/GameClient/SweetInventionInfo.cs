/*
 * Runtime state objects for the sweet invention feature: bag slots, book entries with a reward
 * flag, friend send and want records parsed from JSON, gift entries and task progress. Friend
 * records resolve item ids through Client.Ins.SweetInvention.GetDataByID, and book rewards are
 * saved through SaveSweetData. SweetTaskInfo converts to and from Auth.PbSweetTask, and it moves
 * from Doing to Completed once Rate reaches its data's Par.
 */
using System.Collections.Generic;
using UnityEngine;
using XPlugin.Data.Json;

namespace GameClient
{
    public class SweetBagInfo
    {
        public int ID = 0;
        public SweetItemData Data;
        public int Amount = 0;
        public int Gird = 0;
        public bool ShowBg { get;  set; }

        /// <summary>
        /// Single-item slot, so Amount starts at 1. Both constructors read data.ID, so data must
        /// not be null.
        /// </summary>
        public SweetBagInfo(SweetItemData data, int grid)
        {
            ID = data.ID;
            Data = data;
            Amount = 1;
            Gird = grid;
        }
        public SweetBagInfo(SweetItemData data, int grid, int amount)
        {
            ID = data.ID;
            Data = data;
            Amount = amount;
            Gird = grid;
        }
    }

    public class SweetBookInfo
    {
        public int ID = 0;
        public SweetItemData Data;
        public bool Reward;

        public SweetBookInfo(SweetItemData data)
        {
            ID = data.ID;
            Data = data;
            Reward = false;
        }
        public SweetBookInfo(SweetItemData data, bool reward)
        {
            ID = data.ID;
            Data = data;
            Reward = reward;
        }

        /// <summary>
        /// Marks the entry as rewarded and saves at once; each further call saves again.
        /// </summary>
        public void GetReward()
        {
            Reward = true;
            Client.Ins.SweetInvention.SaveSweetData(null);
        }
    }

    public class SweetFriendSendInfo : BaseUserInfo
    {
        public SweetItemData Data;
        public int Day = 0;
        public int Index = 0;
        public int RewardId;
        public bool Recieved;

        public SweetFriendSendInfo() { }
        public SweetFriendSendInfo(JObject json) : base(json)
        {
            RewardId = json["itemId"].OptInt(0);
            // Data is null when RewardId has no matching item, and unlike SweetFriendWantInfo this
            // record is kept anyway.
            Data = Client.Ins.SweetInvention.GetDataByID(RewardId);
            Day = json["day"].OptInt(0);
            Index = json["index"].OptInt(0);
            // A receive time greater than 0 counts as received.
            Recieved = json["receiveTime"].OptLong() > 0;
        }
    }

    public class SweetFriendWantInfo : BaseUserInfo
    {
        public List<SweetGiftInfo> Items = new List<SweetGiftInfo>();

        public SweetFriendWantInfo(JObject json) : base(json)
        {
            Items.Clear();
            var arr = json["items"].OptArray();
            foreach(var item in arr)
            {
                var itemId = item["itemId"].OptInt(0);
                var giveId = item["giveId"].OptInt(0);
                var data = Client.Ins.SweetInvention.GetDataByID(itemId);
                // Items whose id has no matching data are dropped from the list.
                if(data != null)
                    Items.Add(new SweetGiftInfo(data, giveId));
            }
        }
    }

    public class SweetGiftInfo
    {
        public int ID = 0;
        public SweetItemData Data;
        public bool Send;
        public int GiveId;

        public SweetGiftInfo(SweetItemData data)
        {
            ID = data.ID;
            Data = data;
            Send = false;
        }
        public SweetGiftInfo(SweetItemData data, bool send)
        {
            ID = data.ID;
            Data = data;
            Send = send;
        }
        public SweetGiftInfo(SweetItemData data, int giveId)
        {
            ID = data.ID;
            Data = data;
            // A positive giveId means the gift was already sent; 0 or a negative value leaves it
            // unsent.
            Send = giveId > 0;
            GiveId = giveId;
        }

        public void SendToFriend()
        {
            // Only the first call takes effect and records the local player's ID as the giver. It
            // neither saves nor sends anything.
            if (!Send)
            {
                Send = true;
                GiveId = Client.Ins.Player.Me.ID;
            }
        }
    }

    public class SweetTaskInfo
    {
        public int ID;
        public SweetTaskData Data;
        public int Rate;
        public TaskState State = TaskState.Doing;

        public SweetTaskInfo(SweetTaskData data)
        {
            ID = data.ID;
            Data = data;
            Rate = 0;
            State = TaskState.Doing;
        }
        public SweetTaskInfo(SweetTaskData data, Auth.PbSweetTask pb)
        {
            ID = data.ID;
            Data = data;
            Rate = pb.Rate;
            // The message's int is cast straight to TaskState, with no range check.
            State = (TaskState)pb.State;
        }

        public Auth.PbSweetTask ToProto()
        {
            return new Auth.PbSweetTask()
            {
                Id = ID,
                Rate = Rate,
                State = (int)State,
            };
        }

        public void SetNewTask(SweetTaskData data, bool reset = false)
        {
            if (data == null)
                return;
            ID = data.ID;
            Data = data;
            if (reset)
                Rate = 0;
            // Recomputes State from Rate, which also replaces Rewarded. With reset false the old
            // Rate carries over, so Rate 5 against a new Par of 3 starts the task as Completed.
            State = Rate >= Data.Par ? TaskState.Completed : TaskState.Doing;
        }

        public void AddProgress(int add)
        {
            // Rewarded tasks never change progress again.
            if (State == TaskState.Rewarded)
                return;
            switch (Data.Type)
            {
                // Login tasks take the passed value as the new total, while Merge tasks add to it;
                // for example, a Merge task at Rate 2 given 3 reaches 5. Any other type logs an
                // error and leaves the task unchanged.
                case ESweetTaskType.Login:
                    Rate = add;
                    break;
                case ESweetTaskType.Merge:
                    Rate += add;
                    break;
                default:
                    Debug.LogError($"SweetTaskInfo task error id is {ID}");
                    return;
            }
            // Reaching Par marks the task Completed; this method never moves State back to Doing.
            if (Rate >= Data.Par)
                State = TaskState.Completed;
        }
    }
}
