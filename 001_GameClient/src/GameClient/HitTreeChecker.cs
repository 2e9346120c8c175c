/*
 * Counts tree hits for one task ID, adding one to "HitTree_{taskId}" for each event whose first
 * argument equals that ID. TaskProgress reads the count.
 */
namespace GameClient
{
    public class HitTreeChecker : TaskChecker
    {
        private int taskId;

        public override int TaskProgress
        {
            get { return GetStat<int>(string.Format("HitTree_{0}", taskId)); }
        }

        public override void SetTaskParam(string paramStr)
        {
            taskId = System.Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums
        {
            get { return new[] { TaskEvent.EventHitTree }; }
        }

        protected override void OnEvent(ClientEvent eventType, params object[] args)
        {
            // args[0] is converted before the comparison, so it may be any value convertible to
            // int. A mismatch skips both the stat and the base handler.
            if (taskId == System.Convert.ToInt32(args[0]))
            {
                SetStat(string.Format("HitTree_{0}", taskId), (TaskProgress + 1));
                base.OnEvent(eventType, args);
            }
        }
    }
}
