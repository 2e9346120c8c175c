/*
 * Energy counter, stored under CollectType.Energy; Show applies the bound button state and '+'
 * visibility after the base canvas step, and Recover turns both back on.
 */
using FX;

using UnityEngine;
using UnityEngine.UI;
using XUI;
using GameClient;

public class PhysicalColumn : Column
{
    public override void Bind(bool enable, bool showAddImg, Vector3 offset = new Vector3())
    {
        base.Bind(enable, showAddImg, offset);
        CollectType = CollectType.Energy;
        Obj = EffectManager.Ins.Energy;
        ObjEnd = EffectManager.Ins.EnergyEndPos;
        ObjAdd = EffectManager.Ins.Energy_Add;
        // Includes inactive child buttons so hidden ones are toggled too.
        Buttons = EffectManager.Ins.Energy.GetComponentsInChildren<Button>(true);
    }
    public override void Show(bool isBack = false)
    {
        base.Show(isBack);
        ButtonEnable(Enable);
        ObjAdd.SetActive(ShowAddImg);
    }

    public override void Recover()
    {
        base.Recover();
        ButtonEnable(true);
        ObjAdd.SetActive(true);
    }
}
