/*
 * Base behaviour for tips placed in the game world. At Awake it records the starting sorting order
 * of every child sprite and mesh renderer, and later it can restack those renderers on demand.
 * Show and Despawn pop the tip in and out with DOTween scale sequences. Both use one shared tween
 * field and kill any running sequence before starting the next, so the two animations never fight.
 * The click handlers mark the touch as UI input, and Despawn clears that flag half a second later.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using GameClient;
using Object = UnityEngine.Object;

/// <summary>
/// Pairs a renderer with the sorting order it had at Awake. RefreshSortOrder uses that order as an
/// offset inside the tip's layer band.
/// </summary>
public struct TipsSortRender
{
    public Renderer renderer;
    public int oriIndex;
    public TipsSortRender(Renderer renderer, int oriIndex)
    {
        this.renderer = renderer;
        this.oriIndex = oriIndex;
    }
}
public class SingletonTips : MonoBehaviour
{
    public Sequence tween;
    public List<TipsSortRender> TipsOriginOrder;
    /// <summary>
    /// Includes inactive children, so later refreshes rebuild the layering from these originals
    /// instead of piling new changes on top of old ones.
    /// </summary>
    private void Awake()
    {
        TipsOriginOrder = new List<TipsSortRender>();
        var _render = GetComponentsInChildren<SpriteRenderer>(true);
        var _render2 = GetComponentsInChildren<MeshRenderer>(true);
        foreach (var item in _render)
        {
            TipsOriginOrder.Add(new TipsSortRender(item, item.sortingOrder));
        }
        foreach (var item in _render2)
        {
            TipsOriginOrder.Add(new TipsSortRender(item, item.sortingOrder));
        }
    }
    /// <summary>
    /// Starts from zero scale and grows to full size in 0.3 seconds. Calling it again while the tip
    /// is visible restarts the pop.
    /// </summary>
    public virtual void Show()
    {
        tween?.Kill();
        tween = DOTween.Sequence();
        transform.gameObject.SetActive(true);
        transform.localScale = new Vector3(0, 0, 0);
        tween.Append(transform.DOScale(new Vector3(1, 1, 1), 0.3f));
    }

    public virtual void OnClickChop()
    {
        Singleton<InputManager>.Ins.IsTouchOnUI = true;
    }

    public virtual void ClickOnFastBuild()
    {
        Singleton<InputManager>.Ins.IsTouchOnUI = true;
    }

    public virtual void ClickOnConfirm()
    {
        Singleton<InputManager>.Ins.IsTouchOnUI = true;
    }

    /// <summary>
    /// The input flag is reset after a delay, so the tap that closed the tip does not also reach
    /// the world beneath it. The object is switched off only when the shrink finishes, and a Show
    /// before then kills that sequence and its completion.
    /// </summary>
    public virtual void Despawn()
    {
        Utility.Ins.Delay(() => {
            Singleton<InputManager>.Ins.IsTouchOnUI = false;
        }, 0.5f);
        tween?.Kill();
        tween = DOTween.Sequence();
        tween.Append(transform.DOScale(new Vector3(0, 0, 0), 0.3f)).OnComplete(() => {
            transform.gameObject.SetActive(false);
        });
    }

    /// <summary>
    /// Gives each tip a band of ten orders. For example, with sortOrder 3 a renderer recorded at 2
    /// becomes 32. An original order of ten or more lands in the next band.
    /// </summary>
    public void RefreshSortOrder(int sortOrder)
    {
        foreach (var item in TipsOriginOrder)
        {
            item.renderer.sortingOrder =  sortOrder * 10 + item.oriIndex;
        }
    }
    /// <summary>
    /// Sets com's own sprite to sortOrder and each direct child to sortOrder + 1 + its index. With
    /// 5, the second child gets 7. Grandchildren are left alone, and only sprite and mesh renderers
    /// change.
    /// </summary>
    public void RedPointSortOrder(int sortOrder, Transform com)
    {
        Debug.Log(sortOrder.ToString() + "    order===");
        if (com.GetComponent<SpriteRenderer>() != null)
        {
            com.GetComponent<SpriteRenderer>().sortingOrder = sortOrder;
        }
        for (int i = 0; i < com.childCount; i++)
        {
            if (com.GetChild(i).GetComponent<SpriteRenderer>() != null)
            {
                com.GetChild(i).GetComponent<SpriteRenderer>().sortingOrder = sortOrder + 1 + i;
            }
            if (com.GetChild(i).GetComponent<MeshRenderer>() != null)
            {
                com.GetChild(i).GetComponent<MeshRenderer>().sortingOrder = sortOrder + 1 + i;
            }
        }
    }

    /// <summary>
    /// Child sprites get order + 1 with no per-child offset, while child meshes get order + 1 +
    /// index and com's own sprite gets order + index.
    /// </summary>
    public void ChangeSortingOrder(Transform com,int order,int index)
    {
        if (com.GetComponent<SpriteRenderer>() != null)
        {
            com.GetComponent<SpriteRenderer>().sortingOrder = order + index;
        }
        for (int i = 0; i < com.childCount; i++)
        {
            if (com.GetChild(i).GetComponent<SpriteRenderer>() != null)
            {
                com.GetChild(i).GetComponent<SpriteRenderer>().sortingOrder = order + 1;
            }
            if (com.GetChild(i).GetComponent<MeshRenderer>() != null)
            {
                com.GetChild(i).GetComponent<MeshRenderer>().sortingOrder = order + 1 + index;
            }
        }
    }
}
