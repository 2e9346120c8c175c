/*
 * Holds one decoration's placement (ID, X/Y position, wall flag, rotate flag, parent ID) and
 * converts it both ways between a JObject and the PbTrimInfo protobuf message. JSON uses the same
 * six key names for reading and writing, so ToJson output passed back to InitData restores the
 * same values.
 */
using XPlugin.Data.Json;
using Auth;


namespace GameClient {
    /// <summary>
    /// TrimInfo信息存储 解析Json
    /// </summary>
    public class TrimInfo {
        public int TrimID;          // 装饰物ID
        public int PosX;            // 装饰物X坐标
        public int PosY;            // 装饰物Y坐标
        public bool IsOnWall;       // 装饰物是否是壁纸
        public bool IsRotate;       // 装饰物是否需要旋转
        public int FatherID;       // 装饰物父ID

        public TrimInfo() { }

        public TrimInfo(int ID) {
            TrimID = ID;
        }

        /// <summary>
        /// Copies all six fields, which are value types, so the new instance shares no state with
        /// other.
        /// </summary>
        public TrimInfo(TrimInfo other) {
            TrimID = other.TrimID;
            PosX = other.PosX;
            PosY = other.PosY;
            IsOnWall = other.IsOnWall;
            IsRotate = other.IsRotate;
            FatherID = other.FatherID;
        }

        /// <summary>
        /// 使用json初始化数据
        /// </summary>
        public void InitData(JObject json) {
            // Overwrites every field and passes 0 or false as the fallback to each Opt call, so a
            // reused instance keeps none of its earlier values.
            TrimID = json["TrimID"].OptInt(0);
            PosX = json["PosX"].OptInt(0);
            PosY = json["PosY"].OptInt(0);
            IsOnWall = json["IsOnWall"].OptBool(false);
            IsRotate = json["IsRotate"].OptBool(false);
            FatherID = json["FatherID"].OptInt(0);
        }

        /// <summary>
        /// 使用protobuf初始化数据
        /// </summary>
        public void InitProtobuf(PbTrimInfo pb) {
            // Overwrites every field like InitData, but reads from the protobuf message.
            TrimID = pb.TrimID;
            PosX = pb.PosX;
            PosY = pb.PosY;
            IsOnWall = pb.IsOnWall;
            IsRotate = pb.IsRotate;
            FatherID = pb.FatherID;
        }

        /// <summary>
        /// 转为JSON
        /// </summary>
        public JObject ToJson() {
            JObject json = new JObject();

            json["TrimID"] = TrimID;
            json["PosX"] = PosX;
            json["PosY"] = PosY;
            json["IsOnWall"] = IsOnWall;
            json["IsRotate"] = IsRotate;
            json["FatherID"] = FatherID;

            return json;
        }

        /// <summary>
        /// 转为protobuf
        /// </summary>
        public PbTrimInfo ToProtobuf() {
            // A new message is built on each call, so later changes to it do not alter this
            // instance.
            PbTrimInfo pb = new PbTrimInfo();

            pb.TrimID = TrimID;
            pb.PosX = PosX;
            pb.PosY = PosY;
            pb.IsOnWall = IsOnWall;
            pb.IsRotate = IsRotate;
            pb.FatherID = FatherID;

            return pb;
        }
    }
}
