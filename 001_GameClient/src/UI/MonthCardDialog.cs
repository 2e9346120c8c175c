/*
 * Runs the purchase dialog for a small and a big month card. Show queues the overlay through the
 * dialog queue, while ShowNoQueue opens it at once. OnUIShow reads the check flag from args[0],
 * corrects the card data, lays out the cards and starts ShowBg, which waits 0.8 seconds before
 * Fresh paints every button, tick and bubble from the shop state and ShowAnim drops the close
 * button in. The buy and claim handlers call into the shop and then call Fresh again, so the view
 * follows the new state. CloseAnim reuses the resting position and sequence that ShowAnim stored,
 * and it only navigates back, dequeues the next dialog and runs the caller's callback after its
 * animation ends.
 */
using DG.Tweening;
using GameClient;
using Game;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;
using XUI;

namespace UI
{
    public class MonthCardDialog : SingleUiBehaviour<MonthCardDialog>
    {
        /// <summary>
        /// These read the shop on every access instead of holding a copy, so the Count checks in
        /// Fresh see lists that a purchase has just changed.
        /// </summary>
        private List<long> _sMonthCardBuys { get { return Client.Ins.Shop.sMonthCardBuys; } }
        private List<long> _sMonthCardGets { get { return Client.Ins.Shop.sMonthCardGets; } }
        private List<long> _bMonthCardBuys { get { return Client.Ins.Shop.bMonthCardBuys; } }
        private List<long> _bMonthCardGets { get { return Client.Ins.Shop.bMonthCardGets; } }

        public Transform main;
        public Image mask;
        public GameObject goClickMask;

        [RenameAttr("气泡1")] public GameObject bubble1;
        public GameObject first1;
        [RenameAttr("气泡2")] public GameObject bubble2;
        public GameObject first2;

        [RenameAttr("小月卡购买")] public State buyBtn1;
        [RenameAttr("小月卡剩余时间")] public Text resTime1;
        [RenameAttr("小月卡装饰物")] public Image decorate1;
        [RenameAttr("小月卡领取勾")] public GameObject[] tickets1;
        public Transform[] sRewards;

        [RenameAttr("大月卡购买"), Space(30)] public State buyBtn2;
        [RenameAttr("大月卡剩余时间")] public Text resTime2;
        [RenameAttr("大月卡装饰物")] public Image decorate2;
        [RenameAttr("大月卡领取勾")] public GameObject[] tickets2;

        [RenameAttr("大月卡试用领取按钮")] public GameObject blueBtn;

        [RenameAttr("大月卡获得")] public Text bCardprice;
        [RenameAttr("关闭按钮")] public RectTransform closeBtn;
        public Transform[] bRewards;
        [RenameAttr("光晕"), Space(30)] public GameObject[] lights;
        public MonthCardLayout monthCardLayout;

        public GameObject Pig;

        [Header("动效")]
        public GameObject EffectFather;
        public GameObject obj_EffectFlyItem;
        public Transform EffTarget;
        /// <summary>
        /// The bounce on EffTarget. Each arriving fly effect kills it and starts a new one, so
        /// pulses restart instead of stacking.
        /// </summary>
        Sequence TargetAnim;

        /// <summary>
        /// checkTry is passed as the overlay argument and read back in OnUIShow as args[0]. It
        /// decides whether OnTouchClose may send the player to MonthCardLimitDialog.
        /// </summary>
        public static void Show(bool checkTry = true)
        {
            Client.Ins.DialogQueue.Enqueue(() =>
            {
                UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/MonthCard/MonthCardDialog" }, checkTry);
            }, DialogType.First, "月卡");
        }

        public static void ShowNoQueue()
        {
            UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/MonthCard/MonthCardDialog" }, false);
        }

        private bool _checkTry = true;
        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Client.Ins.Shop.TodayHaveShowMonthCard = true;
            // args[0] must be a bool. Show passes its parameter and ShowNoQueue always passes
            // false.
            _checkTry = (bool)args[0];
            // Camera follow stays off while the dialog is open, and OnUIClose turns it back on.
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = false;
            Client.Ins.Shop.CorrectMonthCard();
            // The pig stays hidden until Fresh decides after the 0.8 second delay whether the
            // trial conditions hold.
            Pig.SetActive(false);
            monthCardLayout.Refresh();
            StartCoroutine(ShowBg());
            InitMonthCardReward();
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = true;
        }

