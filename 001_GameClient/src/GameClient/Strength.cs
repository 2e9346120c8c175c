/*
 * Auto-restoring stamina value that takes its clock from the server time. On resume from
 * background it re-fetches server time through the player module and then recalculates.
 */
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Security;
using GameClient;

using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class Strength : AutoRestoreValue
    {

        public override long NowTime { get => Singleton<Utility>.Ins.ServerTime; }
        public override void OnResumeFromBackground()
        {
            Client.Ins.Player.GetServerTime(ReCalc);
        }
        public Strength(bool canOverflow, int maxValue, int restoreTime) : base(canOverflow, maxValue, restoreTime)
        {
            // Subscribed in the constructor, so every change raises the stamina refresh event
            // whatever the animation and refresh flags are.
            OnChange += _onChange;
        }

        public void _onChange(int oldValue, int nowValue, bool isPlayAni, bool refreshImmediately)
        {
            GameModule.EventOnRefreshStamina?.Trigger();
        }
    }
}
