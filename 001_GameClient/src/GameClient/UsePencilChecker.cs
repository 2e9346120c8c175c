/*
 * Each EventOnUsePencil event adds one to the stat "UsePencil_{goal}". Progress reads that same
 * stat back, and Check then evaluates it.
 */
namespace GameClient
{
    public class UsePencilChecker : AchievementChecker
    {
        protected override ClientEvent[] EventEnums => new[] { AchievementModule.EventOnUsePencil };

        public override int Progress => GetStat<int>($"UsePencil_{goal}");

        protected override void OnEvent(ClientEvent eventType, params object[] args)
        {
            SetStat($"UsePencil_{goal}",Progress + 1);
            Check();
        }
    }
    
}
