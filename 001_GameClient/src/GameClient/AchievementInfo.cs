/*
 * Pairs a static achievement row with its runtime state. The constructor builds a checker from the
 * row's goal type and goal. InitCheck then subscribes to completion and enables the checker, and
 * OnComplete records the finish once. IsFinished is the only state written to JSON or protobuf;
 * progress always comes from the checker.
 */
using System;
using Auth;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Security.AntiCheatValue;

namespace GameClient
{
    public class AchievementInfo
    {
        public AchievementData Data;
        public bool IsFinished;

        public AchievementChecker Checker;
        
        /// <summary>
        /// These forward to Checker and throw a NullReferenceException if no checker class matched
        /// the goal type.
        /// </summary>
        public int Progress => Checker.Progress;
        public int Goal => Checker.Goal;
        public string ProgressStr => Checker.ProgressStr;

        public AchievementInfo(AchievementData data)
        {
            Data = data;
            CreateChecker();
        }

        public void InitInfo(JObject json)
        {
            // Any nonzero stored value counts as finished.
            IsFinished = json["IsFinished"].OptInt() != 0;
        }

        public void InitCheck()
        {
            if(Checker != null)
            {
                Checker.OnAchievementComplete += OnComplete;
                Checker.Enabled = true;
            }
        }
        
        public JObject ToJson()
        {
            var jObj = new JObject()
            {
                ["IsFinished"] = IsFinished ? 1 : 0,
            };
            return jObj;
        }
        
        public PbAchievementInfo ToProtobuf()
        {
            var msg = new PbAchievementInfo()
            {
                IsFinished = IsFinished
            };
            return msg;
        }

        private void CreateChecker()
        {
            Checker = AchievementChecker.CreateChecker(Data.GoalType, Data.Goal);
        }
        
        public void Disable()
        {
            if (Checker != null)
            {
                Checker.OnAchievementComplete -= OnComplete;
            }
        }
        
        public void OnComplete()
        {
            Checker.Check();
            // The guard keeps an ID from being added to the recent-finished list twice if
            // completion fires again.
            if (!IsFinished)
            {
                IsFinished = true;
                
                Client.Ins.Achievement.AchievementRecentFinishedIDList.Add(Data.ID);
            }
        }
    }
}
