/*
 * Keeps per-day play statistics and forwards analytics setup and events to XGameCenter and the
 * native layer. Today's running totals live in the today_* properties. When the stored day differs
 * from the current one, OnEnterGame or RefreshData pushes those totals as the newest entry of the
 * everyDay_* lists and zeroes them. RefreshData, called by the exit, win and prop hooks, adds the
 * time since enterGameTime to today's play time, so OnEnterGame must run first to set that start
 * point. InitJson or InitProtobuf load saved state, and ToJsonValue or ToProtobuf write it back,
 * keeping at most SaveDay past days per list.
 */
using System.Collections.Generic;
using Auth;
using XPlugin.Data.Json;
using XPlugin.XGameCenter;
using Google.Protobuf;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Update;
using Debug = UnityEngine.Debug;

namespace GameClient
{
    public class AnalytcsModule : BaseModule
    {
        /// <summary>
        /// Each property reads from Client on every access instead of caching. PkgVersion joins the
        /// version code and patch version with a dot, so 12 and 3 give "12.3".
        /// </summary>
        private class XGameConfig : XPlugin.XGameCenter.XGameConfig
        {
            public string AppID => Client.Ins.Config.XGameAppID;
            public string UDID => Client.Ins.Native.GetDeviceID();
            public string PkgType => Client.Ins.Native.GetPkgType();
            public string PkgVersion => Client.Ins.Config.VersionCode + "." + UpdateManager.Ins.PatchVersionCode;
            public JObject DeviceInfo => Client.Ins.Native.GetDeviceInfo();
        }

        /// <summary>
        /// Number of past days written out per list. The lists can hold more entries in memory, but
        /// only the first SaveDay entries are saved.
        /// </summary>
        private const int SaveDay = 3;
        private int _lastSaveDay, _today_PlayTime, _today_ClearModelNum, _today_PropTimes;
        private float _today_GameUseTime;
        private long enterGameTime;
        /// <summary>
        /// The newest day comes first, because rollovers use AddFirst and loading appends the saved
        /// order with AddLast.
        /// </summary>
        public ObservableLinkedList<int> everyDay_PlayTime = new ObservableLinkedList<int>(ObserveType.Main_Analytcs);
        public ObservableLinkedList<float> everyDay_ClearSpeed = new ObservableLinkedList<float>(ObserveType.Main_Analytcs);
        public ObservableLinkedList<int> everyDay_PropTimes = new ObservableLinkedList<int>(ObserveType.Main_Analytcs);

        /// <summary>
        /// Every assignment through these setters, including each += and ++ below, calls
        /// SetAndSaveLocalUploadTime with this module. Loading saved state therefore also triggers
        /// it once per field.
        /// </summary>
        public int lastSaveDay
        {
            get => _lastSaveDay;
            set
            {
                _lastSaveDay = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Analytcs);
            }
        }

