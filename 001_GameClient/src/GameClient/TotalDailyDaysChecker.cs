/*
 * Each EventOnTotalDailyDays event adds one to the stat "TotalDailyDays_{goal}". Progress reads
 * that same stat back, and Check then evaluates it.
 */
namespace GameClient
{
    public class TotalDailyDaysChecker : AchievementChecker
    {
        protected override ClientEvent[] EventEnums => new[] { AchievementModule.EventOnTotalDailyDays };

        public override int Progress => GetStat<int>($"TotalDailyDays_{goal}");

        protected override void OnEvent(ClientEvent eventType, params object[] args)
        {
            SetStat($"TotalDailyDays_{goal}",Progress + 1);
            Check();
        }
    }

}
