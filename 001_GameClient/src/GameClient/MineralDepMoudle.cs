/*
 * Holds the mine feature's config and per-mine player state and exposes them to the client's save
 * and sync flow. InitData groups the MineralDep config rows by MineralID. InitJson or InitProtobuf
 * then loads saved states and adds a default locked entry for every configured mine that has none,
 * so InitData must run first for those defaults to appear. ToJsonValue and ToProtobuf serialise
 * every state entry for local storage and upload, in the shapes the matching loaders read. The
 * static events are declared here for other code to subscribe to and raise.
 */
using Auth;
using Google.Protobuf;
using System;
using System.Collections.Generic;
using XPlugin.Data.Json;

namespace GameClient
{
    public class MineralDepMoudle : BaseModule
    {
        /// <summary>
        /// 矿井配置表 Key：矿场ID value:矿井list MineralID:相同属于一个矿地
        /// </summary>
        public Dictionary<int, List<MineralDepData>> MineralDepData = new Dictionary<int, List<MineralDepData>>();//Key：矿场ID value:矿井等级 只是等级不一样的矿地列表

        /// <summary>
        /// Player state per mine, keyed by MineralID. The MineralDepInfo lookups index this
        /// dictionary directly, so every id they receive must have an entry.
        /// </summary>
        public ObservableDictionary<int, MineralDepInfo> MineralDepInfo = new ObservableDictionary<int, MineralDepInfo>(ObserveType.Main_MineralDep);

        public List<int> dontClickInRepairComp = new List<int> { 0, 0, 0, 0 };//引导期间 防止误点到这些按钮上的点击 /升级 /解锁 /开采 /返回

        public bool dontClickInGuiding = false;

        /// <summary>
        /// 解锁格子状态刷新推送
        /// </summary>
        public static readonly ClientEvent UnLockGridEvent = new ClientEvent();
        /// <summary>
        /// 用户状态刷新推送 结束挖矿 掉那个UI 你是提示用户捡漏 （避免重复提示）
        /// </summary>
        public static readonly ClientEvent RepairFinishCallBackEvent = new ClientEvent();

        /// <summary>
        /// 挖矿剩余15分钟推送
        /// </summary>
        public static readonly ClientEvent RepairMineralRemain15MinEvent = new ClientEvent();

        /// <summary>
        /// 用户挖矿状态刷新推送
        /// NeedTime = 0时 状态为1
        /// 进入小镇后看后端返回的HaveState状态
        /// </summary>
        public static readonly ClientEvent RepairMineralStopEvent = new ClientEvent();

        /// <summary>
        /// 矿井降级红点推送
        /// </summary>
        public static readonly ClientEvent MineralDepRedTip = new ClientEvent();

        /// <summary>
        /// 电力值 影响挖矿时间 更改挖矿时间
        /// </summary>
        public static readonly ClientEvent MineralRepairingSpeedEvent = new ClientEvent();

        /// <summary>
        /// 矿工联动页面变化
        /// </summary>
        public static readonly ClientEvent MineralFastWorkManEvent = new ClientEvent();
        /// <summary>
        /// Reads every row of the MineralDep table and appends it to the list for its MineralID, so
        /// each list holds that mine's rows in table order. When cb is given, it runs once after
        /// all rows are loaded.
        /// </summary>
        public void InitData(XPlugin.Data.JsonLiteDB.JsonLiteDB db, JObject json, Action cb)
        {
            XPlugin.Data.JsonLiteDB.JsonLiteDB.TableReader mineraReader = db["MineralDep"].GetReader();
            while (mineraReader.Read())
            {
                MineralDepData mineralDepData = new MineralDepData(mineraReader);
                // The first row for an id creates its list, and later rows with the same id are
                // added to that list.
                if (!MineralDepData.ContainsKey(mineralDepData.MineralID))
                {
                    List<MineralDepData> mineralDepDatas = new List<MineralDepData>();
                    mineralDepDatas.Add(mineralDepData);
                    MineralDepData.Add(mineralDepData.MineralID, mineralDepDatas);
                }
                else
                {
                    List<MineralDepData> mineralDepDatas;
                    MineralDepData.TryGetValue(mineralDepData.MineralID, out mineralDepDatas);
                    mineralDepDatas.Add(mineralDepData);
                }
            }
            if (cb != null)
            {
                cb();
            }
        }


        public void InitJson(JObject json)
        {
            var jsonArray = json["Infos"].OptArray();
            if (jsonArray.Count > 0)
            {
                foreach (var item in jsonArray)
                {
                    MineralDepInfo mineralDepInfo = new MineralDepInfo();
                    mineralDepInfo.InitData(item.OptObject());
                    // Entries are keyed by the MineralID read from each saved object.
                    MineralDepInfo.Add(mineralDepInfo.MineralID, mineralDepInfo);
                }
            }
            // Any configured mine without a saved entry gets a new locked entry at level 0, so
            // after loading every config id has state.
            foreach (var item in MineralDepData)
            {
                if (!MineralDepInfo.ContainsKey(item.Key))
                {
                    MineralDepInfo mineralDepInfo = new MineralDepInfo(item.Key);
                    MineralDepInfo.Add(mineralDepInfo.MineralID, mineralDepInfo);
                }
            }
        }


        public void InitProtobuf(ByteString msg)
        {
            PbMineralDep mineralDep = new PbMineralDep();
            // A null message leaves mineralDep empty, so only the default entries below are
            // created.
            if (msg != null)
            {
                mineralDep.MergeFrom(msg);
            }
            if (mineralDep.Infos != null)
            {
                foreach (var item in mineralDep.Infos)
                {
                    MineralDepInfo mineralDepInfo = new MineralDepInfo();
                    mineralDepInfo.InitProtobuf(item);
                    MineralDepInfo.Add(mineralDepInfo.MineralID, mineralDepInfo);
                }
            }

            // Fills in default entries the same way as InitJson.
            foreach (var item in MineralDepData)
            {
                if (!MineralDepInfo.ContainsKey(item.Key))
                {
                    MineralDepInfo mineralDepInfo = new MineralDepInfo(item.Key);
                    MineralDepInfo.Add(mineralDepInfo.MineralID, mineralDepInfo);
                }
            }
        }

        public void Ready()
        {
        }

        public void Destroy()
        {
        }

        public EDataType GetDataType()
        {
            return EDataType.GameData;
        }

        /// <summary>
        /// 主数据存到本地的key
        /// </summary>
        /// <returns></returns>
        public string ToJsonKey()
        {
            // Storage key under which ToJsonValue's output is saved.
            return "MineralDep";
        }

        /// <summary>
        /// Produces {"Infos":[...]} with one ToJson object per mine, which is the shape InitJson
        /// reads.
        /// </summary>
        public JObject ToJsonValue()
        {
            JObject json = new JObject();
            JArray mineralDepInfoJson = new JArray();
            foreach (var item in MineralDepInfo)
            {
                mineralDepInfoJson.Add(item.Value.ToJson());
            }
            json["Infos"] = mineralDepInfoJson;
            return json;
        }

        /// <summary>
        /// 所有需要向服务器同步的数据的请求
        /// </summary>
        /// <returns></returns>
        public IMessage ToProtobuf()
        {
            // Packs every mine's state into one PbMineralDep, the message InitProtobuf reads.
            PbMineralDep mineralDep = new PbMineralDep();
            foreach (var item in MineralDepInfo)
            {
                mineralDep.Infos.Add(item.Value.ToProtobuf());
            }
            return mineralDep;
        }

        public void Clear()
        {

        }
    }
}
