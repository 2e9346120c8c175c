/*
 * Builds and serializes one terrain-building order, made of a random reward index and a table of
 * material ID to count. The id constructor first picks candidate materials from a fixed list of
 * four IDs, one for each building key 1 to 4 whose building has at least three stars and an NPC.
 * It may then randomly drop some candidates and spread the order's material total across the rest
 * in random chunks. InitData restores an order from JSON or a protobuf message, and ToJson and
 * ToProtobuf write it back out as two parallel arrays of IDs and counts.
 */
using System.Collections.Generic;
using Auth;
using XPlugin.Data.Json;

namespace GameClient {
    /// <summary>
    /// 9151
    /// </summary>
    public class TerrainBuildingOrderInfo {
        /// <summary>
        /// Fixed material counts of guide orders (the matNum of the constructor).
        /// </summary>
        public static class RewareType
        {
            public const int Gold = 1;
        }

        /// <summary>
        /// 订单ID
        /// </summary>
        public int OrderID = 0;

        /// <summary>
        /// 奖励索引
        /// </summary>
        public int RewardIndex = 0;

        /// <summary>
        /// 建造材料数量
        /// </summary>
        public Dictionary<int, int> MaterialData = null;

        /// <summary>
        /// Looks up the order's table row on every access, so it follows the current OrderID; the
        /// constructor sets OrderID before InitRandomMat reads MaterialNum through this property.
        /// </summary>
        public TerrainBuildingOrderData data => Client.Ins.TerrainBuilding.GetOrderData(OrderID);

        /// <summary>
        /// Leaves MaterialData null, so an InitData overload must run before ToJson or ToProtobuf,
        /// which enumerate it.
        /// </summary>
        public TerrainBuildingOrderInfo() { }

        public TerrainBuildingOrderInfo(int id, int matNum = 0) {
            OrderID = id;

            // Integer Range excludes the upper bound, so the index is 0 or 1.
            RewardIndex = UnityEngine.Random.Range(0, 2);

            ObservableDictionary<int, TerrainBuildingInfo> bds = Client.Ins.TerrainBuilding.TerrainBuildingInfoDict;
            List<int> matList = new List<int>() { 18, 19, 20, 21 };
            List<int> randomMats = new List<int>();
            foreach (KeyValuePair<int, TerrainBuildingInfo> bd in bds) {
                bool star = bd.Value.Star >= 3 && bd.Value.BuildingState == TerrainBuildingState.HaveNPC;
                // Building key 1 maps to matList[0] and key 4 to matList[3]; keys above 4 add no
                // candidate.
                int matIndex = bd.Key - 1;
                if (star && matIndex < matList.Count) {
                    randomMats.Add(matList[matIndex]);
                }
            }

            // With no qualifying building the order gets an empty material table, whatever matNum
            // is.
            InitRandomMat(randomMats, matNum);
        }

        #region 随机材料

        bool RandomValue => UnityEngine.Random.Range(0f, 1f) > 0.5f;

        /// <summary>
        /// Returns positions to drop from n candidates: none when n is 2 or less, otherwise each
        /// position 0 to n-1 independently with about even chance, so it can pick none or all of
        /// them.
        /// </summary>
        List<int> GetRemoveRandomIndex(int n) {
            List<int> removes = new List<int>();
            if (n == 1) {
                return removes;
            }

            if (n > 2) {
                int count = 0;
                for (; n > 0; n--) {
                    if (RandomValue) {
                        removes.Add(count);
                    }

                    count++;
                }
            }

            return removes;
        }

        void InitRandomMat(List<int> mats, int matNum = 0) {
            if (mats.Count == 0) {
                MaterialData = new Dictionary<int, int>();
                return;
            }

            List<int> removes = GetRemoveRandomIndex(mats.Count);
            // Candidates are dropped only when at least one would remain; if every position was
            // picked, the full list is kept. Example: four candidates with picks {0, 2} leave the
            // second and fourth.
            if (removes.Count > 0 && removes.Count < mats.Count) {
                // Values are gathered before any removal because removing by index would shift the
                // later positions.
                List<int> removeMatList = new List<int>();
                foreach (int remove in removes) {
                    removeMatList.Add(mats[remove]);
                }

                foreach (int matMove in removeMatList) {
                    mats.Remove(matMove);
                }
            }

            // A positive matNum overrides the table's MaterialNum.
            int matN = matNum > 0 ? matNum : data.MaterialNum;
            MaterialData = new Dictionary<int, int>();
            int count = 0;
            while (matN > 0) {
                // Each chunk lies between 1 and the remaining total, so the loop ends with the
                // counts summing exactly to matN. Example: matN 5 over two materials might give 3
                // to the first, leaving 2, then 2 to the second, reaching 0.
                int rdNum = UnityEngine.Random.Range(1, matN + 1);
                int matID = mats[count];
                count++;

                // Candidates are visited round-robin, so one material can receive several chunks,
                // which are summed below.
                if (count == mats.Count) {
                    count = 0;
                }

                if (MaterialData.ContainsKey(matID)) {
                    MaterialData[matID] += rdNum;
                }
                else {
                    MaterialData.Add(matID, rdNum);
                }

                matN -= rdNum;
            }
        }

    #endregion

        public void InitData(JObject json) {
            // A missing OrderID defaults to 1 and a missing RewardIndex to 0.
            OrderID = json["OrderID"].OptInt(1);
            RewardIndex = json["RewardIndex"].OptInt(0);

            JArray matID = json["MaterialDataID"].OptArray(null);
            JArray matNum = json["MaterialDataNum"].OptArray(null);

            MaterialData = new Dictionary<int, int>();
            // The ID and count arrays are read as parallel lists, pair i giving one entry; a
            // repeated ID makes Dictionary.Add throw.
            if (matID != null && matNum != null) {
                for (int i = 0; i < matID.Count; i++) {
                    MaterialData.Add(matID[i].OptInt(0), matNum[i].OptInt(0));
                }
            }
        }

        public void InitData(PbBuildingOrder pb) {
            OrderID = pb.OrderID;
            RewardIndex = pb.RewardIndex;

            MaterialData = new Dictionary<int, int>();

            if (pb.MaterialDataID != null && pb.MaterialDataNum != null) {
                for (int i = 0; i < pb.MaterialDataID.Count; i++) {
                    MaterialData.Add(pb.MaterialDataID[i], pb.MaterialDataNum[i]);
                }
            }
        }

        public JObject ToJson() {
            JObject json = new JObject();

            json["OrderID"] = OrderID;
            json["RewardIndex"] = RewardIndex;

            JArray matID = new JArray();
            JArray matNum = new JArray();
            // Both arrays are filled in the same enumeration order, so InitData can pair them back
            // up by index.
            foreach (KeyValuePair<int, int> kvp in MaterialData) {
                matID.Add(kvp.Key);
                matNum.Add(kvp.Value);
            }

            json["MaterialDataID"] = matID;
            json["MaterialDataNum"] = matNum;

            return json;
        }

        public PbBuildingOrder ToProtobuf() {
            PbBuildingOrder pb = new PbBuildingOrder();

            pb.OrderID = OrderID;
            pb.RewardIndex = RewardIndex;

            foreach (KeyValuePair<int, int> kvp in MaterialData) {
                //材料
                pb.MaterialDataID.Add(kvp.Key);
                pb.MaterialDataNum.Add(kvp.Value);
            }

            return pb;
        }
    }
}
