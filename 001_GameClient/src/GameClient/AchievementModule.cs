/*
 * Loads achievement definitions from the "Achievement" table, wraps each one that has a checker in
 * a runtime AchievementInfo, and saves and restores finished flags plus named progress counters as
 * JSON or protobuf. InitData must run before InitJson or InitProtobuf, because restoring only
 * updates IDs already present in AchievementInfos. Progress values are kept encoded as clong and
 * decoded through Value only when written out.
 */
using System.Collections.Generic;
using System.Linq;
using Auth;
using Google.Protobuf;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.SceneManagement;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Security.AntiCheatValue;

namespace GameClient
{
    public class AchievementModule : BaseModule
    {
        /// <summary>
        /// Static, so every module instance shares these event objects.
        /// </summary>
        public static readonly ClientEvent EventOnCorrectOneNumber = new ClientEvent();
        public static readonly ClientEvent EventOnCorrectOneLine = new ClientEvent();
        public static readonly ClientEvent EventOnCorrectOneRow = new ClientEvent();
        public static readonly ClientEvent EventOnCorrectOneBox = new ClientEvent();
        public static readonly ClientEvent EventOnCorrectOneSudoku = new ClientEvent();
        public static readonly ClientEvent EventOnCorrectEasy = new ClientEvent();
        public static readonly ClientEvent EventOnCorrectMedium = new ClientEvent();
        public static readonly ClientEvent EventOnCorrectHard = new ClientEvent();
        public static readonly ClientEvent EventOnCorrectExpert = new ClientEvent();
        public static readonly ClientEvent EventOnCorrectDaily = new ClientEvent();
        public static readonly ClientEvent EventOnTotalPlayDays = new ClientEvent();
        public static readonly ClientEvent EventOnTotalDailyDays = new ClientEvent();
        public static readonly ClientEvent EventOnUsePencil = new ClientEvent();
        public static readonly ClientEvent EventOnUseHint = new ClientEvent();
        /// <summary>
        /// Holds every table row keyed by ID, including rows whose info was dropped for lacking a
        /// checker.
        /// </summary>
        private Dictionary<int, AchievementData> AchievementDatas = new Dictionary<int, AchievementData>();
        private Dictionary<int, AchievementInfo> AchievementInfos = new Dictionary<int, AchievementInfo>();

        /// <summary>
        /// Counters keyed by name. Each value is wrapped with clong.Encode and read back through
        /// Value.
        /// </summary>
        public Dictionary<string, clong> AchievementProgress = new Dictionary<string, clong>();
        
        public List<int> AchievementRecentFinishedIDList = new List<int>();
        
        public void InitData(JsonLiteDB db, JObject json, System.Action cb)
        {
            // Dictionary.Add throws if two rows share an ID, so IDs in the table must be unique.
            var reader = db["Achievement"].GetReader();
            while (reader.Read())
            {
                var data = new AchievementData(reader);
                AchievementDatas.Add(data.ID, data);
            }
            
            foreach (var data in AchievementDatas.Values)
            {
                var info = new AchievementInfo(data);
                // Infos without a Checker are left out, so lookups, group queries and saving
                // ignore those achievements even though their data stays loaded.
                if(info.Checker != null)
                {
                    AchievementInfos.Add(info.Data.ID, info);
                }
            }
            
            // The callback runs only after both dictionaries are filled.
            cb?.Invoke();
        }

        public void InitJson(JObject json)
        {
            foreach (JToken t in json["Infos"].OptObject())
            {
                // Keys must parse as integers or int.Parse throws. IDs with no loaded info are
                // skipped silently.
                if (AchievementInfos.TryGetValue(int.Parse(t.Name), out var info))
                {
                    info.InitInfo(t.OptObject());
                }
            }
            foreach (JToken t in json["Progress"].OptObject())
            {
                // Assigning by index overwrites any counter already in memory rather than adding
                // to it.
                AchievementProgress[t.Name] = clong.Encode(t.OptLong());
            }
        }

        public void Ready()
        {
            
        }

        public void Destroy()
        {
            AchievementDatas.Clear();
            foreach (var info in AchievementInfos.Values)
            {
                // Each info is disabled before the dictionary is cleared, since clearing alone
                // would drop the references without calling Disable.
                info.Disable();
            }
            AchievementInfos.Clear();
        }
        
        public string ToJsonKey()
        {
            return "Achievement";
        }

        public JObject ToJsonValue()
        {
            var jObj = new JObject();

            // 成就进度值
            var jInfosObj = new JObject();
            foreach (var kvp in AchievementInfos)
            {
                // Only finished achievements are written, so on reload an unfinished one keeps
                // whatever state it was constructed with.
                if (kvp.Value.IsFinished)
                {
                    jInfosObj.Add(""+kvp.Key, kvp.Value.ToJson());
                }
            }
            jObj["Infos"] = jInfosObj;
            
            // 成就数值统计
            var jProgressObj = new JObject();
            foreach (var key in AchievementProgress.Keys)
            {
                // Value is written in decoded form, so the saved JSON holds plain numbers. For
                // example, a counter of 5 is saved as 5, and InitJson encodes it again on load.
                jProgressObj[key] = AchievementProgress[key].Value;
            }
            jObj["Progress"] = jProgressObj;
            
            return jObj;
        }
        
        public void InitProtobuf(ByteString msg)
        {
            var data = new PbAchievement();
            // A null message leaves data empty, so both loops do nothing and the current state is
            // kept.
            if (msg != null)
            {
                data.MergeFrom(msg);
            }
            foreach (var kvp in data.Infos)
            {
                if (AchievementInfos.TryGetValue(int.Parse(kvp.Key), out var info))
                {
                    // Only the finished flag is copied from the protobuf entry. Compare InitJson,
                    // which passes the whole object to InitInfo.
                    info.IsFinished = kvp.Value.IsFinished;
                }
            }
            foreach (var kvp in data.Progress)
            {
                AchievementProgress[kvp.Key] = clong.Encode(kvp.Value);
            }
        }

        public IMessage ToProtobuf()
        {
            var msg = new PbAchievement();

            foreach (var kvp in AchievementInfos)
            {
                if (kvp.Value.IsFinished)
                {
                    // The integer ID becomes the map key as a string, for example 12 becomes "12",
                    // matching the int.Parse in InitProtobuf.
                    msg.Infos.Add(kvp.Key + "", kvp.Value.ToProtobuf());
                }
            }

            foreach (var key in AchievementProgress.Keys)
            {
                msg.Progress.Add(key, AchievementProgress[key].Value);
            }
            
            return msg;
        }
        
        public void Clear()
        {
            
        }
        
        public AchievementData GetAchievementData(int id)
        {
            AchievementData data = null;
            // Returns null for an unknown ID instead of throwing.
            if (AchievementDatas.ContainsKey(id))
            {
                AchievementDatas.TryGetValue(id, out data);
            }
            return data;
        }
        
        public AchievementInfo GetAchievementInfo(int id)
        {
            AchievementInfo data = null;
            if (AchievementInfos.ContainsKey(id))
            {
                AchievementInfos.TryGetValue(id, out data);
            }
            return data;
        }
        
        public List<AchievementInfo> GetGroupAchievementInfo(int GroupID)
        {
            // Builds a new list on each call. Achievements dropped for lacking a checker never
            // appear here.
            return AchievementInfos.Values.Where(info => info.Data.GroupID == GroupID).ToList();
        }
        
        public int CompletedAchievementCount()
        {
            // Counts finished infos among those that have a checker.
            return AchievementInfos.Values.Where(info => info.IsFinished).ToList().Count;
        }
    }
}
