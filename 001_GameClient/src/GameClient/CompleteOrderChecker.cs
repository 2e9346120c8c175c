/*
 * Counts completed orders for one item ID under "CompleteOrder_{itemId}". A guide-state filter
 * drops certain completions before any matching is done.
 */
namespace GameClient
{
    public class CompleteOrderChecker : TaskChecker
    {
        private int itemId;

        public override int TaskProgress
        {
            get { return GetStat<int>(string.Format("CompleteOrder_{0}", itemId)); }
        }

        public override void SetTaskParam(string paramStr)
        {
            itemId = System.Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums
        {
            get { return new[] { TaskEvent.EventOnCompleteOrder }; }
        }

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // 引导中跳步骤完成订单，直接返回
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0 && -1 == System.Convert.ToInt32(args[0]) && Client.Ins.Guide.NowGuidingSmallStep(0) != 30)
            {
                return;
            }

            if (itemId == System.Convert.ToInt32(args[0]))
            {
                SetStat(string.Format("CompleteOrder_{0}", itemId), (TaskProgress + 1));
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
