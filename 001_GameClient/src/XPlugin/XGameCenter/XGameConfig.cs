using XPlugin.Data.Json;

namespace XPlugin.XGameCenter
{
    /// <summary>
    /// 客户端自己需要实现的配置
    /// </summary>
    public interface XGameConfig
    {
        /// <summary>
        /// Every member is get-only, so the implementing client class fixes all these values.
        /// </summary>
        string AppID { get; }
        /// <summary>
        /// 设备唯一标识身份码
        /// </summary>
        string UDID { get; }
        /// <summary>
        /// 客户端的渠道
        /// </summary>
        string PkgType { get; }
        /// <summary>
        /// 客户端的版本
        /// </summary>
        string PkgVersion { get; }
        /// <summary>
        /// 设备信息
        /// </summary>
        JObject DeviceInfo { get; }
    }
}
