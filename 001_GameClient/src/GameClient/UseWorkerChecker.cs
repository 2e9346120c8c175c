/*
 * Counts EventOnUseWorker events for the value given as the task parameter, keeping the tally
 * under UseWorker_{param}.
 */
using System;

namespace GameClient
{
    public class UseWorkerChecker : TaskChecker
    {
        int param;
        public override int TaskProgress => GetStat<int>($"UseWorker_{param}");
        public override void SetTaskParam(string paramStr)
        {
            param = Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums => new[] {TaskEvent.EventOnUseWorker};

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // Each matching event adds one. For example, param 3 with progress 4 becomes 5 after
            // an event carrying 3.
            if (param == Convert.ToInt32(args[0]))
            {
                SetStat($"UseWorker_{param}", TaskProgress + 1);
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
