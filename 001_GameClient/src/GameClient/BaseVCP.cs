/*
 * Defines the module calls the client makes and a data/config/proxy split for feature modules.
 * BaseModule lists InitData, Ready, Destroy, JSON and protobuf hooks, Clear and GetDataType, whose
 * default answer is Unknow. BaseModel implements it by holding a BaseVO for client data, a
 * BaseConfig loaded in InitData and a BaseProxy whose RPC routes are registered in Ready. Config
 * and Proxy are null-checked, so RegisterVPC must run before InitData and Ready or those steps
 * silently do nothing. BaseProxy runs login and open queries, and BaseVO routes RPC responses by
 * action.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.RPC;
using static System.Collections.Specialized.BitVector32;

namespace GameClient
{
    public interface BaseModule
    {
        void InitData(JsonLiteDB db, JObject json, Action cb);

        void Ready();

        void Destroy();

        void InitJson(JObject json);

        string ToJsonKey();

        JObject ToJsonValue();

        void InitProtobuf(Google.Protobuf.ByteString msg);

        Google.Protobuf.IMessage ToProtobuf();

        void Clear();

        /// <summary>
        /// This is a default interface body, so implementers without their own GetDataType report
        /// Unknow. BaseModel's public virtual method takes its place, so subclasses override it
        /// there.
        /// </summary>
        EDataType GetDataType()
        {
            return EDataType.Unknow;
        }
    }

    public enum EDataType
    {
        /// <summary>
        /// 默认登陆时读取的数据表
        /// </summary>
        Login = 0,
        /// <summary>
        /// 进入三级主界面时，Tips读取的数据表
        /// </summary>
        Home = 1,
        /// <summary>
        /// 进入工会界面，读取的数据表
        /// </summary>
        Guild = 2,
        /// <summary>
        /// 进入聊天场景时读取的数据表
        /// </summary>
        Chat = 3,
        /// <summary>
        /// 进入游戏场景时读取的数据表
        /// </summary>
        Game = 4,
        /// <summary>
        /// 进入排行榜界面时读取的数据表
        /// </summary>
        RankingList = 5,
        /// <summary>
        /// 主岛存档（SaveData）
        /// </summary>
        GameData = 6,
        /// <summary>
        /// 家园存档（HomeData）
        /// </summary>
        HomeData = 7,
        /// <summary>
        /// 副岛当前关卡的地图存档（SubIslandMap + 关卡）
        /// </summary>
        SubIsland = 8,
        /// <summary>
        /// 副岛关卡外的存档（SaveDataSub）
        /// </summary>
        SubIslandRim = 9,
        /// <summary>
        /// 未知模块
        /// </summary>
        Unknow = 99,
    }

    public class BaseModel : BaseModule
    {
        /// <summary>
        /// 前端动态数据
        /// </summary>
        public BaseVO Vo;

        /// <summary>
        /// 配置信息
        /// </summary>
        public BaseConfig Config;

        /// <summary>
        /// 网络代理
        /// </summary>
        public BaseProxy Proxy;

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            Config?.InitConfig(db);

            if (cb != null)
                cb();
        }

        public virtual void InitJson(JObject json)
        {

        }

        public virtual EDataType GetDataType()
        {
            return EDataType.Unknow;
        }

        public void RegisterVPC(BaseVO Vo, BaseProxy Proxy, BaseConfig Config)
        {
            this.Vo = Vo;
            this.Proxy = Proxy;
            this.Config = Config;
        }

        public void Ready()
        {
            Proxy?.RPCRouterRegister();
        }

        public void Destroy()
        {

        }

        public virtual string ToJsonKey()
        {
            return null;
        }

        public virtual JObject ToJsonValue()
        {
            return null;
        }

        public virtual void InitProtobuf(Google.Protobuf.ByteString msg)
        {
        }

        /// <summary>
        /// 同步请求时，写入游戏本地存储
        /// </summary>
        /// <returns></returns>
        public virtual Google.Protobuf.IMessage ToProtobuf()
        {
            return null;
        }

        public void Clear()
        {

        }
    }

    /// <summary>
    /// 配置信息基类
    /// </summary>
    public class BaseConfig
    {
        public virtual void InitConfig(JsonLiteDB db)
        {

        }
    }

    /// <summary>
    /// 网络交互类
    /// </summary>
    public abstract class BaseProxy
    {
        /// <summary>
        /// Set after each OpenQuery completes. As an AutoResetEvent it releases one waiter per Set
        /// and then resets.
        /// </summary>
        public AutoResetEvent OpenQuery_ARE = new AutoResetEvent(false);  //初始化队列信号池

        public bool IsQueryFinish;

        /// <summary>
        /// 返回VO
        /// </summary>
        /// <returns></returns>
        public abstract BaseVO GetVo();

        public virtual void RPCRouterRegister()
        {

        }

        public async Task _LoginQuery(int index)
        {
            await LoginQuery();
        }
        /// <summary>
        /// IsQueryFinish is false while OpenQuery runs and true afterwards. If OpenQuery throws,
        /// the flag stays false and the event is not signalled.
        /// </summary>
        public async Task _OpenQuery()
        {
            IsQueryFinish = false;
            await OpenQuery();
            IsQueryFinish = true;
            OpenQuery_ARE.Set();
        }

        public virtual async Task LoginQuery()
        {

        }

        public virtual async Task OpenQuery()
        {

        }
    }

    public abstract class BaseVO
    {
        /// <summary>
        /// Routes the response by its request's action to the abstract overload, then fires
        /// OnDataChangeEvent once per response.
        /// </summary>
        public void DispatchReq(RPCResp resp)
        {
            DispatchReq(resp.Req.Action, resp);
            OnDataChangeEvent();
        }

        public virtual void OnDataChangeEvent()
        {

        }

        public abstract void DispatchReq(string action, RPCResp resp);
    }
}