        float showSpeed = .2f;

        public void ShowAnim()
        {
            _isClosed = false;
            // The resting position is stored first, because CloseAnim animates relative to it. The
            // button then starts 200 above rest, drops to 60 below rest over 0.4 s and settles
            // back over 0.15 s, giving an overshoot.
            _posBtnClose = closeBtn.anchoredPosition;
            closeBtn.anchoredPosition += new Vector2(0, 200);

            _animFade = DOTween.Sequence();
            _animFade.Insert(0, closeBtn.DOAnchorPos(_posBtnClose + new Vector2(0, -60), 2 * 0.2f));
            _animFade.Insert(2 * 0.2f, closeBtn.DOAnchorPos(_posBtnClose, 0.15f));
        }

        bool _isClosed;
        Vector2 _posBtnClose;
        Sequence _animFade;

        public void CloseAnim(Action cb = null)
        {
            // The click mask goes on before the guard, so input stays blocked even on repeated
            // taps. _isClosed then makes every later call a no-op until ShowAnim resets it, so the
            // close callback runs once per showing.
            goClickMask.SetActive(true);
            if (_isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }

            _isClosed = true;
            // Kills any running open sequence so that two sequences never drive closeBtn at once.
            _animFade.Kill();

            _animFade = DOTween.Sequence();
            // After a 0.15 s delay the button rises 200 above rest over 0.4 s. Navigating back,
            // the close sound and dequeuing all wait for completion, so the next queued dialog
            // only opens once the button has left.
            _animFade.Insert(0.15f, closeBtn.DOAnchorPos(_posBtnClose + new Vector2(0, 200), 2 * 0.2f));
            _animFade.OnComplete(() =>
            {
                UIMod<ModMenu>.Ins.Back();
                Singleton<AudioManager>.Ins.CloseDialogAudioClip();
                Client.Ins.DialogQueue.TryDequeue();
                if (cb != null)
                    cb();
            });
        }

        IAPProduct _sCardProduct;
        IAPProduct _bCardProduct;
        IEnumerator ShowBg()
        {
            // These run synchronously before the first yield, so the products are set as soon as
            // OnUIShow returns. The buy handlers depend on them.
            _sCardProduct = Client.Ins.IAP.GetProduct(ProductEnum.forest_pass_vip_3_99);
            _bCardProduct = Client.Ins.IAP.GetProduct(ProductEnum.forest_pass_svip_7_99);
            main.gameObject.SetActive(false);
            for (int i = 0; i < lights.Length; i++)
            {
                lights[i].SetActive(false);
            }
            // main and the lights stay hidden during this pause, so the buttons cannot be pressed
            // before Fresh has set their states.
            yield return new WaitForSeconds(0.8f);
            Fresh();
            ShowAnim();
        }

