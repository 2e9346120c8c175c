/*
 * Runs a drag-and-drop merge screen. Fixed grids hold placed items, a left list holds loose bag
 * items, and a book scroll lists recipe results. A drag starts with StartMoveBagItem and moves
 * through StayMoveBagItem. OnEnterPanel and OnExitPanel record the current drop target in
 * _tempGrid or _isLeft, and EndMoveBagItem reads that target to decide whether to move, merge or
 * fail. Update drives the hover wobble between the dragged icon and an occupied grid, the 0.7 s
 * lock on the fail mask, and the auto-hide countdown for tip bubbles. Many steps branch on Guide25
 * checks, which narrow data and targets while the guide runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using GameClient;
using OSA;
using UI.SweetTips;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Utility = GameClient.Utility;

namespace UI
{ 
    public class SweetBagDialog : XUI.SingleUiBehaviour<SweetBagDialog> 
{
    public SimpleScroller BagScroll;
    public SimpleScroller BookScroll;
    /// <summary>
    /// True while the left list holds fewer than four entries, for example three entries gives
    /// true. LeftBags is replaced on every RefreshLeftUI, so the value follows the last refresh.
    /// </summary>
    public bool CanMove => LeftBags.Count < 4;
    private List<SweetBagInfo> LeftBags = new List<SweetBagInfo>();

    [UnityEngine.Header("物品图片 页面拖拽使用")]
    public SweetBagItemUI ItemPre;

    [UnityEngine.HideInInspector]
    public Image ItemIconTo;

    [NaughtyAttributes.ReorderableList]
    public SweetBagGridUI[] Grids;

    public RectTransform RightGlass;
    public RectTransform LeftGlass;
    public GameObject TipBubbles;
    public GameObject TipBubble_CreateText;
    public GameObject TipBubble_CreateOrder;
    /// <summary>
    /// Counts up in Update only while endAnim is false; once it reaches 0.7 s, endAnim turns true
    /// again and OnClickHideMask may hide the mask.
    /// </summary>
    float endAnimTime = 0;
    public GameObject ObjContent;
    public GameObject ObjFailMask;
    private bool endAnim = true;

    /// <summary>
    /// _isLeft is true when the pointer is over the left panel, and _tempGrid is the grid under the
    /// pointer; StartMoveBagItem clears both so each drag begins with no target.
    /// </summary>
    bool _isLeft;
    SweetBagGridUI _tempGrid;

    /// <summary>
    /// S_time is the length of the icon scale tweens and M_time the length of the glass slide in
    /// ShowAnim.
    /// </summary>
    const float S_time = 0.2f, M_time = 0.5f;

    /// <summary>
    /// Anim_Time is reset to zero by every drag move; Update starts the wobble once it passes
    /// Anim_Start, so the wobble waits until the pointer has rested 0.1 s over a target. IsAnim
    /// keeps it from restarting every frame.
    /// </summary>
    float Anim_Time;
    const float Anim_Start = 0.1f, Anim_End = 0.5f;
    bool IsAnim;

    GameObject ItemTaskReward;
    /// <summary>
    /// Seconds a tip bubble stays up before Update hides it; the same value is also passed to the
    /// bubble's BindData.
    /// </summary>
    private int ShowTimes = 5;


    public static void Show()
    {
        // Pushes the dialog prefab onto the menu stack as an overlay; Back in the close handlers
        // pops it.
        XUI.UIMod<ModMenu>.Ins.Overlay(new[] { "UI/Activity/InventionActivity/SweetBagDialog" });
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        // Bag grids are filled before the book scroll and the glass slide, so the first frame
        // already shows the current items.
        InitBagUI();
        RefreshBookScroll();
        ShowAnim();

        //第一次进入界面
        if (GameClient.Client.Ins.Game.SweetActivityIsFristEnterAuge)
        {
            SweetTipDialog.Show("SweetBagDialog");
            // The flag is cleared right after the tip opens, so the tip shows only while the flag
            // was still set.
            GameClient.Client.Ins.Game.SweetActivityIsFristEnterAuge = false;
        }
    }

    public override void OnUIResume(bool fromCover)
    {
        base.OnUIResume(fromCover);
        // Firing the book event on resume makes SweetBookEvent call RefreshBookScroll while the
        // dialog is registered, so unlocks made on a covering screen appear.
        InventionModule.SweetBookEvent?.Trigger();
    }

    void OnEnable()
    {
        // Handlers are registered here and removed in OnDisable with the same delegates, so a
        // hidden dialog receives no events.
        InventionModule.SweetBookEvent?.Register(SweetBookEvent);
        InventionModule.SweetUpItemBubbleEvent.Register(SweetUpItemBubbleEvent);
        InventionModule.SweetRefreshEvent?.Register(SweetBagEvent);
    }

    void OnDisable()
    {
        InventionModule.SweetBookEvent?.Remove(SweetBookEvent);
        InventionModule.SweetUpItemBubbleEvent.Remove(SweetUpItemBubbleEvent);
        InventionModule.SweetRefreshEvent?.Remove(SweetBagEvent);
    }

    public void SweetBookEvent(ClientEvent clientEvent, object[] args)
    {
        RefreshBookScroll();
    }

    public void SweetBagEvent(ClientEvent clientEvent, object[] args)
    {
        InitBagUI();
    }

    void InitBagUI()
    {
        ObjFailMask.SetActive(false);
        
        // When this guide step runs its callback, GuideBagMap is rebuilt with four fixed entries
        // at slots 0 to 3, and the grid loop below reads them while step 6 applies.
        Client.Ins.Guide.Guide25.NextGuide(6, () =>
        {
            GameClient.Client.Ins.SweetInvention.GuideBagMap.Clear();
            GameClient.Client.Ins.SweetInvention.GuideBagMap.Add(0, new SweetBagInfo(GameClient.Client.Ins.SweetInvention.ItemDatas[101], 0));
            GameClient.Client.Ins.SweetInvention.GuideBagMap.Add(1, new SweetBagInfo(GameClient.Client.Ins.SweetInvention.ItemDatas[103], 1));
            GameClient.Client.Ins.SweetInvention.GuideBagMap.Add(2, new SweetBagInfo(GameClient.Client.Ins.SweetInvention.ItemDatas[102], 2));
            GameClient.Client.Ins.SweetInvention.GuideBagMap.Add(3, new SweetBagInfo(GameClient.Client.Ins.SweetInvention.ItemDatas[106], 3));
        });
        for (int index = 0; index < Grids.Length; index++)
        {
            SweetBagGridUI gridUI = Grids[index];
            // Each grid's Index is its array position, which MoveItem and MergeItem later receive
            // as the grid slot.
            gridUI.Index = index;
            SweetBagInfo data = null;
            if (Client.Ins.Guide.Guide25.IsMoreGuide(6))
            {
                data = Client.Ins.SweetInvention.GetBagDataGuide(index);
            }
            else
            {
                data = Client.Ins.SweetInvention.GetBagData(index);
            }

            // data may be null for an empty slot; the grid gets it as is.
            Grids[index].SetData(data,true);
        }
        RefreshLeftUI();
    }

    public void RefreshBookScroll()
    {
        // Sorts items into three groups: unlocked without reward, locked, and unlocked with reward
        // collected.
        List<SweetItemData> sweetBooks = Client.Ins.SweetInvention.GetItemDataByType(ESweetItemType.Sweet);
        List<SweetItemData> unLookRewardItems = new List<SweetItemData>();
        List<SweetItemData> lockItems = new List<SweetItemData>();
        List<SweetItemData> lookRewardItems = new List<SweetItemData>();
        for (int i = 0; i < sweetBooks.Count; i++)
        {
            SweetItemData item = sweetBooks[i];
            if (Client.Ins.SweetInvention.GetBookUnLock(item.ID, out bool isReward))
            {
                if (!isReward)
                {
                    unLookRewardItems.Add(item);
                }
                else
                {
                    lookRewardItems.Add(item);
                }
            }
            else
            {
                lockItems.Add(item);
            }
        }

        // During guide steps 11 to 15, only book 1001 is shown unlocked, with its Reward forced to
        // false so it lands in the first group; every other item is listed as locked.
        if (Client.Ins.Guide.Guide25.IsStayGuide() && Client.Ins.Guide.Guide25.IsMoreGuide(11, 15))
        {
            unLookRewardItems.Clear();
            lookRewardItems.Clear();
            lockItems.Clear();
            for (int i = 0; i < sweetBooks.Count; i++)
            {
                if (sweetBooks[i].ID == 1001 && Client.Ins.SweetInvention.GetBook1001() != null)
                {
                    Client.Ins.SweetInvention.GetBook1001().Reward = false;
                    unLookRewardItems.Add(sweetBooks[i]);
                }
                else
                {
                    lockItems.Add(sweetBooks[i]);
                }
            }
        }

        // Shows the first group, then the locked items, then the rewarded items. ColorIndex is the
        // 1-based position: with two unrewarded, one locked and two rewarded items, they get 1–2,
        // 3 and 4–5.
        List<SweetItemData> sweetItems = unLookRewardItems.Concat(lockItems).Concat(lookRewardItems).ToList();
        for (int i = 0; i < sweetItems.Count; i++)
        {
            sweetItems[i].ColorIndex = i + 1;
        }

        BookScroll.SetDatas(sweetItems);
    }

    public void RefreshLeftUI()
    {
        LeftBags = Client.Ins.SweetInvention.GetItemBagList();
        if (Client.Ins.Guide.Guide25.IsStayGuide())
        {
            // While the guide runs, the left list is shown empty.
            LeftBags.Clear();
        }

        List<int> indexs = new List<int>();
        // At least four rows are always built: two bag items give indices 0 to 3, six give 0 to 5.
        // Rows past LeftBags.Count get null from GetDataByIndex.
        var maxCount = LeftBags.Count > 3 ? LeftBags.Count : 4;
        for (int i = 0; i < maxCount; i++)
        {
            indexs.Add(i);
        }

        BagScroll.SetDatas(indexs);
        // With three or fewer items the list is scrolled back to the top and scrolling is turned
        // off below, so the padded four rows sit still.
        if (LeftBags.Count <= 3)
        {
            BagScroll.ScrollTo(0, 0, 0);
        }

        BagScroll.enabled = LeftBags.Count > 3;
    }

    /// <summary>
    /// Returns null for any index at or beyond the list length; these are the padding rows
    /// RefreshLeftUI adds.
    /// </summary>
    public SweetBagInfo GetDataByIndex(int index)
    {
        if (LeftBags.Count <= index)
        {
            return null;
        }
        else
        {
            return LeftBags[index];
        }
    }

    public override void OnUIClose()
    {
        base.OnUIClose();

        // Closing the dialog moves the guide to step 15.
        Client.Ins.Guide.Guide25.NextGuide(15);
        
    }

    //关闭界面
    public void OnClickClose()
    {
        // Saves item data before going back; CloseDialog goes back without saving.
        Client.Ins.SweetInvention.SaveSweetData();
        XUI.UIMod<ModMenu>.Ins.Back();
    }

    /// <summary>
    /// 关闭界面
    /// </summary>
    public void CloseDialog()
    {
        XUI.UIMod<ModMenu>.Ins.Back();
    }

    //点击介绍
    public void ClickTipDesc()
    {
        SweetTipDialog.Show("SweetActivityPrefab");
    }

    //开始操作拖拽
    public void StartMoveBagItem(PointerEventData eventData, SweetBagInfo info)
    {
        _isLeft = false;
        _tempGrid = null;
        ItemPre.SetData(info);
        ItemPre.MoveStart(eventData);
    }

    //移动当中
    public void StayMoveBagItem(PointerEventData eventData)
    {
        // Each pointer move restarts the hover timer and allows Update to restart the wobble, so
        // the wobble only plays while the pointer rests.
        Anim_Time = 0;
        IsAnim = false;
        ItemPre.MoveTo(eventData);
    }

    //移动完成
    public bool EndMoveBagItem(PointerEventData eventData)
    {
        // The item is read before MoveEnd, so the drop logic still has it afterwards.
        SweetBagInfo data = ItemPre.Info;
        ItemPre.MoveEnd(eventData);

        if (Client.Ins.Guide.Guide25.IsStayGuide())
        {
            // While the guide runs, a drop on the left panel counts as no target.
            _isLeft = false;
        }

        // Fails when there is neither a grid nor a left target, or when nothing is being dragged.
        if (!_isLeft && _tempGrid == null || data == null) //移动完成未成功
        {
            return false;
        }

        if (_isLeft)
        {
            // A negative Gird matches the -1 slot MoveItem uses for the bag, so an item already in
            // the bag is not moved there again.
            if (data.Gird < 0)
            {
                return false;
            }

            Client.Ins.SweetInvention.MoveItem(data, -1);
            RefreshLeftUI();
            return true;
        }

        // An empty grid takes the item directly, and the grid is redrawn with the info MoveItem
        // returns.
        if (_tempGrid.Info == null)
        {
            var info = Client.Ins.SweetInvention.MoveItem(data, _tempGrid.Index);
            _tempGrid.SetData(info, true);
            return true;
        }

        // Every drop on an occupied grid shows the mask and starts the 0.7 s endAnim lock.
        // Clearing ItemIconTo stops Update's wobble, and both icons are reset to their rest scale
        // and position.
        ObjFailMask.SetActive(true);

        endAnim = false;
        endAnimTime = 0;
        
        
        
        ItemIconTo = null;

        Transform it = ItemPre.Icon.transform;
        Transform gt = _tempGrid.Icon.transform;

        it.DOKill();
        gt.DOKill();

        gt.localPosition = Vector3.zero;
        it.DOScale(1, S_time);
        gt.DOLocalMove(Vector3.zero, 0.5f).OnComplete(() =>
        {
            gt.DOScale(1, S_time);
        });

        // Dropping an item on an equal item, or back on its own grid, changes nothing.
        if (_tempGrid.Info.ID == data.ID || _tempGrid.Info.Gird == data.Gird) //虽然碰到了但是还是没有变化还是什么都不管最好
        {
            return false;
        }

        // Looks up a recipe from the two item IDs; a non-null result means the pair merges.
        SweetItemData merge = Client.Ins.SweetInvention.CheckMergeItem(new[] { data.ID, _tempGrid.Info.ID });
        if (merge != null) //有配方
        {
            Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.RareBox);
            Client.Ins.Guide.Guide25.NextGuide();
            it.DOKill();
            gt.DOKill();
            // Two copies of the icons converge on the grid centre. The dragged copy loses its
            // CanvasGroup and SweetBagItemUI so it is only an image, and it gets its own Canvas at
            // sorting order 50 on UGUI so it draws above the grid.
            GameObject tempIcon1 = Instantiate(gt.gameObject, gt);
            GameObject tempIcon2 = Instantiate(it.gameObject, gt);
            tempIcon2.SetActive(true);
            Destroy(tempIcon2.GetComponent<CanvasGroup>());
            Destroy(tempIcon2.GetComponent<SweetBagItemUI>());
            var canvas2 = tempIcon2.AddComponent<Canvas>();
            canvas2.overrideSorting = true;
            canvas2.sortingLayerName = "UGUI";
            canvas2.sortingOrder = 50;
            Color color = _tempGrid.Icon.color;
            // The real grid icon is faded to half alpha during the 0.5 s converge, then restored
            // in the delayed step.
            _tempGrid.Icon.color = new Color(color.r, color.g, color.b, 0.5f);
            tempIcon1.transform.localPosition = _tempGrid.pos1.localPosition;
            tempIcon2.transform.localPosition = _tempGrid.pos2.localPosition;

            tempIcon1.transform.DOLocalMove(Vector3.zero, 0.5f).SetEase(Ease.OutSine);
            tempIcon2.transform.DOLocalMove(Vector3.zero, 0.5f).SetEase(Ease.OutSine);
            // The 0.5 s delay matches the converge tweens, so the copies are destroyed and the
            // result is applied as they reach the centre.
            Singleton<Utility>.Ins.Delay(() =>
            {
                it.DOKill();
                gt.DOKill();
                Destroy(tempIcon1);
                Destroy(tempIcon2);
                _tempGrid.OncePlaySuccess();
                _tempGrid.Icon.color = new Color(color.r, color.g, color.b, 1);
                // MergeItem receives the grid slot, the recipe result and both source items, and
                // returns what the grid now shows. Outside the guide the mask is then hidden;
                // during the guide it stays up.
                SweetBagInfo info = Client.Ins.SweetInvention.MergeItem(_tempGrid.Index, merge, data, _tempGrid.Info);
                _tempGrid.SetData(info, false);
                
                if (!Client.Ins.Guide.Guide25.IsStayGuide())
                {
                    ObjFailMask.SetActive(false);
                }
            }, 0.5f);
            return true;
        }

        //失败图片就不执行下面操作
        if (ESweetItemType.Fail == data.Data.Type || _tempGrid.Info.Data.Type == ESweetItemType.Fail)
        {
            return false;
        }

        it.DOKill();
        gt.DOKill();
        // Same converge animation as a successful merge, ending in the fail effect instead.
        GameObject tempIcon_1 = Instantiate(gt.gameObject, gt);
        GameObject tempIcon_2 = Instantiate(it.gameObject, gt);
        tempIcon_2.SetActive(true);
        Destroy(tempIcon_2.GetComponent<CanvasGroup>());
        Destroy(tempIcon_2.GetComponent<SweetBagItemUI>());
        var canvas = tempIcon_2.AddComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingLayerName = "UGUI";
        canvas.sortingOrder = 50;
        Color color1 = _tempGrid.Icon.color;
        _tempGrid.Icon.color = new Color(color1.r, color1.g, color1.b, 0.5f);
        tempIcon_1.transform.localPosition = _tempGrid.pos1.localPosition;
        tempIcon_2.transform.localPosition = _tempGrid.pos2.localPosition;

        tempIcon_1.transform.DOLocalMove(Vector3.zero, 0.5f).SetEase(Ease.OutSine);
        tempIcon_2.transform.DOLocalMove(Vector3.zero, 0.5f).SetEase(Ease.OutSine);
        Singleton<Utility>.Ins.Delay(() =>
        {
            it.DOKill();
            gt.DOKill();
            Destroy(tempIcon_1);
            Destroy(tempIcon_2);
            _tempGrid.OncePlayFail();
            _tempGrid.Icon.color = new Color(color1.r, color1.g, color1.b, 1);
            //失败图片
            List<SweetItemData> fail = Client.Ins.SweetInvention.GetItemDataByType(ESweetItemType.Fail);
            // The first item of type Fail becomes the grid's content; if there is none, the grid
            // keeps its old item.
            if (fail.Count > 0)
            {
                SweetBagInfo info = Client.Ins.SweetInvention.MergeItem(_tempGrid.Index, fail[0], data, _tempGrid.Info);
                _tempGrid.SetData(info, false);
            }
            Client.Ins.Guide.Guide25.NextGuide();
            if (!Client.Ins.Guide.Guide25.IsStayGuide())
            {
                // Outside the guide, a fail tip opens after every failed merge.
                SweetFailTip.Show(36);
            }
            
        }, 0.5f);
        return true;
    }

    //隐藏失败遮罩
    public void OnClickHideMask()
    {
        // The mask cannot be dismissed until Update has counted 0.7 s since the drop.
        if (!endAnim)
        {
            return;
        }

        ObjFailMask.SetActive(false);
        if (XUI.SingleUiBehaviour<GuideTalkTip>.Ins)
        {
            XUI.SingleUiBehaviour<GuideTalkTip>.Ins.HideClose();
        }
    }


    //物品移动到新的位置  滚动动画
    public void OnEnterPanel(SweetBagGridUI grid = null)
    {
        // Entering a panel does nothing when no drag is in progress.
        if (ItemPre.Info == null)
        {
            return;
        }

        //如果是空 尝试获取
        if (grid == null && ItemPre.StartLeft())
        {
            // If the dragged item reports StartLeft, entering the left panel leaves the targets
            // unchanged.
            return;
        }

        if (grid != null)
        {
            // At guide step 8 only grid 3 is a valid target, and at step 10 only grid 2.
            if (Client.Ins.Guide.Guide25.IsStayGuide(8) && grid.Index != 3)
            {
                return;
            }
            if (Client.Ins.Guide.Guide25.IsStayGuide(10) && grid.Index != 2)
            {
                return;
            }

            // On an occupied grid the wobble starts at once. dir points from the grid icon to the
            // dragged icon, and dir*dis*25 is their offset times 25: a gap of 0.4 on x with equal
            // z gives the grid icon a local target of (10,0,0). The dragged icon swings the
            // opposite way.
            if (grid.Icon.IsActive()) //存在物品
            {
                Transform pt = ItemPre.Icon.transform;
                Transform gt = grid.Icon.transform;
                ItemIconTo = grid.Icon;
                gt.DOKill();
                pt.DOKill();
                Vector3 dir = (pt.position - gt.position).normalized;
                float dis = Vector3.Distance(pt.position, gt.position);
                dir.z = 0;
                pt.localScale = Vector3.one;

                gt.DOScale(1.1f, S_time).OnComplete(() =>
                {
                    gt.DOLocalMove(dir * dis * 25, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
                });
                pt.DOScale(1.1f, S_time).OnComplete(() =>
                {
                    pt.DOLocalMove(pt.localPosition - dir * dis * 25, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
                });
            }
        }

        // Both targets are set together, so at most one of them is active: _isLeft only when grid
        // is null.
        _tempGrid = grid;
        _isLeft = grid == null;
    }

    //退出格子
    public void OnExitPanel(SweetBagGridUI grid)
    {
        if (ItemPre.Info == null)
        {
            return;
        }

        if (grid == null)
        {
            // Leaving the left panel clears only the left target.
            _isLeft = false;
            return;
        }

        // Clearing ItemIconTo stops Update's wobble, and both icons go back to scale 1 with the
        // grid icon centred.
        ItemIconTo = null;

        Transform pt = ItemPre.Icon.transform;
        Transform gt = grid.Icon.transform;

        pt.DOKill();
        gt.DOKill();

        gt.localPosition = Vector3.zero;
        pt.DOScale(1, S_time);
        gt.DOLocalMove(Vector3.zero, 0.5f).OnComplete(() =>
        {
            gt.DOScale(1, S_time);
        });

        // _tempGrid is only cleared when the grid being left is the current target, so a late exit
        // from an earlier grid doesn't wipe a newer one.
        if (_tempGrid == grid)
        {
            _tempGrid = null;
        }
    }

    //动效
    public void ShowAnim()
    {
        // Both glass panels slide to x = ∓20, keeping their current y, in parallel over M_time.
        Vector3 leftPos = new Vector3(-20, LeftGlass.anchoredPosition.y);
        Vector3 rightPos = new Vector3(20, RightGlass.anchoredPosition.y);
        DOTween.Sequence().Insert(0, LeftGlass.DOAnchorPos(leftPos, M_time)).Insert(0, RightGlass.DOAnchorPos(rightPos, M_time));
    }

    #region Tip

    public void SweetUpItemBubbleEvent(ClientEvent clientEvent, object[] args)
    {
        // args must hold an SweetItemData, a Vector3 world position and a type string in that
        // order; otherwise the casts throw.
        SweetItemData armorDatas = (SweetItemData)args[0];
        Vector3 taskRewardpos = (Vector3)args[1];
        string type = (string)args[2];
        LookTaskReward(armorDatas, taskRewardpos, type);
    }

    /// <summary>
    /// 查看任务奖励
    /// </summary>
    public void LookTaskReward(SweetItemData data, Vector3 taskReward, string type)
    {
            // Any bubble already shown is shrunk and destroyed first, and the new one is built in
            // the callback. A type other than the two checked strings leaves TipBubbles active
            // with no bubble.
            TipBubbles.SetActive(true);
            HideRewardBoxMap(() =>
            {
                if (type == "CreateText")//创造物介绍弹窗
                {
                    // The template is set to zero scale at once, so the clone starts invisible and
                    // PlayUpState pops it in.
                    TipBubble_CreateText.transform.DOScale(Vector3.zero, 0);
                    ItemTaskReward = GameObject.Instantiate(TipBubble_CreateText, TipBubbles.transform);

                    PlayUpState(taskReward);
                    // Setting isCanCalc starts Update's countdown, which hides the bubble after
                    // ShowTimes seconds.
                    isCanCalc = true;
                    ItemTaskReward.GetComponent<TipBUbble_CreateText>().BindData(data, ShowTimes, () =>
                    {
                        HideRewardBoxMap();
                    });
                    
                }
                 else if (type == "CreateOrder")//订单任务取代公告
                    {
                    TipBubble_CreateOrder.transform.DOScale(Vector3.zero, 0);
                    ItemTaskReward = GameObject.Instantiate(TipBubble_CreateOrder, TipBubbles.transform);

                    PlayUpState(taskReward);
                    isCanCalc = true;
                    ItemTaskReward.GetComponent<TipBubble_CreateOrder>().BindData(data, ShowTimes, () =>
                    {
                        HideRewardBoxMap();
                    });
                }
                
            });
            

        
    }

    Tweener Twe;
    bool isCanCalc;
    float totalTimer;

    private void PlayUpState(Vector3 taskReward)
    {
        // The bubble sits 1.2 world units above the given position. It grows to 1.2 over 0.3 s and
        // then settles to 1 in 0.05 s. Twe keeps the grow tween so HideRewardBoxMap can kill it.
        ItemTaskReward.transform.position = new Vector3(taskReward.x, taskReward.y + 1.2f, taskReward.z);
        //动画表现

        Twe = ItemTaskReward.transform.DOScale(new Vector3(1.2f, 1.2f, 1), 0.3f).OnComplete(() =>
        {
            ItemTaskReward.transform.DOScale(new Vector3(1f, 1f, 1), 0.05f);
        });
    }


    /// <summary>
    /// Without a callback, TipBubbles is hidden after the bubble is gone; with one, it stays active
    /// for the replacement. Unity's overloaded null check treats a destroyed bubble as null, so the
    /// next call goes straight to cb.
    /// </summary>
    public void HideRewardBoxMap(Action cb = null)
    {
        if (ItemTaskReward != null)
        {
            Twe?.Kill();
            ItemTaskReward.transform.DOScale(new Vector3(0, 0, 0), 0.3f).OnComplete(() =>
            {
                Destroy(ItemTaskReward);
                if (cb == null)
                {
                    TipBubbles.SetActive(false);
                }
                cb?.Invoke();
            });
        }
        else
        {
            cb?.Invoke();
        }
    }

    //点击空白回收奖励弹窗
    public void ClickHideParent()
    {
        // Destroy takes effect at the end of the frame, so childCount stays stable while the loop
        // walks the children. The countdown is also stopped and reset.
        for (int i = 0; i < TipBubbles.transform.childCount; i++)
        {
            Destroy(TipBubbles.transform.GetChild(i).gameObject);
        }

        TipBubbles.SetActive(false);
        isCanCalc = false;
        totalTimer = 0;
    }
    #endregion


    private void Update()
    {
        Anim_Time += Time.deltaTime;

        // The wobble starts once per rest, after 0.1 s over an occupied grid. The scale duration
        // is S_time times the distance of the current scale from one, so an icon already at scale
        // one jumps to 1.1 at once.
        if (ItemPre && ItemIconTo && Anim_Time > Anim_Start && !IsAnim)
        {
            IsAnim = true;
            Transform pt = ItemPre.Icon.transform;
            Transform gt = ItemIconTo.transform;

            gt.DOKill();
            pt.DOKill();
            Vector3 dir = (pt.position - gt.position).normalized;
            float dis = Vector3.Distance(pt.position, gt.position);
            dir.z = 0;

            gt.DOScale(1.1f * Vector3.one, S_time * (Vector3.Distance(gt.localScale, Vector3.one)))
                .OnComplete(() =>
                {
                    gt.DOLocalMove(dir * dis * 25, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
                });
            pt.DOScale(1.1f * Vector3.one, S_time * (Vector3.Distance(pt.localScale, Vector3.one)))
                .OnComplete(() =>
                {
                    pt.DOLocalMove(pt.localPosition - dir * dis * 25, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
                });
        }
        else if (ItemPre && ItemIconTo && !IsAnim)
        {
            Transform pt = ItemPre.Icon.transform;
            Transform tt = ItemIconTo.transform;

            tt.DOKill();
            pt.DOKill();
            Vector3 dir = (pt.position - tt.position).normalized;
            tt.localPosition = -dir * 10;
        }

        // Ends the 0.7 s lock that keeps the fail mask up after a drop.
        if (!endAnim)
        {
            endAnimTime += Time.deltaTime;
            if (endAnimTime >= 0.7f)
            {
                endAnim = true;
            }
        }

        //计算时间
        if (isCanCalc)
        {
            totalTimer += Time.deltaTime;
            if (totalTimer >= ShowTimes)
            {
                isCanCalc = false;
                totalTimer = 0;
                HideRewardBoxMap();
            }
        }
    }
}
}
