/*
 * Keeps the saved progress of one building's process: a start timestamp, the building ID and the
 * list of process IDs recorded so far. InitData fills these fields from JSON or a protobuf
 * message, and ToJson and ToProtobuf write the same three fields back out.
 */
using System.Collections.Generic;
using Auth;
using XPlugin.Data.Json;

namespace GameClient {
    /// <summary>
    /// 9150
    /// 流程信息
    /// </summary>
    public class TerrainBuildingProcessInfo {
        /// <summary>
        /// 建造开始时间戳
        /// </summary>
        public long StartProcessTime;

        /// <summary>
        /// 流程记录
        /// </summary>
        public List<int> ProcessID;

        /// <summary>
        /// 建筑ID
        /// </summary>
        public int BuildingID;

        /// <summary>
        /// Leaves ProcessID null until an InitData overload runs, and ToJson and ToProtobuf both
        /// enumerate it.
        /// </summary>
        public TerrainBuildingProcessInfo() { }

        public void InitData(JObject json) {
            StartProcessTime = json["StartProcessTime"].OptLong(0);
            BuildingID = json["BuildingID"].OptInt(0);

            JArray progArray = json["ProcessID"].OptArray(null);
            // A missing ProcessID array yields an empty list, and any entry that is not an integer
            // reads as 0.
            ProcessID = new List<int>();
            if (progArray != null) {
                for (int i = 0; i < progArray.Count; i++) {
                    ProcessID.Add(progArray[i].OptInt(0));
                }
            }
        }

        public void InitData(PbBuildingProcess pb) {
            StartProcessTime = pb.StartProcessTime;
            ProcessID = new List<int>();
            BuildingID = pb.BuildingID;

            if (pb.ProcessID != null) {
                for (int i = 0; i < pb.ProcessID.Count; i++) {
                    ProcessID.Add(pb.ProcessID[i]);
                }
            }
        }

        public JObject ToJson() {
            JObject json = new JObject();

            json["BuildingID"] = BuildingID;
            json["StartProcessTime"] = StartProcessTime;

            // IDs are written in list order, and InitData reads them back in that same order.
            JArray proArray = new JArray();
            foreach (int process in ProcessID) {
                proArray.Add(process);
            }

            json["ProcessID"] = proArray;

            return json;
        }

        public PbBuildingProcess ToProtobuf() {
            PbBuildingProcess pb = new PbBuildingProcess();

            pb.StartProcessTime = StartProcessTime;
            pb.BuildingID = BuildingID;
            foreach (int pro in ProcessID) {
                pb.ProcessID.Add(pro);
            }
            return pb;
        }
    }
}
