/*
 * Tracks an item's use cooldown as an end timestamp, restored from JSON or protobuf. A timer calls
 * EndCd at the end time, which clears the timestamp and refreshes the island's prop manager. The
 * cooldown length is read from the Land2ItemUseCD setting each time it is used.
 */
using UI;
using UnityEngine;
using XPlugin.Data.Json;

namespace GameClient
{
    public class SubProp
    {
        public long EndTime;
        public SubItemData Data;

        int CdInterval => int.Parse(Client.Ins.SubIsland.SpecialValueDic["Land2ItemUseCD"]);
        /// <summary>
        /// Fraction of the cooldown left; for example, an interval of 60 with 15 left gives 0.25.
        /// It goes negative once EndTime is 0 or past, while CdRemainTime is clamped at 0.
        /// </summary>
        public float CdFillAmount => (EndTime - TimeUtil.Timestamp) / (float)CdInterval;
        public int CdRemainTime => Mathf.Max((int)(EndTime - TimeUtil.Timestamp), 0);
        public bool isInCd => CdRemainTime > 0;

        public SubProp(JObject json)
        {
            EndTime = json["EndTime"].AsLong();
            Data = Client.Ins.SubItem[json["ID"].AsInt()];
            // An end time already reached is zeroed and no timer is added.
            long differTime = EndTime - TimeUtil.Timestamp;
            EndTime = (differTime <= 0) ? 0 : EndTime;
            if (EndTime > 0)
            {
                Utility.Ins.AddTimer(EndTime, EndCd);
            }
        }
        public SubProp(Auth.PbSubIslandProp pb)
        {
            EndTime = pb.EndTime;
            Data = Client.Ins.SubItem[pb.ID];
            long differTime = EndTime - TimeUtil.Timestamp;
            EndTime = (differTime <= 0) ? 0 : EndTime;
            if (EndTime > 0)
            {
                Utility.Ins.AddTimer(EndTime, EndCd);
            }
        }
        public SubProp(SubItemData data)
        {
            EndTime = 0;
            Data = data;
        }

        public void EnterCd()
        {
            EndTime = TimeUtil.Timestamp + CdInterval;
            Utility.Ins.AddTimer(EndTime, EndCd);
        }

        void EndCd()
        {
            EndTime = 0;
            Client.Ins.SubIsland.RefreshMainPropManager();
        }
    }
}
