/*
 * Counts EventOnUseMonument1 events for one item id from the task parameter, keeping the tally
 * under UseMonument1_{id}.
 */
using System;

namespace GameClient
{
    public class UseMonument1Checker : TaskChecker
    {
        int itemId;
        public override int TaskProgress => GetStat<int>($"UseMonument1_{itemId}");
        public override void SetTaskParam(string paramStr)
        {
            itemId = Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums => new[] { TaskEvent.EventOnUseMonument1 };

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // For example, itemId 9 and progress 0 give 1 after a matching event. Any other id
            // leaves the count unchanged.
            if (itemId == Convert.ToInt32(args[0]))
            {
                SetStat($"UseMonument1_{itemId}", TaskProgress + 1);
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
