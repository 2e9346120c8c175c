/*
 * Counts PieceUnlocked events for the piece number given as the task parameter, keeping the tally
 * under PieceUnlocked_{param}.
 */
namespace GameClient
{
    public class PieceUnlockedChecker : TaskChecker
    {
        private int param;
        public override int TaskProgress => GetStat<int>($"PieceUnlocked_{param}");
        public override void SetTaskParam(string paramStr)
        {
            param = System.Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums => new[] {TaskEvent.PieceUnlocked};

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // The cast requires args[0] to be a boxed int. A string or long there throws
            // InvalidCastException rather than being converted.
            if (param == (int) args[0])
            {
                SetStat($"PieceUnlocked_{param}", TaskProgress + 1);
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
