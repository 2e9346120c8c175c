/*
 * Counts EventOnUseMonument2 events for the configured item id, storing the count under
 * UseMonument2_{id}.
 */
using System;

namespace GameClient
{
    public class UseMonument2Checker : TaskChecker
    {
        int itemId;
        public override int TaskProgress => GetStat<int>($"UseMonument2_{itemId}");
        public override void SetTaskParam(string paramStr)
        {
            itemId = Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums => new[] { TaskEvent.EventOnUseMonument2 };

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // args[0] may be any value that Convert.ToInt32 accepts. An event with no arguments
            // throws IndexOutOfRangeException.
            if (itemId == Convert.ToInt32(args[0]))
            {
                SetStat($"UseMonument2_{itemId}", TaskProgress + 1);
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
