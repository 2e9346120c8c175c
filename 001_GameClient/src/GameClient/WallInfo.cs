/*
 * Describes one wallpaper: its number, its unlock state and the TrimInfo decorations placed on it.
 * The whole tree converts to and from JSON and protobuf, with each decoration handed to TrimInfo's
 * own conversion methods. The copy constructor clones each entry, so a copy can be edited apart
 * from its source.
 */
using System.Collections.Generic;
using XPlugin.Data.Json;
using Auth;


namespace GameClient {
    /// <summary>
    /// WallInfo信息存储 解析Json
    /// </summary>
    public class WallInfo {
        public int WallID;          // 壁纸编号
        public bool IsUnlock;       // 是否已解锁
        /// <summary>
        /// Starts as an empty list on every constructor path, so the load methods and AddTrim can
        /// append without a null check.
        /// </summary>
        public List<TrimInfo> TrimInfoList = new List<TrimInfo>(); // 装饰物列表

        public WallInfo() { }

        public WallInfo(int ID) {
            WallID = ID; 
            IsUnlock = false;
        }

        public WallInfo(WallInfo other) {
            WallID = other.WallID;
            IsUnlock = other.IsUnlock;
            TrimInfoList = new List<TrimInfo>();
            // A null list on the source leaves the copy with an empty list.
            if(other.TrimInfoList != null) {
                foreach (var e in other.TrimInfoList) {
                    TrimInfoList.Add(new TrimInfo(e));
                }
            }
        }

        /// <summary>
        /// 使用json初始化数据
        /// </summary>
        public void InitData(JObject json) {
            WallID = json["WallID"].OptInt(0);
            IsUnlock = json["IsUnlock"].OptBool(false);
            // Entries are added after any already in the list, so parsing into an instance that
            // already holds decorations keeps the old ones as well.
            foreach (var v in json["TrimInfoList"].OptArray()) {
                 TrimInfo trimInfo = new TrimInfo();
                 trimInfo.InitData(v.OptObject());
                TrimInfoList.Add(trimInfo);
            }
        }

        public void InitProtobuf(PbWallInfo pb) {
            // A null message leaves every field as it was.
            if (pb == null) {
                return;
            }
            WallID = pb.WallID;
            IsUnlock = pb.IsUnlock;
            foreach(var trim in pb.TrimInfoList) {
                var trimInfo = new TrimInfo();
                trimInfo.InitProtobuf(trim);
                TrimInfoList.Add(trimInfo);
            }
        }

        /// <summary>
        /// 转为JSON
        /// </summary>
        public JObject ToJson() {
            JObject json = new JObject();

            json["WallID"] = WallID;
            json["IsUnlock"] = IsUnlock;

            JArray arr = new JArray();
            foreach (var e in TrimInfoList) {
                arr.Add(e.ToJson());
            }
            json["TrimInfoList"] = arr;

            return json;
        }

        /// <summary>
        /// 转为Protobuf
        /// </summary>
        public PbWallInfo ToProtobuf() {
            PbWallInfo pbWallInfo = new PbWallInfo();
            pbWallInfo.WallID = WallID;
            pbWallInfo.IsUnlock = IsUnlock;
            foreach (var wallInfo in TrimInfoList) {
                pbWallInfo.TrimInfoList.Add(wallInfo.ToProtobuf());
            }
            return pbWallInfo;
        }

        /// <summary>
        /// 添加装饰物
        /// </summary>
        /// <param name="trimInfo"></param>
        public void AddTrim(TrimInfo trimInfo) {
            TrimInfoList.Add(trimInfo);
        }

        /// <summary>
        /// 删除装饰物
        /// </summary>
        /// <param name="trimInfo"></param>
        public void RemoveTrim(TrimInfo trimInfo) {
            // List.Remove matches by Equals, and TrimInfo does not override it, so only the same
            // instance is removed, first occurrence only; a copy made with the copy constructor
            // will not match.
            TrimInfoList.Remove(trimInfo);
        }
    }
}
