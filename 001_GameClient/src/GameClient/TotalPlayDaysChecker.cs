/*
 * Each EventOnTotalPlayDays event adds one to the stat "TotalPlayDays_{goal}". Progress reads that
 * same stat back, and Check then evaluates it.
 */
namespace GameClient
{
    public class TotalPlayDaysChecker : AchievementChecker
    {
        protected override ClientEvent[] EventEnums => new[] { AchievementModule.EventOnTotalPlayDays };

        public override int Progress => GetStat<int>($"TotalPlayDays_{goal}");

        protected override void OnEvent(ClientEvent eventType, params object[] args)
        {
            SetStat($"TotalPlayDays_{goal}",Progress + 1);
            Check();
        }
    }
}
