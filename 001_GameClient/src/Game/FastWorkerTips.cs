/*
 * Shows a remaining time as text plus a progress bar, and despawns when the game module raises its
 * hide-tips event. RefreshInfo subscribes to that event on each call and Despawn unsubscribes, so
 * a hidden tip is no longer hooked.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Game
{
    public class FastWorkerTips : SingletonTips
    {
        public TextMeshPro text_Time;
        public SpriteRenderer HPBar;

        public void RefreshInfo(float time, float value)
        {
            Show();
            SetViewInfo(time);
            SetMatValue(value);

            // Uses a null-conditional call: if the event object is not yet created, no
            // subscription happens and the tip only hides through an explicit Despawn.
            GameClient.MergeForestGameModule.EventHideTips?.Register(EventBuryTips);
        }

        private void SetMatValue(float value)
        {
            MaterialPropertyBlock matBlock = new MaterialPropertyBlock();
            HPBar.GetPropertyBlock(matBlock);
            matBlock.SetFloat("_Progress", value);
            HPBar.SetPropertyBlock(matBlock);
        }

        private void SetViewInfo(float time)
        {
            text_Time.text = GameClient.SUtility.Kit_NumToHour(time);
        }

        private void EventBuryTips(GameClient.ClientEvent clientEvent, object[] args)
        {
            Despawn();
        }

        public override void Despawn()
        {
            base.Despawn();

            // Removing the handler inside Despawn means a despawn caused by the event itself also
            // detaches it.
            GameClient.MergeForestGameModule.EventHideTips?.Remove(EventBuryTips);
        }
    }
}
