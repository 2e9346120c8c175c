/*
 * Each EventOnUseHint event adds one to the stat "UseHint_{goal}". Progress reads that same stat
 * back, and Check then evaluates it.
 */
namespace GameClient
{
    public class UseHintChecker : AchievementChecker
    {
        protected override ClientEvent[] EventEnums => new[] { AchievementModule.EventOnUseHint };

        public override int Progress => GetStat<int>($"UseHint_{goal}");

        protected override void OnEvent(ClientEvent eventType, params object[] args)
        {
            SetStat($"UseHint_{goal}",Progress + 1);
            Check();
        }
    }
}
