/*
 * Each EventOnCorrectOneSudoku event adds one to the stat "CorrectOneSudoku_{goal}". Progress
 * reads that same stat back, and Check then evaluates the updated count.
 */
namespace GameClient
{
    public class CorrectOneSudokuChecker : AchievementChecker
    {
        protected override ClientEvent[] EventEnums => new[] { AchievementModule.EventOnCorrectOneSudoku };

        public override int Progress => GetStat<int>($"CorrectOneSudoku_{goal}");

        protected override void OnEvent(ClientEvent eventType, params object[] args)
        {
            SetStat($"CorrectOneSudoku_{goal}", Progress + 1);
            Check();
        }
    }
}
