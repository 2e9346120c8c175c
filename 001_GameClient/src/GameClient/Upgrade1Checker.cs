/*
 * Counts EventOnUpgrade1 events for the item id set by SetTaskParam, under the key Upgrade1_{id}.
 */
using System;

namespace GameClient
{
    public class Upgrade1Checker : TaskChecker
    {
        int itemId;
        public override int TaskProgress => GetStat<int>($"Upgrade1_{itemId}");
        public override void SetTaskParam(string paramStr)
        {
            itemId = Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums => new[] {TaskEvent.EventOnUpgrade1};

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // Progress grows by one per matching event. An event with no arguments throws
            // IndexOutOfRangeException.
            if (itemId == Convert.ToInt32(args[0]))
            {
                SetStat($"Upgrade1_{itemId}", TaskProgress + 1);
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
