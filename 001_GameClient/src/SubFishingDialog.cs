/*
 * Runs the sub-island fishing screen. It has a ring of bait buttons for choosing a bait, a start
 * button that spends energy, and a tension mini-game in which a float slider must stay inside a
 * target band. On show it lays out the ring, fills it from the bag's baits and gives the fishing
 * module its NextTurn, StartFish and ShowBattleUI callbacks, which the module then uses to drive
 * the round. A cast goes through PreStartFish; the module later calls StartFish, which starts the
 * CheckHit coroutine, and EndFish asks the module for the result before resetting the UI. The band
 * edges hitMinValue and hitMaxValue are shared state: NextTurn tweens them and Update redraws and
 * tests against them every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using FX;
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using Object = UnityEngine.Object;

public class SubFishingDialog : SingleUiBehaviour<SubFishingDialog>
{
    /// <summary>
    /// Set by Show and cleared in OnUIClose, so other code can tell whether the fishing screen is
    /// open without holding the instance.
    /// </summary>
    public static bool isShowing;

    public static void Show()
    {
        isShowing = true;
        ModMenu.Ins.Overlay(new[] { "UI/SubisLand/SubFishingDialog" });
    }

    [Header("鱼饵按钮相关")]
    public GameObject baitBtnPre;
    public RectTransform baitBtnParent;
    public RectTransform baitBtnBg;
    public GameObject plusBtnIcon;
    public Button plusBtn;
    public Image plusBtnBaitIcon;
    public Text baitCountText;

    [Header("开始钓鱼按钮")]
    public Image startFishBtnIcon;//开始钓鱼图标
    public Image startFishBtnBg;//开始钓鱼按钮包围图标
    public Button startFishBtn;
    public GameObject startBtnObj;
    public Text energyCostText;

    [Header("钓鱼收杆按钮")] 
    public SubFishBtn fishBtn;
    public GameObject fishBtnObj;

    [Header("战斗相关")]
    public Image progressImage;
    public Image targetAreaImage;//安全区域，根据进度变化而变化
    public Slider fishFloatSlider;
    public Image sliderBg;
    public Sprite BgSprite_hit;
    public Sprite BgSprite_miss;
    public GameObject closeBtn;
    /// <summary>
    /// Lower and upper edges of the hit band, as fractions of the slider from 0 to 1.
    /// ResetCheckValue centres them on 0.5 and NextTurn tweens them.
    /// </summary>
    public float hitMinValue = 0.4f;
    public float hitMaxValue = 0.6f;
    public Transform floatHandle; // 用于UI的3D移动的真实的鱼漂
    public Transform fakeFloatHandle; // 虚体状态的鱼漂
    

    [Header("其它")] 
    public CanvasGroup mainGroup;
    public CanvasGroup baitPanelGroup;
    public GameObject middleObj;
    public GameObject clickMask;
    public EnergySub energySub;
    /// <summary>
    /// 鱼饵按钮数量
    /// </summary>
    private int baitBtnCount => module.baitBtnCount;

    private bool showBaitBtn = false;
    /// <summary>
    /// Angle in degrees of each ring slot, filled by SetData. OnBaitBtnRotateEnd uses it to snap
    /// the ring to a slot.
    /// </summary>
    float[] btnAngles;
    private Tween baitBtnRotateEndAni; // 滑动结束后的复位动画

    /// <summary>
    /// Height of the slider rect, cached in SetData. It converts slider fractions into local
    /// positions and heights for the target area.
    /// </summary>
    private float fishFloatSliderLength;
    
    /// <summary>
    /// Bait buttons keyed by their ring slot index, from 0 to baitBtnCount - 1.
    /// </summary>
    private Dictionary<int, BaitBtnItem> baitBtnItemDic = new Dictionary<int, BaitBtnItem>();

    private Tween minValueT;
    private Tween maxValueT;
    private Tween areaMoveT;
    private Tween areaSizeT;
    private Tween floatSliderT;
    /// <summary>
    /// Number of CheckHit ticks in the current round. It goes to the module's failure check, is
    /// compared with maxCheckCount, and EndFish resets it to 0.
    /// </summary>
    private int checkCount = 0;
    /// <summary>
    /// Whether the slider value was strictly inside the band on the last frame. Update uses it to
    /// swap the background sprite only on a change, and CheckHit reads it to award hits.
    /// </summary>
    private bool hitting = true;

    BaitBtnItem currentSelectBaitItem;
    private SubFishingModule module => Client.Ins.SubFishing;

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        // While this dialog is open, the stamina effect targets point at this dialog's energy
        // widget. OnUIClose points them back at the main island dialog.
        Singleton<EffectManager>.Ins.SubStamina = energySub.energy;
        Singleton<EffectManager>.Ins.SubStaminaEndPos = energySub.EnergyEndPos;
        Singleton<EffectManager>.Ins.SubStamina_Add = energySub.Energy_add;
        mainGroup.alpha = 0;
        mainGroup.DOFade(1, 0.5f);
        // SetData must run before SetBait, because SetBait fills the buttons that SetData creates
        // and registers in baitBtnItemDic.
        SetData();
        SetBait();
        AudioManager.Ins.ChangeBGM(AudioManager.Ins.FishingBgm);
    }
    [NonSerialized]
    public bool canRotate = false;

    public override void OnUIClose()
    {
        Singleton<EffectManager>.Ins.SubStamina = SubisLandMainDialog.Ins.energy;
        Singleton<EffectManager>.Ins.SubStaminaEndPos = SubisLandMainDialog.Ins.EnergyEndPos;
        Singleton<EffectManager>.Ins.SubStamina_Add = SubisLandMainDialog.Ins.Energy_Add;
        base.OnUIClose();
        // Clears the module's fishing state after the base close, then gives world touch back to
        // the island camera.
        module.ResetFishing();
        SubIslandCamera.Ins.SetWorldTouchEnable(true);
        AudioManager.Ins.ChangeToMainBGM();
        isShowing = false;
    }
    
    /// <summary>
    /// 将每个按钮以相同间隔摆在圆圈上面并设环他的按钮信息，然后监听按钮的拖拽结束事件，让其复位到最近的角度
    /// </summary>
    private void SetData()
    {
        btnAngles = new float[baitBtnCount];
        // Example: with 8 buttons spaceAngle is 45, so the buttons sit at 0, 45, ..., 315 degrees
        // on a circle of radius 199.9.
        float spaceAngle = 360 / (float) baitBtnCount;
        float r = 199.9f;
        for (int i = 0; i < baitBtnCount; i++)
        {
            var go = Instantiate(baitBtnPre, baitBtnParent);
            go.name = "BaitBtn" + i;
            var rectTransform = go.transform as RectTransform;
            var angle = spaceAngle * i;
            btnAngles[i] = angle;
            float radian = Mathf.Deg2Rad * angle; 
            rectTransform.anchoredPosition = new Vector2(r * Mathf.Cos(radian), r * Mathf.Sin(radian));
            // Rotating by angle - 90 makes each button's local up point away from the centre; the
            // button at 90 degrees, the top, ends up with zero rotation.
            rectTransform.localEulerAngles = new Vector3(0, 0, angle - 90);
            
            var btnItem = go.GetComponent<BaitBtnItem>();
            btnItem.SetData(spaceAngle);
            btnItem.OnDragEndAction = OnBaitBtnRotateEnd;
            btnItem._OnSelect = OnSelectBait;
            
            baitBtnItemDic.Add(i, btnItem);
        }

        // Cached once here, before any round, because ResetUI and the band-size helpers multiply
        // by it.
        fishFloatSliderLength = fishFloatSlider.rectTransform().sizeDelta.y;

        RefreshBtnImgGrey();
        // Gives the module the callbacks it uses to advance turns, to start the round once the
        // cast ends, and to show the tension UI.
        module.OnNextTurn = NextTurn;
        module.OnStartFish = StartFish;
        module.ShowBattleUI = ShowBattleUI;
        // 0 means no bait is selected, which both the icon refresh and the start-button grey state
        // test for.
        module.currentBaitId = 0;

        energyCostText.text = "X" + module.energyCost;
    }
    
    
    /// <summary>
    /// 虽然一次最多展示6种鱼饵，但总数超过6种时，鱼饵展示列表需可滚动
    /// </summary>
    private void SetBait()
    {
        var baitList = Client.Ins.SubBag.GetItemsByItemType(SubItemType.Bait);
        // The ring can rotate only when there are more than 6 baits, since six slots are visible
        // at once.
        canRotate = baitList.Count > 6;
        // The i-th bag bait goes to the slot whose index is the i-th entry of the module's list,
        // not necessarily slot i.
        var btnIndexList = module.GetBaitBtnIndexList();
        for (int i = 0; i < baitList.Count; i++)
        {
            var index = btnIndexList[i];
            baitBtnItemDic[index].SetBaitData(baitList[i]);
        }
    }
    
    /// <summary>
    /// 刷新当前鱼饵展示
    /// </summary>
    private void RefreshCurrentBaitIcon()
    {
        // With no bait chosen, the plus icon shows and the bait icon and count are hidden.
        if (module.currentBaitId == 0)
        {
            plusBtnIcon.SetActive(true);
            plusBtnBaitIcon.gameObject.SetActive(false);
            baitCountText.gameObject.SetActive(false);
        }
        else
        {
            plusBtnIcon.SetActive(false);
            var baitData = module.BaitDataList[module.currentBaitId];

            plusBtnBaitIcon.sprite = Singleton<Utility>.Ins.GetSpriteSubIsLandByID(baitData.itemData.Img);
            plusBtnBaitIcon.gameObject.SetActive(true);
            var info = Client.Ins.SubBag[module.currentBaitId];
            // The count text is hidden once the bag holds none of this bait.
            baitCountText.gameObject.SetActive(info.Amount > 0);
            baitCountText.text = info.Amount.ToString();
        }
    }

    [NonSerialized]
    public bool waitingForBegin;
    [NonSerialized]
    public bool floatSliderGrowing;
    
    void Update()
    {
        floatHandle.position = fakeFloatHandle.position; // 同步真实漂移和虚体漂移的位置
        if (module.FishingStarted)
        {
            // 动态调整安全区域大小和进度
            targetAreaImage.rectTransform.anchoredPosition = GetTargetAreaLocalPos((hitMaxValue+hitMinValue)/2);
            targetAreaImage.rectTransform.sizeDelta = GetTensionAreaSize(new Vector2(hitMinValue, hitMaxValue));
            // The comparisons are strict, so a value exactly on an edge counts as a miss. Example:
            // with band 0.4 to 0.6, a value of 0.5 is a hit and 0.6 is a miss.
            bool isHit = fishFloatSlider.value> hitMinValue && fishFloatSlider.value< hitMaxValue;
            if (hitting != isHit)//状态改变时才设置一次图片，不然会导致图片闪烁
            {
                hitting = isHit;
                sliderBg.sprite = hitting ? BgSprite_hit : BgSprite_miss;
            }
        }
    }

    #region 拉扯实现

    /// <summary>
    /// Before a cast, sets the band to the current fish's width (or the default) centred at 0.5,
    /// and puts the slider in the middle.
    /// </summary>
    private void InitTension()
    {
        ResetCheckValue();
        targetAreaImage.rectTransform.anchoredPosition = GetTargetAreaLocalPos(0.5f);
        targetAreaImage.rectTransform.sizeDelta = GetTensionAreaSize(new Vector2(hitMinValue,hitMaxValue));
        fishFloatSlider.value = 0.5f;
    }

    /// <summary>
    /// 展示拉扯游戏界面
    /// </summary>
    private void ShowBattleUI()
    {
        middleObj.SetActive(true);
    }

    /// <summary>
    /// 使用鱼饵并转菊花开始钓鱼
    /// </summary>
    private void PreStartFish()
    {
        // module.PreStartFish decides whether the cast may begin. Only on success does the dialog
        // close the bait panel, block clicks, spawn the fishing hero in its cast state and wire
        // the reel button.
        if (module.PreStartFish())
        {
            // While this flag is true, ReFreshFishBtnActive shows the reel button and
            // OnClickFishBtn ignores clicks, until StartFish clears it.
            waitingForBegin = true;
            CloseBaitPanel();
            clickMask.SetActive(true);
            Client.Ins.SubIsland.SpawnFishingHero();
            Client.Ins.SubIsland.fishingHero.state.EnterState(FishingState.fishCast);
            closeBtn.SetActive(false);
            plusBtn.interactable = false;
            
            InitTension();
            // Holding the reel button drives the slider toward 1; releasing it lets the slider
            // fall toward 0.
            fishBtn.OnProgressValueUp = AddFloatSliderValue;
            fishBtn.OnProgressValueDown = FloatSliderDown;
        }
    }

    /// <summary>
    /// 转菊花结束后开始钓鱼（由Module回调）
    /// </summary>
    public void StartFish()
    {
        waitingForBegin = false;
        // The slider starts falling as soon as the round begins, so the player has to hold the
        // reel button to keep it up.
        FloatSliderDown();

        StartCoroutine(CheckHit());
        
        // Re-reads the bag amount of the chosen bait and refreshes the icon, or refills the ring
        // if that bait has run out.
        CheckRemainingBait();
        
        ReFreshFishBtnActive();
    }

    public void EndFish(bool showTip = true)
    {
        checkCount = 0;
        fishBtn.Reset();
        if (Client.Ins.SubIsland.fishingHero != null)
        {
            Client.Ins.SubIsland.fishingHero.state.EnterState(FishingState.fishHarvest);
        }
        // The module reports the caught fish, or null on failure, plus a newGet flag. On success
        // the close button comes back only when the fish dialog's callback runs.
        module.EndFish((fish, newGet) =>
        {
            if (fish != null) // 钓鱼成功
            {
                AudioManager.Ins.PlayFishingWinClip();
                GetFishDialog.Show(fish, newGet, () => { closeBtn.SetActive(true); });
            }
            else // 钓鱼失败
            {
                // OnClickClose passes false, so closing mid-round shows no failure tip.
                if(showTip)
                {
                    CommonTip.Show(LocalizedUtil.T("SUBFISHINGDIALOG_ENDFISH"));
                }
                
                closeBtn.SetActive(true);
            }

            ResetCheckValue();
            ResetUI();
            ResetDoTween();
        });
    }

    private void NextTurn(FishingTurnInfo info)
    {
        // Kills the previous turn's tweens first, so two tweens never write the same band edge at
        // once.
        ResetDoTween();
        // 安全区域应在转换过程中缓缓的移动/缩小/扩大
        var _info = info.validTargetArea;
        // Both edges tween to the turn's target range over turnTime, and Update redraws the band
        // from them each frame. Example: going from 0.4 to 0.6 toward (0.3, 0.5) over 2 s slides
        // the band down smoothly.
        minValueT = DOTween.To(() => hitMinValue, x => hitMinValue = x, _info.x, info.turnTime);
        maxValueT = DOTween.To(() => hitMaxValue, x => hitMaxValue = x, _info.y, info.turnTime);
        // Only the completion of the max-edge tween triggers the module's next turn; both tweens
        // run for the same turnTime.
        maxValueT.onComplete = () =>
        {
            module.NextTurn();
        };

        // 用计时器考核，有钓到鱼或者中途转换钓鱼变化带来的不可完成情况或者达到最大考核次数后都会直接提前结束钓鱼
    }

    private void ResetDoTween()
    {
        minValueT?.Kill();
        maxValueT?.Kill();
       
        areaMoveT?.Kill();
        areaSizeT?.Kill();
    }
    IEnumerator CheckHit()
    {
        // Each call counts one check, waits eachCheckInterval, and awards a hit only if the slider
        // sits in the band at that moment.
        checkCount++;
        yield return new WaitForSeconds(module.eachCheckInterval);
        if (hitting)
        {
            module.FishingHit();
            RefreshProgress();
        }
        
        // The round ends on reaching the goal, on the module's failure check, or at exactly
        // maxCheckCount checks. Otherwise the next check runs as a nested CheckHit, so the checks
        // form a chain, one per interval.
        if (module.CheckGoal()|| module.CheckFishFailed(checkCount)||checkCount == module.maxCheckCount)
        {
            EndFish();
        }
        else
        {
            yield return CheckHit();
        }
    }
    /// <summary>
    /// 重置UI
    /// </summary>
    private void ResetUI()
    {
        // Redraws the target area at mid-slider with a fixed 0.421 to 0.579 band, a height of
        // 0.158 times the slider length. This does not change hitMinValue or hitMaxValue.
        targetAreaImage.rectTransform.anchoredPosition = new Vector2(0, fishFloatSliderLength/2);
        targetAreaImage.rectTransform.sizeDelta = GetTensionAreaSize(new Vector2(0.421f, 0.579f));
        fishFloatSlider.value = 0.5f;
        progressImage.fillAmount = 0;
        
        // Stops any rising or falling slider tween, so it cannot overwrite the reset value of 0.5.
        floatSliderT?.Kill();
        
        sliderBg.sprite = BgSprite_hit;
        middleObj.SetActive(false);
        plusBtn.interactable = true;
        clickMask.SetActive(false);
        ReFreshFishBtnActive();
        
        RefreshBtnImgGrey();
    }
    /// <summary>
    /// 重置当前选中的鱼饵
    /// </summary>
    private void ResetCurrentBait()
    {
        if (currentSelectBaitItem != null)
        {
            currentSelectBaitItem.UnSelect();
            currentSelectBaitItem = null;
        }
        module.currentBaitId = 0;
        RefreshCurrentBaitIcon();
    }

    private void ResetCheckValue()
    {
        if (module.currentFish != null)
        {
            // Example: an InitialTensionLength of 0.3 gives a band from 0.35 to 0.65. With no
            // current fish the default of 0.4 to 0.6 is used.
            hitMinValue = 0.5f - module.currentFish.InitialTensionLength / 2;
            hitMaxValue = 0.5f + module.currentFish.InitialTensionLength / 2;
        }
        else
        {
            hitMinValue = 0.4f;
            hitMaxValue = 0.6f;
        }
    }
    #endregion
    

    #region 按钮相关方法

    /// <summary>
    /// 收起鱼饵选择栏
    /// </summary>
    private void CloseBaitPanel()
    {
        // OnClickPlusBtn toggles the panel, so it is called only while the panel is open, which
        // closes it.
        if (showBaitBtn)
        {
            OnClickPlusBtn();
        }
    }
    /// <summary>
    /// 切换开始钓鱼和钓鱼中Active
    /// </summary>
    private void ReFreshFishBtnActive()
    {
        // The reel button shows both while the cast is still pending and during the round; the
        // start button shows otherwise.
        bool nowFishing = waitingForBegin || module.FishingStarted;
        startBtnObj.SetActive(!nowFishing);
        fishBtnObj.SetActive(nowFishing);
    }

    private void RefreshBtnImgGrey()
    {
        // The start button is greyed while no bait is chosen.
        bool grey = module.currentBaitId == 0;
        UGUIGrey.SetGreyMaterail(startFishBtnIcon, grey);
        UGUIGrey.SetGreyMaterail(startFishBtnBg, grey);
    }

    private void CheckRemainingBait()
    {
        if (module.currentBaitId != 0)
        {
            var item = Client.Ins.SubBag[module.currentBaitId];
            Debug.LogError("剩余鱼饵"+item.Amount+"个");
            // When the bait runs out, every slot is cleared and refilled from the bag, which drops
            // the used-up bait from the ring and resets the selection to none.
            if (item.Amount <=0)
            {
                foreach (var btn in baitBtnItemDic.Values)
                {
                    btn.ClearBait();
                }

                ResetCurrentBait();
                SetBait();
                
            }
            else
            {
                RefreshCurrentBaitIcon();
            }
        } 
    }
    
    
    /// <summary>
    /// 更新进度条
    /// </summary>
    private void RefreshProgress()
    {
        // The module's currentPoint is used directly as the fill fraction, from 0 (empty) to 1
        // (full).
        progressImage.fillAmount = module.currentPoint;
    }
    
    private void AddFloatSliderValue()
    {
        floatSliderT?.Kill();
        floatSliderGrowing = true;
        // The duration scales with the distance left, so the speed stays constant: at value 0.5
        // with speed 0.25, it takes 2 s to reach 1. Rising uses the same fishFloatSliderDownSpeed
        // as falling.
        floatSliderT = DOTween.To(() => fishFloatSlider.value, x => fishFloatSlider.value = x, 1, (1-fishFloatSlider.value)/ module.fishFloatSliderDownSpeed );
    }
    private void FloatSliderDown()
    {
        floatSliderT?.Kill();
        floatSliderGrowing = false;
        // Falls to 0 at the same constant speed: at value 0.8 with speed 0.4, it takes 2 s.
        floatSliderT = DOTween.To(() => fishFloatSlider.value, x => fishFloatSlider.value = x,0, fishFloatSlider.value/ module.fishFloatSliderDownSpeed );
    }

    private Vector2 GetTargetAreaLocalPos(float percent)
    {
        // Maps a slider fraction to a local y position: with a length of 500, 0.5 gives (0, 250).
        return new Vector2(0  , fishFloatSliderLength * percent);
    }
    private Vector2 GetTensionAreaSize(Vector2 range)
    {
        // Keeps the current width and sets the height to the band width times the slider length: a
        // band from 0.4 to 0.6 on a length of 500 gives a height of 100.
        return new Vector2(targetAreaImage.rectTransform.sizeDelta.x, (range.y - range.x)*fishFloatSliderLength);
    }
    #endregion

    #region 按钮事件

    #region 左上角详情按钮

    /// <summary>
    /// 点击详情图标
    /// </summary>
    public void OnClickInformation()
    {
        SubFishingInstructionDialog.Show(0, false);
    }

    #endregion

    #region 底部背包按钮

    /// <summary>
    /// 点击背包图标
    /// </summary>
    public void OnClickPackage()
    {
        PackageDialog.Show();
    }

    #endregion

    #region 鱼饵面板按钮
    
    /// <summary>
    /// 点击加号按钮，显示/隐藏鱼饵按钮栏
    /// </summary>
    public void OnClickPlusBtn()
    {
        // With no bait in the bag, the panel never opens or closes and a tip shows instead.
        if (Client.Ins.SubBag.GetItemsByItemType(SubItemType.Bait).Count == 0)
        {
            CommonTip.Show(LocalizedUtil.T("SUBFISHINGDIALOG_ONCLICKPLUSBTN"));
            return;
        }
        showBaitBtn = !showBaitBtn;
        // Scale and alpha both go to 1 when opening and to 0 when closing, over 0.3 s.
        var scale = showBaitBtn ? 1 : 0;
        baitBtnBg.DOScale(scale, 0.3f);
        baitBtnParent.DOScale(scale, 0.3f);

        baitPanelGroup.DOFade(scale, 0.3f);
        baitBtnBg.GetComponent<Image>().DOFade(scale, 0.3f);
    }

    private Tween baitBtnMoveT;

    /// <summary>
    /// 结束拖拽后让鱼饵按钮缓动到最近的固定角度
    /// </summary>
    public void OnBaitBtnRotateEnd()
    {
        // Picks the slot angle with the smallest absolute difference from the ring's current z
        // rotation, and tweens the ring there in 0.1 s, killing any earlier snap.
        var angle = btnAngles.OrderBy(a => Mathf.Abs(baitBtnParent.eulerAngles.z - a)).First();
        baitBtnRotateEndAni?.Kill();
        baitBtnRotateEndAni = baitBtnParent.DORotate(new Vector3(0, 0, angle), 0.1f);
    }

    #endregion

    #region 中间按钮

    /// <summary>
    /// 点击钓鱼按钮
    /// </summary>
    public void OnClickFishBtn()
    {
        // With no bait chosen, only a tip shows.
        if (module.currentBaitId == 0)
        {
            CommonTip.Show(LocalizedUtil.T("FishingNoChoiceBaitTip"));
            return;
        }
        // Clicks are ignored while a round is running or a cast is pending.
        if (!module.FishingStarted&& !waitingForBegin&& module.currentBaitId != 0)
        {
            // Clicks are also ignored while the fishing hero exists and is not in its normal
            // state, as during a cast or a harvest.
            if (Client.Ins.SubIsland.fishingHero != null && Client.Ins.SubIsland.fishingHero.state.currentState != FishingState.normal)
            {
                return;
            }
            // Energy is spent before casting; if spending fails, the energy shop opens instead and
            // no cast starts.
            if (Client.Ins.SubPlayer.SpendEnergy((int)module.energyCost))
            {
                PreStartFish();
            }
            else
            {
                SubPhysicalShopDialog.Show();
            }
        }
    }

    #endregion

    #region 底部按钮

    /// <summary>
    /// 点击关闭按钮
    /// </summary>
    public void OnClickClose()
    {
        // Clears the bait, goes back in the menu, ends any round without the failure tip, and
        // leaves fishing on the island.
        module.currentBaitId = 0;
        ModMenu.Ins.Back();
        EndFish(false);
        Client.Ins.SubIsland.LeaveFishing();
    }

    #endregion
    
    /// <summary>
    /// 选中鱼饵信息，并收起面板展示该鱼饵并选中状态
    /// </summary>
    /// <param name="item"></param>
    public void OnSelectBait(BaitBtnItem item)
    {
        // The bait cannot change during a round.
        if (Client.Ins.SubFishing.FishingStarted)
        {
            return;
        }
        if (currentSelectBaitItem != null && currentSelectBaitItem!= item)
        {
            currentSelectBaitItem.UnSelect();
        }
        currentSelectBaitItem = item;
        // Stores the bait's item id as the current one. The following OnClickPlusBtn toggles the
        // open panel shut.
        module.currentBaitId = item.baitInfo.Data.Id;
        RefreshCurrentBaitIcon();
        OnClickPlusBtn();
        RefreshBtnImgGrey();
       
    }
    #endregion
}
