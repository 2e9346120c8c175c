/*
 * Order counter bound to EffectManager's order objects with no '+' image; Show applies only the
 * bound button state, and Recover turns the buttons back on.
 */
using FX;

using UnityEngine;
using UnityEngine.UI;
using XUI;
using GameClient;

public class OrderColumn : Column
{
    public override void Bind(bool enable, bool showAddImg, Vector3 offset = new Vector3())
    {
        base.Bind(enable, showAddImg, offset);
        CollectType = CollectType.Order;
        Obj = EffectManager.Ins.Order;
        ObjEnd = EffectManager.Ins.OrderEndPos;
        ObjAdd = null;
        Buttons = EffectManager.Ins.Order.GetComponentsInChildren<Button>(true);
    }
    public override void Show(bool isBack = false)
    {
        base.Show(isBack);
        ButtonEnable(Enable);
    }

    public override void Recover()
    {
        base.Recover();
        ButtonEnable(true);
    }

}
