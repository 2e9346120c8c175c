/*
 * Counts EventOnOpenChest events whose first argument matches the item id taken from the task
 * parameter, keeping the count under OpenChest_{id}.
 */
using System;

namespace GameClient
{
    public class OpenChestChecker : TaskChecker
    {
        int itemId;
        public override int TaskProgress => GetStat<int>($"OpenChest_{itemId}");
        public override void SetTaskParam(string paramStr)
        {
            itemId = Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums => new[] {TaskEvent.EventOnOpenChest};

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // Each matching event adds exactly one. Until SetTaskParam runs, itemId is 0, so only
            // events for id 0 match.
            if (itemId == Convert.ToInt32(args[0]))
            {
                SetStat($"OpenChest_{itemId}", TaskProgress + 1);
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
