/*
 * Gives goods a list of reward item ids and carries it through JSON loading, JSON saving and the
 * protobuf message, each time after the base GoodsInfo has handled its own fields.
 */
using Auth;
using XPlugin.Data.Json;

namespace Game
{
    public class BoxGoodsInfo : GoodsInfo
    {
        public BoxGoodsInfo()
        {
        }

        public BoxGoodsInfo(int id) : base(id)
        {
        }

        public override void InitData(JObject json)
        {
            base.InitData(json);

            // The length of the "rewards" JSON array sets the size of RewardsArr, so an empty
            // array gives a zero-length array rather than null.
            JArray rewards = json["rewards"].OptArray();

            RewardsArr = new int[rewards.Count];

            for (int i = 0; i < rewards.Count; i++)
            {
                RewardsArr[i] = rewards[i].AsInt();
            }
        }

        public override void WriteJson(JObject json)
        {
            base.WriteJson(json);

            JArray rewards = new JArray(RewardsArr);
            json["rewards"] = rewards;

        }

        public override void WriteProtobuf(PbGood pbGood)
        {
            base.WriteProtobuf(pbGood);

            // A null RewardsArr adds nothing to pbGood.Rewards.
            if (RewardsArr != null)
            {
                foreach (var id in RewardsArr)
                {
                    pbGood.Rewards.Add(id);
                }
            }

        }
    }
}
