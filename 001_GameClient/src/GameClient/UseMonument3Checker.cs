/*
 * Counts EventOnUseMonument3 events for the item id taken from the task parameter, keeping the
 * count under UseMonument3_{id}.
 */
using System;

namespace GameClient
{
    public class UseMonument3Checker : TaskChecker
    {
        int itemId;
        public override int TaskProgress => GetStat<int>($"UseMonument3_{itemId}");
        public override void SetTaskParam(string paramStr)
        {
            itemId = Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums => new[] { TaskEvent.EventOnUseMonument3 };

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            if (itemId == Convert.ToInt32(args[0]))
            {
                // The updated count is stored before base.OnEvent runs, and only for the matching
                // item.
                SetStat($"UseMonument3_{itemId}", TaskProgress + 1);
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
