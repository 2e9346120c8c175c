/*
 * Counts EventOnUpgrade2 events for one item id taken from the task parameter, storing the tally
 * under Upgrade2_{id}.
 */
using System;

namespace GameClient
{
    public class Upgrade2Checker : TaskChecker
    {
        int itemId;
        public override int TaskProgress => GetStat<int>($"Upgrade2_{itemId}");
        public override void SetTaskParam(string paramStr)
        {
            itemId = Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums => new[] {TaskEvent.EventOnUpgrade2};

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // The base handler is reached only for this item, and only after the new count has
            // been stored.
            if (itemId == Convert.ToInt32(args[0]))
            {
                SetStat($"Upgrade2_{itemId}", TaskProgress + 1);
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
