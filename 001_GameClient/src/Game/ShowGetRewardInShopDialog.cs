/*
 * Shows an overlay after a shop purchase: the total bought count, icons for up to five goods, and
 * a title that drops in. Show passes the id list and callback, which OnUIShow reads back as
 * args[0] and args[1]. OnUIShow and OnUIClose freeze and release camera following under matching
 * guide conditions, and both advance guide steps. ClickClose, guarded against repeats, closes the
 * overlay by one of three paths depending on whether HomeMainBoard or MainDialog exists. Each path
 * invokes the callback.
 */
using DG.Tweening;
using GameClient;
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace Game
{
   
    public class ShowGetRewardInShopDialog : SingleUiBehaviour<ShowGetRewardInShopDialog> 
    {
        public Transform Main;
        public Image Mask;
        public GameObject Goods;
        public Text GoodsCount;
        public Transform Reward;
        public RectTransform Title;
        private System.Action CallBack;
        private bool isGotClick = false;

        public static void Show(List<int> hadBuyGoodsID,Action callBAck=null)
        {
            // The order of the argument array must match the casts in OnUIShow.
            UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/ShowGetRewardInShopDialog" }, hadBuyGoodsID,callBAck);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            // During guide big step 8, the camera is frozen only while Guide9 is active and below
            // step 3. Otherwise it is frozen whenever a SmoothFollow instance exists.
            if (Client.Ins.Guide.NowGuidingBigStep == 8)
            {
                if (Client.Ins.Guide.Guide9.IsActive && Client.Ins.Guide.Guide9.Step < 3)
                {
                    Singleton<SmoothFollow>.Ins.IsCanMove = false;
                }
            }
            else
            {
                if (Singleton<SmoothFollow>.Ins != null)
                {
                    Singleton<SmoothFollow>.Ins.IsCanMove = false;
                }
            }

            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
            // The list is kept in _hadBuyGoodsID because ClickClose reads it later.
            List<int> hadBuyGoodsID= (List<int>)args[0];
            _hadBuyGoodsID = hadBuyGoodsID;
            InitAni();
            InitGoods(hadBuyGoodsID);
            CallBack = (Action)args[1];
            // Advances Guide3 during big step 2, or Guide9 during big step 8, by one step.
            if (GameClient.Client.Ins.Guide.IsGuiding&&GameClient.Client.Ins.Guide.NowGuidingBigStep==2)
            {
                GameClient.Client.Ins.Guide.Guide3.UpStep(1);
            }
            if (GameClient.Client.Ins.Guide.IsGuiding && GameClient.Client.Ins.Guide.NowGuidingBigStep == 8)
            {
                GameClient.Client.Ins.Guide.Guide9.UpStep(1);
            }

            GameClient.Client.Ins.MergeForest.TempBubbleList.Clear();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();

            // Mirrors OnUIShow. In step 8 the camera is released only below Guide9 step 3.
            // Otherwise it is released unless an ActivityDialog is open.
            if (GameClient.Client.Ins.Guide.NowGuidingBigStep == 8)
            {
                if (GameClient.Client.Ins.Guide.Guide9.Step < 3)
                {
                    Singleton<SmoothFollow>.Ins.IsCanMove = true;
                }
            }
            else
            {
                if (SingleUiBehaviour<ActivityDialog>.Ins == null)
                {
                    if (Singleton<SmoothFollow>.Ins != null)
                    {
                        Singleton<SmoothFollow>.Ins.IsCanMove = true;
                    }

                }
            }

            Singleton<AudioManager>.Ins.CloseDialogAudioClip();
            // Every close asks Guide29 to move on with 12.
            Client.Ins.Guide.Guide29.NextGuide(12);

        }

        public void InitAni()
        {
            // The title starts at y 150 and slides to -130 over 0.38 seconds.
            Title.anchoredPosition = new Vector2(3, 150);
            Title.DOAnchorPosY(-130, 0.38f);
        }


        private List<int> _hadBuyGoodsID=new List<int>();
        private void InitGoods(List<int> hadBuyGoodsID)
        {
            GoodsCount.text = string.Format(LocalizedUtil.T("GAME_SHOWGETREWARDINSHOPDIALOG_INITGOODS"), hadBuyGoodsID.Count);
            //最多同时出现五个商品
            int goodCount= (hadBuyGoodsID.Count >= 5 ? 5 : hadBuyGoodsID.Count);
            for (var i = 0; i < goodCount; i++)
            {
                Goods.transform.GetChild(i).gameObject.SetActive(true);
                Goods.transform.GetChild(i).GetComponentInChildren<Image>().sprite = Singleton<Utility>.Ins.GetSpriteByID(hadBuyGoodsID[i]);
            }
            
        }

     
        //点击关闭按钮
        public void ClickClose()
        {
            // The flag is only set, never cleared here, so later clicks on this instance are
            // ignored.
            if (isGotClick)
                return;
            isGotClick = true;

            if (null != SingleUiBehaviour<HomeMainBoard>.Ins)
            {
                Main.GetComponent<Button>().enabled = false;

                // Only ids from 1001 to 1099999 are added to MergeForest as bubble items, one of
                // each.
                foreach (var bubbleID in _hadBuyGoodsID)
                {
                    if (bubbleID > 1000 && bubbleID < 1100000)
                    {
                        Client.Ins.MergeForest.AddBubbleItem(bubbleID, 1);
                    }
                }
                UIMod<ModMenu>.Ins.Back(true);
                if (GameClient.Client.Ins.Guide.IsGuiding && GameClient.Client.Ins.Guide.NowGuidingBigStep == 8)
                {
                    GameClient.Client.Ins.Guide.Guide9.CheckGuide();
                }

                CallBack?.Invoke();
            }
            else
            {

                // With neither main screen present, the overlay just closes and invokes the
                // callback.
                if (null == SingleUiBehaviour<MainDialog>.Ins)
                {
                    UIMod<ModMenu>.Ins.Back(true);
                    CallBack?.Invoke();
                    return;
                }
                
                // The reward shrinks and flies to MainDialog's reward spot. Closing, guide checks
                // and the callback all wait until that flight finishes.
                Reward.DOScale(0.4f, 0.2f);
                Main.GetComponent<Button>().enabled = false;

                Singleton<FX.EffectManager>.Ins.DOBackForward(Reward, SingleUiBehaviour<MainDialog>.Ins.Reward, () =>
                {
                    Main.GetComponent<Button>().enabled = false;
                    SingleUiBehaviour<MainDialog>.Ins.RefreshSpawnShopUI();
                    UIMod<ModMenu>.Ins.Back(true);
                    
                    if (SingleUiBehaviour<ActivityDialog>.Ins != null && SingleUiBehaviour<ActivityDialog>.Ins.GetCurTab() == ActivityType.NewbieTask && Client.Ins.Activity.CheckOpenActive())
                    {
                        ///当限时活动是新手任务奖励大巴初始状态时打开商店后需要跳转到日历界面
                        XUI.SingleUiBehaviour<ActivityDialog>.Ins.RefreshCurrentShowTab();
                        XUI.SingleUiBehaviour<ActivityDialog>.Ins.ChooseTab(GameClient.ActivityType.Calendar);
                    }
                    // During guide step 2, Guide3 is checked instead of taking the next queued
                    // dialog.
                    if (GameClient.Client.Ins.Guide.IsGuiding && GameClient.Client.Ins.Guide.NowGuidingBigStep == 2)
                    {
                        GameClient.Client.Ins.Guide.Guide3.CheckGuide();
                    }
                    else
                    {
                        GameClient.Client.Ins.DialogQueue.TryDequeue();
                    }
                    CallBack?.Invoke();
                });
            }
        }
    }
}
