/*
 * Shows the rewards of an opened chest or seed bag as a popup and hands out the follow-up effects
 * when the player confirms. Show passes a reward list, the opened goods and an int array through
 * the menu overlay, and OnUIShow unpacks them in that order, builds the reward icons and freezes
 * the camera. ClickOnConfirm first checks that the board has room, then fires open-chest task
 * events, advances the world tree task, adds pass card score when the golden ticket type is Box,
 * and drops the goods after the close effect. ClickOnClose only closes. Both close paths let the
 * camera move again and pull the next queued dialog.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class BoxRewardDialog : SingleUiBehaviour<BoxRewardDialog>
    {
        /// <summary>
        /// Holds the group returned by the most recent Show call.
        /// </summary>
        public static UIGroup uiGroup;
        public Image Mask;
        public Transform Main;
        public Button Btn_Close;
        public Button Btn_Confirm;
        public Transform Content;
        public GameObject ItemPrefab;
        public Image Img_Icon;
        public Transform Light;
        public GameObject[] Objs_Box;
        public GameObject[] Objs_SeedBag;

        private Game.BaseGoods goods;
        private DG.Tweening.Tweener tweener;
        /// <summary>
        /// Only its length is read, as the number of empty grids the rewards need in
        /// ClickOnConfirm.
        /// </summary>
        int[] rewards;
        List<GameClient.MergeForestItemData> rewardsList = new List<GameClient.MergeForestItemData>();

        public static void Show(List<GameClient.MergeForestItemData> _rewardsList, Game.BaseGoods _goods, int[] rewardList)
        {
            // The extra arguments must stay in this order, because OnUIShow casts args[0], args[1]
            // and args[2] back to these three types.
            uiGroup = UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/BoxRewardDialog" }, _rewardsList, _goods, rewardList);
        }
        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            rewardsList = (List<GameClient.MergeForestItemData>)args[0];
            goods = (Game.BaseGoods)args[1];
            rewards = (int[])args[2];

            RefreshViewInfo();
            // Camera following stays off while the dialog is open; both close callbacks set it
            // back to true.
            Game.SmoothFollow.Ins.IsCanMove = false;
            FX.EffectManager.Ins.PopupDialogShow(Main, Mask, null);
            AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.Chest);
        }

        void RefreshViewInfo()
        {
            // Creates one RewardItem per entry under Content, and each icon comes from that
            // entry's id.
            for (int i = 0; i < rewardsList.Count; i++)
            {
                var item = Instantiate(ItemPrefab, Content);
                item.GetComponent<RewardItem>().RefreshInfo(rewardsList[i].id);
            }
            Img_Icon.sprite = GameClient.Utility.Ins.GetSpriteByID(goods.item.gameItemInfo.ID);
            Img_Icon.SetNativeSize();
            // Turns the light 180 degrees every 3 seconds. Endless incremental loops keep adding
            // rotation, so it spins until OnUIClose kills the tween.
            tweener = Light.transform.DORotate(new Vector3(0, 0, 180), 3, DG.Tweening.RotateMode.Fast).SetEase(DG.Tweening.Ease.Linear).SetLoops(-1, DG.Tweening.LoopType.Incremental);

            // The goods' id is looked up in the item map. A Seed type shows only the seed bag
            // objects, and any other type shows only the box objects.
            bool isSeed = GameClient.Client.Ins.MergeForest.GetItemDataFromIdMap(goods.goodsInfo.id).itemType == GameClient.MergeForestItemType.Seed;
            foreach (var box in Objs_Box)
            {
                box.SetActive(!isSeed);
            }

            foreach (var seedBag in Objs_SeedBag)
            {
                seedBag.SetActive(isSeed);
            }
        }
        /// <summary>
        /// 确定按钮
        /// </summary>
        public void ClickOnConfirm()
        {
            // The dialog goes on only if the empty grids are at least as many as the rewards. For
            // example, with 3 rewards and 2 empty grids, 2 + 1 <= 3 holds, so the tip shows and
            // nothing is opened. With 3 empty grids, 4 <= 3 fails and the chest opens.
            if(Game.GameManager.Ins.EmptyGrids.Count + 1 <= rewards.Length)
            {

                CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"));
                return;
            }

            GameClient.MergeForestItemType goodsType = goods.item.gameItemInfo.Type;
            int openBoxId = goods.item.gameItemInfo.ID;

            //打开宝箱任务
            List<int> taskIds = GameClient.Client.Ins.Tasks.GetDoingTaskAnyParam(GameClient.TaskType.OpenChest);
            // The event fires once for each doing task id returned, and then twice more with the
            // goods' type and with its ID.
            for (int i = 0; i < taskIds.Count; i++)
            {
                GameClient.TaskEvent.EventOnOpenChest.Trigger(taskIds[i]);
            }
            GameClient.TaskEvent.EventOnOpenChest.Trigger((int)goodsType);
            GameClient.TaskEvent.EventOnOpenChest.Trigger(openBoxId);
            AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.OpenChest);
            Debug.Log("打开宝箱任务");

            //打开宝箱更改主线任务进度
            GameClient.Client.Ins.WorldTree.TriggerCurrentTask(5, 1);


            // The close callback runs after the popup close effect. Unlike ClickOnClose, it also
            // calls DropByClick on the goods after popping the menu and dequeuing the next dialog.
            FX.EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
                {
                    Game.SmoothFollow.Ins.IsCanMove = true;
                    UIMod<ModMenu>.Ins.Back();

                    GameClient.Client.Ins.DialogQueue.TryDequeue();

                    goods.DropByClick();
                });

            Debug.Log(GameClient.Client.Ins.PassCardModule.GoldenTicketType.ToString()+"    boxType===");
            // The score is added right away, before the close effect and its callback have run.
            if (GameClient.Client.Ins.PassCardModule.GoldenTicketType == GameClient.GoldenTicketType.Box)
            {
                AddPassCardScordByGoodsType();
            }
        }

        /// <summary>
        /// Converts the opened goods' type and level into pass card score. Types not listed in the
        /// switch add nothing.
        /// </summary>
        void AddPassCardScordByGoodsType()
        {
            GameClient.MergeForestItemType goodsType = goods.item.gameItemInfo.Type;
            switch (goodsType)
            {
                case GameClient.MergeForestItemType.Seed:
                case GameClient.MergeForestItemType.BoxTreasureEpic:
                case GameClient.MergeForestItemType.BoxTreasureRed:
                case GameClient.MergeForestItemType.BoxTreasureGold:
                case GameClient.MergeForestItemType.BoxTreasureDiamond:
                    // Seed and the four coloured treasure types give 10 at level 1, 30 at level 2,
                    // and 100 at any other level, including 0.
                    if (goods.item.gameItemInfo.Level == 1)
                    {
                        GameClient.Client.Ins.PassCardModule.AddPassCardScore(10);
                    }
                    else if (goods.item.gameItemInfo.Level == 2)
                    {
                        GameClient.Client.Ins.PassCardModule.AddPassCardScore(30);
                    }
                    else
                    {
                        GameClient.Client.Ins.PassCardModule.AddPassCardScore(100);
                    }
                    break;
                case GameClient.MergeForestItemType.BoxTreasure:
                    // Plain BoxTreasure gives 35 at level 1, 50 at level 2 and 150 otherwise. The
                    // rest of the types give a fixed score whatever their level.
                    if (goods.item.gameItemInfo.Level == 1)
                    {
                        GameClient.Client.Ins.PassCardModule.AddPassCardScore(35);
                    }
                    else if (goods.item.gameItemInfo.Level == 2)
                    {
                        GameClient.Client.Ins.PassCardModule.AddPassCardScore(50);
                    }
                    else
                    {
                        GameClient.Client.Ins.PassCardModule.AddPassCardScore(150);
                    }
                    break;
                case GameClient.MergeForestItemType.FreeBox:
                    GameClient.Client.Ins.PassCardModule.AddPassCardScore(10);
                    break;
                case GameClient.MergeForestItemType.TokenBox:
                    GameClient.Client.Ins.PassCardModule.AddPassCardScore(100);
                    break;
                case GameClient.MergeForestItemType.BoxAdornmentNormal:
                    GameClient.Client.Ins.PassCardModule.AddPassCardScore(100);
                    break;
                case GameClient.MergeForestItemType.BoxAdornmentRare:
                    GameClient.Client.Ins.PassCardModule.AddPassCardScore(150);
                    break;
            }
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        public void ClickOnClose()
        {
            // Closing this way fires no task events, adds no score and does not drop the goods.
            AudioManager.Ins.CloseDialogAudioClip();
            FX.EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
             {
                 Game.SmoothFollow.Ins.IsCanMove = true;
                 UIMod<ModMenu>.Ins.Back();

                 GameClient.Client.Ins.DialogQueue.TryDequeue();
             });
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            // Stops the endless light rotation. The null check covers a close that happens before
            // RefreshViewInfo has created the tween.
            tweener?.Kill();
        }
    }
}
