/*
 * Each EventOnCorrectOneNumber event adds one to the stat "CorrectOneNumber_{goal}". Progress
 * reads that same stat back, and Check then evaluates the updated count.
 */
namespace GameClient
{
    public class CorrectOneNumberChecker : AchievementChecker
    {
        protected override ClientEvent[] EventEnums => new[] { AchievementModule.EventOnCorrectOneNumber };

        public override int Progress => GetStat<int>($"CorrectOneNumber_{goal}");

        protected override void OnEvent(ClientEvent eventType, params object[] args)
        {
            SetStat($"CorrectOneNumber_{goal}", Progress + 1);
            Check();
        }
    }

}
