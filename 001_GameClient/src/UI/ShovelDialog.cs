/*
 * Confirmation popup for using the shovel on one item. Show opens the overlay with the item ID and
 * plays the open sound. OnUIShow shows that item's sprite and a light that spins endlessly.
 * Confirm dequeues the dialog queue, calls Shovel.UseShovel and closes; Close stops the spin,
 * plays the close sound and goes back.
 */
using System;
using DG.Tweening;
using FX;
using Game;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using Debug = System.Diagnostics.Debug;
using Random = UnityEngine.Random;

namespace UI
{
    public class ShovelDialog : SingleUiBehaviour<ShovelDialog>
    {
        public Transform MainContent; //动画过渡节点
        public Image Black; //背景图片
        public Transform Light;
        public Image Icon;

        private Tweener tweener;

        private int Id; //需要被收回物品ID

        public static void Show(int id)
        {
            UIMod<ModMenu>.Ins.Overlay("UI/MergeForest/ShovelDialog", id);
            // The open sound is played here in Show, not in OnUIShow.
            AudioManager.Ins.ShowDialogAudioClip();
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);

            //界面数据的拿取
            Id = (int)args[0];

            //界面动画
            EffectManager.Ins.PopupDialogShow(MainContent, Black);
            // The light turns 180 degrees every 3 seconds; with infinite incremental loops it
            // keeps spinning in one direction.
            tweener = Light.transform.DORotate(new Vector3(0, 0, 180f), 3f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
            Icon.sprite = GameClient.Utility.Ins.GetSpriteByID(Id);
            // Native size makes the image match the looked-up sprite, so items of different sizes
            // keep their proportions.
            Icon.SetNativeSize();
        }

        public void ClickOnConfirm()
        {
            // The queue is dequeued before the shovel is used and before the close animation
            // starts.
            GameClient.Client.Ins.DialogQueue.TryDequeue();
            Shovel.Ins.UseShovel();
            EffectManager.Ins.PopupDialogClose(MainContent, Black, () => { UIMod<ModMenu>.Ins.Back(); });
        }

        public void ClickOnClose()
        {
            tweener?.Kill();
            AudioManager.Ins.CloseDialogAudioClip();
            EffectManager.Ins.PopupDialogClose(MainContent, Black, () => { UIMod<ModMenu>.Ins.Back(); });
        }
    }
}
