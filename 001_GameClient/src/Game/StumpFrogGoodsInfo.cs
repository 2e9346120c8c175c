/*
 * Saved chop state of the frog stump: the chopping, reward and wait flags, the reward index and
 * the rolled reward array. It is read from JSON and written to JSON or a protobuf good on top of
 * the base goods fields.
 */
using Auth;
using GameClient;
using UI;
using UnityEngine;
using XPlugin.Data.Json;
using Random = System.Random;

namespace Game
{
    public class StumpFrogGoodsInfo : GoodsInfo
    {
        public StumpFrogGoodsInfo()
        {
        }

        public StumpFrogGoodsInfo(int id) : base(id)
        {
        }

        public override void InitData(JObject json)
        {
            base.InitData(json);
            // Each flag is true only for a nonzero value; WriteJson omits false flags and a zero
            // rIndex, so these reads meet absent keys for those values.
            IsChopping = json["Chopping"].OptInt() != 0;
            IsCanGetReward = json["GetReward"].OptInt() != 0;
            IsCheckedWait = json["Wait"].OptInt() != 0;
            RewardIndex = json["rIndex"].OptInt();
            JArray jArray = json["rewards"].OptArray();
            // StumpFrog rebuilds rewardNum on load from this array's length minus RewardIndex.
            RewardsArr = new int[jArray.Count];
            for (int i = 0; i < jArray.Count; i++)
            {
                RewardsArr[i] = jArray[i].AsInt();
            }
        }

        public override void WriteJson(JObject json)
        {
            base.WriteJson(json);
            if (IsChopping) json["Chopping"] = 1;
            if (IsCanGetReward) json["GetReward"] = 1;
            if (IsCheckedWait) json["Wait"] = 1;
            if (RewardIndex != 0) json["rIndex"] = RewardIndex;
            // Unlike the flags, the reward array is written on every call, even when empty.
            JArray jArray = new JArray(RewardsArr);
            json["rewards"] = jArray;
        }

        public override void WriteProtobuf(PbGood pbGood)
        {
            // Protobuf gets every field, false flags included; rewards are appended only when the
            // array exists.
            base.WriteProtobuf(pbGood);
            pbGood.Chopping = IsChopping;
            pbGood.GetReward = IsCanGetReward;
            pbGood.Wait = IsCheckedWait;
            pbGood.RIndex = RewardIndex;
            if (RewardsArr != null)
            {
                foreach (int i in RewardsArr)
                {
                    pbGood.Rewards.Add(i);
                }
            }
        }
    }
}
