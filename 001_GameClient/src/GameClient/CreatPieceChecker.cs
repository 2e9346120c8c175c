/*
 * Counts piece creations for one item ID, or for every piece when the configured ID is 0, storing
 * the count under "CreatPiece_{itemId}". Two guide-state filters drop specific creations before
 * that match runs.
 */
namespace GameClient
{
    public class CreatPieceChecker : TaskChecker
    {
        private int itemId;

        public override int TaskProgress
        {
            get { return GetStat<int>(string.Format("CreatPiece_{0}", itemId)); }
        }

        public override void SetTaskParam(string paramStr)
        {
            itemId = System.Convert.ToInt32(paramStr);
        }

        protected override ClientEvent[] EventEnums
        {
            get { return new[] { TaskEvent.EventOnCreatPiece }; }
        }

        protected override void OnEvent(ClientEvent clientEvents, params object[] args)
        {
            // 引导—跳扩建岛时不做记录
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0
                                           && 110104 == System.Convert.ToInt32(args[0])
                                           && Client.Ins.Guide.NowGuidingSmallStep(0) != 23)
            {
                return;
            }
            // 引导—跳步骤创建碎片时不做记录
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 7
                                           && 830106 == System.Convert.ToInt32(args[0])
                                           && Client.Ins.Guide.NowGuidingSmallStep(7) == 5)
            {
                return;
            }

            // itemId 0 acts as a wildcard. A checker set to 0 counts a 110104 creation made
            // outside the guide and stores it under "CreatPiece_0".
            if (itemId == 0 || itemId == System.Convert.ToInt32(args[0]))
            {
                SetStat(string.Format("CreatPiece_{0}", itemId), (TaskProgress + 1));
                base.OnEvent(clientEvents, args);
            }
        }
    }
}
