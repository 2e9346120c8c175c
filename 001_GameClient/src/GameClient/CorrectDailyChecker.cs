/*
 * Each EventOnCorrectDaily event adds one to the stat "CorrectDaily_{goal}". Progress reads that
 * same stat back, and Check then evaluates it.
 */
namespace GameClient
{
    public class CorrectDailyChecker : AchievementChecker
    {
        protected override ClientEvent[] EventEnums => new[] { AchievementModule.EventOnCorrectDaily };

        public override int Progress => GetStat<int>($"CorrectDaily_{goal}");

        protected override void OnEvent(ClientEvent eventType, params object[] args)
        {
            SetStat($"CorrectDaily_{goal}",Progress + 1);
            Check();
        }
    }

}
