/*
 * Holds one entry's day, item data, received flag and VIP experience together with the current
 * day, from which GetTopTaskState derives a TopTaskState.
 */
namespace GameClient
{
    public class TopTaskData
    {
        public int Day;
        public MergeForestItemData Data;
        public bool IsReceived;
        public int NowDay;
        public int VIPExp;

        public TopTaskData(int day, MergeForestItemData data, bool isReceived, int nowDay, int vipExp)
        {
            Day = day;
            Data = data;
            IsReceived = isReceived;
            NowDay = nowDay;
            VIPExp = vipExp;
        }

        /// <summary>
        /// When Day equals NowDay, IsReceived picks TODAY or TODAYRECEIVED. Any other day gives
        /// RECEIVED if received and NORMAL otherwise, so Day 3 at NowDay 5 while unreceived is
        /// NORMAL.
        /// </summary>
        public TopTaskState GetTopTaskState()
        {
            if (NowDay == Day && IsReceived == false)
            {
                return TopTaskState.TODAY;
            }
            else if (NowDay == Day && IsReceived == true)
            {
                return TopTaskState.TODAYRECEIVED;
            }
            else if (NowDay != Day && IsReceived == true)
            {
                return TopTaskState.RECEIVED;
            }
            else
            {
                return TopTaskState.NORMAL;
            }
        }
    }
}
