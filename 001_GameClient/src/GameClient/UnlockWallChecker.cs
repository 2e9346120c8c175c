/*
 * Counts wall unlocks that match the index from the task parameter, stored under
 * UnlockWall_{index}.
 */
using System;

namespace GameClient
{
    public class UnlockWallChecker : TaskChecker
    {
        private int Index;
        public override int TaskProgress => GetStat<int>($"UnlockWall_{Index}");
        public override void SetTaskParam(string paramStr)
        {
            Index = Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums => new[] {TaskEvent.EventUnlockWall};

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // args[0] may be any value Convert.ToInt32 accepts, such as a string or a long. For
            // example, Index 2 with an argument of 2 raises progress from 0 to 1.
            if (Convert.ToInt32(Index) == Convert.ToInt32(args[0]))
            {
                SetStat($"UnlockWall_{Index}", TaskProgress + 1);
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
