/*
 * Announces a caught fish. Show packs the fish, the new-get flag, a completion callback and the
 * count flag, and OnUIShow unpacks them in that order and fills the icon, stars, name, weight and
 * length. The panel scales in over 0.4 seconds, then two fireworks switch on 0.2 and 0.4 seconds
 * later. Taps are ignored for the first second; after that, a tap closes the dialog and invokes
 * the callback.
 */
using Coffee.UIExtensions;
using DG.Tweening;
using GameClient;
using GameClient.Fish;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;

public class GetFishDialog : SingleUiBehaviour<GetFishDialog>
{
    public SubItemIcon itemIcon;
    public Transform main;
    public Text nameText;
    public Text weightText;
    public Text lengthText;
    public Image[] starList;
    public UIParticle[] fireworks;

    private System.Action onDone;
    private bool touchEnable = false;
    private SubFishData fishData;
    private bool showCount;
    private bool newGet;
    private Coroutine showFireworkCoroutine;

    public static void Show(SubFishData fish,bool _newGet = false, System.Action _onDone = null,bool showCount = true)
    {
        UIMod<ModMenu>.Ins.Overlay("UI/SubisLand/GetFishDialog", fish,_newGet,  _onDone,showCount);
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        fishData = (SubFishData)args[0];
        newGet = (bool)args[1];
        onDone = (System.Action)args[2];
        showCount =(bool)args[3];
        SetData();
        DOTween.Sequence()
            .Append(main.DOScale(0, 0))
            .Append(main.DOScale(1, 0.4f))
            .onComplete = () =>
            {
                PlayFirework();
            };

        Singleton<Utility>.Ins.Delay(() =>
        {
            touchEnable = true;
        }, 1f);

    }

    private void SetData()
    {
        // The fish is wrapped with amount 0 so the shared icon component can draw it from the
        // fish's item data.
        SubItemAmount subItemAmount = new SubItemAmount(fishData.itemData, 0);
        itemIcon.SetData(subItemAmount, newGet, showCount);
        RefreshStar();
        nameText.text = Client.Ins.SubIsland.GetSubItemLocalizedName(fishData.itemData.Id);
        weightText.text = fishData.GetRandomWeight().ToString() + "kg";
        lengthText.text = fishData.GetRandomLength().ToString() + "cm";
    }
    private void PlayFirework()
    {
        Singleton<Utility>.Ins.Delay(() =>
        {
            // fireworks must hold at least two entries.
            fireworks[0].gameObject.SetActive(true);
        }, 0.2f);
        Singleton<Utility>.Ins.Delay(() =>
        {
            fireworks[1].gameObject.SetActive(true);
        }, 0.4f);
    }

    private void RefreshStar()
    {
        var count = fishData.StarLevel;
        for (var i = 0; i < starList.Length; i++)
        {
            // The first StarLevel stars keep their material and the rest are greyed. With five
            // stars and level 3, stars 0 to 2 show and stars 3 to 4 are grey.
            UGUIGrey.SetGreyMaterail(starList[i], i < count ? false : true);
        }
    }
    public void OnClick()
    {
        if (touchEnable)
        {
            UIMod<ModMenu>.Ins.Back(true);
            onDone?.Invoke();
        }
    }
}
