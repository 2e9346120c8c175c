/*
 * Extends the base goods info with a plant's reward batch: whether it can be collected, the next
 * reward slot and the reward ids, read from and written to JSON and written to the protobuf good.
 */
using XPlugin.Data.Json;

namespace Game
{
    public class BasePlantGoodsInfo : GoodsInfo
    {
        public BasePlantGoodsInfo()
        {
        }

        public BasePlantGoodsInfo(int id) : base(id)
        {
        }

        public override void InitData(JObject json)
        {
            base.InitData(json);

            // Stored as an int under isCanOperational, where any non-zero value means collectable.
            IsCanCollect = (json["isCanOperational"].OptInt(0) != 0);
            RewardIndex = json["rIndex"].OptInt(0);
            // Rebuilds RewardsArr element by element from the saved array.
            JArray jArray = json["rewards"].OptArray();
            RewardsArr = new int[jArray.Count];
            for (int i = 0; i < jArray.Count; i++)
            {
                RewardsArr[i] = jArray[i].AsInt();
            }
        }

        public override void WriteJson(JObject json)
        {
            base.WriteJson(json);

            json["isCanOperational"] = IsCanCollect ? 1 : 0;
            json["rIndex"] = RewardIndex;
            JArray arr = new JArray(RewardsArr);
            json["rewards"] = arr;
        }

        public override void WriteProtobuf(Auth.PbGood pbGood)
        {
            base.WriteProtobuf(pbGood);

            pbGood.IsCanOperational = IsCanCollect;
            pbGood.RIndex = RewardIndex;
            // A null RewardsArr adds no rewards to the protobuf good.
            if (RewardsArr != null)
            {
                foreach (var reward in RewardsArr)
                {
                    pbGood.Rewards.Add(reward);
                }
            }
        }
    }
}
