/*
 * Dialog for a time-limited purchase pack. OnUIShow freezes the camera and reads the product's two
 * goods arrays: the first spawns charge items, whose transforms are kept in _items, and the second
 * fills the award slots. Fresh then marks purchases from the shop's stopBuyCharges, and ShowAnim
 * drops the close button in. Update counts down 72 hours from the shop's start stamp, replays the
 * character's idle, and when time runs out closes the dialog and tells the shop to end the offer.
 * Buying is refused once three purchases exist; a successful purchase hands _items to the shop and
 * refreshes.
 */
using DG.Tweening;
using GameClient;
using Spine.Unity;
using System;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;
using XUI;

namespace UI
{
    public class StopBuyChargeDialog : SingleUiBehaviour<StopBuyChargeDialog>
    {
        public Transform main;
        public Image mask;

        public RectTransform content;

        public GameObject chargeItem2;

        public StopBuyAward[] awards;
        public Text limitText;
        public Image greenPor;
        public State[] numState;
        public Text resTime;
        public State buyState;

        [RenameAttr("关闭按钮")] public RectTransform closeBtn;
        [RenameAttr("spine人物")] public SkeletonGraphic character;

        private IAPProduct _iAPProduct;
        /// <summary>
        /// Holds at most four transforms, so the first goods array may have at most four entries.
        /// </summary>
        private Transform[] _items = new Transform[4];
        private Vector2 _posBtnClose;
        private Sequence _animFade;
        private bool _isClosed;
        /// <summary>
        /// Frame counter for replaying the idle animation.
        /// </summary>
        private int _count;

        private bool[] _stopBuyCharges { get { return Client.Ins.Shop.stopBuyCharges; } }
        private ChargeItemType[] _stopBuyExtras { get { return Client.Ins.Shop.stopBuyExtras; } }

        public void Update()
        {
            // 更新倒计时文本
            var lastTime = Client.Ins.Shop.stopBuyChargeStartTime + 72 * 3600 - SUtility.Stamp_NowDateTime; //时间戳和最新时间计算
            resTime.text = SUtility.Kit_NumToHour(lastTime);

            // 每240帧刷新角色的待机动画
            _count++;
            // 240 frames, about 4 s at 60 fps.
            if (_count >= 4 * 60)
            {
                _count = 0;
                // Plays once on track 1 rather than looping, so the counter retriggers it.
                character.AnimationState.SetAnimation(1, "standby1", false);
            }

            // 倒计时结束时关闭
            if (lastTime <= 0 && !_isClosed)
            {
                CloseAnim();
                Client.Ins.Shop.CloseBuyStopCharge();
            }
        }

        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/StopBuyCharge/StopBuyChargeDialog" });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);

            Game.SmoothFollow.Ins.IsCanMove = false;

            FX.EffectManager.Ins.PopupDialogShow(main, mask, null);
            AudioManager.Ins.ShowShopDialogAudioClip();

            _iAPProduct = Client.Ins.IAP.GetProduct(ProductEnum.forest_limited_pack_4_99);
            // Each entry of the first array is a pair: [0] is the charge enum and [1] is the
            // count.
            JArray chargeGoods = _iAPProduct.Goods[0].OptArray();
            for (int i = 0; i < chargeGoods.Count; i++)
            {
                var item = Instantiate(chargeItem2, content);
                item.GetComponent<ChargeItem2>()?.Fresh(chargeGoods[i][0].OptEnum(ChargeEnum.Null), chargeGoods[i][1].OptInt());
                _items[i] = item.transform;
            }

            JArray otherGoods = _iAPProduct.Goods[1].OptArray();
            for (int i = 0; i < otherGoods.Count; i++)
            {
                // Only [1] of each entry in the second array is used, together with the slot index
                // i.
                awards[i].Fresh(i, otherGoods[i][1].OptInt());
            }

            Fresh();

            ShowAnim();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();

            Game.SmoothFollow.Ins.IsCanMove = true;
        }

        public void ShowAnim()
        {
            _isClosed = false;
            // The resting position is saved before the button is pushed 200 up, so both animations
            // return it to the same spot.
            _posBtnClose = closeBtn.anchoredPosition;
            closeBtn.anchoredPosition += new Vector2(0, 200);

            _animFade = DOTween.Sequence();
            // Drops from 200 above to 60 below rest in 0.4 s, then settles back in 0.15 s.
            _animFade
                .Insert(0, closeBtn.DOAnchorPos(_posBtnClose + new Vector2(0, -60), 0.4f))
                .Insert(0.4f, closeBtn.DOAnchorPos(_posBtnClose, 0.15f));
        }

        public void CloseAnim(Action cb = null)
        {
            if (_isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }
            _isClosed = true;

            _animFade.Kill();
            _animFade = DOTween.Sequence();
            // After a 0.15 s delay the close button rises 200 above rest. Back and the close sound
            // wait for OnComplete, while the popup close effect below starts at once.
            _animFade
                .Insert(0.15f, closeBtn.DOAnchorPos(_posBtnClose + new Vector2(0, 200), 0.4f))
                .OnComplete(() =>
                {
                    UIMod<ModMenu>.Ins.Back();

                    cb?.Invoke();

                    AudioManager.Ins.CloseDialogAudioClip();
                });

            FX.EffectManager.Ins.PopupDialogClose(main, mask, null);
        }

        public void Fresh()
        {
            int haveBought = 0;

            // numState and awards are indexed in step with _stopBuyCharges, so they need at least
            // as many entries.
            for (int i = 0; i < _stopBuyCharges.Length; i++)
            {
                if (_stopBuyCharges[i])
                {
                    haveBought++;
                    //绿色踩字
                    numState[i].stateChange(1);
                }
                else
                {
                    //白色圆字
                    numState[i].stateChange(0);
                }
                awards[i].Fresh2(_stopBuyExtras[i]);
            }
            // Three purchases is the cap. For example, 2 bought gives a fill of 0.667 and formats
            // the text with 3, 2, 3.
            greenPor.fillAmount = (float)haveBought / 3;
            limitText.text = string.Format(LocalizedUtil.T("Limit_purchases"), 3, haveBought, 3);
            if (haveBought >= 3)
            {
                buyState.stateChange(1);
            }
            else
            {
                buyState.stateChange(0);
            }
        }

        #region Button Event
        // 关闭按钮
        public void OnTouchClose()
        {
            CloseAnim();
        }

        //购买
        public void OnTouchBuy()
        {
            // Counts again from the shop flags so that, once all three are bought, the click does
            // nothing.
            int haveBought = 0;
            for (int i = 0; i < _stopBuyCharges.Length; i++)
            {
                if (_stopBuyCharges[i])
                {
                    haveBought++;
                }
            }
            if (haveBought >= 3)
            {
                return;
            }


            WaitTip.Show();
            // WaitTip is hidden first in both cases. Null or empty goods count as failure and only
            // show a tip; otherwise the shop records the purchase with the item transforms, and
            // the view refreshes.
            _iAPProduct.Consumable((goods) =>
            {
                WaitTip.Hide();
                if (goods == null || goods.Count <= 0)
                {
                    CommonTip.Show(LocalizedUtil.T("DIAMONDSHOPITEM_BUYGOODS"));
                }
                else
                {
                    Client.Ins.Shop.BuyStopBuyChargeSuccess(_items);
                    Fresh();
                }
            }, false);
        }
        #endregion
    }
}