        public void Fresh()
        {
            for (int i = 0; i < lights.Length; i++)
            {
                lights[i].SetActive(true);
            }
            // Inserts the remaining day counts into the localized day template.
            resTime1.text = string.Format(LocalizedUtil.T("Number_Days"), Client.Ins.Shop.GetMonthSCardResTime());
            resTime2.text = string.Format(LocalizedUtil.T("Number_Days"), Client.Ins.Shop.GetMonthBCardResTime());

            // All markers are reset first. A card's bubble and first marker then show only while
            // its buy list is empty, meaning it has never been bought.
            bubble1.SetActive(false);
            bubble2.SetActive(false);
            first1.SetActive(false);
            first2.SetActive(false);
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

            main.gameObject.SetActive(true);
            var sstate = Client.Ins.Shop.GetMonthSCardState();
            // Maps cantBuy to button state 0, canGet to 1 and haveGet to 2. Any other state leaves
            // the button as it was.
            if (sstate == MonthCardState.cantBuy)
            {
                buyBtn1.stateChange(0);
            }
            else if (sstate == MonthCardState.canGet)
            {
                buyBtn1.stateChange(1);
            }
            else if (sstate == MonthCardState.haveGet)
            {
                buyBtn1.stateChange(2);
            }

            // Ticks are turned on once the card is owned. Fresh never turns them off, so they stay
            // on from an earlier call.
            if (sstate == MonthCardState.canGet || sstate == MonthCardState.haveGet)
            {
                for (int i = 0; i < tickets1.Length; i++)
                {
                    tickets1[i].SetActive(true);
                }
            }

            // Queries the big card with the same true argument that OnTouchClose uses.
            var bstate = Client.Ins.Shop.GetMonthBCardState(true);
            if (bstate == MonthCardState.cantBuy)
            {
                buyBtn2.stateChange(0);
            }
            else if (bstate == MonthCardState.canGet)
            {
                buyBtn2.stateChange(1);
                // 免费拿卡按钮
                blueBtn.SetActive(Client.Ins.Shop.bMonthCardTrialEnd > 0);
                // While a trial is running (bMonthCardTrialEnd > 0), the free-claim button shows
                // and the price text's outline and shadow turn bluish. Otherwise the button is
                // hidden and the colour is green.
                Color effcol = (Client.Ins.Shop.bMonthCardTrialEnd > 0) ? new Color(0.3f, 0.58f, 0.7f) : new Color(0.08f, 0.53f, 0.07f);
                bCardprice.GetComponent<BetterOutline>().effectColor = effcol;
                bCardprice.GetComponent<Shadow>().effectColor = effcol;
            }
            else if (bstate == MonthCardState.haveGet)
            {
                buyBtn2.stateChange(2);
            }

            if (bstate == MonthCardState.canGet || bstate == MonthCardState.haveGet)
            {
                for (int i = 0; i < tickets2.Length; i++)
                {
                    // During a trial the first tick stays off and the rest turn on.
                    if (i == 0 && Client.Ins.Shop.bMonthCardTrialEnd > 0)
                    {
                        tickets2[i].SetActive(false);
                        continue;
                    }
                    tickets2[i].SetActive(true);
                }
            }

            decorate1.sprite = Client.Ins.Home.GetImageByUnknownID((int)Client.Ins.Shop.sMonthCardDecorate);
            decorate2.sprite = Client.Ins.Home.GetImageByUnknownID((int)Client.Ins.Shop.bMonthCardDecorate);

            monthCardLayout.Refresh();

            // Each bubble's parent container is visible only while its bubble or first marker is,
            // which means only while that card is unbought.
            if (bubble1.activeSelf || first1.activeSelf)
            {
                bubble1.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                bubble1.transform.parent.gameObject.SetActive(false);
            }
            if (bubble2.activeSelf || first2.activeSelf)
            {
                bubble2.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                bubble2.transform.parent.gameObject.SetActive(false);
            }

            // The pig appears only during a trial with TrySignDay above zero. ShowGetTryBCardAni
            // attaches its popup to the pig and scales its amounts by TrySignDay.
            Pig.SetActive(Client.Ins.Shop.bMonthCardTrialEnd > 0 && Client.Ins.Shop.TrySignDay > 0);
        }

        #region Handler

        public void OnTouchClose()
        {
            // Closing redirects to the limit dialog only when all of these hold: MonthCardUsingEnd
            // is false, the dialog was opened with checkTry, the big card is in cantBuy, and the
            // 15-minute trial stamp is either zero or still later than now. Otherwise the dialog
            // closes and, if Guide23 is unfinished at level 7, guide 22 is queued.
            if (Client.Ins.Shop.MonthCardUsingEnd == false
                && _checkTry
                && Client.Ins.Shop.GetMonthBCardState(true) == MonthCardState.cantBuy
                && (Client.Ins.Shop.BMonthCardTrialEnd15Min == 0 || (Client.Ins.Shop.BMonthCardTrialEnd15Min != 0 && Client.Ins.Shop.BMonthCardTrialEnd15Min > SUtility.Stamp_NowDateTime)))
            {
                CloseAnim(() =>
                {
                    MonthCardLimitDialog.Show(MonthCradFrom.MonthCard);
                });
            }
            else
            {
                CloseAnim(() =>
                {
                    if (!Client.Ins.Guide.Guide23.IsEnd && Client.Ins.Experience.NowLevel == 7)
                    {
                        Client.Ins.DialogQueue.Enqueue(() =>
                        {
                            Client.Ins.Guide.JudgeIsGuiding(22);
                        }, DialogType.Guide, "副岛引导");
                    }
                });
            }
        }

