/*
 * Counts EventOnUseMonument4 events for the item id set by SetTaskParam, under the key
 * UseMonument4_{id}.
 */
using System;

namespace GameClient
{
    public class UseMonument4Checker : TaskChecker
    {
        int itemId;
        public override int TaskProgress => GetStat<int>($"UseMonument4_{itemId}");
        public override void SetTaskParam(string paramStr)
        {
            // A null parameter yields 0, and non-numeric text throws FormatException.
            itemId = Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums => new[] { TaskEvent.EventOnUseMonument4 };

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            if (itemId == Convert.ToInt32(args[0]))
            {
                SetStat($"UseMonument4_{itemId}", TaskProgress + 1);
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
