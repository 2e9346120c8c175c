/*
 * Counts EventOnUpgrade4 events for one item id from the task parameter, under the stat key
 * Upgrade4_{id}.
 */
using System;

namespace GameClient
{
    public class Upgrade4Checker : TaskChecker
    {
        int itemId;
        public override int TaskProgress => GetStat<int>($"Upgrade4_{itemId}");
        public override void SetTaskParam(string paramStr)
        {
            // A null parameter converts to 0, and non-numeric text throws FormatException.
            itemId = Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums => new[] {TaskEvent.EventOnUpgrade4};

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            if (itemId == Convert.ToInt32(args[0]))
            {
                SetStat($"Upgrade4_{itemId}", TaskProgress + 1);
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
