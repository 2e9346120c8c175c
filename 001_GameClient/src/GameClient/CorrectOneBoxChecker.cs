/*
 * Each EventOnCorrectOneBox event adds one to the stat "CorrectOneBox_{goal}". Progress reads that
 * same stat back, and Check then evaluates it.
 */
namespace GameClient
{
    public class CorrectOneBoxChecker : AchievementChecker
    {
        protected override ClientEvent[] EventEnums => new[] { AchievementModule.EventOnCorrectOneBox };

        public override int Progress => GetStat<int>($"CorrectOneBox_{goal}");

        protected override void OnEvent(ClientEvent eventType, params object[] args)
        {
            SetStat($"CorrectOneBox_{goal}",Progress + 1);
            Check();
        }
    }
}
