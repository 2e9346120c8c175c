/*
 * Shows the home upgrade dialog. On show it reads the current home level. If a next level exists,
 * it fills the reward rows from the difference between the current and next level data, and checks
 * each material against the current level's costs to pick the active or the gray upgrade button.
 * Upgrading calls UpgradeLevel, then takes the current level's stone, wood and flower costs,
 * closes the dialog and opens the success board; in the home scene it also unlocks rooms whose
 * unlock level equals the new level. The search buttons close the dialog and point an arrow at
 * where a missing material can be found, with a different target in the tile scene and in the home
 * scene. Opening and closing share one DOTween sequence and the isClosed flag, so a close runs
 * only once per showing.
 */
using DG.Tweening;
using Game;
using GameClient;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class HomeUpgradeDialog : SingleUiBehaviour<HomeUpgradeDialog>
    {
        public GameObject btnLevel; //玩家头像内的等级显示
        
        public GameObject btnClose;
        public Image BlackBG;
        public CanvasGroup content;
        /// <summary>
        /// Set when CloseAnim starts and cleared by ShowAnim; while it is set, further close
        /// requests are ignored.
        /// </summary>
        private bool isClosed;
        /// <summary>
        /// The running open or close sequence; CloseAnim kills it before building the close
        /// sequence in the same field.
        /// </summary>
        private Sequence anim_Fade;

        public Text txt_MaxLevel;
        public Text txt_Level;
        public GameObject obj_NotMaxLevel;
        public GameObject obj_MaxLevel;

        private int curLevel = 0;  //当前的庄园等级
        /// <summary>
        /// Level data of the current level; its MaxExp, Stone, Wood, Flower and IslandLevel are the
        /// requirements for upgrading, and its Stone, Wood and Flower are what ObjBtnUpgradeClick
        /// deducts.
        /// </summary>
        private HomeLevelData curLevelData = null;
        /// <summary>
        /// Assigned only when a next level exists; InitUpgradeReward compares it with curLevelData
        /// to build the reward rows.
        /// </summary>
        private HomeLevelData nextLevelData = null;

        /// <summary>
        /// Parent of the reward rows; InitUpgradeReward alternates the background Image across its
        /// active children.
        /// </summary>
        public Transform TrRewardLayout;
        public GameObject UpgradeReward_MaxCake;
        public Text UpgradeReward_TxtMaxCakeNum;
        public GameObject UpgradeReward_ShopItem;
        public Text UpgradeReward_TxtShopItemNum;
        public GameObject UpgradeReward_UnlockDecorate;
        public Text UpgradeReward_TxtUnlockDecorateNum;
        public GameObject UpgradeReward_UnlockRoom;

        public GameObject ExpBGEnough;
        /// <summary>
        /// Index 0 shows "/required", index 1 the current amount when enough, index 2 the same
        /// amount when lacking; RefreshUpgradeMaterial keeps exactly one of 1 and 2 active.
        /// </summary>
        public Text[] ExpTextNum;

        public GameObject StoneBGLack;
        public GameObject StoneBGEnough;
        /// <summary>
        /// Same three-slot layout as ExpTextNum, for stone.
        /// </summary>
        public Text[] StoneTextNum;

        public GameObject WoodBGLack;
        public GameObject WoodBGEnough;
        /// <summary>
        /// Same three-slot layout as ExpTextNum, for wood.
        /// </summary>
        public Text[] WoodTextNum;

        public GameObject CoinBGLack;
        public GameObject CoinBGEnough;
        /// <summary>
        /// Same three-slot layout as ExpTextNum, filled with the home's ExchangePoint flower count.
        /// </summary>
        public Text[] CoinTextNum;

        public GameObject IslandItem;
        public GameObject IslandBGEnough;
        public Text IslandTextNum;

        public GameObject obj_BtnUpgrade;
        /// <summary>
        /// RefreshUpgradeMaterial sets exactly one of this and obj_BtnUpgrade active, depending on
        /// whether every requirement is met.
        /// </summary>
        public GameObject obj_BtnUpgradeGray;

        /// <summary> 防止多次点击 </summary>
        private bool flag = false;

        /// <summary>
        /// Opens the dialog as an overlay through ModMenu with callBack as args[0]; OnUIShow casts
        /// it back to Action and ShowAnim runs it when the open animation ends.
        /// </summary>
        public static void Show(Action callBack = null)
        {
            UIMod<ModMenu>.Ins.Overlay(new[] { "UI/HomeUpgradeDialog" }, new object[] { callBack });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            // Re-arms the upgrade button's repeat-click guard each time the dialog is shown.
            flag = false;
            // In the tile scene the camera follow is locked while the dialog is open; OnUIClose
            // unlocks it under the same scene check.
            if (Singleton<FX.EffectManager>.Ins.sceneType == LoadingScene.TileScene)
            {
                Singleton<SmoothFollow>.Ins.IsCanMove = false;
            }

            curLevel = Client.Ins.Home.Vo.Level;
            // Picks the upgrade view or the max-level view: at level 3 with level 4 configured the
            // title reads "LV.4", and without level 4 it reads "LV.3".
            if (Client.Ins.Home.HaveLevel(curLevel + 1))
            {
                obj_NotMaxLevel.SetActive(true);
                obj_MaxLevel.SetActive(false);
                txt_Level.text = string.Format("LV.{0}", curLevel + 1);

                // Both level data must be loaded before InitUpgradeReward and
                // RefreshUpgradeMaterial run, because both methods read them.
                curLevelData = Client.Ins.Home.GetLevelData(curLevel);
                nextLevelData = Client.Ins.Home.GetLevelData(curLevel + 1);

                InitUpgradeReward();
                RefreshUpgradeMaterial();
            }
            else
            {
                obj_NotMaxLevel.SetActive(false);
                obj_MaxLevel.SetActive(true);
                txt_Level.text = string.Format("LV.{0}", curLevel);
            }

            // Copies the title to the max-level text so either view shows the same string.
            txt_MaxLevel.text = txt_Level.text;

            // args[0] must be an Action or null; Show passes exactly one element, so the index
            // exists when the dialog is opened through Show.
            ShowAnim((Action)args[0]);
            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            // Restores the camera movement that OnUIShow locked in the tile scene.
            if (Singleton<FX.EffectManager>.Ins.sceneType == LoadingScene.TileScene)
            {
                Singleton<SmoothFollow>.Ins.IsCanMove = true;
            }
        }

        public override void OnUIResume(bool fromCover)
        {
            base.OnUIResume(fromCover);
        }

        public void ShowAnim(Action callBack)
        {
            // Clearing isClosed re-enables CloseAnim for this showing.
            isClosed = false;
            // Content starts at zero scale and full transparency over a clear background, so the
            // tweens animate up from nothing.
            content.transform.localScale = Vector3.zero;
            content.alpha = 0f;
            BlackBG.color = Color.clear;

            // Scale goes to 1.14 in 0.3 s, then 0.92, 1.04 and 1 over another 0.3 s for a bounce
            // (0.6 s in total); the fades run from time 0 for 0.4 s, with the background reaching
            // 60% alpha.
            anim_Fade = DOTween.Sequence()
                .Append(content.transform.DOScale(1.14f, 0.3f))
                .Append(content.transform.DOScale(0.92f, 0.12f))
                .Append(content.transform.DOScale(1.04f, 0.1f))
                .Append(content.transform.DOScale(1f, 0.08f))
                .Insert(0f, content.DOFade(1, 0.4f))
                .Insert(0f, BlackBG.DOFade(0.6f, 0.4f))
                .OnComplete(() =>
                {
                    callBack?.Invoke();
                });
        }
        public void CloseAnim(Action cb = null)
        {
            // A second close request returns here without running its cb, so that callback is
            // never invoked.
            if (isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }

            isClosed = true;
            // Killing without completing means the ShowAnim callback does not run if the dialog
            // closes before the open animation ends.
            anim_Fade.Kill();
            // Clears any guide mask and UI tip before the dialog animates away.
            LevelGuiding();
            // Overshoots to 1.1 in 0.15 s, then shrinks to 0 in 0.4 s; both fades start at 0.15 s,
            // so everything ends together at 0.55 s.
            anim_Fade = DOTween.Sequence()
                .Append(content.transform.DOScale(1.1f, 0.15f))
                .Append(content.transform.DOScale(0f, 0.4f))
                .Insert(0.15f, content.DOFade(0, 0.4f))
                .Insert(0.15f, BlackBG.DOFade(0, 0.4f))
                .OnComplete(() =>
                {
                    // The dialog is popped before cb runs, so callbacks such as
                    // HomeUpgradeSuccessBoard.Show or the search arrows run after it is gone.
                    UIMod<ModMenu>.Ins.Back(true);
                    Singleton<AudioManager>.Ins.CloseDialogAudioClip();
                    cb?.Invoke();
                });
        }

        public void InitUpgradeReward()
        {
            // Cake and shop rows show the increase over the current level, e.g. MaxCake 20 to 25
            // shows "MAX+5"; if there is no increase, the row is hidden.
            if (nextLevelData.MaxCake > curLevelData.MaxCake)
            {
                UpgradeReward_MaxCake.SetActive(true);
                UpgradeReward_TxtMaxCakeNum.text = string.Format("MAX+{0}", nextLevelData.MaxCake - curLevelData.MaxCake);   //蛋糕数量
            }
            else
            {
                UpgradeReward_MaxCake.SetActive(false);
            }
            if (nextLevelData.GetShopItemNum() > curLevelData.GetShopItemNum())
            {
                int count = nextLevelData.GetShopItemNum() - curLevelData.GetShopItemNum();
                UpgradeReward_ShopItem.SetActive(true);
                UpgradeReward_TxtShopItemNum.text = string.Format(LocalizedUtil.T("UI_HOMEUPGRADEDIALOG_INITUPGRADEREWARD"), count);   //商店道具槽
            }
            else
            {
                UpgradeReward_ShopItem.SetActive(false);
            }
            // The decoration and room rows depend only on the next level's values, not on a
            // difference.
            if (nextLevelData.UnlockDecorateNum > 0)
            {
                UpgradeReward_UnlockDecorate.SetActive(true);
                UpgradeReward_TxtUnlockDecorateNum.text = string.Format(LocalizedUtil.T("UI_HOMEUPGRADEDIALOG_INITUPGRADEREWARD_1"), nextLevelData.UnlockDecorateNum);   //可摆放装饰最大数量
            }
            else
            {
                UpgradeReward_UnlockDecorate.SetActive(false);
            }
            if (nextLevelData.UnlockRoom > 0)
            {
                UpgradeReward_UnlockRoom.SetActive(true);
            }
            else
            {
                UpgradeReward_UnlockRoom.SetActive(false);
            }

            int idx = 0;    //用于重置奖励背景图片开关
            // Only active rows advance idx, so three visible rows get background on, off, on
            // whichever rows were hidden; each active child needs an Image component.
            for (int i = 0; i < TrRewardLayout.childCount; i++)
            {
                Transform tr = TrRewardLayout.GetChild(i);
                if (tr.gameObject.activeSelf)
                {
                    tr.GetComponent<Image>().enabled = (idx % 2) == 0;
                    idx++;
                }
            }
        }
        public void RefreshUpgradeMaterial()
        {
            // enough starts true and each failing check can only set it to false, so the upgrade
            // button is enabled only when every requirement passes.
            bool enough = true;
            int currExp = Client.Ins.Home.Vo.Exp;
            // Exp is compared with the current level's MaxExp; unlike the other materials it has
            // no lack background, only the enough one.
            bool expEnough = currExp >= curLevelData.MaxExp;
            ExpBGEnough.SetActive(expEnough);
            ExpTextNum[0].text = string.Format("/{0}", curLevelData.MaxExp);
            ExpTextNum[1].text = string.Format("{0}", currExp);
            ExpTextNum[2].text = string.Format("{0}", currExp);
            ExpTextNum[1].gameObject.SetActive(expEnough);
            ExpTextNum[2].gameObject.SetActive(!expEnough);
            // Gives the "/required" text the font size of the current-amount text so both halves
            // match.
            ExpTextNum[0].fontSize = ExpTextNum[1].fontSize;
            if (!expEnough)
            {
                enough = expEnough;
            }

            //玉石
            int curStone = (int)Client.Ins.Bag.AcquireItemInfo(ItemType.Stone).Amount;
            // Same display as exp, plus a lack background: 30 stone against a cost of 50 shows the
            // lack background and the index 2 text.
            bool stoneEnough = curStone >= curLevelData.Stone;
            StoneBGLack.SetActive(!stoneEnough);
            StoneBGEnough.SetActive(stoneEnough);
            StoneTextNum[0].text = string.Format("/{0}", curLevelData.Stone);
            StoneTextNum[1].text = string.Format("{0}", curStone);
            StoneTextNum[2].text = string.Format("{0}", curStone);
            StoneTextNum[1].gameObject.SetActive(stoneEnough);
            StoneTextNum[2].gameObject.SetActive(!stoneEnough);
            StoneTextNum[0].fontSize = StoneTextNum[1].fontSize;
            if (!stoneEnough)
            {
                enough = stoneEnough;
            }

            //木材
            int curWood = (int)Client.Ins.Bag.AcquireItemInfo(ItemType.Wood).Amount;
            // Wood is read from the bag and displayed like stone.
            bool woodEnough = curWood >= curLevelData.Wood;
            WoodBGLack.SetActive(!woodEnough);
            WoodBGEnough.SetActive(woodEnough);
            WoodTextNum[0].text = string.Format("/{0}", curLevelData.Wood);
            WoodTextNum[1].text = string.Format("{0}", curWood);
            WoodTextNum[2].text = string.Format("{0}", curWood);
            WoodTextNum[1].gameObject.SetActive(woodEnough);
            WoodTextNum[2].gameObject.SetActive(!woodEnough);
            WoodTextNum[0].fontSize = WoodTextNum[1].fontSize;
            if (!woodEnough)
            {
                enough = woodEnough;
            }

            //庄园之花
            int currFlower = Client.Ins.Home.Vo.ExchangePoint;
            // Flower points come from the home's ExchangePoint rather than the bag, and are shown
            // in the Coin widgets.
            bool flowerEnough = currFlower >= curLevelData.Flower;
            CoinBGLack.SetActive(!flowerEnough);
            CoinBGEnough.SetActive(flowerEnough);
            CoinTextNum[0].text = string.Format("/{0}", curLevelData.Flower);
            CoinTextNum[1].text = string.Format("{0}", currFlower);
            CoinTextNum[2].text = string.Format("{0}", currFlower);
            CoinTextNum[1].gameObject.SetActive(flowerEnough);
            CoinTextNum[2].gameObject.SetActive(!flowerEnough);
            CoinTextNum[0].fontSize = CoinTextNum[1].fontSize;
            if (!flowerEnough)
            {
                enough = flowerEnough;
            }

            //小岛等级
            int islandLevel = curLevelData.IslandLevel;
            // An IslandLevel of 0 or less means no island requirement, and the row is hidden;
            // otherwise Experience.NowLevel must reach it, and a shortfall shows the level in red
            // and blocks the upgrade.
            if (islandLevel > 0)
            {
                IslandItem.SetActive(true);
                if (Client.Ins.Experience.NowLevel >= islandLevel)
                {
                    IslandBGEnough.SetActive(true);
                    IslandTextNum.text = string.Format("LV.{0}", islandLevel);
                }
                else
                {
                    IslandBGEnough.SetActive(false);
                    IslandTextNum.text = string.Format("<color=\"#FF3838\">LV.{0}</color>", islandLevel);
                    enough = false;
                }

            }
            else
            {
                IslandItem.SetActive(false);
            }

            if (enough)
            {
                obj_BtnUpgrade.SetActive(true);
                obj_BtnUpgradeGray.SetActive(false);
            }
            else
            {
                obj_BtnUpgrade.SetActive(false);
                obj_BtnUpgradeGray.SetActive(true);
            }
        }


        void Update()
        {
        }

        public void OnBtnCloseClick()
        {
            CloseAnim(() =>
            {
            });
        }

        /// <summary> 升级按钮 </summary>
        public void ObjBtnUpgradeClick()
        {
            // No requirement check is made here; RefreshUpgradeMaterial only shows obj_BtnUpgrade
            // when every requirement is met. flag stays set until the next OnUIShow.
            if (flag) return;
            flag = true;


            // UpgradeLevel runs before the costs are taken, and the costs come from curLevelData
            // captured in OnUIShow, so the pre-upgrade level's prices are charged even though
            // Vo.Level has already changed.
            Client.Ins.Home.UpgradeLevel();
            // Listeners for level and exp are notified right after the level changes, before the
            // materials are deducted.
            HomeModel.EventOnRefreshLevelAndExp?.Trigger();
            Client.Ins.Bag.AcquireItemInfo(ItemType.Stone).ChangeAmount(-curLevelData.Stone);
            Client.Ins.Bag.AcquireItemInfo(ItemType.Wood).ChangeAmount(-curLevelData.Wood);
            Client.Ins.Home.Vo.AddExchangePoint(-curLevelData.Flower);

            // The success board and the manor upgrade task event fire only after the close
            // animation, while the room unlock below runs at once in the same click.
            CloseAnim(() =>
            {
                //升级成功界面
                HomeUpgradeSuccessBoard.Show();

                Debug.LogError("庄园升级");
                TaskEvent.EventUpgradeManor.Trigger(-1);
            });

            //检查并刷新发展等级解锁的房间
            if (Singleton<FX.EffectManager>.Ins.sceneType == LoadingScene.HomeScene)
            {
                // Walks every room config and handles only rooms whose UnlockLevel equals the new
                // level exactly.
                var enm = Client.Ins.Home.Config.RoomDataDict.GetEnumerator();
                while (enm.MoveNext())
                {
                    var value = enm.Current.Value;
                    if (value.UnlockLevel == Client.Ins.Home.Vo.Level)
                    {
                        var info = Client.Ins.Home.GetRoomInfo(enm.Current.Key);
                        // The unlock stat event fires only for rooms not yet marked unlocked, but
                        // UnlockRoom on the scene room is called in both cases.
                        if (!info.IsUnlock)
                        {
                            info.IsUnlock = true;
                            StatEvent.Room_Unlock?.Trigger("room_unlock_id", info.RoomID);
                        }
                        Singleton<HomeManager>.Ins.GetRoom(info.RoomID).UnlockRoom();
                    }
                }
            }
        }
        public void OnBtnExplainClick()
        {
            HomeUpgradeExplainDialog.Show();
        }
        public void OnBtnPreviewClick()
        {
            DecoratePreviewDialog.Show();
        }
        public void OnBtnNotUpgradeClick()
        {
            // Shows a localized tip instead of upgrading.
            CommonTip.Show(LocalizedUtil.T("HomeUpgradeDialog_Tips"), false);
        }
        private void LevelGuiding()
        {
            // Each instance is checked before use, so closing still works when no guide mask or
            // tip manager exists.
            if (SingleUiBehaviour<BlackTipMask>.Ins)
                SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
            if (Singleton<TipsManager>.Ins)
                Singleton<TipsManager>.Ins.DespawnUITip();
        }

        public void OnBtnSearchStone()
        {
            // In the tile scene the dialog closes first, then the camera goes to the highest-level
            // stone on the map, or an arrow points at SubIsland if there is none; in the home
            // scene the arrow points at the back button instead.
            if (Singleton<FX.EffectManager>.Ins.sceneType == LoadingScene.TileScene)
            {
                CloseAnim(() =>
                {
                    Dictionary<int, LinkedList<BaseGoods>> materials = Client.Ins.Book.GetFromMapNoLevel(MergeForestItemType.MaterialStone);
                    // A null result and a dictionary with only empty lists both count as no stone
                    // on the map.
                    if (materials == null || MapValueHadCount(materials))
                    {
                        //岛屿没有石头
                        if (SingleUiBehaviour<MainDialog>.Ins.SubIsland.gameObject.activeSelf)
                        {
                            // The arrow is added only while SubIsland is active; otherwise nothing
                            // is pointed at.
                            Singleton<TipsManager>.Ins.InitArrowUI(SingleUiBehaviour<MainDialog>.Ins.SubIsland, 6, 0, false, -10, -200, null);
                        }
                    }
                    else
                    {
                        GetNeedShowMaterialAndPoint(materials);
                    }
                });
            }
            else if (Singleton<FX.EffectManager>.Ins.sceneType == LoadingScene.HomeScene)
            {
                PointBackShowArrow();
            }
        }
        public void OnBtnSearchWood()
        {
            // Same flow as OnBtnSearchStone, using the wood material type.
            if (Singleton<FX.EffectManager>.Ins.sceneType == LoadingScene.TileScene)
            {
                CloseAnim(() =>
                {
                    Dictionary<int, LinkedList<BaseGoods>> materials = Client.Ins.Book.GetFromMapNoLevel(MergeForestItemType.MaterialWood);
                    if (materials == null || MapValueHadCount(materials))
                    {
                        //岛屿没有木材
                        if (SingleUiBehaviour<MainDialog>.Ins.SubIsland.gameObject.activeSelf)
                        {
                            Singleton<TipsManager>.Ins.InitArrowUI(SingleUiBehaviour<MainDialog>.Ins.SubIsland, 6, 0, false, -10, -200, null);
                        }
                    }
                    else
                    {
                        GetNeedShowMaterialAndPoint(materials);
                    }
                });
            }
            else if (Singleton<FX.EffectManager>.Ins.sceneType == LoadingScene.HomeScene)
            {
                PointBackShowArrow();
            }
        }
        public void OnBtnSearchCoin()
        {
            // In the tile scene the dialog closes and then the camera moves to the go-home object;
            // in the home scene the replacement button is pointed at.
            if (Singleton<FX.EffectManager>.Ins.sceneType == LoadingScene.TileScene)
            {
                CloseAnim(() =>
                {
                    PointShopShowArrow();
                });
            }
            else if (Singleton<FX.EffectManager>.Ins.sceneType == LoadingScene.HomeScene)
            {
                // PointFlowerShowArrow and PointBackShowArrow close the dialog themselves, so
                // these branches don't wrap them in CloseAnim.
                PointFlowerShowArrow();
            }
        }
        /// <summary> 指引去回岛屿按钮 </summary>
        private void PointBackShowArrow()
        {
            CloseAnim(() =>
            {
                Singleton<TipsManager>.Ins.InitArrowUI(SingleUiBehaviour<HomeMainBoard>.Ins.btnBackMain.transform, 7, 5, false, 20, -200, null);
            });
        }
        /// <summary> 指引去换回庄园之花按钮 </summary>
        private void PointFlowerShowArrow()
        {
            CloseAnim(() =>
            {
                Singleton<TipsManager>.Ins.InitArrowUI(SingleUiBehaviour<HomeMainBoard>.Ins.btnReplacement.transform, 3, 5, false, 0, -200, null);
            });
        }
        private void PointShopShowArrow()
        {
            // Runs after the dialog has closed; it pans the camera over 1 s to the go-home object,
            // keeping z at -10, and adds the arrow when the pan finishes.
            Vector3 homePoint = Singleton<HomeTileManager>.Ins.home.obj_GoHome.transform.position;
            Singleton<SmoothFollow>.Ins.MoveToDropArea(new Vector3(homePoint.x, homePoint.y, -10f), 1, () =>
            {
                Singleton<TipsManager>.Ins.InitArrowUI(Singleton<HomeTileManager>.Ins.home.obj_GoHome.transform, 7, 5, false, 0, -200, null);
            });
        }
        /// <summary> 检查字典里的值是否都含有数量 </summary>
        /// <param name="materials"></param>
        /// <returns>字典里面值为空，则返回true</returns>
        private bool MapValueHadCount(Dictionary<int, LinkedList<BaseGoods>> materials)
        {
            // Returns false at the first non-empty list; an empty dictionary also returns true.
            foreach (var value in materials.Values)
            {
                if (value.Count > 0) return false;
            }
            return true;
        }
        /// <summary> 获取最高级素材 </summary>
        /// <param name="materials"> 键：素材等级，值：素材队列</param>
        private void GetNeedShowMaterialAndPoint(Dictionary<int, LinkedList<BaseGoods>> materials)
        {
            // Uses the list at the highest level that has items, e.g. keys 1, 3 and 5 with the
            // list at 5 empty pick 3.
            int index = GetDictionaryMaxIndex(materials);
            LinkedList<BaseGoods> goodsList = materials[index];
            // Last() is tried only when the first entry is null.
            BaseGoods targetgoods = goodsList.First();
            if (targetgoods == null)
            {
                targetgoods = goodsList.Last();
            }
            Vector3 targetPoint = targetgoods.item.gameItemInfo.CurrentGridItem.centerPos;
            // Clicks are blocked during the 1 s camera pan, and the block is lifted in the
            // completion callback before the arrow is added.
            SingleUiBehaviour<MainDialog>.Ins.SetClickMaskState(true);
            Singleton<SmoothFollow>.Ins.MoveToDropArea(new Vector3(targetPoint.x, targetPoint.y, -10f), 1f, () =>
            {
                SingleUiBehaviour<MainDialog>.Ins.SetClickMaskState(false);
                UpItemArrows(targetgoods.item, 2, 0f, 0.5f);
            });
        }
        /// <summary> 获取字典里的Key值最大项 </summary>
        private int GetDictionaryMaxIndex(Dictionary<int, LinkedList<BaseGoods>> materials)
        {
            // Collects keys with non-empty lists, then takes the largest starting from 0, so 0 is
            // returned when no such key is positive.
            List<int> list = new List<int>();
            foreach (int key in materials.Keys)
            {
                materials.TryGetValue(key, out var goodsList);
                if (goodsList != null && goodsList.Count > 0)
                {
                    list.Add(key);
                }
            }
            int index = 0;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] > index)
                {
                    index = list[i];
                }
            }
            return index;
        }
        //物品手指箭头，需要种类，方向，偏移值
        public void UpItemArrows(Item item, int direction, float posX = 0, float posY = 0)
        {
            // The arrow is placed through the item's own HUD display, with the offsets passed
            // through and an empty callback.
            item.mHUDDisplay.InitArrowTips(item.transform, item, direction, 0, posX, posY, () => { });
        }


        /* 获得素材处理 */
        /// <summary> 箭头指向可获得素材的地块 </summary>
        private void PointCanGetMerialBuild()
        {
            TerrainBuilding terrainBuilding = IshaveTerrainBuildCanWork();
            if (terrainBuilding == null)
            {
                //为空则指向岛屿大本营
                TerrainBuilding building = Singleton<TerrainBuildingManager>.Ins.GetTerrainBuilding(1);
                GuideToNeedBuild(building);
            }
            else
            {
                GuideToNeedBuild(terrainBuilding);
            }
        }
        /// <summary>
        /// Makes two passes: first any building in the HaveNPC state with star 1 or more and
        /// rewards waiting, then one with no rewards that CanProduce; array order breaks ties, and
        /// null means neither exists.
        /// </summary>
        private TerrainBuilding IshaveTerrainBuildCanWork()
        {
            foreach (TerrainBuilding terrainBuilding in Singleton<TerrainBuildingManager>.Ins.TerrainBuildingArr)
            {
                if (terrainBuilding.BuildingInfo.BuildingState == TerrainBuildingState.HaveNPC &&
                    terrainBuilding.BuildingInfo.Star >= 1 && terrainBuilding.BuildingInfo.RewardsList.Count > 0)
                {
                    return terrainBuilding;
                }
            }
            foreach (TerrainBuilding terrainBuilding in Singleton<TerrainBuildingManager>.Ins.TerrainBuildingArr)
            {
                if (terrainBuilding.BuildingInfo.BuildingState == TerrainBuildingState.HaveNPC &&
                    terrainBuilding.BuildingInfo.Star >= 1 && terrainBuilding.BuildingInfo.RewardsList.Count == 0 && terrainBuilding.BuildingInfo.CanProduce())
                {
                    return terrainBuilding;
                }
            }
            return null;
        }
        private void GuideToNeedBuild(TerrainBuilding building)
        {
            // Hides every building's arrow first, so only the target shows one.
            foreach (TerrainBuilding item in Singleton<TerrainBuildingManager>.Ins.TerrainBuildingArr)
            {
                item.PointArrow.SetActive(false);
            }
            Vector3 buildPoint = building.trans_CameraCenter.position;
            Vector3 cameraPoint = Singleton<SmoothFollow>.Ins.mainCamera.transform.position;
            // Positions are floored to whole units before comparing, e.g. a camera at (3.7, 2.2)
            // and a building at (3.1, 2.9) count as equal, and the arrow shows without panning.
            Vector3 needPoint = new Vector3(Mathf.Floor(buildPoint.x), Mathf.Floor(buildPoint.y), -10);
            Vector3 nowPoint = new Vector3(Mathf.Floor(cameraPoint.x), Mathf.Floor(cameraPoint.y), -10);
            if (nowPoint == needPoint)
            {
                building.PointArrow.SetActive(true);
            }
            else
            {
                // Clicks are masked during the pan, and the arrow appears only when the pan
                // finishes.
                SingleUiBehaviour<MainDialog>.Ins.SetClickMaskState(true);
                Singleton<SmoothFollow>.Ins.MoveToDropArea(new Vector3(buildPoint.x, buildPoint.y, -10), 1, () =>
                {
                    SingleUiBehaviour<MainDialog>.Ins.SetClickMaskState(false);
                    building.PointArrow.SetActive(true);
                });
            }
        }
    }
}
