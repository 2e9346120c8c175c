/*
 * Tracks the regrowth timer of one sub-island obstacle after it has been cut. Each constructor
 * fills the shared ObstacleInfo from saved JSON, from protobuf or from nothing, then calls
 * CheckHoneyTreeRestore. That method either schedules OnHoneyTreeRestore at EndTime, runs it at
 * once if EndTime has passed, or starts a new countdown when the obstacle has just reached two
 * cuts. When the restore runs, it swaps the obstacle to its next build data and replaces the map
 * cell. Destroy cancels the pending timer.
 */
using Auth;
using Google.Protobuf;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class HoneyTreeRestore
    {
        private long _endTime;
        private ObstacleInfo info;

        public long EndTime 
        { 
            get => _endTime;
            // Every assignment, including the 0 written after a restore, marks the sub-island for
            // local save and upload; the JSON and protobuf constructors always assign, so loading
            // also triggers it.
            private set
            {
                _endTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubIsland);
            } 
        }

        public HoneyTreeRestore(JObject json,ObstacleInfo _info)
        {
            info = _info;
            info.Data = Client.Ins.SubIsland.GetObstacleData(json["Data"].AsInt());
            info.hasCutCount = json["Cut"].AsInt();
            EndTime = json["EndTime"].OptLong();
            
            CheckHoneyTreeRestore();
        }
        
        public HoneyTreeRestore(PbSubIslandSpecial pb,ObstacleInfo _info)
        {
            info = _info;
            info.Data = Client.Ins.SubIsland.GetObstacleData(pb.DataID);
            info.hasCutCount = pb.HasCutCount;
            EndTime = pb.EndTime;
            
            CheckHoneyTreeRestore();
        }
        
        /// <summary>
        /// EndTime stays at its default 0 here, so CheckHoneyTreeRestore only schedules anything if
        /// hasCutCount is already 2.
        /// </summary>
        public HoneyTreeRestore(ObstacleInfo _info)
        {
            info = _info;
            
            CheckHoneyTreeRestore();
        }

        public void CheckHoneyTreeRestore()
        {
            if (EndTime != 0)
            {
                if (EndTime > UI.TimeUtil.Timestamp)
                {
                    // Removing before adding keeps repeated checks from registering the same
                    // callback twice for one end time.
                    Singleton<Utility>.Ins.RemoveTimer(EndTime, OnHoneyTreeRestore);
                    Singleton<Utility>.Ins.AddTimer(EndTime, OnHoneyTreeRestore);
                }
                else
                {
                    OnHoneyTreeRestore();
                }
            }
            else
            {
                // No timer yet and exactly two cuts starts the countdown; for example, with a now
                // of 1000 and a honeyRetoreTime of 300, EndTime becomes 1300.
                if (info.hasCutCount == 2)
                {
                    EndTime = UI.TimeUtil.Timestamp + Client.Ins.SubIsland.honeyRetoreTime;
                    Singleton<Utility>.Ins.RemoveTimer(EndTime, OnHoneyTreeRestore);
                    Singleton<Utility>.Ins.AddTimer(EndTime, OnHoneyTreeRestore);
                }
            }
        }

        private void OnHoneyTreeRestore()
        {
            // A burning obstacle skips the restore but keeps EndTime, so a later
            // CheckHoneyTreeRestore call finds it in the past and retries at once.
            if (info.obstacleBase != null && info.obstacleBase.isOnFire)
            {
                return;
            }
            if (!(info.hasCutCount == 2 && info.Data.ID == 118))
            {
                return;
            }

            EndTime = 0;
            info.hasCutCount = 0;
            // NextBuildId is read from the old data before info.Data is replaced, and ReplaceCell
            // then receives the new data's ID.
            info.Data = Client.Ins.SubIsland.GetObstacleData(info.Data.NextBuildId);
            Client.Ins.SubIsland.ReplaceCell(info.ID, info.Data.ID);
        }

        public void Destroy()
        {
            // RemoveTimer is keyed by EndTime and this callback, so it only cancels the timer
            // scheduled for the current EndTime.
            info = null;
            Singleton<Utility>.Ins.RemoveTimer(EndTime, OnHoneyTreeRestore);
        }
    }
}
