/*
 * Each EventOnCorrectOneRow event adds one to the stat "CorrectOneRow_{goal}". Progress reads that
 * same stat back, and Check then evaluates it.
 */
namespace GameClient
{
    public class CorrectOneRowChecker : AchievementChecker
    {
        protected override ClientEvent[] EventEnums => new[] { AchievementModule.EventOnCorrectOneRow };

        public override int Progress => GetStat<int>($"CorrectOneRow_{goal}");

        protected override void OnEvent(ClientEvent eventType, params object[] args)
        {
            SetStat($"CorrectOneRow_{goal}", Progress + 1);
            Check();
        }
    }
}
