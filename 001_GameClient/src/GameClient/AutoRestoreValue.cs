using System;
using Auth;
using XPlugin.Data.Json;

namespace GameClient
{
    /// <summary>
    /// A value that gains one point every RestoreTime seconds while it is below MaxValue (energy,
    /// side-island stamina). Time is in seconds (NowTime; a subclass may read the server clock).
    /// The time saved is when the pending point started; points earned while away are added on
    /// ReCalc, capped at MaxValue and at the daily restore limit when a subclass sets one. With
    /// canOverflow, gains from rewards may pass MaxValue (restoring then stops); without it they
    /// are capped at MaxValue.
    /// </summary>
    public class AutoRestoreValue
    {
        /// <summary>
        /// (old value, new value, play animation, refresh the UI at once)
        /// </summary>
        public event Action<int, int, bool, bool> OnChange;

        protected readonly bool canOverflow;
        protected int nowValue;
        protected int maxValue;
        protected int restoreTime;
        protected long lastRestoreTime;
        private int _todayRestored;

        public AutoRestoreValue(bool canOverflow, int maxValue, int restoreTime)
        {
            this.canOverflow = canOverflow;
            this.maxValue = maxValue;
            this.restoreTime = restoreTime > 0 ? restoreTime : 1;
            nowValue = maxValue;
            lastRestoreTime = NowTime;
        }

        public virtual long NowTime => SUtility.Stamp_NowDateTime;

        /// <summary>
        /// Points that may be restored per day; 0 means no limit.
        /// </summary>
        protected virtual int oneDayRestoreLimit => 0;

        protected virtual int todayRestored
        {
            get => _todayRestored;
            set => _todayRestored = value;
        }

        public int MaxValue => maxValue;

        public int NowValue
        {
            get
            {
                ReCalc();
                return nowValue;
            }
        }

        public bool IsRestoring => nowValue < maxValue && !ReachDailyLimit;

        private bool ReachDailyLimit => oneDayRestoreLimit > 0 && todayRestored >= oneDayRestoreLimit;

        /// <summary>
        /// Seconds until the next point, 0 when not restoring.
        /// </summary>
        public int RestoreNextTime
        {
            get
            {
                ReCalc();
                if (!IsRestoring)
                    return 0;
                long left = lastRestoreTime + restoreTime - NowTime;
                return (int)Math.Max(0, left);
            }
        }

        /// <summary>
        /// Seconds until the value is full, 0 when not restoring.
        /// </summary>
        public int RestoreAllTime
        {
            get
            {
                int next = RestoreNextTime;
                if (!IsRestoring)
                    return 0;
                int points = maxValue - nowValue;
                if (oneDayRestoreLimit > 0)
                    points = Math.Min(points, oneDayRestoreLimit - todayRestored);
                return next + (points - 1) * restoreTime;
            }
        }

        /// <summary>
        /// Adds the points earned since the pending point started.
        /// </summary>
        public void ReCalc()
        {
            long now = NowTime;
            if (nowValue >= maxValue || ReachDailyLimit)
            {
                lastRestoreTime = now;
                return;
            }
            if (now < lastRestoreTime)
            {
                lastRestoreTime = now;
                return;
            }
            long points = (now - lastRestoreTime) / restoreTime;
            if (points <= 0)
                return;
            int add = (int)Math.Min(points, maxValue - nowValue);
            if (oneDayRestoreLimit > 0)
                add = Math.Min(add, oneDayRestoreLimit - todayRestored);
            lastRestoreTime += points * restoreTime;
            int old = nowValue;
            nowValue += add;
            if (oneDayRestoreLimit > 0)
                todayRestored += add;
            if (nowValue >= maxValue)
                lastRestoreTime = now;
            OnChange?.Invoke(old, nowValue, false, true);
        }

        /// <summary>
        /// Loads a saved value; with reCalc the points earned since time are added.
        /// </summary>
        public void SetValue(int value, long time, bool reCalc)
        {
            int old = nowValue;
            nowValue = value;
            lastRestoreTime = time > 0 ? time : NowTime;
            if (reCalc)
                ReCalc();
            else
                lastRestoreTime = NowTime;
            OnChange?.Invoke(old, nowValue, false, true);
        }

        public void SetValue(int value, bool isPlayAni = false)
        {
            ReCalc();
            int old = nowValue;
            if (nowValue >= maxValue && value < maxValue)
                lastRestoreTime = NowTime;
            nowValue = value;
            OnChange?.Invoke(old, nowValue, isPlayAni, true);
        }

        public void ChangeValue(int delta, bool refreshImmediately = true)
        {
            ReCalc();
            int old = nowValue;
            int value = nowValue + delta;
            if (delta > 0 && !canOverflow)
                value = Math.Min(value, Math.Max(maxValue, nowValue));
            if (value < 0)
                value = 0;
            if (nowValue >= maxValue && value < maxValue)
                lastRestoreTime = NowTime;
            nowValue = value;
            OnChange?.Invoke(old, nowValue, delta > 0, refreshImmediately);
        }

        public void SetMaxValue(int max)
        {
            ReCalc();
            if (nowValue >= maxValue && nowValue < max)
                lastRestoreTime = NowTime;
            maxValue = max;
            OnChange?.Invoke(nowValue, nowValue, false, true);
        }

        public virtual void OnResumeFromBackground()
        {
            ReCalc();
        }

        protected void ResetTodayRestored()
        {
            todayRestored = 0;
            ReCalc();
        }

        public JObject ToJson()
        {
            return new JObject
            {
                { "Amount", nowValue },
                { "Time", lastRestoreTime }
            };
        }

        public PbBagInfo ToProtobuf()
        {
            return new PbBagInfo()
            {
                Amount = nowValue,
                Time = lastRestoreTime
            };
        }
    }
}
