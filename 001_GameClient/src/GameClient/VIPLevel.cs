/*
 * VIP level and experience model whose thresholds, top level and per-level data all come from the
 * VIP module's table, with 0 as the lowest level.
 */
namespace GameClient
{
    public class VIPLevel : LevelModel
    {
        public VIPLevel(int level, int exp = 0) : base(level, exp)
        {
        }

        public override int GetExpByLevel(int level)
        {
            return Client.Ins.VIP.VIPDataDic[level].Exp;
        }

        public override int NowLevelExp
        {
            get
            {
                // At the top level there is no next threshold, so this reports 0 instead of the
                // base value.
                if (Level == MaxLevel)
                {
                    return 0;
                }

                return base.NowLevelExp;
            }
        }

        public override int MaxLevel => Client.Ins.VIP.MaxLevel;

        public override int MinLevel => 0;

        public VipData Data => Client.Ins.VIP.VIPDataDic[Level];
    }
}
