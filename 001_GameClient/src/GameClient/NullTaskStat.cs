/*
 * Implements ITaskStat as a store that keeps nothing: SetStat discards its input and GetStat
 * returns null.
 */
using System.Collections.Generic;
using XPlugin.Security;
using AntiCheatValue = XPlugin.Security.AntiCheatValue;
using XPlugin.Data.Json;

namespace GameClient
{
    public class NullTaskStat : ITaskStat
    {
        public Dictionary<string, AntiCheatValue.clong> Root
        {
            get
            {
                // A new dictionary is built on each read, so entries a caller adds to it are lost
                // by the next access.
                return new Dictionary<string, AntiCheatValue.clong>();
            }
        }
        public void SetStat(string key, object value)
        {
        }

        public object GetStat(string key)
        {
            return null;
        }
    }
}
