/*
 * Diamond counter bound to EffectManager's diamond objects; Show applies the bound button state
 * and '+' visibility after the base canvas step, and Recover turns both back on.
 */
using FX;
using UnityEngine;
using UnityEngine.UI;
using GameClient;

public class DiamondColumn : Column
{
    public override void Bind(bool enable, bool showAddImg, Vector3 offset = new Vector3())
    {
        base.Bind(enable, showAddImg, offset);
        this.CollectType = CollectType.Diamond;
        Obj = EffectManager.Ins.Dimond;
        ObjEnd = EffectManager.Ins.DimondEndPos;
        ObjAdd = EffectManager.Ins.Dimond_Add;
        // Includes inactive child buttons so hidden ones are toggled too.
        Buttons = EffectManager.Ins.Dimond.GetComponentsInChildren<Button>(true);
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
