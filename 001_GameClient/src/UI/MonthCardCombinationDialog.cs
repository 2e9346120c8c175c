/*
 * Shows a bundle offer that sells both month cards at once. It is queued through the client's
 * dialog queue and overlaid by the menu module. On show it fills in the avatars and the price,
 * then after a delay it sets the first-purchase bubbles and the piggy section, fades in, drops in
 * the close button and pops the piggy reward tip. Buying runs a coroutine that waits for the store
 * callback, grants both cards' effects and rewards, shows the avatar and reward dialogs in turn,
 * and then closes. Shop.CombinationCardEnd is shared state: a positive value is the countdown end,
 * -1 asks for confirmation before closing and becomes -3 on close, and -2 marks a finished
 * purchase.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Game;
using GameClient;
using XPlugin.Data.Json;
using UnityEngine;
using UnityEngine.UI;
using XUI;


namespace UI
{
    public class MonthCardCombinationDialog:SingleUiBehaviour<MonthCardCombinationDialog>
    {
        public CanvasGroup canvasMain;
        public Text txtPrice;

        [Header("气泡1")] public GameObject bubble1;
        public GameObject first1;

        [Header("气泡2")] public GameObject bubble2;
        public GameObject first2;

        [RenameAttr("关闭按钮")] public RectTransform closeBtn;

        [Space(10)] public GameObject goPig;
        public Text txtPigPrice;
        public Text txtTimer;

        public Image smallCardAvatar;
        public Image bigCardAvatar;

        /// <summary>
        /// isBuying is set by OnBtnBuy and cleared when the Buy coroutine ends. isPlaying is set
        /// once a purchase succeeds. Both block OnBtnCloseClick.
        /// </summary>
        private bool isBuying;
        private bool isPlaying;

        /// <summary>
        /// Passed to the piggy reward tip in BindData_BoxPreView.
        /// </summary>
        int ShowTimes = 5;

        /// <summary>
        /// Rest position of the close button, captured in ShowAnim. CloseAnim animates relative to
        /// it, so ShowAnim has to run first.
        /// </summary>
        private Vector2 _posBtnClose;
        private Sequence _animFade;

        /// <summary>
        /// Stops CloseAnim from running twice. ShowAnim clears it.
        /// </summary>
        bool _isClosed = false;

        public static void Show()
        {
            // The dialog is enqueued rather than opened directly. CloseAnim calls TryDequeue when
            // it finishes, which lets the next queued dialog run.
            Client.Ins.DialogQueue.Enqueue(() =>
            {
                UIMod<ModMenu>.Ins.Overlay("UI/MonthCard/MonthCardCombinationDialog");

            }, DialogType.Second, "合并礼包", false);
        }


        /// <summary>
        /// Live views of the shop's purchase timestamp lists. An empty list means that card has
        /// never been bought.
        /// </summary>
        List<long> _sMonthCardBuys => Client.Ins.Shop.sMonthCardBuys;
        List<long> _bMonthCardBuys => Client.Ins.Shop.bMonthCardBuys;
        
        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);


            // Keeps the dialog invisible until the delayed block fades it in over 0.3s.
            canvasMain.alpha = 0;

            smallCardAvatar.sprite =  GameClient.Utility.Ins.GetSpriteByID(Client.Ins.Player.GetAvatarHeadByID(Client.Ins.Shop.SMonthCardAvatarID));
            bigCardAvatar.sprite = GameClient.Utility.Ins.GetSpriteByID(Client.Ins.Player.GetAvatarHeadByID(Client.Ins.Shop.BMonthCardAvatarID));

            // Both avatars are sized by ImageScaleHelper against a 100x100 limit.
            var maxSize = new Vector2(100, 100);
            smallCardAvatar.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(smallCardAvatar.sprite, maxSize, false);
            bigCardAvatar.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(bigCardAvatar.sprite, maxSize, false);
            
            var product = Client.Ins.IAP.GetProduct(ProductEnum.forest_monthlycard_bundle_pack);
            txtPrice.text = $"${product.USPrice}";

            // Refresh must run before ShowPigReward, because ShowPigReward only acts when goPig is
            // active and Refresh decides that.
            GameClient.Utility.Ins.Delay(() =>
            {
                Refresh();
                canvasMain.DOFade(1, 0.3f);
                ShowAnim(); 
                ShowPigReward();
            }, 0.4f);


        }

        /// <summary>
        /// Runs every frame. A positive end stamp minus the current stamp is formatted by
        /// Kit_NumToHour. Zero or any negative sentinel shows 00:00:00.
        /// </summary>
        private void Update()
        {
            if (Client.Ins.Shop.CombinationCardEnd > 0)
            {
                txtTimer.text = SUtility.Kit_NumToHour(Client.Ins.Shop.CombinationCardEnd -
                                                              SUtility.Stamp_NowDateTime);
                return;
            }

            txtTimer.text = "00:00:00"; 
        }

        void Refresh()
        {
            bubble1.SetActive(false);
            bubble2.SetActive(false);
            first1.SetActive(false);
            first2.SetActive(false);
            // The bubble and the first-purchase marker for a card appear only when that card has
            // no recorded purchases.
            if (_sMonthCardBuys.Count == 0)
            {
                bubble1.gameObject.SetActive(true);
                first1.SetActive(true);
            }

            if (_bMonthCardBuys.Count == 0)
            {
                bubble2.gameObject.SetActive(true);
                first2.SetActive(true);
            }

            // TrySignDay sets the piggy price label: 1 gives $4, 2 gives $8, 3 gives $12 and 4
            // gives $15. Any other positive value keeps the default of 15, so day 7 shows "$15".
            // Zero or below hides the piggy.
            var trySignDaty = Client.Ins.Shop.TrySignDay;
            if(trySignDaty>0)
            {
                goPig.SetActive(true);
                int money = 15;

                switch (trySignDaty)
                {
                    case 1:
                        money = 4;
       

                        break;
                    case 2:
                        money = 8;


                        break;
                    case 3:
                        money = 12;

                        break;
                        case 4:
                        money = 15;

                        break;
                }
                txtPigPrice.text ="$"+money.ToString();



            }
            else
            {
                goPig.SetActive(false);
            }


        }

        /// <summary>
        /// Buy sets -2 after a successful purchase, so coming back from a dialog that covered this
        /// one calls the close handler.
        /// </summary>
        public override void OnUIResume(bool fromCover)
        {
            base.OnUIResume(fromCover);

            if (Client.Ins.Shop.CombinationCardEnd == -2)
            {
               OnBtnCloseClick();
               
            }
        }

        /// <summary>
        /// OnUIClose and OnDestroy both turn -1 into -3, so the flag changes whichever way the
        /// dialog goes away.
        /// </summary>
        public override void OnUIClose()
        {
            base.OnUIClose();
            if (Client.Ins.Shop.CombinationCardEnd == -1)
            {
                Client.Ins.Shop.CombinationCardEnd = -3;
            }
        }


        private void OnDestroy()
        {
            if (Client.Ins.Shop.CombinationCardEnd == -1)
            {
                Client.Ins.Shop.CombinationCardEnd = -3;
            }
        }

        /// <summary>
        /// When the flag is -1, a localized confirmation dialog decides whether CloseAnim runs.
        /// Otherwise the dialog closes directly.
        /// </summary>
        public  void OnBtnCloseClick()
        {
            if (isPlaying || isBuying)
            {
                return;
            }

            if (Client.Ins.Shop.CombinationCardEnd == -1)
            {
                CommonSecondDialog.Show(LocalizedUtil.T("HomeCallForIdeasJumpDialog_TxtJump"),
                    LocalizedUtil.T("MonthCardCombinationDialog_EndTitle"), result =>
                    {
                        if (result)
                        {
                            CloseAnim();
                        }

                        return;

                    });
                
                return;
            }

            CloseAnim();
        }


        /// <summary>
        /// isBuying stops double taps from starting a second purchase while the wait tip is
        /// showing.
        /// </summary>
        public void OnBtnBuy()
        {
            if (isBuying) return;
            isBuying = true;

            WaitTip.Show(false);

            StartCoroutine(Buy());
        }
        IEnumerator Buy()
        {
            JArray rewardArray = null;
            bool buyDone =false;
            var product = Client.Ins.IAP.GetProduct(ProductEnum.forest_monthlycard_bundle_pack);
            // The max-level check is read before the purchase, so it reflects the VIP level the
            // player had beforehand.
            var isMax = Client.Ins.Player.Me.VipLevel.IsMaxLevel;

            // The callback sets buyDone either way. A null goods array is treated as a failed
            // purchase.
            product.Consumable((goods) =>
            {
                buyDone = true;
                rewardArray = goods;
            }, false);
            yield return new WaitUntil(() => buyDone);

            if (rewardArray != null)
            {
                WaitTip.Hide();

                // Set before the reward sequence starts, so OnUIResume closes the dialog whenever
                // it resumes from now on.
                Client.Ins.Shop.CombinationCardEnd = -2;

                isPlaying = true;
                
                if (!isMax)
                {
                    // Below max VIP level, waits for GetVIPExpDialog to appear and then to go away
                    // before granting the cards.
                    yield return new WaitUntil(() => SingleUiBehaviour<GetVIPExpDialog>.Ins != null);
                    yield return new WaitUntil(() => SingleUiBehaviour<GetVIPExpDialog>.Ins == null);
                    
                }
                
                yield return BuySBCardSuccess();

            }
            else
            {
                WaitTip.Hide();
            }

            isBuying = false;
        }

        /// <summary>
        /// Grants the small card and then the big card, pays out the piggy rewards, shows an avatar
        /// dialog for each new avatar, then the reward dialog, and finally closes.
        /// </summary>
        private IEnumerator BuySBCardSuccess()
        {
          

            var diamond = new Dictionary<Transform,int>();


            
                var shop = Client.Ins.Shop;
                var avatar = new List<int>();
                List<int> bubbleList = new();

                // If the small card is not in the Close state, isBuy2SCard is set, and no new
                // purchase timestamp is added for it.
                if (shop.GetMonthSCardState() != MonthCardTypesEnum.Close)
                {
                    shop.isBuy2SCard = true;

                }

               // The bubble id is read from Goods[1] of the small pass product, taking the first
               // entry of its first array.
               var smallCardBubbleId =
                   Client.Ins.IAP.GetProduct(ProductEnum.forest_pass_vip_3_99).Goods[1].OptArray()[0][0].OptInt();

                // Only a first-ever purchase adds the bubble and grants the card's avatar.
                if (shop.sMonthCardBuys.Count == 0)
                {
                    bubbleList.Add(smallCardBubbleId);

                    Client.Ins.Player.GetNewAvatar(Client.Ins.Shop.SMonthCardAvatarID);
                    avatar.Add(Client.Ins.Shop.SMonthCardAvatarID);
                }


                if (!shop.isBuy2SCard)
                {
                    shop.sMonthCardBuys.Add(SUtility.Stamp_NowDateTime);
                }

                shop.GiveOutRewards(shop.sMonthCardDecorate, 1);

                // Same check for the big card, using GetMonthBCardState(true).
                if (shop.GetMonthBCardState(true) != MonthCardTypesEnum.Close)
                {
                    shop.isBuy2BCard = true;
                }

              var bigCardBubbleId =   Client.Ins.IAP.GetProduct(ProductEnum.forest_pass_svip_7_99).Goods[1].OptArray()[0][0].OptInt();


                if (shop.bMonthCardBuys.Count == 0)
                {
                    bubbleList.Add(bigCardBubbleId);
                    Client.Ins.Player.GetNewAvatar(Client.Ins.Shop.BMonthCardAvatarID);
                    avatar.Add(Client.Ins.Shop.BMonthCardAvatarID);
                }

                // Only when the big card was not already active: records the purchase, applies the
                // building, order and mineral speed-ups, fires the build-time event, and adds one
                // worker.
                if (!shop.isBuy2BCard)
                {
                    shop.bMonthCardBuys.Add(SUtility.Stamp_NowDateTime);
                    Client.Ins.TerrainBuilding.VIPSpeedUp();
                    Client.Ins.Order.VIPSpeedUp();

                    MineralDepMoudle.MineralRepairingSpeedEvent?.Trigger();
                    MergeForestGameModule.EventOnOpenMondthReduceBuildTime?.Trigger();
                    Client.Ins.Worker.AddWoker(1);
                }



                shop.GiveOutRewards(shop.bMonthCardDecorate, 1);

                // Saves after every state change and before any dialog wait, so the grants persist
                // even if the sequence is cut short.
                Client.Ins.SaveLocalGameData();

                // For sign day n, power of 120*n is given now from the piggy icon, and diamonds of
                // 100*n are queued until after the avatar dialogs. For day 3 that is 360 power and
                // 300 diamonds.
                var trySignDay = shop.TrySignDay;
                if (trySignDay > 0)
                {

                    diamond.Add(goPig.transform.GetChild(0), 100 * trySignDay);

                    shop.GiveOutRewards(ChargeEnum.power, 120 * trySignDay, goPig.transform.GetChild(0));
                }


                // Avatar dialogs are shown one at a time, and each waits for its close callback
                // before the next one opens.
                for (var index = 0; index < avatar.Count; index++)
                {
                    bool isCloseAvatar = false;

                    GetAvatarDialog.Show(avatar[index], () => { isCloseAvatar = true; });
                    yield return new WaitUntil(() => isCloseAvatar);
                }

                foreach (var kv in diamond)
                {
                    shop.GiveOutRewards(ChargeEnum.diamond, kv.Value, kv.Key);
                }

                // Waits 1.5s before hiding the piggy and opening the reward dialog with the
                // collected bubble ids.
                yield return new WaitForSeconds(1.5f);
                goPig.SetActive(false);

                ShowGetRewardInShopDialog.Show(bubbleList);

                // Waits for the reward dialog to open and then to close before closing this
                // dialog.
                yield return new WaitUntil(() => ShowGetRewardInShopDialog.Ins !=null);
                yield return new WaitUntil(() => ShowGetRewardInShopDialog.Ins ==null);


               
                CloseAnim();

        }




        /// <summary>
        /// Lifts the close button 200 units, slides it to 60 below rest over 0.4s, then settles it
        /// at rest over 0.15s.
        /// </summary>
        public void ShowAnim()
        {
            _isClosed = false;

            _posBtnClose = closeBtn.anchoredPosition;

            closeBtn.anchoredPosition += Vector2.up * 200;

            _animFade = DOTween.Sequence();
            _animFade.Insert(0f, closeBtn.DOAnchorPos(_posBtnClose + Vector2.down * 60, 0.4f));
            _animFade.Insert(0.4f, closeBtn.DOAnchorPos(_posBtnClose, 0.15f));
        }

        /// <summary>
        /// Kills any running show animation, then after 0.15s moves the button 200 above rest over
        /// 0.4s. On completion it goes back in the menu, plays the close sound, dequeues the next
        /// dialog and invokes the callback.
        /// </summary>
        public void CloseAnim(System.Action cb = null)
        {
            if (_isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }

            _isClosed = true;

            _animFade?.Kill();

            _animFade = DOTween.Sequence();
            _animFade.Insert(0.15f, closeBtn.DOAnchorPos(_posBtnClose + Vector2.up * 200, 0.4f));
            _animFade.OnComplete(() =>
            {
                UIMod<ModMenu>.Ins.Back(true);
                AudioManager.Ins.CloseDialogAudioClip();
                Client.Ins.DialogQueue.TryDequeue();
                cb?.Invoke();
            });
        }

        public void OnBoxClick()
        {
            ShowPigReward();
        }

        /// <summary>
        /// Does nothing while the piggy is hidden. For sign day n it previews item 2 with a count
        /// of 100*n and item 4 with a count of 120*n, matching the amounts BuySBCardSuccess pays
        /// out.
        /// </summary>
        private void ShowPigReward()
        {
            if (!goPig.activeSelf)
            {
                return;
            }
            
            var day = Client.Ins.Shop.TrySignDay;

            var rewards = new Vector2Int[]
            {
                new Vector2Int(2, 100 * day),
                new Vector2Int(4, 120 * day),
            };

            var listItemID = new List<int>();
            var listItemNum = new List<int>();

            foreach (var v2 in rewards)
            {
                listItemID.Add(v2.x);
                listItemNum.Add(v2.y);
            }

            // Any existing tip is shrunk and destroyed first, then a new one is created 350 units
            // above the piggy. It pops to 1.2 scale over 0.3s and back to 1 over 0.05s, and its
            // own close callback hides it again.
            HideRewardBoxMap(() =>
            {
                 ItemSpriteMap = TipsManager.Ins.CreateTips("TipsPrefab/HomeStarBoxRewardPreView", goPig.transform);

                ItemSpriteMap.transform.localPosition = new Vector3(0, 350, 0);
                 Twe = ItemSpriteMap.transform
                    .DOScale(new Vector3(1.2f, 1.2f, 1), 0.3f)
                    .OnComplete(() =>
                    {
                        ItemSpriteMap.transform.DOScale(new Vector3(1, 1, 1), 0.05f);
                    });

                ItemSpriteMap.GetComponent<ItemSpriteMapTips>().BindData_BoxPreView(listItemID, listItemNum, ShowTimes, () =>
                {
                    HideRewardBoxMap();
                });
            });
        }

        /// <summary>
        /// The tip currently shown, or null. Twe holds its pop-in tween so that hiding can kill it.
        /// </summary>
        private GameObject ItemSpriteMap;

        private Tweener Twe;

        /// <summary>
        /// With a tip present, shrinks it to zero over 0.3s, then destroys it and runs the
        /// callback. With none, runs the callback at once.
        /// </summary>
        private void HideRewardBoxMap( System.Action cb = null)
        {
            if (ItemSpriteMap != null)
            {
                Twe?.Kill();
                ItemSpriteMap.transform
                    .DOScale(new Vector3(0.0f, 0.0f, 0f), 0.3f)
                    .OnComplete(() =>
                    {
                        Destroy(ItemSpriteMap);
                        ItemSpriteMap = null;
                        cb?.Invoke();
                    });
            }
            else
            {
                cb?.Invoke();
            }
        }

        /// <summary>
        /// Destroys any tip immediately, without the shrink animation, so none is left behind when
        /// the dialog is disabled.
        /// </summary>
        private void OnDisable()
        {
            if (ItemSpriteMap != null)
            {
                Twe?.Kill();
                Destroy(ItemSpriteMap);
                ItemSpriteMap = null;
            }
        }
    }
}
