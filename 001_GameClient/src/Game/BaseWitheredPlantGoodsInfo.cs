/*
 * Extends GoodsInfo persistence with the withered-plant chop state: the chopping and reward flags,
 * the next reward index and the reward array. InitData, WriteJson and WriteProtobuf each call the
 * base class first and then handle these fields; JSON stores the flags as 1 or 0.
 */
using Auth;
using GameClient;
using XPlugin.Data.Json;

namespace Game
{
    public class BaseWitheredPlantGoodsInfo : GoodsInfo
    {
        public BaseWitheredPlantGoodsInfo() { }
        
        public BaseWitheredPlantGoodsInfo(int id) : base(id) { }

        public override void InitData(JObject json)
        {
            base.InitData(json);
            IsChopping = json["Chopping"].OptInt() != 0;
            IsCanGetReward = json["GetReward"].OptInt() != 0;
            RewardIndex = json["rIndex"].OptInt();
            var rewardsArrJArray = json["rewards"].OptArray();
            // Rewards are copied in order, so slots zeroed during collection load back as 0.
            RewardsArr = new int[rewardsArrJArray.Count];
            for (int i = 0; i < rewardsArrJArray.Count; i++)
            {
                RewardsArr[i] = rewardsArrJArray[i].AsInt();
            }
        }

        public override void WriteJson(JObject json)
        {
            base.WriteJson(json);
            json["Chopping"] = IsChopping ? 1 : 0;
            json["GetReward"] = IsCanGetReward ? 1 : 0;
            json["rIndex"] = RewardIndex;
            var rewardsArrJArray = new JArray(RewardsArr);
            json["rewards"] = rewardsArrJArray;
        }

        public override void WriteProtobuf(PbGood pbGood)
        {
            base.WriteProtobuf(pbGood);
            pbGood.Chopping = IsChopping;
            pbGood.GetReward = IsCanGetReward;
            pbGood.RIndex = RewardIndex;
            // A null array writes no rewards; otherwise each value is appended to the message's
            // repeated field.
            if (RewardsArr != null)
            {
                foreach (int t in RewardsArr)
                {
                    pbGood.Rewards.Add(t);
                }
            }
        }
    }
}
