using UnityEngine;

namespace YUtil.ModCtrl
{
    /// <summary>
    /// 模块化抽象类
    /// </summary>
    public interface IMod
    {
        /// <summary>
        /// 加载
        /// </summary>
        void Load();

        /// <summary>
        /// 存储
        /// </summary>
        void Save();
    }
}
