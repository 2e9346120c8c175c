using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using IMessage = Google.Protobuf.IMessage;

namespace GameClient
{
    /// <summary>
    /// 快速工人. The fast workers standing on the board, by item UID. A fast worker carries a
    /// budget of build seconds (its goods' AllTimes); sent to a building it walks there, takes the
    /// build time out of its budget and comes back, or is used up and leaves the list. The list is
    /// refilled by the workers themselves as the board loads and emptied on each scene change;
    /// the budgets are saved with the board.
    /// </summary>
    public class BuildModule : BaseModule
    {
        /// <summary>
        /// Seconds the worker waits before walking off, when the caller gives none.
        /// </summary>
        private const float DefaultIntervalTime = 1f;

        private readonly Dictionary<int, FastWorkMan> _fastWorkMans = new Dictionary<int, FastWorkMan>();

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            cb?.Invoke();
        }

        /// <summary>
        /// A worker on the board becomes available (again).
        /// </summary>
        public void AddFastWorkMan(int uid, FastWorkMan man)
        {
            if (man == null)
                return;
            _fastWorkMans[uid] = man;
        }

        /// <summary>
        /// A worker left the board (budget used up or item removed).
        /// </summary>
        public void RemoveFormMaps(int uid)
        {
            _fastWorkMans.Remove(uid);
        }

        public void ClearFastList()
        {
            _fastWorkMans.Clear();
        }

        public FastWorkMan GetFastWorkMan(int uid)
        {
            _fastWorkMans.TryGetValue(uid, out var man);
            return man;
        }

        /// <summary>
        /// Whether some worker is idle and has budget left.
        /// </summary>
        public bool IsCanUseFastWork()
        {
            return Idle().Any();
        }

        /// <summary>
        /// The worker to send to a build of buildTime seconds: the idle worker whose budget covers
        /// it most closely, else the idle one with the largest budget; -1 when none has budget.
        /// </summary>
        public int GetOneWorkerManUID(long buildTime)
        {
            var idle = Idle().ToList();
            if (idle.Count == 0)
                return -1;
            var covering = idle.Where(kv => kv.Value.GetAllTimes() >= buildTime).OrderBy(kv => kv.Value.GetAllTimes()).ToList();
            if (covering.Count > 0)
                return covering[0].Key;
            return idle.OrderByDescending(kv => kv.Value.GetAllTimes()).First().Key;
        }

        /// <summary>
        /// Sends the worker to the building on gridItem to work time seconds off it; it walks off
        /// after intervalTime seconds.
        /// </summary>
        public void UseFastWorkMan(int uid, GridItem gridItem, long time, float intervalTime = DefaultIntervalTime)
        {
            var man = GetFastWorkMan(uid);
            if (man == null || gridItem == null)
                return;
            man.StartWork(gridItem, time, intervalTime, uid);
        }

        private IEnumerable<KeyValuePair<int, FastWorkMan>> Idle()
        {
            return _fastWorkMans.Where(kv => kv.Value != null && !kv.Value.FastBuilding && kv.Value.GetAllTimes() > 0);
        }

        public void Ready()
        {
        }

        public void Destroy()
        {
        }

        public void InitJson(JObject json)
        {
        }

        public void InitProtobuf(Google.Protobuf.ByteString msg)
        {
        }

        public string ToJsonKey()
        {
            return null;
        }

        public JObject ToJsonValue()
        {
            return null;
        }

        public IMessage ToProtobuf()
        {
            return null;
        }

        public void Clear()
        {
        }
    }
}
