/*
 * Holds one production slot of a sub-island building: its reward, its end time and whether it has
 * finished. A slot is built from saved JSON, from a protobuf record or fresh with no end time.
 * StartProduce then registers a timer keyed by EndTime. When that timer fires, or ForceProduceDone
 * is called, the slot is marked done once and the island and the module event are notified.
 */
using Auth;
using GameClient;
using UI;
using XPlugin.Data.Json;

namespace GameClient
{
    /// <summary>
    /// 生产信息
    /// </summary>
    public class ProduceInfo
    {
        public string buildId;
        public int Index;

        long _endTime;
        public long EndTime //结束时间
        {
            get => _endTime;
            // Every assignment marks the sub-island data for local saving, including the
            // assignments made by the JSON and protobuf constructors.
            private set
            {
                _endTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubIsland);
            }
        }
        public SubItemAmount reward;
        public bool hasDone;

        public event System.Action onStartProduce;

        public bool IsProducing
        {
            get
            {
                return EndTime != 0 && !hasDone;
            }
        }
        public ProduceInfo(int _index, JObject json)
        {
            Index = _index;
            buildId = json["BuildId"].OptString();
            int resid = json["Reward"].OptInt(0);
            int amount = json["Amount"].OptInt(1);
            if (resid != 0)
            {
                reward = new SubItemAmount( resid, amount);
            }
            EndTime = json["EndTime"].OptLong(0L);
        }    
        
        public ProduceInfo(int _index, PbSubIslandProduce pb)
        {
            Index = _index;
            buildId = pb.BuildID;
            int resid = pb.Reward;
            int amount = pb.Amount;
            if (resid != 0)
            {
                reward = new SubItemAmount( resid, amount);
            }
            EndTime = pb.EndTime;
        }
        public ProduceInfo(int _index, string id, SubItemAmount _reward)
        {
            Index = _index;
            buildId = id;
            reward = _reward;
        }
        void OnProduceDone()
        {
            // Guards against handling completion twice, so the island and the event hear of each
            // slot finishing only once.
            if (!hasDone)
            {
                hasDone = true;

                Client.Ins.SubIsland.ProdunceDone();

                SubIslandModule.ProduceDoneEvent.Trigger(this);
            }
        }
        public void ForceProduceDone()
        {
            // The timer is removed by the same EndTime and callback it was added with, so EndTime
            // must not change between StartProduce and this call.
            Singleton<Utility>.Ins.RemoveTimer(EndTime, OnProduceDone);
            OnProduceDone();
        }
        public void RemoveProduce()
        {
            Singleton<Utility>.Ins.RemoveTimer(EndTime, OnProduceDone);
        }
        public void StartProduce()
        {
            if (EndTime == 0)
            {
                // A nonzero EndTime from saved data is kept, so a reloaded slot resumes on its old
                // deadline. Otherwise, for example, timestamp 1000 plus ProduceTime 60 gives 1060.
                // This path needs reward to be set.
                EndTime = TimeUtil.Timestamp + reward.Data.ProduceTime;
            }
            onStartProduce?.Invoke();
            Singleton<Utility>.Ins.AddTimer(EndTime, OnProduceDone);
        }
    }
}
