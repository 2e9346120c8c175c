/*
 * Each EventOnCorrectHard event adds one to the stat "CorrectHard_{goal}". Progress reads that
 * same stat back, and Check then evaluates it.
 */
namespace GameClient
{
    public class CorrectHardChecker : AchievementChecker
    {
        protected override ClientEvent[] EventEnums => new[] { AchievementModule.EventOnCorrectHard };

        public override int Progress => GetStat<int>($"CorrectHard_{goal}");
        protected override void OnEvent(ClientEvent eventType, params object[] args)
        {
            SetStat($"CorrectHard_{goal}", Progress + 1);
            Check();
        }
    }
}