        public void OnTouchDesc1()
        {
            MonthCardDescDialog.Show(0);
        }
        public void OnTouchDesc2()
        {
            MonthCardDescDialog.Show(1);
        }

        // 小月卡
        public void OnTouchBuySCard()
        {
            StatEvent.Vip_Small_Click?.Trigger();
            WaitTip.Show();
            // The wait tip is hidden on both branches. A null or empty goods list shows the
            // failure tip and leaves the shop unchanged. Anything else records the purchase and
            // repaints.
            _sCardProduct.Consumable((goods) =>
            {
                WaitTip.Hide();
                if (goods == null || goods.Count <= 0)
                {
                    CommonTip.Show(LocalizedUtil.T("DIAMONDSHOPITEM_BUYGOODS"));
                    return;
                }
                else
                {
                    Client.Ins.Shop.BuySCardSuccess();
                    Fresh();
                }
            });
        }

        // 小月卡
        public void OnTouchGetSCardReward()
        {
            // The sRewards transforms go to the shop with the claim, and Fresh then repaints from
            // the updated state.
            Client.Ins.Shop.GetSCardReward(sRewards);
            Fresh();
        }

        // 大月卡
        public void OnTouchBuyBCard()
        {
            WaitTip.Show();
            StatEvent.Vip_Big_Click?.Trigger();
            _bCardProduct.Consumable((goods) =>
            {
                WaitTip.Hide();
                if (goods == null || goods.Count <= 0)
                {
                    CommonTip.Show(LocalizedUtil.T("DIAMONDSHOPITEM_BUYGOODS"));
                    return;
                }
                else
                {
                    Client.Ins.Shop.BuyBCardSuccess();
                    Fresh();
                }
            });
        }

        // 大月卡
        public void OnTouchGetBCardReward()
        {
            var sp = Client.Ins.Shop;
            // A trial claim goes through GetTryBCardReward and plays the fly effect, while a paid
            // claim passes bRewards to the shop. Fresh runs right away, before the effect has
            // finished.
            if (sp.bMonthCardTrialEnd > 0)
            {
                sp.GetTryBCardReward();
                StartCoroutine(FlyAnim());
            }
            else
            {
                Client.Ins.Shop.GetBCardReward(bRewards);
            }

            Fresh();
        }

        public void OnPigClick()
        {
            CloseAnim(() =>
            {
                // Same target as the redirect in OnTouchClose, but it passes false as the extra
                // argument.
                MonthCardLimitDialog.Show(MonthCradFrom.MonthCard, false);
            });
        }
        #endregion

        #region 首充奖励预览

        [Header("首充奖励预览")]
        public Image smallCardAvatar;
        public Image bigCardAvatar;

        //首充奖励预览
        void InitMonthCardReward()
        {
            smallCardAvatar.sprite = Utility.Ins.GetSpriteByID(Client.Ins.Player.GetAvatarHeadByID(Client.Ins.Shop.SMonthCardAvatarID));
            bigCardAvatar.sprite = Utility.Ins.GetSpriteByID(Client.Ins.Player.GetAvatarHeadByID(Client.Ins.Shop.BMonthCardAvatarID));
            // Both avatars are scaled to fit a 100 by 100 box.
            Vector2 limitSIze = new Vector2(100, 100);
            smallCardAvatar.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(smallCardAvatar.sprite, limitSIze);
            bigCardAvatar.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(bigCardAvatar.sprite, limitSIze);
        }
        #endregion

