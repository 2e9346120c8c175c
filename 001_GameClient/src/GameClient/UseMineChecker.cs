/*
 * Counts EventOnUseMine events for the item id taken from the task parameter, under the key
 * UseMine_{id}.
 */
using System;

namespace GameClient
{
    public class UseMineChecker : TaskChecker
    {
        int itemId;
        public override int TaskProgress => GetStat<int>($"UseMine_{itemId}");
        public override void SetTaskParam(string paramStr)
        {
            itemId = Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums => new[] { TaskEvent.EventOnUseMine };

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // Each event whose first argument equals itemId adds one, and the base handler runs
            // only for those events.
            if (itemId == Convert.ToInt32(args[0]))
            {
                SetStat($"UseMine_{itemId}", TaskProgress + 1);
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
