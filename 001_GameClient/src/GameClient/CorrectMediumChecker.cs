/*
 * Each EventOnCorrectMedium event adds one to the stat "CorrectMedium_{goal}". Progress reads that
 * same stat back, and Check then evaluates it.
 */
namespace GameClient
{
    public class CorrectMediumChecker : AchievementChecker
    {
        protected override ClientEvent[] EventEnums => new[] { AchievementModule.EventOnCorrectMedium };

        public override int Progress => GetStat<int>($"CorrectMedium_{goal}");

        protected override void OnEvent(ClientEvent eventType, params object[] args)
        {
            SetStat($"CorrectMedium_{goal}",Progress + 1);
            Check();
        }
    }
}
