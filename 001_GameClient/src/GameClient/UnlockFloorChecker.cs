/*
 * Counts floor unlocks for the floor index given in the task parameter, stored under
 * UnlockFloor_{index}.
 */
using System;

namespace GameClient
{
    public class UnlockFloorChecker : TaskChecker
    {
        private int Index;
        public override int TaskProgress => GetStat<int>($"UnlockFloor_{Index}");
        public override void SetTaskParam(string paramStr)
        {
            Index = Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums => new[] {TaskEvent.EventUnlockFloor};

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // An event carrying another index leaves both progress and the base handler untouched.
            // A matching event adds one before the base handler runs.
            if (Convert.ToInt32(Index) == Convert.ToInt32(args[0]))
            {
                SetStat($"UnlockFloor_{Index}", TaskProgress + 1);
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
