using System;
using XPlugin.Security.AntiCheatValue;

namespace GameClient
{
    /// <summary>
    /// A level with experience. Exp is the total gained; GetExpByLevel(level) is the total needed
    /// to reach that level, so a level spans GetExpByLevel(level) to GetExpByLevel(level + 1).
    /// AddExp levels up as far as the exp reaches, never past MaxLevel.
    /// </summary>
    public abstract class LevelModel
    {
        /// <summary>
        /// (old level, new level)
        /// </summary>
        public event Action<int, int> OnLevelChange;

        /// <summary>
        /// (old level, new level, exp added)
        /// </summary>
        public event Action<int, int, int> OnExpChange;

        public cint Level;
        public cint Exp;

        protected LevelModel(int level, int exp)
        {
            Level = level;
            Exp = exp;
        }

        public abstract int GetExpByLevel(int level);

        public abstract int MaxLevel { get; }

        public virtual int MinLevel => 1;

        public bool IsMaxLevel => (int)Level >= MaxLevel;

        public int NextLevel => IsMaxLevel ? MaxLevel : (int)Level + 1;

        /// <summary>
        /// Exp gained inside the current level.
        /// </summary>
        public virtual int NowLevelExp => (int)Exp - GetExpByLevel(Level);

        /// <summary>
        /// Exp the current level spans (0 at the max level).
        /// </summary>
        public int NowLevelMaxExp => GetLevelMaxExpByLevel(Level);

        public int NextLevelNeedExp => IsMaxLevel ? 0 : Math.Max(0, GetExpByLevel((int)Level + 1) - (int)Exp);

        public int GetLevelMaxExpByLevel(int level)
        {
            if (level >= MaxLevel)
                return 0;
            return GetExpByLevel(level + 1) - GetExpByLevel(level);
        }

        /// <summary>
        /// Takes the level and exp the server answered; a change is told as AddExp tells it.
        /// </summary>
        public void SetValue(int level, int exp)
        {
            int oldLevel = Level, oldExp = Exp;
            Level = Math.Max(MinLevel, Math.Min(level, MaxLevel));
            Exp = exp;
            if ((int)Level != oldLevel || exp != oldExp)
            {
                OnExpChange?.Invoke(oldLevel, Level, exp - oldExp);
            }
            if ((int)Level != oldLevel)
            {
                OnLevelChange?.Invoke(oldLevel, Level);
            }
        }

        /// <summary>
        /// A level model reads as its level (e.g. "VIP" + model, model &gt; 0).
        /// </summary>
        public static implicit operator int(LevelModel model)
        {
            return model != null ? (int)model.Level : 0;
        }

        public override string ToString()
        {
            return ((int)Level).ToString();
        }

        public void AddExp(int add)
        {
            int oldLevel = Level;
            Exp = (int)Exp + add;
            int level = oldLevel;
            while (level < MaxLevel && (int)Exp >= GetExpByLevel(level + 1))
            {
                level++;
            }
            Level = level;
            OnExpChange?.Invoke(oldLevel, level, add);
            if (level != oldLevel)
            {
                OnLevelChange?.Invoke(oldLevel, level);
            }
        }
    }
}
