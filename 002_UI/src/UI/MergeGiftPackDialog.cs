/*
 * Sells one merge gift, either for diamonds (Building and Token types) or for a rewarded video
 * (Coin type). Show passes type, ID, level and the pack object as positional args, and OnUIShow
 * reads them in that order. A gift not yet marked as shown counts as a first buy, which gets a
 * different tip, a promotion badge and half price. Buying or watching the video closes the dialog
 * and then grants the reward through the pack. Granting also marks the gift as shown, so later
 * offers use full price.
 */
using System.Collections.Generic;
using DG.Tweening;
using FX;
using Game;
using GameClient;

namespace UI
{
    using XUI;
    using UnityEngine;
    using UnityEngine.UI;

    public class MergeGiftPackDialog : UIBehaviour
    {
        public Image Mask; // (Unity主)dialog遮罩
        public Transform Main; // (Unity主)dialog前景

        public Image ImgReward;
        public Text TxtTip;
        public GameObject ObjBtnBuy;
        public GameObject ObjBtnVideo;
        public Text TxtCost;
        public GameObject ObjImgPromotion;

        /// <summary>
        /// These four fields are copied from args in OnUIShow, and InitUI reads them.
        /// </summary>
        private MergeGiftType _giftType;
        private int _giftID;
        private int _giftLevel;
        private MergeGiftPack _mergeGiftPack;

        private bool _isFirstBuy;
        private int _cost;
        /// <summary>
        /// Set by Close so a second buy tap during the close animation cannot spend diamonds again.
        /// </summary>
        private bool _isClosing;

        //默认价格表
        public Dictionary<int, int> BuildingPrice = new Dictionary<int, int>()
        {
            {6, 500},
            {7, 1250},
            {8, 3150},
            {9, 7800},
            {10, 15000},
            {11, 25000},
            {12, 35000},
        };

        public Dictionary<int, int> TokenPrice = new Dictionary<int, int>()
        {
            {5, 400},
            {6, 1000},
            {7, 2500},
            {8, 6000},
            {9, 15000},
            {10, 25000},
            {11, 35000},
        };

        public Dictionary<int, int> CoinPrice = new Dictionary<int, int>()
        {
            {4, 0},
            {5, 0},
            {6, 0},
        };

        public static void Show(MergeGiftType giftType, int giftItemID, int giftItemLevel, MergeGiftPack giftPack)
        {
            UIMod<ModMenu>.Ins.OverlayHotFix(new[] { nameof(MergeGiftPackDialog) }, 3, giftType, giftItemID, giftItemLevel, giftPack);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            _isClosing = false;
            
            _giftType = (MergeGiftType)args[0];
            _giftID = (int)args[1];
            _giftLevel = (int)args[2];
            _mergeGiftPack = (MergeGiftPack)args[3];

            Singleton<EffectManager>.Ins.PopupDialogShow(Main, Mask);
            Singleton<AudioManager>.Ins.ShowDialogAudioClip();

            // A first buy is any gift ID the merge gift manager has not yet recorded as shown.
            _isFirstBuy = !Singleton<MergeGiftManager>.Ins.IsShownGift(_giftID);
            InitUI();
        }

        private void InitUI()
        {
            ImgReward.sprite = Singleton<Utility>.Ins.GetSpriteByID(_giftID);
            ImgReward.SetNativeSize();
            // Coin gifts always show the regular tip, even on a first offer.
            TxtTip.text = _isFirstBuy && _giftType != MergeGiftType.Coin
                ? LocalizedUtil.T("MergeGift_TxtTip_Buy_First")
                : LocalizedUtil.T("MergeGift_TxtTip_Buy");

            switch (_giftType)
            {
                case MergeGiftType.Building:
                    ObjBtnBuy.SetActive(true);
                    ObjBtnVideo.SetActive(false);
                    ObjImgPromotion.SetActive(_isFirstBuy);
                    _cost = BuildingPrice[_giftLevel];
                    // First-buy discount uses integer halving. For example, a level 6 building
                    // costs 500, or 250 on a first buy, and a level 5 token costs 400, or 200.
                    if (_isFirstBuy) _cost = _cost /= 2;
                    break;
                case MergeGiftType.Token:
                    ObjBtnBuy.SetActive(true);
                    ObjBtnVideo.SetActive(false);
                    ObjImgPromotion.SetActive(_isFirstBuy);
                    _cost = TokenPrice[_giftLevel];
                    if (_isFirstBuy) _cost = _cost /= 2;
                    break;
                case MergeGiftType.Coin:
                    ObjBtnBuy.SetActive(false);
                    ObjBtnVideo.SetActive(true);
                    ObjImgPromotion.SetActive(false);
                    // Coin gifts get no discount and use the video button, so the cost text is not
                    // what the player pays.
                    _cost = CoinPrice[_giftLevel];
                    break;
            }

            TxtCost.text = _cost.ToString();
        }

        public void OnClickBtnClose()
        {
            Close();
        }

        public void OnClickBtnBuy()
        {
            if (_isClosing) return;
            // If SpendDiamond returns false, the dialog stays open and nothing is granted.
            if (Client.Ins.Player.SpendDiamond(_cost))
                Close(GetReward);
        }

        public void OnClickBtnVideo()
        {
            Utility.Ads_ShowVideo(() => { Close(GetReward); });
        }

        /// <summary>
        /// Clears the gift's showing flag and marks it shown before the pack hands out its reward.
        /// </summary>
        private void GetReward()
        {
            Singleton<MergeGiftManager>.Ins.SetShowingGiftState(_giftID, false);
            Singleton<MergeGiftManager>.Ins.SetGiftShown(_giftID);
            _mergeGiftPack.OnGetReward();
        }

        private void Close(System.Action callback = null)
        {
            _isClosing = true;
            Singleton<EffectManager>.Ins
                .PopupDialogClose(Main, Mask, () =>
                {
                    UIMod<ModMenu>.Ins.Back();
                    // The callback runs after Back, so the reward is granted once the dialog has
                    // left the screen.
                    callback?.Invoke();
                });
            Singleton<AudioManager>.Ins.CloseDialogAudioClip();
        }
    }
}
