/*
 * Runs the VIP dialog. It shows the player's level and an animated experience bar, the attribute
 * list and reward package for a browsed level, and the daily reward chest. currentShowLevel drives
 * what is browsed. Arrow clicks change it and slide a pooled package view in from the side. VIP
 * events start coroutines that tween showingLevelExp, whose setter redraws the bar. When
 * experience crosses levels, the bar fills once per level and calls OnLevelUp between fills.
 * OnUIShow must set the level before SetData, because SetData builds its views from
 * currentShowLevel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using Game;
using System.Collections;
using System.Collections.Generic;
using System;
using UI;
using XUI;
using FX;
using GameClient;
using static VIPDialog;
using OSA;

public class VIPDialog : SingleUiBehaviour<VIPDialog>
{
    public SimpleScroller attributeScroller;
    int boxCloseSpriteId = 300601;
    int boxOpenSpriteId = 300611;
    public Text attributeViewLevelText;
    public Slider levelSlider;
    public Button getRewardBtn;
    public Image getRewardBtnIcon;
    public Text rewardTimeText;
    public GameObject rewardTimeBg;
    public Text levelText;
    public Text levelSliderText;
    public Text nextLevelExpText;
    public GameObject maxLevelSliderText;
    public GameObject plusBtnObj;
    public Text todayGotText;
    public Image leftBtnIcon;
    public Image rightBtnIcon;
    public Button leftBtn;
    public Button rightBtn;
    public Transform main;
    public Image mask;

    public GameObject packageViewPrefab;
    public RectTransform ExchangeTr;
    public Transform packageViewParent;
    public GameObject redPoint;
    public GameObject ObjBoxEff;

    /// <summary>
    /// Bar units per second: a full bar (1.0) takes one second to fill, whatever the level's
    /// maximum experience.
    /// </summary>
    const float sliderAddSpeed = 1f;//每秒增加的进度条单位值
    private int currentShowLevel;
    private Tween sliderAni;
    /// <summary>
    /// Data for the browsed level, not necessarily the player's own level.
    /// </summary>
    private GameClient.VipData currentShowVipData { get { return Client.Ins.VIP[currentShowLevel]; } }
    private GameClient.VIPLevel playerVipLevel { get { return Client.Ins.Player.Me.VipLevel; } }


    private int _showingLevelExp;
    private int showingLevelExp
    {
        get { return _showingLevelExp; }
        // The setter redraws the label and the bar, so showingLevelMaxExp must be set before this
        // is assigned.
        set
        {
            _showingLevelExp = value;
            levelSliderText.text = _showingLevelExp.ToString() + "/" + showingLevelMaxExp.ToString();
            // A max of 0, set by OnLevelUp at the top level, leaves the bar value untouched and
            // avoids dividing by zero.
            if (showingLevelMaxExp > 0)
            {
                levelSlider.value = _showingLevelExp / (float)showingLevelMaxExp;
            }
        }
    }

    private int showingLevelMaxExp;

    private VIPPackageView currentShowingPackage;
    private float packageViewWidth;
    /// <summary>
    /// True while a package slide runs; arrow clicks are ignored until its tween completes.
    /// </summary>
    private bool packageViewMoving;
    private float packageViewShowDuration = 0.2f;
    private float scrollerOriginPosY;

    public static UIGroup uiGroup;

    public static void Show()
    {
        // A dialog that is already open is not overlaid a second time.
        if (Ins != null)
        {
            //正在显示
            return;
        }
        uiGroup = UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/VIP/VIPDialog" });
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow();
        Client.Ins.VIP.RefreshTodayRewarded(RefreshDailyRewardBtn);
        InitLevel();
        SetData();
        // Scale starts at zero so the popup effect can grow the panel in.
        main.localScale = Vector3.zero;
        EffectManager.Ins.PopupDialogShow(main, mask);
        // Offset between local and anchored Y, used by OnClickClose as the Y that ExchangeTr moves
        // back to.
        localYDiff = ExchangeTr.localPosition.y - ExchangeTr.anchoredPosition.y;
        ExchangeTr.gameObject.SetActive(false);

    }
    public override void OnUIClose()
    {
        base.OnUIClose();
        Game.UtilityNode.Ins.pool.Clean(true);
        Client.Ins.DialogQueue.TryDequeue();
        // The user info dialog is reopened only when the VIP dialog was opened from it, and the
        // flag is then cleared.
        if (Client.Ins.Player.FromAvatar)
        {
            UI.UserOwnerInfoDialog.Show();
        }
        Client.Ins.Player.FromAvatar = false;
    }

    public void SetData()
    {
        scrollerOriginPosY = attributeScroller.Content.localPosition.y;

        // Max experience is assigned before experience because the showingLevelExp setter reads
        // it.
        showingLevelMaxExp = playerVipLevel.NowLevelMaxExp;
        showingLevelExp = playerVipLevel.NowLevelExp;
        RefreshMaxLevelSliderText();
        RefreshAttribute();
        InitPackageView();
        RefreshLevelText();
        RefreshTodayExp();
        RefreshNextLevelNeedExp();
        RefreshChangeBtn();
    }

    private void InitLevel()
    {
        int tmp = (int)playerVipLevel.Level;//当前等级
        // Level 0 is browsed as level 1, matching the left arrow's lower limit in
        // RefreshChangeBtn.
        currentShowLevel = Mathf.Max(tmp, 1);//保证等级最小刷新为1级
    }
    private void InitPackageView()
    {
        var view = SpawnPkgView(Vector2.zero);
        packageViewWidth = view.transform.rectTransform().sizeDelta.x;
        currentShowingPackage = view;
    }
    /// <summary>
    /// Example with a width of 600, coming from the right: the new view starts at x = 600 and moves
    /// to 0, while the old one moves to -600 and fades out.
    /// </summary>
    private void RefreshPackageView(bool fromRight)
    {
        int flagx = fromRight ? 1 : -1;
        Vector2 pos = new Vector2(packageViewWidth * flagx, 0);
        var newPkg = SpawnPkgView(pos);
        newPkg.canvasGroup.alpha = 0;
        packageViewMoving = true;
        currentShowingPackage.transform.rectTransform().DOLocalMoveX(packageViewWidth * flagx * -1, packageViewShowDuration);
        currentShowingPackage.canvasGroup.DOFade(0, packageViewShowDuration);
        // Only when the new view arrives is the old one despawned and replaced, so the fields
        // point at the visible view during the slide.
        newPkg.transform.rectTransform().DOLocalMoveX(0, packageViewShowDuration).onComplete = () =>
        {
            Game.UtilityNode.Ins.pool.Despawn(currentShowingPackage.gameObject);
            currentShowingPackage = newPkg;
            packageViewMoving = false;
        };
        newPkg.canvasGroup.DOFade(1, packageViewShowDuration);
    }
    private VIPPackageView SpawnPkgView(Vector2 pos)
    {
        var obj = UtilityNode.Ins.pool.Spawn(packageViewPrefab, Vector3.zero, packageViewParent);
        var script = obj.GetComponent<VIPPackageView>();
        script.SetData(currentShowVipData.Package);
        script.transform.rectTransform().anchoredPosition = pos;
        return script;
    }

    /// <summary>
    /// Keeps browsing within 1 to MaxLevel, since the arrows that change currentShowLevel are only
    /// clickable inside that range.
    /// </summary>
    private void RefreshChangeBtn()
    {
        bool moreLeft = currentShowLevel > 1;//左边是否还有箭头
        bool moreRight = currentShowLevel < playerVipLevel.MaxLevel;//右边是否还有箭头
        leftBtn.interactable = moreLeft;
        leftBtnIcon.SetGreyMaterail(!moreLeft);
        rightBtn.interactable = moreRight;
        rightBtnIcon.SetGreyMaterail(!moreRight);
    }

    private void RefreshLevelText()
    {
        levelText.text = playerVipLevel.Level.ToString();
    }

    private void RefreshDailyRewardBtn()
    {
        // An opened chest sprite and the countdown show once today's reward is taken; the closed
        // chest, its effect and the red dot show otherwise.
        int spriteId = Client.Ins.VIP.hasGotDailyExp ? boxOpenSpriteId : boxCloseSpriteId;
        getRewardBtnIcon.sprite = Utility.Ins.GetSpriteByID(spriteId);
        rewardTimeBg.SetActive(Client.Ins.VIP.hasGotDailyExp);
        ObjBoxEff.SetActive(!Client.Ins.VIP.hasGotDailyExp);
        redPoint.SetActive(!Client.Ins.VIP.hasGotDailyExp);
    }

    public void RefreshTodayExp()
    {
        todayGotText.text = string.Format(LocalizedUtil.T("VIP_ScoreDaily"), Client.Ins.VIP.todayGotExp.ToString());
    }

    private void RefreshNextLevelNeedExp()
    {
        nextLevelExpText.gameObject.SetActive(!playerVipLevel.IsMaxLevel);
        // The text is always set even when the label is hidden at max level.
        nextLevelExpText.text = LocalizedUtil.T("VIP_Score", playerVipLevel.NextLevelNeedExp, playerVipLevel.NextLevel);
    }

    private void RefreshMaxLevelSliderText()
    {
        bool isMax = playerVipLevel.IsMaxLevel;
        maxLevelSliderText.SetActive(isMax);
        levelSliderText.gameObject.SetActive(!isMax);
        // At max level the bar is forced full, and both the exp label and the plus button are
        // hidden.
        if (isMax) levelSlider.value = 1;
        plusBtnObj.SetActive(!isMax);
    }

    /// <summary>
    /// Called for each level step during LevelUpAni; without a level it uses the player's current
    /// level data.
    /// </summary>
    private void OnLevelUp(int? nowLevel = null )
    {
        if (nowLevel.HasValue)
        {
            showingLevelMaxExp = playerVipLevel.GetLevelMaxExpByLevel(nowLevel.Value);
            levelText.text = nowLevel.Value.ToString();
            if(nowLevel.Value == playerVipLevel.MaxLevel)
            {
                // At the top level the max is set to 0, so the showingLevelExp setter stops moving
                // the bar.
                showingLevelMaxExp = 0;
            }
        }
        else
        {
            showingLevelMaxExp = playerVipLevel.NowLevelMaxExp;
            RefreshLevelText();
        }
        // Every level step restarts the bar from zero.
        showingLevelExp = 0;
        if (playerVipLevel.IsMaxLevel)
        {
            //满级
            RefreshMaxLevelSliderText();
        }
        // The level-up dialog is requested only on the final step, where the step equals the
        // player's real level, or when no level was given.
        if (nowLevel == null || nowLevel == playerVipLevel.Level)
        {
            //动画播完在触发
            if (Client.Ins.VIP.isVipDialogShowing())
            {
                UI.VIPLevelUpDialog.Show();
            }
            else
            {
                Client.Ins.VIP.WaitForShowLvUpDialog();
            }
        }

    }

    void RefreshAttribute()
    {
        if (attributeScroller.GetItemsCount() > 0)
        {
            attributeScroller.ScrollTo(0, 0, 0);
        }

        // attributeCanFade is true only while SetDatas runs from here and false afterwards.
        attributeCanFade = true;
        this.attributeScroller.SetDatas(this.currentShowVipData.AttributeList);
        attributeViewLevelText.text = LocalizedUtil.T("VIPDIALOG_REFRESHATTRIBUTE", currentShowLevel);
        attributeCanFade = false;
    }
    [NonSerialized]public bool attributeCanFade = true;

    private void Update()
    {
        if(Client.Ins.VIP.hasGotDailyExp)
        {
            // Time to the next local midnight; at 21:30:00 this shows 02:30:00.
            var span = DateTime.Now.Date.AddDays(1) - DateTime.Now;
            rewardTimeText.text = span.ToString(@"hh\:mm\:ss");
        }
    }
    float localYDiff = 0f;
    public void OnClickExchange()
    {
        VIPExchangeDialog.Show();
    }

    public void OnClickClose()
    {
        // ExchangeTr moves back to the offset captured in OnUIShow while the popup closes.
        ExchangeTr.DOLocalMoveY(localYDiff, 0.2f);
        EffectManager.Ins.PopupDialogClose(main, mask, () => {
            UIMod<ModMenu>.Ins.Back();
        });
    }

    public void OnClickGetReward()
    {
        Client.Ins.VIP.GetDailyExp(() =>
        {
            RefreshDailyRewardBtn();
            RefreshTodayExp();
        });
    }
    public void OnClickRightArrow()
    {
        if (packageViewMoving) return;
        currentShowLevel++;
        RefreshAttribute();
        RefreshChangeBtn();
        RefreshPackageView(true);
    }

    public void OnClickLeftArrow()
    {
        if (packageViewMoving) return;
        currentShowLevel--;
        RefreshAttribute();
        RefreshChangeBtn();
        RefreshPackageView(false);
    }

    public void OnClickShop()
    {
        // Returns to the first open main screen of the three checked, then opens the diamond shop.
        if (MainDialog.Ins)
        {
            UIMod<ModMenu>.Ins.BackTo(MainDialog.mainDialogUIGroup);
        }
        else if (HomeMainBoard.Ins)
        {
            UIMod<ModMenu>.Ins.BackTo(HomeMainBoard.uiGroup);
        }
        else if (SubisLandMainDialog.Ins)
        {
            UIMod<ModMenu>.Ins.BackTo(SubisLandMainDialog.SubMainDialogGroup);
        }

        Diamond.Ins.OnBtnDimondShopClick();
    }

    /// <summary>
    /// Registrations are paired with the removals in OnDisable, so handlers run only while the
    /// dialog is enabled.
    /// </summary>
    private void OnEnable()
    {
        VIPModule.EventOnVIPExpChange.Register(OnAddExp);
        GameModule.EventOnTomorrow.Register(OnTomorrow);
        VIPModule.EventRefreshTodayExpLabel.Register(OnRefreshTodayExpLabel);
    }

    private void OnDisable()
    {
        VIPModule.EventOnVIPExpChange.Remove(OnAddExp);
        GameModule.EventOnTomorrow.Remove(OnTomorrow);
        VIPModule.EventRefreshTodayExpLabel.Remove(OnRefreshTodayExpLabel);
    }

    private void OnTomorrow(ClientEvent e, params object[] args)
    {
        StartCoroutine(WaitForCanGetDailyReward());
    }

    private IEnumerator WaitForCanGetDailyReward()
    {
        // Polls at most five times, half a second apart, stopping once the daily reward reads as
        // not yet taken.
        for (int i = 0; i < 5; i++)
        {
            Client.Ins.VIP.RefreshTodayRewarded(RefreshDailyRewardBtn);
            if (!Client.Ins.VIP.hasGotDailyExp)
            {
                yield break;
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    private void OnAddExp(ClientEvent e, params object[] args)//vip经验增加
    {
        // The two event values are passed to LevelUpAni as its start and end levels.
        int oldExp = (int)args[0];
        int newExp = (int)args[1];
        if (newExp > oldExp)//经验发生变化
        {
            StartCoroutine(LevelUpAni(oldExp, newExp));
        }
        else
        {
            // Otherwise the bar animates within the current level up to the player's current
            // experience.
            StartCoroutine(ExpUpAni());
        }
        RefreshTodayExp();
        RefreshNextLevelNeedExp();
    }

    private void OnRefreshTodayExpLabel(ClientEvent e, params object[] args)
    {
        RefreshTodayExp();
    }

    private IEnumerator ExpUpAni()
    {
        sliderAni?.Kill();
        // Tweens the bar to the player's current experience at the player's current level.
        yield return DoSliderAni(playerVipLevel.NowLevelExp, (int)playerVipLevel.Level);//当前vip等级
    }

    /// <summary>
    /// Example from 2 to 4: fill level 2, step to 3 and fill it, step to 4, then animate to the
    /// current experience. Reaching MaxLevel ends the loop early.
    /// </summary>
    private IEnumerator LevelUpAni(int oldLevel, int newLevel)
    {
        sliderAni?.Kill();
        // The first fill targets the max captured before the event, so the old level's bar ends
        // full.
        yield return DoSliderAni(showingLevelMaxExp, oldLevel);
        for (int i = oldLevel + 1; i <= newLevel; i++)
        {
            OnLevelUp(i);
            if (i == playerVipLevel.MaxLevel) break;
            if (i != newLevel)
            {
                yield return DoSliderAni(playerVipLevel.GetLevelMaxExpByLevel(i), i);
            }
            else
            {
                yield return ExpUpAni();
            }
        }
        // The visible package is rebuilt for the browsed level once the steps finish.
        currentShowingPackage.SetData(currentShowVipData.Package);
    }

    /// <summary>
    /// The level parameter hides the field of the same name, so only the maximum of the given level
    /// is used.
    /// </summary>
    private IEnumerator DoSliderAni(int targetValue, int currentShowLevel)
    {
        var maxExp = playerVipLevel.GetLevelMaxExpByLevel(currentShowLevel);
        // Example: from 200 to 500 with a max of 1000 takes (300 / 1000) / 1 = 0.3 seconds.
        var duration = (targetValue - showingLevelExp) / (float)maxExp / sliderAddSpeed;
        this.sliderAni =
            DOTween.To(() => { return showingLevelExp; }, x => showingLevelExp = x, targetValue, duration)
            .SetEase(Ease.Linear);
        yield return sliderAni.WaitForCompletion();
    }
}
