/*
 * A bubble that keeps the shared pop-in and shrink-out animation and also despawns itself when the
 * module's hide-tips event fires. It only listens while its GameObject is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class AutoHideBubble : CommonBubble
    {
        void OnEnable()
        {
            GameClient.MergeForestGameModule.EventHideTips?.Register(EventHideTip);
        }

        void OnDisable()
        {
            GameClient.MergeForestGameModule.EventHideTips?.Remove(EventHideTip);
        }
        
        public override void Init()
        {
            base.Init();
        }

        public override void Despawn()
        {
            base.Despawn();
        }

        void EventHideTip(GameClient.ClientEvent clientEvent = null, object[] arguments = null)
        {
            Despawn();
        }
    }
}
