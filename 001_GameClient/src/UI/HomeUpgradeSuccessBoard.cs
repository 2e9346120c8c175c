/*
 * Home upgrade success screen. It toggles reward rows by comparing the current level's data with
 * the level below, fills a scroll with thumbnails of decorate items and trims unlocked at that
 * level, and plays the upgrade sound. Clicks on the content stay blocked from show until
 * OnAnimFinish has scrolled the list into place. In the tile scene, camera following is off while
 * the board is open, and Continue closes it, advances guide 11 or 15 and rechecks the current
 * scene's dialog queue.
 */
using DG.Tweening;
using FX;
using Game;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class HomeUpgradeSuccessBoard : UIBehaviour
    {
        public CanvasGroup content;
        public GameObject UpgradeReward_MaxCake;
        public GameObject UpgradeReward_ShopItem;
        public GameObject UpgradeReward_UnlockRoom;
        public GameObject ScrollContent;
        public GameObject Prefab_Item;
        /// <summary>
        /// Height limit passed to ImageScaleHelper when sizing each thumbnail.
        /// </summary>
        public const float ScrollItemMaxHeight = 125f;
        public AutoHidePoint PointsLeft;
        public AutoHidePoint PointsRight;
        public RectTransform TitleLeft;
        public RectTransform TitleRight;

        public Animator Anim_Scroll;
        public ScrollRect DecorateScroll;

        public static void Show()
        {
            UIMod<ModMenu>.Ins.Cover(new string[] { "UI/HomeUpgradeSuccessBoard" });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);

            if (Singleton<EffectManager>.Ins.sceneType == LoadingScene.TileScene)
            {
                Singleton<SmoothFollow>.Ins.IsCanMove = false;
            }

            // Guide 11 or 15 moves on to its upgrade-success step only when that guide is the one
            // in progress.
            if (Client.Ins.Guide.IsGuiding)
            {
                if (Client.Ins.Guide.NowGuidingBigStep == (int)GuideController.GuideStep.FinishGuide_1)
                {
                    Client.Ins.Guide.Guide11.UpStep((int)Guide11Controller.Guide11Step.CakeExchangeHomeUpgrade);
                }

                if (Client.Ins.Guide.NowGuidingBigStep == (int)GuideController.GuideStep.Upgrade)
                {
                    Client.Ins.Guide.Guide15.UpStep((int)Guide15Controller.Guide15Step.HomeUpgradeSuccess);
                }
            }

            // cur is the data for Vo.Level and prev is the level below, e.g. level 4 against level
            // 3. A reward row shows only when that value grew, or, for rooms, when UnlockRoom is
            // above 0.
            var lastLevel = Client.Ins.Home.Vo.Level;
            var cur = Client.Ins.Home.GetLevelData(lastLevel);
            var prev = Client.Ins.Home.GetLevelData(lastLevel - 1);
            UpgradeReward_MaxCake.SetActive(cur.MaxCake > prev.MaxCake);
            UpgradeReward_ShopItem.SetActive(cur.GetShopItemNum() > prev.GetShopItemNum());
            UpgradeReward_UnlockRoom.SetActive(cur.UnlockRoom > 0);

            // Each decorate item and trim whose UnlockLevel equals the current level gets one
            // prefab instance; decorate items use their thumbnail and trims use their resource
            // sprite.
            foreach (var scrollItem in Client.Ins.Home.Config.DecorateItemDataDict)
            {
                if (scrollItem.Value.UnlockLevel == lastLevel)
                {
                    var go = Instantiate(Prefab_Item, ScrollContent.transform);
                    var item = go.GetComponent<HomeUpgradeSuccessDecorateItem>();
                    var thumbnail = scrollItem.Value.GetThumbnail();
                    item.imgItem.sprite = thumbnail;
                    var newSizeItem = ImageScaleHelper.GetImageSizeWithHeightLimit(thumbnail, ScrollItemMaxHeight);
                    item.imgItem.GetComponent<RectTransform>().sizeDelta = newSizeItem;
                }
            }

            foreach (var scrollItem in Client.Ins.Home.Config.TrimDataDict)
            {
                if (scrollItem.Value.UnlockLevel == lastLevel)
                {
                    var go = Instantiate(Prefab_Item, ScrollContent.transform);
                    var item = go.GetComponent<HomeUpgradeSuccessDecorateItem>();
                    var thumbnail = scrollItem.Value.GetResourceSprite();
                    item.imgItem.sprite = thumbnail;
                    var newSizeItem = ImageScaleHelper.GetImageSizeWithHeightLimit(thumbnail, ScrollItemMaxHeight);
                    item.imgItem.GetComponent<RectTransform>().sizeDelta = newSizeItem;
                }
            }

            Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.HomeUpgrade);

            // Clicks stay blocked until OnAnimFinish re-enables them.
            content.blocksRaycasts = false;
            Anim_Scroll.SetBool("Open", true);
            StartCoroutine(HidePoint());
        }

        public override void OnUIClose()
        {
            base.OnUIClose();

            if (Singleton<EffectManager>.Ins.sceneType == LoadingScene.TileScene)
            {
                Singleton<SmoothFollow>.Ins.IsCanMove = true;
            }
        }

        System.Collections.IEnumerator HidePoint()
        {
            // Yielding 1 waits one frame before the points' positions are read.
            yield return 1;

            // A point stays visible only when it lies more than 40 units outward from its title:
            // left points to the left of TitleLeft and right points to the right of TitleRight.
            for (int i = 0; i < PointsLeft.pointsArr.Length; i++)
            {
                if (TitleLeft.localPosition.x - PointsLeft.pointsArr[i].localPosition.x > 40.0f)
                {
                    PointsLeft.pointsArr[i].gameObject.SetActive(true);
                }
                else
                {
                    PointsLeft.pointsArr[i].gameObject.SetActive(false);
                }
            }
            for (int i = 0; i < PointsRight.pointsArr.Length; i++)
            {
                if (PointsRight.pointsArr[i].localPosition.x - TitleRight.localPosition.x > 40.0f)
                {
                    PointsRight.pointsArr[i].gameObject.SetActive(true);
                }
                else
                {
                    PointsRight.pointsArr[i].gameObject.SetActive(false);
                }
            }
        }


        /// <summary>
        /// Closes first, then lets guides at small step 3 move on, then has the current scene's
        /// main UI recheck its dialog queue.
        /// </summary>
        public void OnBtnContinueClick()
        {
            UIMod<ModMenu>.Ins.Back();
            LevelGuiding(3);
            if (Singleton<EffectManager>.Ins.sceneType == LoadingScene.TileScene)
            {
                SingleUiBehaviour<MainDialog>.Ins.DelayCheckDialogQueue();
            }
            else if (Singleton<EffectManager>.Ins.sceneType == LoadingScene.HomeScene)
            {
                SingleUiBehaviour<HomeMainBoard>.Ins.DelayCheckDialogQueue();
            }
        }

        /// <summary>
        /// The target x is half the viewport width minus the content width, reached at 1600 units
        /// per second. With a viewport 800 wide and content 1000 wide, the target is 400 - 1000 =
        /// -600, so from x 0 the content moves 600 units in 0.375 seconds before clicks are
        /// re-enabled; at or past the target, clicks are re-enabled at once.
        /// </summary>
        public void OnAnimFinish()
        {
            var pos = DecorateScroll.content.anchoredPosition.x;
            var width = DecorateScroll.GetComponent<RectTransform>().rect.width / 2 - DecorateScroll.content.rect.width;
            if (pos > width)
            {
                var duration = (pos - width) / 1600;
                DecorateScroll.content.DOAnchorPosX(width, duration).OnComplete(() => {
                    content.blocksRaycasts = true;
                });
            }
            else
            {
                content.blocksRaycasts = true;
            }
        }

        /// <summary>
        /// Closes the black mask and UI tip if they exist, then lets guide 11 or 15 check itself
        /// only when its current small step equals step.
        /// </summary>
        private void LevelGuiding(int step)
        {
            if(Client.Ins.Guide.IsGuiding)
            {
                if(SingleUiBehaviour<BlackTipMask>.Ins)
                {
                    SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
                }
                if(Singleton<TipsManager>.Ins)
                {
                    Singleton<TipsManager>.Ins.DespawnUITip();
                }
                if (Client.Ins.Guide.NowGuidingBigStep == (int)GuideController.GuideStep.FinishGuide_1 
                    && Client.Ins.Guide.NowGuidingSmallStep((int)GuideController.GuideStep.FinishGuide_1) == step)
                {
                    Client.Ins.Guide.Guide11.CheckGuide();
                }

                if (Client.Ins.Guide.NowGuidingBigStep == (int)GuideController.GuideStep.Upgrade
                    && Client.Ins.Guide.NowGuidingSmallStep((int)GuideController.GuideStep.Upgrade) == step)
                {
                    Client.Ins.Guide.Guide15.CheckGuide();
                }
            }
        }
    }
}
