/*
 * Each EventOnCorrectExpert event adds one to the stat "CorrectExpert_{goal}". Progress reads that
 * same stat back, and Check then evaluates it.
 */
namespace GameClient
{
    public class CorrectExpertChecker : AchievementChecker
    {
        protected override ClientEvent[] EventEnums => new[] { AchievementModule.EventOnCorrectExpert };

        public override int Progress => GetStat<int>($"CorrectExpert_{goal}");

        protected override void OnEvent(ClientEvent eventType, params object[] args)
        {
            SetStat($"CorrectExpert_{goal}",Progress + 1);
            Check();
        }
    }
}
