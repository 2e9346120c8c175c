/*
 * Shows a batch of rewards. Show takes sub-island items plus optional currency and mainland item
 * lists, and OnUIShow unpacks its six arguments in that order. It adds one SubItemIcon per entry:
 * sub-island items first, then currencies, then mainland items. Taps are ignored until the 0.4
 * second scale-in finishes; a tap then closes the dialog and invokes the optional callback.
 */
using Coffee.UIExtensions;
using DG.Tweening;
using FX;
using GameClient;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Localization;
using XUI;

public class GetItemDialog : SingleUiBehaviour<GetItemDialog>
{
    public HorizontalLayoutGroup Content;
    public GameObject ItemPrefab;
    public Transform main;

    /// <summary>
    /// OnUIShow replaces these with its arguments, so they may become null; each null list is
    /// skipped.
    /// </summary>
    private List<SubItemAmount> itemList = new List<SubItemAmount>();
    private List<(int itemId, int count)> currencyList = new List<(int itemId, int count)>();
    private List<(int itemId, int count)> mainLandItemList = new List<(int itemId, int count)>();
    private bool showNewGet;
    private System.Action onDone;
    private bool touchEnable = false;
    private bool showCount;


    public static void Show(List<SubItemAmount> itemList, List<(int itemId, int count)> currencyList = null,List<(int itemId,int count)> mainLandItemList = null,bool _showNewGet = false, System.Action _onDone = null, bool showCount = true)
    {
        UIMod<ModMenu>.Ins.Overlay("UI/SubisLand/GetItemDialog", itemList, currencyList, mainLandItemList, _showNewGet, _onDone, showCount);
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        this.itemList = (List<SubItemAmount>)args[0];
        this.currencyList = (List<(int itemId, int count)>)args[1];
        this.mainLandItemList = (List<(int itemId, int count)>)args[2];
        this.showNewGet = (bool)args[3];
        this.onDone = (System.Action)args[4];
        this.showCount = (bool)args[5];


        if (itemList != null)
        {
            foreach (var item in itemList)
            {
                var go = Instantiate(ItemPrefab, Content.transform);
                SubItemIcon subItemIcon = go.GetComponent<SubItemIcon>();
                subItemIcon.SetData(item, showNewGet, showCount);
            }
        }
        if (currencyList != null)
        {
            foreach (var item in currencyList)
            {
                var go = Instantiate(ItemPrefab, Content.transform);
                SubItemIcon subItemIcon = go.GetComponent<SubItemIcon>();
                // Tuple entries use the SubItemIcon overload that looks the sprite up by item id
                // rather than by item data.
                subItemIcon.SetData(item, showNewGet, showCount);
            }
        }
        if (mainLandItemList != null)
        {
            foreach (var item in mainLandItemList)
            {
                var go = Instantiate(ItemPrefab, Content.transform);
                SubItemIcon subItemIcon = go.GetComponent<SubItemIcon>();
                subItemIcon.SetData(item, showNewGet, showCount);
            }
        }
        // Scale snaps to 0 first, so the panel grows from nothing.
        DOTween.Sequence()
            .Append(main.DOScale(0, 0))
            .Append(main.DOScale(1, 0.4f))
            .onComplete = () =>
        {
            touchEnable = true;
        };
    }

    public void OnClick()
    {
        if (touchEnable)
        {
            // The dialog is popped before onDone runs.
            UIMod<ModMenu>.Ins.Back(true);
            onDone?.Invoke();
        }
    }
}
