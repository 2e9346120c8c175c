/*
 * Counts EventOnUpgrade3 events for the item id from the task parameter, keeping the total under
 * Upgrade3_{id}.
 */
using System;

namespace GameClient
{
    public class Upgrade3Checker : TaskChecker
    {
        int itemId;
        public override int TaskProgress => GetStat<int>($"Upgrade3_{itemId}");
        public override void SetTaskParam(string paramStr)
        {
            itemId = Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums => new[] {TaskEvent.EventOnUpgrade3};

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // For example, itemId 5 with progress 1 becomes 2 after an event whose first argument
            // is 5. Other ids are ignored.
            if (itemId == Convert.ToInt32(args[0]))
            {
                SetStat($"Upgrade3_{itemId}", TaskProgress + 1);
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
