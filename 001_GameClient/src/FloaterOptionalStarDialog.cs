/*
 * Popup that offers three floater rewards with weighted chances. Show passes the item list and the
 * matching weight/amount list, which OnUIShow unpacks. InitData sums the three weights before
 * binding each slot, because the slots read that total for their percentage. The random button
 * picks one slot by weight. The video button, after the ad, grants every slot. Both close the
 * popup, feed rewards into OptionalStar and despawn it when every grant succeeded. Camera
 * following stays off while the popup is open.
 */
using System.Collections.Generic;
using FX;
using Game;
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;

public class FloaterOptionalStarDialog : SingleUiBehaviour<FloaterOptionalStarDialog>
{
    public static readonly Vector2 ItemMaxSize = new Vector2(200, 200);
    
    public Image Mask;
    public Transform Main;
    public Text TitleName;

    public FloaterOptionalRewardItem[] optionalRewardItems;
    [HideInInspector]
    public bool isGet;

    private List<MergeForestItemData> ItemList = new List<MergeForestItemData>();
    private List<FlotageData> FlotagesData = new List<FlotageData>();

    private int _totalWeight;

    public static void Show(List<MergeForestItemData> itemList, List<FlotageData> datas)
    {
        UIMod<ModMenu>.Ins.Overlay("UI/MergeForest/FloaterOptionalStarDialog", itemList, datas);
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        // The argument order must match Show: items first, then weight data at the same indexes.
        ItemList = (List<MergeForestItemData>)args[0];
        FlotagesData = (List<FlotageData>)args[1];

        SmoothFollow.Ins.IsCanMove=false;

        EffectManager.Ins.PopupDialogShow(Main, Mask);

        InitData();
    }

    public override void OnUIClose()
    {
        base.OnUIClose();
        SmoothFollow.Ins.IsCanMove = true;
    }

    public void InitData()
    {
        // Exactly three entries are expected. Only the first three weights are summed, and slots
        // are indexed in parallel with the item list.
        if (ItemList.Count != 3)
        {
            Debug.LogError("物品数量应该是3个！");
        }
        List<Sprite> spriteList = new List<Sprite>();
        // The total must be set before the BindData calls below, since each slot divides by it.
        _totalWeight = FlotagesData[0].Weight;
        _totalWeight += FlotagesData[1].Weight;
        _totalWeight += FlotagesData[2].Weight;
        
        
        for (int i = 0; i < ItemList.Count; i++)
        {
            optionalRewardItems[i].BindData(ItemList[i], FlotagesData[i]);
            spriteList.Add(optionalRewardItems[i].Icon.sprite);
        }
        // The three icons are resized together so they fit within ItemMaxSize.
        var vec = ImageScaleHelper.GetImagesSizeWithLimit(spriteList, ItemMaxSize);
        for (int i = 0; i < ItemList.Count; i++)
        {
            optionalRewardItems[i].Icon.GetComponent<RectTransform>().sizeDelta = vec[i];
        }
    }

    public void OnClickBack()
    {

        EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
        {
            ModMenu.Ins.Back();
            Client.Ins.DialogQueue.TryDequeue();
            OptionalStar.Instance.ResetFly();
            StatEvent.Ad_Magic_Star_Close.Trigger();
        });
    }

    public void OnClickBtnRandom()
    {
        int w1 = FlotagesData[0].Weight;
        int w2 = FlotagesData[1].Weight;
        int w3 = FlotagesData[2].Weight;

        // Random.Range with ints excludes the upper bound, so r lies in [0, total). With weights
        // 50, 30 and 20, r = 60 fails r < 50 but passes r < 80, so slot 1 is picked.
        int r = Random.Range(0, _totalWeight);
        int index=0;
        if (r < w1)
        {
            index = 0;
        }
        else if (r < w1 + w2)
        {
            index = 1;
        }
        else
        {
            index = 2;
        }
        
        EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
        {
            // The reward is granted only after the close animation finishes, inside this callback.
            Client.Ins.WorldTree.TriggerCurrentTask(10, 1);
            ModMenu.Ins.Back();
            if (OptionalStar.Instance)
            {
                int amount = FlotagesData[index].FlotageAmount;
                bool isClear = true;
                for (int i = 0; i < amount; i++)
                {
                    // The chosen item is granted once per unit of its amount. Because &&
                    // short-circuits, GetReward is no longer called after it first returns false.
                    isClear = isClear && OptionalStar.Instance.GetReward(ItemList[index]);
                }
                
                if (isClear)
                {
                    OptionalStar.Instance.Despawn();
                }
            }
        });
        // ResetFly and the stat event run right away, not after the close animation.
        OptionalStar.Instance.ResetFly();
        StatEvent.Ad_Magic_Star_Watch.Trigger();
    }

    public void OnClickBtnVideo()
    {
        Utility.Ads_ShowVideo(() =>
        {
            
            EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
            {
                Client.Ins.WorldTree.TriggerCurrentTask(10, 1);
                ModMenu.Ins.Back();
                if (OptionalStar.Instance)
                {
                    bool isClear = true;
                    for (int i = 0; i < ItemList.Count; i++)
                    {
                        int amount = FlotagesData[i].FlotageAmount;
                        for (int j = 0; j < amount; j++)
                        {
                            // After the ad, every slot's item is granted its full amount, with the
                            // same short-circuit as the single pick.
                            isClear = isClear && OptionalStar.Instance.GetReward(ItemList[i]);
                        }
                    }

                    if (isClear)
                    {
                        OptionalStar.Instance.Despawn();
                    }
                }
            });
            OptionalStar.Instance.ResetFly();
            StatEvent.Ad_Magic_Star_Watch.Trigger();
        });

    }

    public int GetTotalWeight()
    {
        return _totalWeight;
    }
}
