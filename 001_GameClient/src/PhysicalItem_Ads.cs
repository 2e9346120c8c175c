/*
 * Ad reward entry. Each enable re-registers the refresh handler and reloads its texts. Before the
 * day's first ad is watched it shows a doubled reward of 60 energy, and 30 after that. Update
 * refreshes both the lock countdown and the reward display every frame. Watching an ad grants
 * energy, marks the first ad as used, and locks the entry until the RefreshPhysicalAdsItem event
 * unlocks it.
 */
using UnityEngine;
using UnityEngine.UI;
using XUI;
using DG.Tweening;
using GameClient;
using UI;
using Game;

public class PhysicalItem_Ads : PhysicalBaseItem
{
    [Header("按钮")] 
    public Button Button_Click;
    public GameObject Btn_Buy;
    public GameObject Btn_Lock;
    [Header("信息")]
    public Text Text_GoodName;
    public Text Text_GoodNum;

    [Header("广告礼包")] 
    public Image Img_Good;
    public Image Img_AdsIcon;
    public Text Text_BtnAds;
    public Text Text_BtnLock;
    public GameObject ObjDoubleReward;
    public GameObject ObjHp;
    public GameObject ObjDoubleHp;

    private void OnEnable()
    {
        PhysicalModule.RefreshPhysicalAdsItem.Register(RefreshAdsItem);
        Init();
    }

    private void OnDisable()
    {
        // Clears every handler on the shared ads refresh event, not only this entry's.
        PhysicalModule.RefreshPhysicalAdsItem.RemoveAll();
    }

    public override void Init()
    {
        InitData();
    }

    public override void InitData()
    {
        Text_GoodName.text = LocalizedUtil.T("PHYSICALITEM_INITADSDATA");
        Text_BtnAds.text = LocalizedUtil.T("PHYSICALITEM_WatchAds");
        Text_BtnLock.text = Client.Ins.Physical.GetNextAdsTime();

        RefreshDoubleReward();

        // When ads are unavailable, the entry opens already locked, showing the countdown label.
        if (!Client.Ins.Physical.CanGetAds)
        {
            SetAdsGray();
        }
    }

    public void OnClickBuy()
    {
        if (Client.Ins.Physical.CanGetAds)
        {
            Utility.Ads_ShowVideo(() =>
            {
                // The flag is set before the grant, but HpAmount is read before
                // RefreshDoubleReward runs, so the grant matches the reward shown when the video
                // finished.
                Client.Ins.Physical.IsFirstAdGotToday=true;
                Client.Ins.Player.AddEnergyFly((int)HpAmount, transform != null, transform);
                Client.Ins.Physical.LookAdsHp();
                RefreshDoubleReward();
                SetAdsGray();
                Client.Ins.SaveLocalGameData();
                SingleUiBehaviour<PhysicalShopDialog>.Ins.DotPlayWatchPower();
            },"");
        }
        else
        {
            CommonTip.Show(LocalizedUtil.T("PHYSICALITEM_ONCLICKADS"));
        }
    }
    
    
    /// <summary>
    /// Swaps the buy button for the lock button so the entry cannot be clicked again.
    /// </summary>
    private void SetAdsGray()
    {
        SetGrayMaterial(Img_Good);
        Btn_Buy.SetActive(false);
        Btn_Lock.SetActive(true);
    }

    private void SetAdsTime()
    {
        if (!Client.Ins.Physical.CanGetAds)
        {
            Text_BtnLock.text = Client.Ins.Physical.GetNextAdsTime();
        }
    }

    private void RefreshAdsItem(ClientEvent clientEvent, object[] args)
    {
        RecallMaterial(Img_Good);
        Btn_Buy.SetActive(true);
        Btn_Lock.SetActive(false);
    }

    private void RefreshDoubleReward()
    {
        // Before the day's first ad, 60 energy and the double-reward badge are shown; after it, 30
        // energy and the plain icon.
        if (!Client.Ins.Physical.IsFirstAdGotToday)
        {
            SetHPAmount(Text_GoodNum, 60);
            ObjDoubleReward.SetActive(true);
            ObjHp.SetActive(false);
            ObjDoubleHp.SetActive(true);
        }
        else
        {
            SetHPAmount(Text_GoodNum, 30);
            ObjDoubleReward.SetActive(false);
            ObjHp.SetActive(true);
            ObjDoubleHp.SetActive(false);
        }
    }
    
    void Update()
    {
        SetAdsTime();
        // Re-evaluated every frame, so the display follows IsFirstAdGotToday even when it changes
        // elsewhere.
        RefreshDoubleReward();
    }
}
