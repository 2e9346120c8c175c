/*
 * Pops this tip in with the base scale tween the first time it is refreshed, and then keeps its
 * icon drawn one sorting step above the given order.
 */
using DG.Tweening;
using FX;
using GameClient;
using UnityEngine;

public class FastWorkerBuildTips : SingletonTips
{
    public SpriteRenderer Icon;
    public void RenovateViewInfo(int sortOrder)
    {
        if (!gameObject.activeSelf)
        {
            Show();
        }
        Icon.sortingOrder = sortOrder + 1;
    }

    public void BuryView()
    {
        Despawn();
    }
}
