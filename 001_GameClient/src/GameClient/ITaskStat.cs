/*
 * Keeps task statistics by string key: Root holds clong values, while SetStat and GetStat pass
 * plain object.
 */
using System.Collections.Generic;


namespace GameClient
{
    public interface ITaskStat
    {
        /*
         * key-value
         */
        Dictionary<string, XPlugin.Security.AntiCheatValue.clong> Root { get; }

        /*
         * 设置属性值
         */
        void SetStat(string key,object value);

        /*
         * 获取属性值
         */
        object GetStat(string key);
    }
}
