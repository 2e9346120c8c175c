/*
 * Each EventOnCorrectEasy event adds one to the stat "CorrectEasy_{goal}". Progress reads that
 * same stat back, and Check then evaluates it.
 */
namespace GameClient
{
    public class CorrectEasyChecker : AchievementChecker
    {
        protected override ClientEvent[] EventEnums => new[] { AchievementModule.EventOnCorrectEasy };

        public override int Progress => GetStat<int>($"CorrectEasy_{goal}");

        protected override void OnEvent(ClientEvent eventType, params object[] args)
        {
            SetStat($"CorrectEasy_{goal}", Progress + 1);
            Check();
        }
    }

}