        public int today_PlayTime
        {
            get => _today_PlayTime;
            set
            {
                _today_PlayTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Analytcs);
            }
        }

        public float today_GameUseTime
        {
            get => _today_GameUseTime;
            set
            {
                _today_GameUseTime = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Analytcs);
            }
        }

        public int today_ClearModelNum
        {
            get => _today_ClearModelNum;
            set
            {
                _today_ClearModelNum = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Analytcs);
            }
        }

        public int today_PropTimes
        {
            get => _today_PropTimes;
            set
            {
                _today_PropTimes = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Analytcs);
            }
        }

        public void InitData(JsonLiteDB db, JObject json, System.Action cb)
        {
            // Tracking is requested with an empty callback. XGameCenter is then set up with the
            // live config, and the account starts as the device ID with the name "none". cb runs
            // after these calls and does not depend on the tracking result.
            Client.Ins.Native.RequestTracking(result =>
            {
                // 只有 允许 后 才能获取到idfa
            });
            XGameCenter.Init(new XGameConfig());
            SetAccount(Client.Ins.Native.GetDeviceID(), "none");
            cb?.Invoke();
        }

        public void OnEnterGame()
        {
            Debug.Log("Enter/Resume");
            // Sets the start point RefreshData measures from. Without it, the first refresh would
            // count from whatever enterGameTime held before.
            enterGameTime = SUtility.Stamp_NowDateTime;
            var nowSaveDay = SUtility.Stamp_NowDateDay;
            // 如果上次保存日期不是今日，需要保存上日的数据
            if (nowSaveDay != lastSaveDay)
            {
                // 新的一天
                Debug.Log("Next Day");
                // The pushed totals belong to lastSaveDay. Clear speed is average use time per
                // cleared model: 120 over 4 gives 30, and 0 is stored when nothing was cleared,
                // which avoids dividing by zero.
                everyDay_PlayTime.AddFirst(today_PlayTime);
                today_PlayTime = 0;
                if (today_ClearModelNum > 0)
                    everyDay_ClearSpeed.AddFirst(today_GameUseTime / today_ClearModelNum);
                else
                    everyDay_ClearSpeed.AddFirst(0);
                today_GameUseTime = 0;
                today_ClearModelNum = 0;
                everyDay_PropTimes.AddFirst(today_PropTimes);
                today_PropTimes = 0;
                // Pads one zero entry per skipped day. For example, lastSaveDay 10 and today 13
                // push day 10's totals and then two zeros, leaving the zero for day 12 at the
                // front. If the day went backwards, the loop runs zero times.
                for (int i = 1; i < nowSaveDay - lastSaveDay; i++)
                {
                    // 因为 i=0 是今日的数据，所以是就数据在数组中 nowSaveDay - lastSaveDay - 1
                    everyDay_PlayTime.AddFirst(0);
                    everyDay_ClearSpeed.AddFirst(0);
                    everyDay_PropTimes.AddFirst(0);
                }
                lastSaveDay = nowSaveDay;
            }
        }

        public void OnExitGame(bool needSave = true)
        {
            Debug.Log("Pause/Exit");
            RefreshData();
        }

        public void OnGameWin(float useTime, int clearModelNum, bool needSave = true)
        {
            Debug.Log("GameWin");
            // Refreshing first means a win after midnight rolls the day over before its time and
            // model count are added, so they land in the new day.
            RefreshData();
            today_GameUseTime += useTime;
            today_ClearModelNum += clearModelNum;
        }

        public void OnUseProp(bool needSave = true)
        {
            Debug.Log("UseProp");
            // Any day rollover happens before this prop use is counted, so it goes to the current
            // day.
            RefreshData();
            today_PropTimes++;
        }

        private void RefreshData()
        {
            var nowStamp = SUtility.Stamp_NowDateTime;
            // Adds the time since the last start point, then moves the start point so the next
            // call counts only the new interval.
            today_PlayTime += (int)(nowStamp - enterGameTime);
            enterGameTime = nowStamp;
            var nowSaveDay = SUtility.Stamp_NowDateDay;
            if (nowSaveDay != lastSaveDay)
            {
                // 新的一天
                Debug.Log("Next Day");
                // Splits play time at midnight: today keeps only the time since today's 00:00, and
                // the rest goes to the previous day. For example, 3000 before plus 1200 elapsed
                // gives 4200; with 600 since midnight, today holds 600 and 3600 is pushed.
                var time = today_PlayTime; // 跨天前今天的时长
                // 跨天后游戏时长刷新后的今日时长 （跨天计算 + 正常计算）
                today_PlayTime = (int)(SUtility.Stamp_NowDateTime - SUtility.Stamp_Today_00_00_00);
                var oldTime = time - today_PlayTime; // 进前一天的时长
                everyDay_PlayTime.AddFirst(oldTime); // 新的一天提前刷新，昨天数据不进入统计 所以 + 原始数据（无跨天计算）
                // No zero entries are added here for skipped days, unlike in OnEnterGame. Clear
                // speed and prop counts gathered before the rollover all go to the previous day.
                if (today_ClearModelNum > 0)
                    everyDay_ClearSpeed.AddFirst(today_GameUseTime / today_ClearModelNum);
                else
                    everyDay_ClearSpeed.AddFirst(0);
                today_GameUseTime = 0;
                today_ClearModelNum = 0;
                everyDay_PropTimes.AddFirst(today_PropTimes);
                today_PropTimes = 0;
                lastSaveDay = nowSaveDay;
            }
        }

        public void InitJson(JObject json)
        {
            // A missing day defaults to today, so the next enter does not roll the day over.
            lastSaveDay = json["LastSaveDay"].OptInt(SUtility.Stamp_NowDateDay);
            var playTime = json["PlayTime"].OptArray(null);
            // A stored array is appended in its saved order, newest first. When the array is
            // absent, the list gets SaveDay zeros instead.
            if (playTime != null)
            {
                foreach (var time in playTime)
                {
                    everyDay_PlayTime.AddLast(time.AsInt());
                }
            }
            else
            {
                for (int i = 0; i < SaveDay; i++)
                {
                    everyDay_PlayTime.AddLast(0);
                }
            }

            today_PlayTime = json["TPlayTime"].OptInt(0);
            var clearSpeed = json["ClearSpeed"].OptArray(null);
            if (clearSpeed != null)
            {
                foreach (var time in clearSpeed)
                {
                    everyDay_ClearSpeed.AddLast(time.AsFloat());
                }
            }
            else
            {
                for (int i = 0; i < SaveDay; i++)
                {
                    everyDay_ClearSpeed.AddLast(0);
                }
            }

            today_GameUseTime = json["TUseTime"].OptFloat(0);
            today_ClearModelNum = json["TClearNum"].OptInt(0);
            var propTimes = json["PropTimes"].OptArray(null);
            if (propTimes != null)
            {
                foreach (var time in propTimes)
                {
                    everyDay_PropTimes.AddLast(time.AsInt());
                }
            }
            else
            {
                for (int i = 0; i < SaveDay; i++)
                {
                    everyDay_PropTimes.AddLast(0);
                }
            }

            today_PropTimes = json["TPropTimes"].OptInt(0);
        }

        public void InitProtobuf(ByteString msg)
        {
            // With no saved message, only lastSaveDay is set to today. The lists stay empty and
            // the today totals keep their current values.
            if (msg == null)
            {
                lastSaveDay = SUtility.Stamp_NowDateDay;
                return;
            }

            var PbAnalytcs = new PbAnalytcs();
            PbAnalytcs.MergeFrom(msg);

            // Fields are read with the same meaning as the JSON keys: the lists newest first, then
            // today's totals.
            lastSaveDay = PbAnalytcs.LastSaveDay;
            if (PbAnalytcs.PlayTime != null)
            {
                foreach (var time in PbAnalytcs.PlayTime)
                {
                    everyDay_PlayTime.AddLast(time);
                }
            }
            else
            {
                for (int i = 0; i < SaveDay; i++)
                {
                    everyDay_PlayTime.AddLast(0);
                }
            }

            today_PlayTime = PbAnalytcs.TPlayTime;
            if (PbAnalytcs.ClearSpeed != null)
            {
                foreach (var time in PbAnalytcs.ClearSpeed)
                {
                    everyDay_ClearSpeed.AddLast(time);
                }
            }
            else
            {
                for (int i = 0; i < SaveDay; i++)
                {
                    everyDay_ClearSpeed.AddLast(0);
                }
            }

            today_GameUseTime = PbAnalytcs.TUseTime;
            today_ClearModelNum = PbAnalytcs.TClearNum;
            if (PbAnalytcs.PropTimes != null)
            {
                foreach (var time in PbAnalytcs.PropTimes)
                {
                    everyDay_PropTimes.AddLast(time);
                }
            }
            else
            {
                for (int i = 0; i < SaveDay; i++)
                {
                    everyDay_PropTimes.AddLast(0);
                }
            }

            today_PropTimes = PbAnalytcs.TPropTimes;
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

        public string ToJsonKey()
        {
            return "Analytcs";
        }

        /// <summary>
        /// Writes LastSaveDay, each list cut to its first SaveDay entries, and the today totals,
        /// under the keys InitJson reads. A play-time list of five entries saves only the newest
        /// three.
        /// </summary>
        public JObject ToJsonValue()
        {
            JObject json = new JObject();
            json["LastSaveDay"] = lastSaveDay;
            JArray playTime = new JArray();
            int saveDay = 0;
            foreach (var time in everyDay_PlayTime)
            {
                playTime.Add(time);
                saveDay++;
                if (saveDay >= SaveDay)
                {
                    break;
                }
            }

            json["PlayTime"] = playTime;
            json["TPlayTime"] = today_PlayTime;
            JArray clearSpeed = new JArray();
            saveDay = 0;
            foreach (var time in everyDay_ClearSpeed)
            {
                clearSpeed.Add(time);
                saveDay++;
                if (saveDay >= SaveDay)
                {
                    break;
                }
            }

            json["ClearSpeed"] = clearSpeed;
            json["TUseTime"] = today_GameUseTime;
            json["TClearNum"] = today_ClearModelNum;
            JArray propTimes = new JArray();
            saveDay = 0;
            foreach (var time in everyDay_PropTimes)
            {
                propTimes.Add(time);
                saveDay++;
                if (saveDay >= SaveDay)
                {
                    break;
                }
            }

            json["PropTimes"] = propTimes;
            json["TPropTimes"] = today_PropTimes;
            return json;
        }

        /// <summary>
        /// Mirrors ToJsonValue field for field, with the same SaveDay cap on each list.
        /// </summary>
        public IMessage ToProtobuf()
        {
            PbAnalytcs PbAnalytcs = new PbAnalytcs();
            PbAnalytcs.LastSaveDay = lastSaveDay;
            int saveDay = 0;
            foreach (var time in everyDay_PlayTime)
            {
                PbAnalytcs.PlayTime.Add(time);
                saveDay++;
                if (saveDay >= SaveDay)
                {
                    break;
                }
            }

            PbAnalytcs.TPlayTime = today_PlayTime;
            saveDay = 0;
            foreach (var time in everyDay_ClearSpeed)
            {
                PbAnalytcs.ClearSpeed.Add(time);
                saveDay++;
                if (saveDay >= SaveDay)
                {
                    break;
                }
            }

            PbAnalytcs.TUseTime = today_GameUseTime;
            PbAnalytcs.TClearNum = today_ClearModelNum;
            saveDay = 0;
            foreach (var time in everyDay_PropTimes)
            {
                PbAnalytcs.PropTimes.Add(time);
                saveDay++;
                if (saveDay >= SaveDay)
                {
                    break;
                }
            }

            PbAnalytcs.TPropTimes = today_PropTimes;
            return PbAnalytcs;
        }

        public void Clear()
        {
        }

        public void OnStart()
        {
        }

        public void OnEnd()
        {
        }

        public void SetAccount(string id, string name)
        {
            XGameCenter.SetAccount(id, name);
        }

        public void SetValid()
        {
            XGameCenter.SetValid();
        }

        public void Event(string id, string label, Dictionary<string, object> param, string platform = "")
        {
            // Values are copied into a new dictionary, so the caller's dictionary is left
            // unchanged. Strings and numeric types pass through as they are, anything else becomes
            // its ToString text (true becomes "True"), and null stays null. A null param is passed
            // on as null.
            if (param != null)
            {
                // 防止转换JSON字符串出错
                Dictionary<string, object> tmp = new Dictionary<string, object>();
                foreach (var pair in param)
                {
                    if (pair.Value is string)
                    {
                        tmp[pair.Key] = pair.Value;
                        continue;
                    }

                    if (pair.Value is sbyte || pair.Value is byte || pair.Value is short || pair.Value is ushort ||
                        pair.Value is int || pair.Value is uint || pair.Value is long || pair.Value is ulong ||
                        pair.Value is float || pair.Value is double || pair.Value is decimal)
                    {
                        tmp[pair.Key] = pair.Value;
                        continue;
                    }

                    tmp[pair.Key] = pair.Value?.ToString();
                }

                param = tmp;
            }

            // platform is an empty string unless the caller supplies one.
            Client.Ins.Native.ReportEvent(platform, id, param);
        }
    }
}
