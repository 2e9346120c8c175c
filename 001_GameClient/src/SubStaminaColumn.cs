using FX;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using GameClient;

/// <summary>
/// The buttons are read from Obj, so Obj must be assigned first. Show applies clickability and the
/// plus icon, and Recover restores both.
/// </summary>
public class SubStaminaColumn : Column
{
    public override void Bind(bool enable, bool showAddImg, Vector3 offset = new Vector3())
    {
        base.Bind(enable, showAddImg, offset);
        CollectType = CollectType.SubStamina;
        Obj = EffectManager.Ins.SubStamina;
        ObjEnd = EffectManager.Ins.SubStaminaEndPos;
        ObjAdd = EffectManager.Ins.SubStamina_Add;
        Buttons = Obj.GetComponentsInChildren<Button>(true);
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
