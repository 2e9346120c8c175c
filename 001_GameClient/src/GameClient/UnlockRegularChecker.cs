/*
 * Counts EventUnlockRegular events for the configured index, keeping the total under
 * UnlockRegular_{index}.
 */
using System;

namespace GameClient
{
    public class UnlockRegularChecker : TaskChecker
    {
        private int Index;
        public override int TaskProgress => GetStat<int>($"UnlockRegular_{Index}");
        public override void SetTaskParam(string paramStr)
        {
            // The index also forms the stat key, so two tasks with the same parameter read and
            // write one shared count in the same stat store.
            Index = Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums => new[] {TaskEvent.EventUnlockRegular};

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            if (Convert.ToInt32(Index) == Convert.ToInt32(args[0]))
            {
                SetStat($"UnlockRegular_{Index}", TaskProgress + 1);
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
