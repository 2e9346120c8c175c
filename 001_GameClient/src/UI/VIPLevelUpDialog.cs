/*
 * VIP level-up popup. Show only enqueues the overlay in the client dialog queue as
 * DialogType.First. When it opens, it plays a sound, runs the popup effect, fills the attribute
 * list and level text from the player's current VIP level, and triggers the terrain building event
 * process. Its button pops it and opens the VIP dialog.
 */
using DG.Tweening;
using FX;
using GameClient;
using OSA;
using UnityEngine;
using XUI;

namespace UI
{
    public class VIPLevelUpDialog : SingleUiBehaviour<VIPLevelUpDialog>
    {
        public Transform main;
        public UnityEngine.UI.Image mask;
        public SimpleScroller attributeScroller;
        public UnityEngine.UI.Text levelText;

        public static void Show()
        {
            Client.Ins.DialogQueue.Enqueue(() =>
            {
                UIMod<ModMenu>.Ins.Overlay(new string[1] { "UI/VIP/VIPLevelUpDialog" });
            }, DialogType.First, "VIP升级");
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow();
            Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.VIPupgrad);
            EffectManager.Ins.PopupDialogShow(main, mask);
            SetData();
            TerrainBuildingModule.EventProcess.Trigger();
        }

        private void SetData()
        {
            attributeScroller.SetDatas(Client.Ins.Player.Me.VipLevel.Data.AttributeList);
            levelText.text = Client.Ins.Player.Me.VipLevel.Level.ToString();
        }

        public void OnClick()
        {
            UIMod<ModMenu>.Ins.Back(true);
            VIPDialog.Show();
        }
    }
}
