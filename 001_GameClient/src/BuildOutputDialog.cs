/*
 * Runs the production dialog for a sub-island building, set up here only for bonfires. It lists
 * the products the bonfire's level can make. The player drags one out of the selection panel to
 * queue it in the next valid production slot, which spends its materials. On open, slot contents
 * are rebuilt from the sub-island's shared ProduceQueue. A produce-done event pays the reward into
 * the bag and animates the finished slot to the back of a circular row. OnUIShow registers that
 * event handler and OnUIClose removes it; an upgrade button and cost panel handle raising the
 * bonfire level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GameClient;
using DG.Tweening;
using NaughtyAttributes;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Util;
using XPlugin.Update;
using XUI;

public class BuildOutputDialog : SingleUiBehaviour<BuildOutputDialog>
{
    public Transform main;
    public Transform itemSelectPanel;
    public Image mask;
    public Image icon;
    public Text title;
    public GameObject Bottom;
    public GameObject outputItemPrefab;

    /// <summary>
    /// Production slots; a slot's list index is the same number as ProduceInfo.Index and the index
    /// GetValidProduceSlotIndex returns.
    /// </summary>
    [ReorderableList] public List<BuildOutputSlot> SlotList;

    //upgrade panel 
    public GameObject leftBtnUpgrade;
    public Transform upgradePanel;
    public Transform upgradeItemParent;
    public GameObject upgradeItemPrefab;

    /// <summary>
    /// Product nodes made by InitOutputItem, kept so their handlers can be unhooked and the nodes
    /// destroyed.
    /// </summary>
    List<BuildOutputItem> productBottomNodes = new List<BuildOutputItem>();
    /// <summary>
    /// Slot positions recorded in OnUIShow after Fresh has placed the slots; ResetSlot restores
    /// them by index.
    /// </summary>
    List<Vector2> slotPosList = new List<Vector2>();
    BuildOutputItem currentNode;
    /// <summary>
    /// Slot previewed during the last drag; OnProductDragEnd refreshes this slot after a drop. -1
    /// until a drag finds a valid slot.
    /// </summary>
    int CurrentSelectedIndex = -1;
    [NonSerialized] public bool dialogShowing;
    [NonSerialized] public bool loadDone;
    /// <summary>
    /// Obstacle id given to Show; every _info lookup goes through it.
    /// </summary>
    string _id;

    private ObstacleInfo _info => Client.Ins.SubIsland.GetObstacleInfo(_id);
    private int bonfireMaxLevel => Client.Ins.SubIsland.CurrentMapData.BonfireMaxLevel;
    public static void Show(string id)
    {
        // The object array arrives as OnUIShow's args, with the id at index 1.
        UIMod<ModMenu>.Ins.Overlay(new[] { "UI/SubisLand/BuildOutputDialog" }, new object[] { false, id });
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        // Copied to the field before Fresh, because _info and SetUpProduceType read the field.
        var _id = (string)args[1];
        this._id = _id;
        // Camera panning stays off while the dialog is open; OnUIClose turns it back on.
        Singleton<SubIslandCamera>.Ins.IsCanMove = false;
        dialogShowing = true;
        Fresh(_id);

        // Hidden until the popup animation completes and LoadSuccess shows it.
        Bottom.SetActive(false);
        Singleton<FX.EffectManager>.Ins.PopupDialogShow(main, mask, LoadSuccess);
        Singleton<AudioManager>.Ins.ShowDialogAudioClip();
        // Must come after Fresh, since it needs bonfireInfo and bonfireLevel from
        // SetUpProduceType.
        InitOutputItem();
        foreach (var item in SlotList)
        {
            slotPosList.Add(item.rectTransform().anchoredPosition);   
        }
        SubIslandModule.ProduceDoneEvent.Register(OnProduceDone);
        
        SubisLandMainDialog.Ins.OnMoveHideUI(false, false, true, null);
    }
    private enum ProduceType
    {
        Bonfire,
    }
    //篝火相关
    BonfireInfo bonfireInfo;
    private int bonfireLevel = 0;
    /// <summary>
    /// Defaults to Bonfire, the only enum value, so checks against it also test bonfireInfo for
    /// null.
    /// </summary>
    private ProduceType _produceType;
    void SetUpProduceType()
    {
        // An obstacle that is not a BonfireInfo leaves all three fields unchanged.
        var bonfireInfo = _info as BonfireInfo;
        if (bonfireInfo != null)
        {
            this.bonfireInfo = bonfireInfo;
            bonfireLevel = bonfireInfo.superBonfireLevel;
            _produceType = ProduceType.Bonfire;
        }
    }
    
    /// <summary>
    /// Creates one node per product for the current bonfire level, indexed from 0 and named Item0,
    /// Item1 and so on; a null list creates none.
    /// </summary>
    void InitOutputItem()
    {
        if (_produceType == ProduceType.Bonfire && bonfireInfo != null)
        {
            List<SubItemData> itemList = Client.Ins.SubIsland.GetBonfireProductList(bonfireLevel);
            if (itemList != null)
            {
                var index = 0;
                foreach (var productId in itemList)
                {
                    var node = Instantiate(outputItemPrefab, itemSelectPanel).GetComponent<BuildOutputItem>();
                    node.SetData(index, productId);
                    node.OnSelect += OnSelectProduct;
                    node.OnDragEnd += OnProductDragEnd;
                    productBottomNodes.Add(node);
                    node.gameObject.name = "Item" + index; 
                    index++;
                }
            }
        }
    }

    /// <summary>
    /// Unhooks and destroys every node, then empties the list so InitOutputItem can rebuild from
    /// scratch.
    /// </summary>
    void CleanOutPutItem()
    {
        for (int i = 0; i < productBottomNodes.Count; i++)
        {
            var node = productBottomNodes[i];
            node.OnSelect -= OnSelectProduct;
            node.OnDragEnd -= OnProductDragEnd;
            Destroy(node.gameObject);
        }
        productBottomNodes.Clear();
    }

    void RefreshOutputItem()
    {
        CleanOutPutItem();
        InitOutputItem();
    }
    void SetUpgradeBtn()
    {
        // Example: level 2 with a map maximum of 3 shows the button, level 3 hides it; a
        // non-bonfire leaves the button as it is.
        if (_produceType == ProduceType.Bonfire && bonfireInfo != null)
        {
            var showBtn = false;
            showBtn = bonfireInfo.superBonfireLevel < bonfireMaxLevel;
            leftBtnUpgrade.SetActive(showBtn);
        }
    }
    void LoadSuccess()
    {
        Bottom.SetActive(true);
        Singleton<FX.EffectManager>.Ins.ShowCoin(true, true);
        Singleton<FX.EffectManager>.Ins.ShowDimond(true, true);
        Singleton<FX.EffectManager>.Ins.ShowPhysical(true, true);
        Singleton<FX.EffectManager>.Ins.Show(new[] { CollectType.Coin, CollectType.Energy, CollectType.Diamond });
    }
    public override void OnUIClose()
    {
        base.OnUIClose();
        // Only the handlers are unhooked here; the node objects are not destroyed.
        foreach (var item in productBottomNodes)
        {
            item.OnSelect -= OnSelectProduct;
            item.OnDragEnd -= OnProductDragEnd;
        }
        Game.UtilityNode.Ins.pool.Clean(true);
        loadDone = false;
        SubIslandModule.ProduceDoneEvent.Remove(OnProduceDone);
        dialogShowing = false;
        Singleton<SubIslandCamera>.Ins.IsCanMove = true;
        Singleton<FX.EffectManager>.Ins.Back();
    }

    public void Fresh(string id)
    {
        SetUpProduceType();
        SetUpgradeBtn();
        title.text = Client.Ins.SubIsland.GetBuildLocalizedName(_info.Data.ID);
        icon.sprite = _info.obstacleBase.SRenderer.sprite;
        //产出信息存储在subisland里，UI初始化时需要将这些数据重新生成一遍
        foreach (var info in Client.Ins.SubIsland.ProduceQueue)
        {
            ProductSetData(info);
        }
        // Runs after the slots get their data, because InitSlot finds the first unfinished job
        // through each slot's produceInfo.
        InitSlot();
    }
    public void OnBtnCloseClick()
    {
        HideUpgradePanel();
        Bottom.SetActive(false);
        Singleton<FX.EffectManager>.Ins.PopupDialogClose(main, mask, () => { UIMod<ModMenu>.Ins.Back(true); });
    }

    void OnSelectProduct(BuildOutputItem item, bool selected, bool onDrag)
    {
        // Trigger changes while no drag is running are ignored.
        if (!onDrag)
        {
            return;
        }
        currentNode = item;
        var validProduceSlotIndex = Client.Ins.SubIsland.GetValidProduceSlotIndex();
        // When no slot is valid (-1), nothing is previewed and CurrentSelectedIndex keeps its old
        // value.
        if (validProduceSlotIndex > -1)
        {
            CurrentSelectedIndex = validProduceSlotIndex;
            SlotList[validProduceSlotIndex].WillProduceShow(currentNode.data, selected);
        }
    }
    /// <summary>
    /// selected is true when the node ended outside the selection panel, as set by
    /// BuildOutputItem's trigger handlers.
    /// </summary>
    void OnProductDragEnd(BuildOutputItem item, bool selected)
    {
        if (!selected)
        {
            return;
        }

        var validProduceSlotIndex = Client.Ins.SubIsland.GetValidProduceSlotIndex();
        if (validProduceSlotIndex > -1)
        {
            // Materials are checked before anything is consumed, so a shortfall changes nothing
            // and only shows a tip.
            if (Client.Ins.SubBag.HasEnoughSubMeterial(item.ProduceNeedItem))
            {
                //消耗材料
                Client.Ins.SubBag.ConsumeItem(item.ProduceNeedItem);
                Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.Dialogue);
                StartProduce(validProduceSlotIndex, new SubItemAmount(item.data, 1));
            }
            else
            {
                CommonTip.Show(LocalizedUtil.T("BUILDOUTPUTDIALOG_ONPRODUCTDRAGEND"));
            }

            // Uses the slot chosen while dragging, the one OnSelectProduct previewed.
            SlotList[CurrentSelectedIndex].CheckIsProducing();
        }
        else if (validProduceSlotIndex == -1)
        {
            CommonTip.Show(LocalizedUtil.T("BUILDOUTPUTDIALOG_ONPRODUCTDRAGEND_1"));
        }
    }
    void StartProduce(int index, SubItemAmount reward)
    {
        // The reward is always one unit of the dragged product; the slot shows the job before the
        // sub-island queues it.
        var info = new ProduceInfo(index, _id, reward);
        ProductSetData(info);
        Client.Ins.SubIsland.AddProduce(info, null);
    }
    void ProductSetData(ProduceInfo info)
    {
        SlotList[info.Index].SetData(info);
    }


    void OnProduceDone(ClientEvent e, object[] args)
    {
        // args[0] carries the finished ProduceInfo; the slot hands back an icon to fly, and the
        // reward goes into the bag before the row is trimmed.
        var info = (ProduceInfo)args[0];
        var flyIcon = SlotList[info.Index].ProduceDone();
        Client.Ins.SubBag.AddItem(info.reward.Data.Id, info.reward.Amount);
        StartCoroutine(TrimSlot(info.Index, flyIcon));
    }


    /// <summary>
    /// Moves a finished slot to the back of the circular row, with force-done buttons off
    /// throughout. The slot jumps while its icon flies along a Bezier curve to the bag, then takes
    /// the x of its previous neighbour. Every other slot slides to the start position of the slot
    /// before it, and finally the finished slot glides to its previous neighbour's spot.
    /// </summary>
    IEnumerator TrimSlot(int currentIndex, Transform fakeIconTr)
    {
        SetForceDoneBtnEnable(false);
        // Taken before the animation: if no jobs remain, the recorded layout is restored at the
        // end.
        var reset = Client.Ins.SubIsland.ProduceQueue.Count == 0;
        // Snapshot taken before anything moves, so every target refers to the starting layout.
        var originList = GetCurrentPositionList();
        var currentTr = SlotList[currentIndex].rectTransform();
        var seq = DOTween.Sequence();
        seq.Append(currentTr.DOJumpAnchorPos(new Vector2(currentTr.anchoredPosition.x,currentTr.position.y+450f),0.3f, 1, 1f)).
            InsertCallback(0.2f, () =>
            {
                fakeIconTr.SetParent(transform);
                var vector3 = fakeIconTr.position;
                Vector3 vector4 = vector3 + new Vector3(2f, 0f, 0f);
                Vector3 position = XUI.SingleUiBehaviour<SubisLandMainDialog>.Ins.bag.position;
                Vector3[] path = GALTAVIOUtil.Bezier2Path(vector3, vector4, position);
                fakeIconTr.DOPath(path, 1.5f).onComplete =
                    () => { Destroy(fakeIconTr.gameObject); };
            }).AppendCallback(() =>
            {
                var index = LastIndex(currentIndex);
                var position = originList[index];
                currentTr.anchoredPosition = new Vector2(position.x,currentTr.anchoredPosition.y);
                Client.Ins.SubIsland.RefreshMainPropManager();
           });
        yield return seq.WaitForCompletion();

        bool animateDone =false;
        bool lastOne = false;
        // Example: 4 slots and currentIndex 2 give i = 3, 4, 5; 4 and 5 wrap to 0 and 1, and slot
        // 0 slides to where slot 3 stood.
        for (int i = currentIndex + 1; i < currentIndex + SlotList.Count; i++)
        {
            if (i == (currentIndex + SlotList.Count-1))
            {
                lastOne = true;
            }
            int index = i;
            if (index >= SlotList.Count)
            {
                //遍历一圈
                index -= SlotList.Count;
            }
            var targetIndex = LastIndex(index);
            var slotTr = SlotList[index].rectTransform();
            var node = slotTr.DOAnchorPos(originList[targetIndex], 0.2f);
            if (lastOne)
            {
                node.onComplete = () => { animateDone = true; };
            }

            node.onComplete = () => { animateDone = true; };
        }
        // Resumes once a slide tween has set animateDone.
        yield return new WaitUntil((() => animateDone));
        int currentTarget = LastIndex(currentIndex);
        var tween = currentTr.DOAnchorPos(originList[currentTarget], 1f);
        yield return tween.WaitForCompletion();
        if (reset)
        {
            ResetSlot();
        }
        SetForceDoneBtnEnable(true);
    }

    /// <summary>
    /// Rotates positions so the first unfinished slot takes position 0. Example: 4 slots, first
    /// unfinished at 2: slot 2 goes to pos[0], 3 to pos[1], 0 to pos[2], 1 to pos[3]. -2 leaves the
    /// layout alone.
    /// </summary>
    void InitSlot()
    {
        var freeIndex = GetFreeIndex();
        if (freeIndex != -2)
        {
            var targetIndex = freeIndex + 1;
            var pos = GetCurrentPositionList();
            for (int i = 0; i < SlotList.Count; i++)
            {
                var index = i - targetIndex;
                if (index < 0)
                {
                    index += SlotList.Count;
                }
                SlotList[i].rectTransform().anchoredPosition = pos[index];
            }
        }
    }

    void ResetSlot()
    {
        for (int i = 0; i < SlotList.Count(); i++)
        {
            SlotList[i].rectTransform().anchoredPosition = slotPosList[i];
        }
    }
    /// <summary>
    /// Returns one less than the first slot with an unfinished job, so -1 means slot 0; -2 means no
    /// slot is producing.
    /// </summary>
    int GetFreeIndex()
    {
        for (int i = 0; i < SlotList.Count; i++)
        {
            var slot = SlotList[i];
            var info = slot.produceInfo;
            if (info != null && info.hasDone == false)
            {
                return i - 1;
            }
        }
        return -2;
    }
    List<Vector2> GetCurrentPositionList()
    {
        List<Vector2> list = new List<Vector2>();
        foreach (var item in SlotList)
        {
            list.Add(item.rectTransform().anchoredPosition);
        }
        return list;
    }
    /// <summary>
    /// Previous index with wrap-around: with 4 slots, 2 gives 1 and 0 gives 3.
    /// </summary>
    int LastIndex(int index)
    {
        var lastIndex = index - 1;
        if (lastIndex < 0)
        {
            lastIndex += SlotList.Count;
        }
        return lastIndex;
    }
    public void OnClickBG()
    {
        if (Singleton<SubBuildItemTip>.Ins != null)
        {
            Singleton<SubBuildItemTip>.Ins.gameObject.SetActive(false);
        }
        HideUpgradePanel();
    }

    /// <summary>
    /// TrimSlot turns these off for the whole animation and back on at its end.
    /// </summary>
    void SetForceDoneBtnEnable(bool enable)
    {
        foreach (var slot in SlotList)
        {
            slot.forceDoneBtn.interactable = enable;
        }
    }
    public void UpgradeBuild()
    {
        if (bonfireInfo == null)
        {
            return;
        }
        // An upgrade returns to the main dialog group; otherwise the cost panel lists what the
        // current level needs.
        if (bonfireInfo.CheckCanUpgrade())
        {
            UIMod<ModMenu>.Ins.BackTo(SubisLandMainDialog.SubMainDialogGroup, true);
            bonfireInfo.UpgradeBonfire();
        }
        else
        {
            ShowUpgradePanel();
        }
    }
    
    /// <summary>
    /// ShowUpgradePanel is called only from UpgradeBuild, which has already checked bonfireInfo for
    /// null. Old cost icons are despawned before new ones are spawned, then the panel grows to full
    /// scale.
    /// </summary>
    void ShowUpgradePanel()
    {
        upgradePanelAni?.Kill();
        if (upgradePanel.childCount > 0)
        {
            Game.UtilityNode.Ins.pool.DespawnAll(upgradeItemPrefab);
        }
        foreach (var subItem in bonfireInfo.currentLevelBonfireData.upgradeCostList)
        {
            var go = Game.UtilityNode.Ins.pool.Spawn(upgradeItemPrefab, Vector3.zero, upgradeItemParent);
            go.GetComponent<SubBuildItemIcon>().SetData(subItem.Data.Id, subItem.Amount);
        }
        upgradePanelAni = upgradePanel.DOScale(1, 0.3f);
    }

    /// <summary>
    /// Killed before each new scale tween so that two tweens never drive the panel at once.
    /// </summary>
    Tween upgradePanelAni;
    public void HideUpgradePanel()
    {
        // A panel already at scale 0 is skipped; its icons are despawned only after the shrink
        // finishes.
        if (upgradePanel.localScale.x > 0)
        {
            upgradePanelAni?.Kill();
            upgradePanelAni = upgradePanel.DOScale(0, 0.3f);
            upgradePanelAni.onComplete = () =>
            {
                if (upgradePanel.childCount > 0)
                {
                    Game.UtilityNode.Ins.pool.DespawnAll(upgradeItemPrefab);
                }
            };
        }
    }
}
