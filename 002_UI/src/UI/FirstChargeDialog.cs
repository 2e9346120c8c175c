/*
 * Runs the first-charge offer dialog. Show puts it on the client's dialog queue. OnUIShow fills
 * one reward layout per tier from the product's goods, then Fresh restyles every tier row and the
 * action button from the shop's per-tier state. Buying and claiming both change shop state and
 * then call Fresh again. CloseAnim slides the close button away, goes back, and lets the queue
 * show the next dialog unless the month-card dialog is open. Camera following is turned off while
 * the dialog is shown and restored in OnUIClose.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using FX;
using Game;
using GameClient;
using XPlugin.Data.Json;

namespace UI
{
    using XUI;
    using UnityEngine;
    using UnityEngine.UI;

    public class FirstChargeDialog : SingleUiBehaviour<FirstChargeDialog>
    {
        public Transform main; // (Unity主)dialog前景
        public Image mask; // (Unity主)dialog遮罩
        public GameObject chargeItem;
        public GameObject[] layouts;
        public GameObject[] masks;
        public GameObject[] lights;
        [RenameAttr("关闭按钮")]
        public RectTransform closeBtn;
        public Image[] icons;
        public Text[] texts;
        public State btnState;

        /// <summary>
        /// One entry per claimed tier. BtnFresh hides the button once there are three entries.
        /// </summary>
        private List<long> _firstChargeGetTime => Client.Ins.Shop.firstChargeGetTime; //奖励领取状态

        private Vector2 _posBtnClose; // 关闭按钮坐标
        private Sequence _animFade;

        private bool _isClosed; // 关闭中

        private GameClient.IAPProduct _iAPProduct;

        public static void Show()
        {
            Client.Ins.DialogQueue.Enqueue(() =>
            {
                UIMod<ModMenu>.Ins.OverlayHotFix(new[] { nameof(FirstChargeDialog) }, 3);
            }, DialogType.Normal, "首充");
        }

        /// <summary>
        /// Passed to GetFirstChargeReward on claim. Slot i is filled for tier i during OnUIShow.
        /// </summary>
        private Transform[] _items = new Transform[12];

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = false;
            Singleton<EffectManager>.Ins.PopupDialogShow(main, mask, null);
            Singleton<AudioManager>.Ins.ShowShopDialogAudioClip();
            _iAPProduct = Client.Ins.IAP.GetProduct(ProductEnum.FirstChargeImprove);
            // goods holds one array per tier. Each tier is a list of [type, amount] pairs; a
            // missing type becomes Diamond. Tier i goes into layouts[i], so layouts needs at least
            // as many entries as goods.
            JArray goods = _iAPProduct.Goods;
            for (int i = 0; i < goods.Count; i++)
            {
                JArray goods1 = goods[i].OptArray();
                GameObject layout = layouts[i];
                for (int j = 0; j < goods1.Count; j++)
                {
                    GameObject obj = Instantiate(chargeItem, layout.transform);
                    obj.GetComponent<ChargeItem>()?.Fresh(goods1[j][0].OptEnum(ChargeEnum.Diamond), goods1[j][1].OptInt());
                    _items[i] = obj.transform;
                }
            }
            Fresh();
            ShowAnim();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = true;
        }

        public void Fresh()
        {
            LineFresh();
            BtnFresh();
        }

        /// <summary>
        /// Every row is first reset to its default look (not greyed, no lock mask, light on), and
        /// then changed by its state: NotCanGet only turns the light off, Received greys the row
        /// and its items, and Locked shows the mask. The icons, texts, masks, lights and layouts
        /// arrays are all indexed by tier.
        /// </summary>
        public void LineFresh()
        {
            List<ChargeItemType> info = Client.Ins.Shop.GetChargeItemType();
            for (int i = 0; i < info.Count; i++)
            {
                icons[i].SetGreyMaterail(false);
                texts[i].SetGreyMaterail(false);
                masks[i].SetActive(false);
                lights[i].SetActive(true);
                if (info[i] == ChargeItemType.NotCanGet)
                {
                    lights[i].SetActive(false);
                }
                else if (info[i] == ChargeItemType.Received)
                {
                    for (int j = 0; j < layouts[i].transform.childCount; j++)
                    {
                        icons[i].SetGreyMaterail(true);
                        texts[i].SetGreyMaterail(true);
                        layouts[i].transform.GetChild(j).gameObject.GetComponent<ChargeItem>()?.FreshColor(ChargeItemType.Received);
                    }
                    lights[i].SetActive(false);
                }
                else if (info[i] == ChargeItemType.Locked)
                {
                    masks[i].SetActive(true);
                    lights[i].SetActive(false);
                }
            }
        }

        public void BtnFresh()
        {
            //3种状态
            if (Client.Ins.Shop.firstChargeGetTime.Count < 3)
            {
                List<ChargeItemType> info = Client.Ins.Shop.GetChargeItemType();
                // The button starts as NotCanGet. Any CanGet tier switches it to CanGet and stops
                // the scan.
                btnState.stateChange((int)ChargeItemType.NotCanGet);
                int num = 0;
                bool canGet = false;
                for (int i = 0; i < info.Count; i++)
                {
                    if (info[i] == ChargeItemType.NotCanGet)
                    {
                        num++;
                    }
                    else if (info[i] == ChargeItemType.CanGet)
                    {
                        canGet = true;
                        btnState.stateChange((int)ChargeItemType.CanGet);
                        break;
                    }
                }
                // Locked and Received tiers are not counted in num. For example, [Received,
                // Locked, Locked] gives num 0 of 3 and no CanGet, so the button shows Received,
                // while three NotCanGet tiers leave it at NotCanGet.
                if ((num != info.Count) && (canGet == false))
                {
                    btnState.stateChange((int)ChargeItemType.Received);
                }
            }
            else
            {
                btnState.gameObject.SetActive(false);
            }
        }

        public void ShowAnim()
        {
            _isClosed = false;
            // The resting position is saved before the 200-unit upward offset, so CloseAnim can
            // slide back relative to it.
            _posBtnClose = closeBtn.anchoredPosition;
            closeBtn.anchoredPosition += new Vector2(0, 200); // 隐藏
            _animFade = DOTween.Sequence();
            // The button drops 60 units past its rest point over 0.4s, then settles back over
            // 0.15s, which gives a small bounce.
            _animFade.Insert(0f, closeBtn.DOAnchorPos(_posBtnClose + new Vector2(0, -60), 0.4f));
            _animFade.Insert(0.4f, closeBtn.DOAnchorPos(_posBtnClose, 0.15f));
        }

        public void CloseAnim(Action cb = null)
        {
            // _isClosed makes repeat taps do nothing, so Back and the queue dequeue run only once
            // per show.
            if (_isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }
            _isClosed = true;

            // The show sequence is killed first so it cannot keep moving the button during the
            // exit slide.
            _animFade.Kill();
            _animFade = DOTween.Sequence();
            _animFade.Insert(0.15f, closeBtn.DOAnchorPos(_posBtnClose + new Vector2(0, 200), 0.4f))
                .OnComplete(() =>
                {
                    UIMod<ModMenu>.Ins.Back();

                    cb?.Invoke();

                    Singleton<AudioManager>.Ins.CloseDialogAudioClip();
                    if (MonthCardDialog.Ins == null)
                    {
                        Client.Ins.DialogQueue.TryDequeue();
                    }
                });
            Singleton<EffectManager>.Ins.PopupDialogClose(main, mask);
        }

        public void OnTouchClose()
        {
            CloseAnim();
        }

        public void OnTouchBuy()
        {
            StatEvent.First_Charge_Pack_Click.Trigger();
            WaitTip.Show();
            // The wait tip stays up until the purchase callback. Null or empty goods count as a
            // failed purchase: a tip is shown and shop state is left unchanged.
            _iAPProduct.Consumable(goods =>
            {
                WaitTip.Hide();
                if ((goods == null) || goods.Count <= 0)
                {
                    CommonTip.Show(LocalizedUtil.T("DIAMONDSHOPITEM_BUYGOODS"));
                    return;
                }
                Client.Ins.Shop.BuyFirstChargeSuccess();
                Fresh();
            });
        }

        public void OnTouchGetReward()
        {
            Client.Ins.Shop.GetFirstChargeReward(_items);
            Fresh();
        }

        /// <summary>
        /// Goes back straight away without CloseAnim, then flags and opens the month-card dialog.
        /// </summary>
        public void OnBtnBuyVipClick()
        {
            UIMod<ModMenu>.Ins.Back();
            Client.Ins.Shop.isOpenMonthCard = true;
            MonthCardDialog.ShowNoQueue();
        }
    }
}
