/*
 * Counts fog clears for one cloud index. Each event whose first argument matches cloudIndex adds
 * one to "ClearFog_{cloudIndex}", which TaskProgress reads back.
 */
namespace GameClient
{
    public class ClearFogChecker : TaskChecker
    {
        private int cloudIndex;
        
        public override int TaskProgress
        {
            get { return GetStat<int>(string.Format("ClearFog_{0}", cloudIndex)); }
        }

        public override void SetTaskParam(string paramStr)
        {
            // Until this runs, cloudIndex stays 0, so the checker would count only events for
            // index 0.
            cloudIndex = System.Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums
        {
            get { return new[] { TaskEvent.EventOnClearFog }; }
        }

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            if (System.Convert.ToInt32(cloudIndex) == System.Convert.ToInt32(args[0]))
            {
                SetStat(string.Format("ClearFog_{0}", cloudIndex), (TaskProgress + 1));
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
