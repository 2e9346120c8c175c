/*
 * Counts star catches matching the configured parameter, stored under "CatchStars_{param}". An
 * event whose first argument does not match leaves the stat unchanged and skips the base handler.
 */
namespace GameClient
{
    public class CatchStarsChecker : TaskChecker
    {
        private int param;
        
        public override int TaskProgress
        {
            get { return GetStat<int>(string.Format("CatchStars_{0}", param)); }
        }

        public override void SetTaskParam(string paramStr)
        {
            param = System.Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums
        {
            get { return new[] { TaskEvent.EventCatchStars }; }
        }

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // The event must carry at least one argument convertible to int. With param 2, only
            // events whose args[0] is 2 count.
            if (System.Convert.ToInt32(param) == System.Convert.ToInt32(args[0]))
            {
                SetStat(string.Format("CatchStars_{0}", param), (TaskProgress + 1));
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
