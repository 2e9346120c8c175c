/*
 * Shows the reward popup for an opened decoration blind box and turns the player's confirmation
 * into game progress. Show passes a reward ID list, an int array and the opened goods, and
 * OnUIShow reads them back in that order. It then spawns one reward item per ID, shows the box
 * icon, starts a looping light spin and freezes map movement. Confirm fires the chest-opening task
 * events and awards pass-card score. After the close animation it opens GetNewDecorateDialog,
 * whose callback drops the goods. OnUIClose stops the spin and unfreezes the map. During guide
 * step 8 the close button is hidden and an arrow is shown instead.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using DG.Tweening;
using FX;
using Game;
using GameClient;

namespace UI
{
    /// <summary>
    /// 获得新的装饰物弹窗（开盲盒）
    /// </summary>
    public class BoxDecorateRewardDialog : SingleUiBehaviour<BoxDecorateRewardDialog>
    {
        public Image Mask;

        public Transform Main;
        public Button Btn_Close;
        public Button Btn_Confirm;

        //UI块区
        public Transform Content;
        public GameObject ItemPrefab;

        public Image Img_Icon;

        public Transform Light;

        private List<int> rewardsList = new List<int>();

        private int[] getRewardsList;

        private BaseGoods goods;

        //旋转补间
        private Tweener tweener;


        public GameObject ArrowTip;

        /// <summary>
        /// 显示弹窗
        /// </summary>
        /// <param name="_rewardsList">奖励列表</param>
        public static void Show(List<int> _rewardsList, int[] canGetRewardsList, BaseGoods _goods)
        {
            // The three arguments must stay in this order, because OnUIShow casts args[0], args[1]
            // and args[2] to these exact types.
            UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/BoxDecorateRewardDialog" }, _rewardsList, canGetRewardsList, _goods);
        }

        /// <summary>
        /// 界面显示回调
        /// </summary>
        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            // Casting args[0] to anything other than a List<int> throws, so every caller must go
            // through Show.
            rewardsList = (List<int>) args[0];
            getRewardsList = (int[]) args[1];
            goods = (BaseGoods) args[2];
            RefreshViewInfo();
            Singleton<SmoothFollow>.Ins.IsCanMove = false; //禁止地图移动

            Singleton<EffectManager>.Ins.PopupDialogShow(Main, Mask);
            AudioManager.Ins.SfxPlayer.Play(AudioManager.Ins.Chest);
            GuideInDecorate();
        }

        /// <summary>
        /// 刷新信息
        /// </summary>
        private void RefreshViewInfo()
        {
            // Each reward ID gets its own RewardItem instance under Content; an empty list creates
            // no items.
            for (int i = 0; i < rewardsList.Count; i++)
            {
                GameObject go = Instantiate(ItemPrefab, Content);
                go.GetComponent<RewardItem>().RenovateDecorateInfo(rewardsList[i]);
            }

            Img_Icon.sprite = Utility.Ins.GetSpriteByID(goods.item.gameItemInfo.ID);
            Img_Icon.SetNativeSize();
            // Each cycle turns the light 180 degrees in 3 seconds. Incremental looping adds
            // another 180 on every pass, so it spins steadily at 60 degrees per second. The -1
            // loop count never ends, so the tween has to be killed in OnUIClose.
            tweener = Light.transform.DORotate(new Vector3(0, 0, 180), 3f).SetEase(Ease.Linear).SetLoops(-1,LoopType.Incremental);
        }

        //领取
        public void ClickOnConfirm()
        {
            int iconType = (int) goods.item.gameItemInfo.Type;
            int iconID = goods.item.gameItemInfo.ID;
            //TaskType.OpenChest 任务类型
            List<int> TempList = Client.Ins.Tasks.GetDoingTaskAnyParam(TaskType.OpenChest);
            // Every parameter of the in-progress OpenChest tasks is fired first, then the box's
            // type and its item ID.
            for (int i = 0; i < TempList.Count; i++)
            {
                TaskEvent.EventOnOpenChest.Trigger(TempList[i]);
            }

            TaskEvent.EventOnOpenChest.Trigger(iconType);
            TaskEvent.EventOnOpenChest.Trigger(iconID);
            Client.Ins.WorldTree.TriggerCurrentTask(5, 1);
            // The follow-up dialog opens only after the close animation ends and this popup has
            // been popped with Back. OpenBoxCallBack goes with it, so the goods are dropped later
            // from that dialog.
            Singleton<EffectManager>.Ins.PopupDialogClose(Main, Mask, () =>
            {
                UIMod<ModMenu>.Ins.Back(true);
                FreeDecorateGuide();
                GetNewDecorateDialog.Show(getRewardsList, goods.item.gameItemInfo.Type, OpenBoxCallBack);
            });

            // This score is added at once, not after the animation. A normal box gives 100 and a
            // rare box 150; other types give nothing, as does any golden ticket type other than
            // Box.
            if (Client.Ins.PassCardModule.GoldenTicketType == GoldenTicketType.Box)
            {
                switch (goods.item.gameItemInfo.Type)
                {
                    case MergeForestItemType.BoxAdornmentNormal:
                        Client.Ins.PassCardModule.AddPassCardScore(100);
                        break;
                    case MergeForestItemType.BoxAdornmentRare:
                        Client.Ins.PassCardModule.AddPassCardScore(150);
                        break;
                }
            }
        }

        public void OpenBoxCallBack()
        {
            // Runs as the callback that ClickOnConfirm hands to GetNewDecorateDialog.
            goods.DropByClick();
        }

        //关闭
        public void ClickOnClose()
        {
            // Closing this way fires no task events, adds no score and opens no follow-up dialog.
            Singleton<EffectManager>.Ins.PopupDialogClose(Main, Mask, () => { UIMod<ModMenu>.Ins.Back(true); });
            AudioManager.Ins.CloseDialogAudioClip();//弹窗音效
        }

        /// <summary>
        /// 界面关闭回调
        /// </summary>
        public override void OnUIClose()
        {
            base.OnUIClose();
            // The null check covers a close before RefreshViewInfo has created the tween.
            tweener?.Kill();
            Singleton<SmoothFollow>.Ins.IsCanMove = true; //允许地图移动
        }

        private void FreeDecorateGuide()
        {
            // Step 8 is the guide step that GuideInDecorate also checks; the mask is closed only
            // if an instance exists.
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 8)
            {
                if (SingleUiBehaviour<BlackTipMask>.Ins)
                {
                    SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
                }
            }
        }

        private void GuideInDecorate()
        {
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 8)
            {
                Btn_Close.gameObject.SetActive(false);
                ArrowTip.SetActive(true);
            }
        }
    }
}
