/*
 * Counts regular-decoration events for one index under "DecorativeRegular_{index}". SetTaskParam
 * fixes the index, OnEvent increments the count on a match and then calls the base handler, and
 * TaskProgress reads the count.
 */
namespace GameClient
{
    public class DecorativeRegularChecker : TaskChecker
    {
        private int Index;

        public override int TaskProgress
        {
            get { return GetStat<int>(string.Format("DecorativeRegular_{0}", Index)); }
        }

        public override void SetTaskParam(string paramStr)
        {
            Index = System.Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums
        {
            get { return new[] { TaskEvent.EventDecorativeRegular }; }
        }

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // With index 4, an event carrying 4 raises progress from 2 to 3, while an event
            // carrying 5 changes nothing.
            if (System.Convert.ToInt32(Index) == System.Convert.ToInt32(args[0]))
            {
                SetStat(string.Format("DecorativeRegular_{0}", Index), (TaskProgress + 1));
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
