/*
 * A click passes this prop, which sits on a map tile, to the sub-island for pickup. Clicks are
 * ignored while the prop is flying.
 */
using DG.Tweening;
using FX;
using GameClient;
using NaughtyAttributes;
using UnityEngine;

public class SubTaskProp : SubMaterial
{
    public Vector3Int tilePos;
    public virtual void OnClick()
    {
        if (isFlying) return;
        Client.Ins.SubIsland.PickTaskProp(this);
    }
}
