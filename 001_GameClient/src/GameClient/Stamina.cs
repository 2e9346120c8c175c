/*
 * Stamina for the sub-island: a self-restoring value with an optional cap. Its daily restore
 * budget is read from island config. Its per-day restored count lives on the player and is saved
 * on each change.
 */
using GameClient;

namespace GameClient
{
    /// <summary>
    /// 耐力
    /// </summary>
    public class Stamina : AutoRestoreValue
    {
        /// <summary>
        /// 能力上限(消耗上限)
        /// </summary>
        public int LimitValue;
        /// <summary>
        /// 多于limit的值
        /// </summary>
        public bool IsReachLimit
        {
            get
            {
                return LimitValue > 0 && NowValue >= LimitValue;
            }
        }

        int _oneDayRestoreLimit;
        protected override int oneDayRestoreLimit
        {
            get
            {
                if (_oneDayRestoreLimit == 0)
                {
                    // The value is parsed lazily and cached. A parsed 0 is not cached and is read
                    // again on the next access, and a non-numeric entry makes int.Parse throw.
                    _oneDayRestoreLimit = int.Parse(Client.Ins.SubIsland.SpecialValueDic["Land2EnergyRestorePoint"]);
                }
                return _oneDayRestoreLimit;
            }
        }
        protected override int todayRestored
        {
            get
            {
                return Client.Ins.Player.SubIslandStaminaTodayRestored;
            }
            set
            {
                Client.Ins.Player.SubIslandStaminaTodayRestored = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Player);
            }
        }
        public void ResetToday()
        {
            ResetTodayRestored();
        }

        public Stamina(int maxValue, int restoreTime,int limitValue): base(true, maxValue, restoreTime)
        {
            // LimitValue ends up either 0, meaning no cap so IsReachLimit stays false, or at least
            // maxValue. For example, max 100 with limit 50 gives 100, and with limit 150 gives
            // 150.
            LimitValue = limitValue == 0 || limitValue >= maxValue ? limitValue : maxValue;
            OnChange += _OnChange;
        }  

        void _OnChange(int oldValue, int newValue, bool isPlayAni, bool refreshImmediately)
        {
            // Changes made without refreshImmediately raise no refresh event here.
            if (refreshImmediately)
            {
                SubPlayerModule.EventOnRefreshStamina?.Trigger();
            }
        }
    }
}
