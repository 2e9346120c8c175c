/*
 * Defines the base for achievement conditions. CreateChecker builds a subclass by reflection from
 * a goal type name, and each subclass supplies Progress and the ClientEvents it listens to.
 * Setting Enabled to true registers OnEvent on those events and runs Check at once. Each later
 * event re-runs Check, which compares Progress with Goal; the first time the goal is reached it
 * marks completion, unregisters and raises OnAchievementComplete. Counters shared by all checkers
 * are read and written through SetStat and GetStat.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Security.AntiCheatValue;

namespace GameClient
{
    public abstract class AchievementChecker
    {
        public event Action OnAchievementComplete;

        protected bool enabled = false;
        protected bool completed = false;
        protected int goal;

        public virtual int Goal
        {
            get => goal;
            set => goal = value;
        }

        /// <summary>
        /// Progress is clamped to the goal so overshoot never shows: with goal 10 and progress 13
        /// the text is "10/10".
        /// </summary>
        public virtual string ProgressStr
        {
            get
            {
                int progress = Progress;
                if (progress > goal)
                    progress = goal;
                return progress + "/" + goal;
            }
        }

        public abstract int Progress { get; }

        /// <summary>
        /// Every checker reads and writes this same dictionary on the client's achievement module,
        /// so a stat key written by one checker is seen by all.
        /// </summary>
        public Dictionary<string, clong> data => Client.Ins.Achievement.AchievementProgress;

        public bool Enabled
        {
            set
            {
                // Only a real change acts, so setting the same value twice never registers
                // handlers twice or re-runs Check.
                if (enabled != value)
                {
                    enabled = value;
                    if (value)
                    {
                        this.OnEnable();
                        // Check runs right after registering so that a goal already met by saved
                        // stats completes without waiting for an event.
                        this.Check();
                    }
                    else
                        this.OnDisable();
                }
            }
            get { return enabled; }
        }

        public static AchievementChecker CreateChecker(string checkerName, int goal)
        {
            AchievementChecker checker = null;
            if (!string.IsNullOrEmpty(checkerName))
            {
                var type = typeof(AchievementChecker);
                // A name X resolves to GameClient.XChecker in this assembly; a null or empty name,
                // or an unknown type, leaves checker null and logs an error.
                var checkerType = type.Namespace + "." + checkerName + "Checker";
                checker = type.Assembly.CreateInstance(checkerType) as AchievementChecker;
            }
            
            if (checker == null)
            {
                Debug.LogError("AchievementChecker " + checkerName + " not found!");
            }
            else
                checker.Goal = goal;
            return checker;
        }

        public virtual void SetAsCompleted()
        {
            this.completed = true;
            // Disabling first unregisters the event handlers, so later events stop running Check
            // for this checker before listeners are told.
            this.Enabled = false;
            if (this.OnAchievementComplete != null)
                this.OnAchievementComplete();
        }

        public virtual bool Check()
        {
            // Completion is signalled only on the transition to the goal; if progress later drops
            // below it, completed is reset so a later rise can fire again.
            if (Progress >= Goal)
            {
                if (!completed)
                    this.SetAsCompleted();
            }
            else if (completed)
            {
                this.completed = false;
            }
            return completed;
        }

        protected virtual void OnEvent(ClientEvent eventType, params object[] args)
        {
            this.Check();
        }

        protected virtual ClientEvent[] EventEnums => new ClientEvent[] { };

        protected virtual void OnEnable()
        {
            foreach (var eventEnum in this.EventEnums)
            {
                eventEnum.Register(this.OnEvent);
            }
        }

        protected virtual void OnDisable()
        {
            foreach (var eventEnum in this.EventEnums)
            {
                eventEnum.Remove(this.OnEvent);
            }
        }

        public void SetStat(string key, object value)
        {
            // Any numeric value is widened to long by Convert.ToInt64 before encoding; a value it
            // cannot convert throws.
            data[key] = clong.Encode(Convert.ToInt64(value));
        }

        public object GetStat(string key)
        {
            if (data.TryGetValue(key, out var value))
                return value.Value;
            // A missing key reads as 0L, so an unset counter behaves as zero.
            return 0L;
        }

        public T GetStat<T>(string key)
        {
            var val = GetStat(key);
            if (val != null)
                return (T)Convert.ChangeType(val, typeof(T));
            return default(T);
        }
    }
}