        public IEnumerator FlyAnim()
        {
            // There are eight effects: indices 0 to 3 start at bRewards[0] and indices 4 to 7
            // start at bRewards[1]. bRewards therefore needs at least two entries, each with an
            // Image on its first child.
            int len = 8;
            for (int i = 0; i < len; i++)
            {
                GameObject eff = Instantiate(obj_EffectFlyItem, EffectFather.transform);
                eff.SetActive(true);
                eff.transform.position = bRewards[i < 4 ? 0 : 1].position;
                // Scatters each start point by up to 80 local units on both axes.
                eff.transform.localPosition += new Vector3(UnityEngine.Random.Range(-80f, 80f), UnityEngine.Random.Range(-80f, 80f), 0);
                eff.GetComponent<EffOrderMaterialFly>().CopyImage(bRewards[i < 4 ? 0 : 1].GetChild(0).GetComponent<Image>());
                Vector3 start = eff.transform.position + new Vector3(0, 2, 0);
                Vector3 rightstart = EffTarget.position;
                // The middle point sits halfway to the target and is raised 2 units to arc the
                // flight. Progress is sampled from 1/30 to 30/30, so the last point lands exactly
                // on EffTarget.
                Vector3 max = Vector3.Lerp(start, rightstart, 0.5f) + new Vector3(0, 2, 0);
                Vector3[] path = new Vector3[30];
                for (int j = 0; j < path.Length; j++)
                {
                    float progress = (j + 1f) / path.Length;
                    path[j] = FX.EffectManager3D.BezierMath2(start, max, rightstart, progress);
                }
                // Flight time grows by 0.2 s per index, so the effects arrive one after another.
                // For len 8 and i = 7 it is 0.6 + 0.7 - 0.2 = 1.1 s.
                float time = 0.6f + (len - 1) * 0.1f - 0.2f * (len - i);
                // Each effect first rises 2 units over 0.3 s while squashing to 0.82 by 1.2 and
                // back, then follows the path. When it arrives it is destroyed and the target
                // pulses.
                DOTween.Sequence().Append(eff.transform.DOMove(start, 0.3f))
                    .Insert(0, eff.transform.DOScale(new Vector3(0.82f, 1.2f, 1), 0.2f))
                    .Insert(0.2f, eff.transform.DOScale(new Vector3(1, 1, 1), 0.2f))
                    .Append(eff.transform.DOPath(path, time)).OnComplete(() =>
                                                    {
                                                        Destroy(eff);
                                                        TargetAnim.Kill();
                                                        TargetAnim = DOTween.Sequence();
                                                        TargetAnim.Append(EffTarget.DOScale(0.9f, 0.1f)).Append(EffTarget.DOScale(0.77f, 0.1f));
                                                    });
            }
            // A fixed one-second wait, independent of the flight times, comes before the reward
            // popup.
            yield return new WaitForSeconds(1f);
            ShowGetTryBCardAni();
        }

        //显示试用卡领取奖励
        void ShowGetTryBCardAni()
        {
            // Amounts scale with TrySignDay. For 3 days this gives type 2 with 300 and type 4 with
            // 360.
            var len = Client.Ins.Shop.TrySignDay;
            Vector2Int[] datas = new Vector2Int[] {
                new Vector2Int(2, 100 * len),
                new Vector2Int(4, 120 * len)};

            List<int> newType = new List<int>();
            List<int> newCount = new List<int>();
            foreach (Vector2Int item in datas)
            {
                newType.Add(item.x);
                newCount.Add(item.y);
            }
            // The popup sits 350 above the pig and pops to 1.2 over 0.3 s before settling. The
            // close callback given to BindData_BoxPreView destroys it.
            var itemSpriteMap = Singleton<TipsManager>.Ins.CreateTips("TipsPrefab/HomeStarBoxRewardPreView", Pig.transform);
            itemSpriteMap.transform.localPosition = new Vector3(0, 350, 0);
            itemSpriteMap.transform.DOScale(new Vector3(1.2f, 1.2f, 1), .3f).OnComplete(delegate
            {
                itemSpriteMap.transform.DOScale(new Vector3(1, 1, 1), 0.05f);
            });
            itemSpriteMap.GetComponent<ItemSpriteMapTips>().BindData_BoxPreView(newType, newCount, 3, () =>
            {
                Destroy(itemSpriteMap);
            });
        }
    }
}
