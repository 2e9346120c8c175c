/*
 * Counts merge events for the configured item ID, adding one to "Merge_{itemId}" per qualifying
 * event. TaskProgress returns the stored count.
 */
namespace GameClient
{
    public class MergeChecker : TaskChecker
    {
        private int itemId;

        public override int TaskProgress
        {
            get { return GetStat<int>(string.Format("Merge_{0}", itemId)); }
        }

        public override void SetTaskParam(string paramStr)
        {
            itemId = System.Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums
        {
            get { return new[] { TaskEvent.EventOnMerge }; }
        }

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // Two arguments are required: args[0] must equal itemId and args[1] must be positive.
            // So (itemId, 0) is ignored, while (itemId, 2) adds one, not two.
            if (itemId == System.Convert.ToInt32(args[0]) && System.Convert.ToInt32(args[1]) > 0)
            {
                SetStat(string.Format("Merge_{0}", itemId), (TaskProgress + 1));
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
