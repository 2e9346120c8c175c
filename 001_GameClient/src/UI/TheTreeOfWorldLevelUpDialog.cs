/*
 * Shows the world tree level-up popup with the tree's previous and new sprites. Show does not open
 * the dialog directly: it queues the overlay in the client dialog queue as a First-type entry.
 * OnClickClose later calls TryDequeue so the queue can move on. OnUIShow plays the popup effect
 * and fills the view through InitUI, which ends by starting the banner animation.
 */
using DG.Tweening;
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Update;
using XUI;

namespace UI
{
    public class TheTreeOfWorldLevelUpDialog : UIBehaviour
    {
        public Transform Main;
        public Image Black;
        public Image ImgTreeLastLevel;
        public Image ImgTreeCurLevel;
        public Image ImgBanner;
        public Text TxtTitle;
        private bool _isPlayingAnim;
        bool _isClosing;

        public static void Show()
        {
            Client.Ins.DialogQueue.Enqueue(() =>
            {
                UIMod<ModMenu>.Ins.Overlay(new[] { "UI/TheTreeOfWorld/TheTreeOfWorldLevelUpDialog" });
            }, DialogType.First, "世界树升级");
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Singleton<EffectManager>.Ins.PopupDialogShow(Main, Black);
            InitUI();
        }

        void InitUI()
        {
            // The new level is CurTreeLevelUp + 1 and the previous one is CurTreeLevelUp. With
            // CurTreeLevelUp at 2, the sprites for levels 3 and 2 are loaded, both from the
            // Atlas/Item atlas.
            var curTreeLevel = Client.Ins.WorldTree.CurTreeLevelUp + 1;
            var lastTreeLevel = curTreeLevel - 1;

            var itemData = Client.Ins.MergeForest.GetItemDataFromMap(curTreeLevel, MergeForestItemType.WorldTree);
            ImgTreeCurLevel.sprite =
                UResources.Load<Atlas>("Atlas/Item").GetSprite(Client.Ins.MergeForest
                    .GetSpriteNameForID(itemData.id).spriteName);

            var lastItemData =
                Client.Ins.MergeForest.GetItemDataFromMap(lastTreeLevel, MergeForestItemType.WorldTree);
            ImgTreeLastLevel.sprite =
                UResources.Load<Atlas>("Atlas/Item").GetSprite(Client.Ins.MergeForest
                    .GetSpriteNameForID(lastItemData.id).spriteName);

            PlayBannerAnim();
        }

        private void PlayBannerAnim()
        {
            var seq = DOTween.Sequence();
            ImgBanner.color = new Color(255, 255, 255, 0);
            ImgBanner.transform.localScale = new Vector3(1, 0);
            TxtTitle.color = new Color(255, 255, 255, 0);
            _isPlayingAnim = true;


            // The banner fades and scales in between 1.5 and 2.0 s, then the title fades in until
            // 2.3 s, when _isPlayingAnim clears.
            seq.AppendInterval(1.5f)
                .Insert(1.5f, ImgBanner.DOFade(1f, 0.2f))
                .Insert(1.6f, ImgBanner.transform.DOScale(new Vector3(1f, 1f, 1f), 0.4f).SetEase(Ease.OutCubic))
                .Append(TxtTitle.DOFade(1, 0.3f)).AppendCallback(() =>
                {
                    _isPlayingAnim = false;
                });
        }

        public void OnClickClose()
        {
            // Taps are ignored while the banner animation runs and after the first accepted tap,
            // so the close effect and TryDequeue run once.
            if (_isPlayingAnim) return;
            if (_isClosing) return;
            _isClosing = true;
            Singleton<EffectManager>.Ins.PopupDialogClose(Main, Black, () =>
            {
                UIMod<ModMenu>.Ins.Back();
                Client.Ins.DialogQueue.TryDequeue();
            });
        }
    }
}
