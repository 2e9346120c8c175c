/*
 * Stores a tree stump's chop state on top of GoodsInfo: the chopping, reward and wait flags, the
 * next reward index and the rolled reward ids, in both JSON and protobuf form.
 */
namespace Game
{
    using Auth;

    using XPlugin.Data.Json;

    public class TreeStumpGoodsInfo : GoodsInfo
    {
        #region 构造函数

        public TreeStumpGoodsInfo()
        {
        }

        public TreeStumpGoodsInfo(int id) : base(id)
        {
        }
        #endregion

        #region 序列化

        public override void InitData(JObject json)
        {
            base.InitData(json);
            // Flags are stored as ints, and any non-zero value means true.
            this.IsChopping = json["Chopping"].OptInt() != 0;
            this.IsCanGetReward = json["GetReward"].OptInt() != 0;
            this.IsCheckedWait = json["Wait"].OptInt() != 0;
            this.RewardIndex = json["rIndex"].OptInt();

            JArray tempRewardArr = json["rewards"].OptArray();
            // The array is rebuilt at its saved length, including the zeroed slots of pieces
            // already collected.
            this.RewardsArr = new int[tempRewardArr.Count];
            for (int i = 0; i < tempRewardArr.Count; i++)
            {
                this.RewardsArr[i] = tempRewardArr[i].AsInt();
            }
        }

        /// <summary>
        /// 序列化
        /// </summary>
        /// <returns></returns>
        public override void WriteJson(JObject json)
        {
            base.WriteJson(json);

            // Flags are written only when true, and rIndex only when non-zero, so InitData reads
            // an absent key as the cleared value.
            if (this.IsChopping)
            {
                json["Chopping"] = 1;
            }

            if (this.IsCanGetReward)
            {
                json["GetReward"] = 1;
            }

            if (this.IsCheckedWait)
            {
                json["Wait"] = 1;
            }

            if (this.RewardIndex != 0)
            {
                json["rIndex"] = this.RewardIndex;
            }

            // The rewards array is always written in full.
            JArray jRewardArr = new JArray(this.RewardsArr);
            json["rewards"] = jRewardArr;
        }

        public override void WriteProtobuf(PbGood pbGood)
        {
            base.WriteProtobuf(pbGood);
            // Unlike JSON, protobuf fields are always set; rewards are appended one by one and
            // skipped when the array is null.
            pbGood.Chopping = this.IsChopping;
            pbGood.GetReward = this.IsCanGetReward;
            pbGood.Wait = this.IsCheckedWait;
            pbGood.RIndex = this.RewardIndex;

            if (this.RewardsArr != null)
            {
                foreach (var temp in this.RewardsArr)
                {
                    pbGood.Rewards.Add(temp);
                }
            }
        }
        #endregion
    }
}
