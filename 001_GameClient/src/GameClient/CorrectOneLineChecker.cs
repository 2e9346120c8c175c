/*
 * Each EventOnCorrectOneLine event adds one to the stat "CorrectOneLine_{goal}". Progress reads
 * that same stat back, and Check then evaluates it.
 */
namespace GameClient
{
    public class CorrectOneLineChecker : AchievementChecker
    {
        protected override ClientEvent[] EventEnums => new[] { AchievementModule.EventOnCorrectOneLine };

        public override int Progress => GetStat<int>($"CorrectOneLine_{goal}");

        protected override void OnEvent(ClientEvent eventType, params object[] args)
        {
            SetStat($"CorrectOneLine_{goal}", Progress + 1);
            Check();
        }
    }
}
