/*
 * Reads and writes the withered world tree's chop and reward state as JSON and into the protobuf
 * message, on top of the base GoodsInfo fields. JSON omits false flags and a zero RewardIndex, so
 * InitData reads those keys with OptInt, while the grid indexes, which are always written, use
 * AsInt.
 */
using UnityEngine;
namespace Game
{
	public class WitheredWorldTreeGoodsInfo : GoodsInfo
	{
		public WitheredWorldTreeGoodsInfo()
		{
		}

		public WitheredWorldTreeGoodsInfo(int id) : base(id)
		{
		}

		public override void InitData(XPlugin.Data.Json.JObject json)
		{
			base.InitData(json);
			IsChopping = json["Chopping"].OptInt() != 0;
			IsCanGetReward = json["GetReward"].OptInt() != 0;
			IsCheckedWait = json["Wait"].OptInt() != 0;
			RewardIndex = json["rIndex"].OptInt();
			XPlugin.Data.Json.JArray jArray = json["rewards"].OptArray();
			RewardsArr = new int[jArray.Count];
			for (int i = 0; i < jArray.Count; i++)
			{
				RewardsArr[i] = jArray[i].AsInt();
			}
			// The four grid indexes are stored under crossed key names; InitData, WriteJson and
			// WriteProtobuf use the same pairing, so a change must be made in all three.
			RightDownGridIndex = json["LeDIndex"].AsInt();
			LeftDownGridIndex = json["LeUIndex"].AsInt();
			RightUpGridIndex = json["RiDIndex"].AsInt();
			LeftUpGridIndex = json["RiUIndex"].AsInt();
		}

		public override void WriteJson(XPlugin.Data.Json.JObject json)
		{
			base.WriteJson(json);
			if (IsChopping)
			{
				json["Chopping"] = 1;
			}
			if (IsCanGetReward)
			{
				json["GetReward"] = 1;
			}
			if (IsCheckedWait)
			{
				json["Wait"] = 1;
			}
			if (RewardIndex != 0)
			{
				json["rIndex"] = RewardIndex;
			}
			XPlugin.Data.Json.JArray jArray = new XPlugin.Data.Json.JArray(RewardsArr);
			json["rewards"] = jArray;
			json["LeDIndex"] = RightDownGridIndex;
			json["LeUIndex"] = LeftDownGridIndex;
			json["RiDIndex"] = RightUpGridIndex;
			json["RiUIndex"] = LeftUpGridIndex;
		}

		public override void WriteProtobuf(Auth.PbGood pbGood)
		{
			base.WriteProtobuf(pbGood);
			pbGood.Chopping = IsChopping;
			pbGood.GetReward = IsCanGetReward;
			pbGood.Wait = IsCheckedWait;
			pbGood.RIndex = RewardIndex;
			// Rewards are added to the protobuf message only when the array exists.
			if (RewardsArr != null)
			{
				int[] rewardsArr = RewardsArr;
				foreach (int item in rewardsArr)
				{
					pbGood.Rewards.Add(item);
				}
			}
			pbGood.LeDIndex = RightDownGridIndex;
			pbGood.LeUIndex = LeftDownGridIndex;
			pbGood.RiDIndex = RightUpGridIndex;
			pbGood.RiUIndex = LeftUpGridIndex;
		}
	}
}
