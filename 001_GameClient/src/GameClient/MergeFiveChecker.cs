/*
 * Counts merges of one configured item, adding the amount carried by each EventOnMergeFive event.
 */
using System;

namespace GameClient
{
    public class MergeFiveChecker : TaskChecker
    {
        int itemId;
        public override int TaskProgress => GetStat<int>($"MergeFive_{itemId}");
        public override void SetTaskParam(string paramStr)
        {
            itemId = Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums => new[] {TaskEvent.EventOnMergeFive};

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // args[0] is the item id and args[1] is the amount. For example, progress 3 plus an
            // event (12, 2) for item 12 stores 5 under MergeFive_12. An amount of 0 or less is
            // ignored.
            if (itemId == Convert.ToInt32(args[0]) && Convert.ToInt32(args[1]) > 0)
            {
                SetStat($"MergeFive_{itemId}", TaskProgress + Convert.ToInt32(args[1]));
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
