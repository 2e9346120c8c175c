/*
 * Runs two kinds of timers, driven by Unity's Update once the client is initialized. One-shot
 * actions fire when the current timestamp reaches their key and are then removed. Repeating
 * actions fire whenever their interval of unscaled seconds has passed. Both lists are checked
 * together at most once per checkTime, so timing is only as fine as that step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XPlugin.Data.Json;

//计时模块

namespace GameClient
{
    public class TimerModule : MonoBehaviour, BaseModule
    {
		//计时器列表
		protected SortedList<long, Action> timerList = new SortedList<long, Action>();
        /// <summary>
        /// Keyed by interval in seconds; all actions with the same interval share one UpdateTimer
        /// and so one last-fired time.
        /// </summary>
        protected SortedList<float, UpdateTimer> updateTimerList = new SortedList<float, UpdateTimer>();

        private float lastUpdateTimer;
        /// <summary>
        /// Seconds of unscaled time between checks; with 1, an update timer set to 0.5 still fires
        /// only about once per second.
        /// </summary>
        private float checkTime = 1f;

        public void InitData(XPlugin.Data.JsonLiteDB.JsonLiteDB db, JObject json, Action cb)
        {
            cb?.Invoke();
        }

        public void InitJson(JObject json) {

        }

        public void InitProtobuf(Google.Protobuf.ByteString msg)
        {

        }

        public void Ready()
        {
        }

        public void Destroy() {
            timerList.Clear();
            updateTimerList.Clear();
        }

        public string ToJsonKey() {
            return null;
        }

        public JObject ToJsonValue() {
            return null;
        }

        public Google.Protobuf.IMessage ToProtobuf() {
            return null;
        }

        public void Clear() {
        }

    #region 计时器
        public void AddTimer(long date, Action act)
        {
            if (!timerList.ContainsKey(date)) {
                timerList.Add(date, act);
            } else {
                timerList[date] += act;
            }
        }
        public void RemoveTimer(long date, Action act)
        {
            if (!timerList.ContainsKey(date)) { return; }
            // When the last subscriber is removed the delegate becomes null and the key is
            // dropped.
            timerList[date] -= act;
            if (timerList[date] == null) {
                timerList.Remove(date);
            }
        }
        private void CheckTimer()
        {
            var curDate = UI.TimeUtil.Timestamp;
            // Iterates a copy so removing entries does not break enumeration; keys ascend, so the
            // first future timestamp ends the loop.
            foreach (var timer in new List<KeyValuePair<long, Action>>(timerList)) {
                if (curDate < timer.Key) { break; }
                timer.Value?.Invoke();
                timerList.Remove(timer.Key);
            };
        }

        public void AddUpdateTimer(float time, Action act) {
            if (!updateTimerList.ContainsKey(time)) {
                updateTimerList.Add(time, new UpdateTimer(act));
            } else {
                updateTimerList[time].func += act;
            }
        }

        public void RemoveUpdateTimer(float time, Action act) {
            if (!updateTimerList.ContainsKey(time)) { return; }
            updateTimerList[time].func -= act;
            if (updateTimerList[time].func == null) {
                updateTimerList.Remove(time);
            }
        }

        private void CheckUpdateTimer() {
            var time = Time.unscaledTime;
            foreach (var timer in new List<KeyValuePair<float, UpdateTimer>>(updateTimerList)) {
                if (timer.Value.func != null) {
                    // Strict comparison: with interval 2 and a last fire at 10, the action runs at
                    // the first check after 12.
                    if (time - timer.Value.lastUpdateTime > timer.Key) {
                        timer.Value.lastUpdateTime = time;
                        timer.Value.func?.Invoke();
                    }
                } else {
                    updateTimerList.Remove(timer.Key);
                }
            };
        }

        void Update()
        {
            // Nothing fires before initialization; overdue one-shot timers fire on the first check
            // after it.
            if (!Client.Ins.Inited) { return; }
            var time = Time.unscaledTime;
            if (time - lastUpdateTimer > checkTime) {
                lastUpdateTimer = time;
                CheckTimer();
                CheckUpdateTimer();
            }
        }
        #endregion
    }
}
