/*
 * Experience counter bound to EffectManager's experience objects, with no '+' image and no
 * buttons, so Show and Recover run only the base canvas and offset steps.
 */
using FX;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using GameClient;

public class ExperienceColumn : Column
{
    public override void Bind(bool enable, bool showAddImg, Vector3 offset = new Vector3())
    {
        base.Bind(enable, showAddImg, offset);
        CollectType = CollectType.Experience;
        Obj = EffectManager.Ins.Experience;
        ObjEnd = EffectManager.Ins.ExperienceEndPos;
        ObjAdd = null;
        Buttons = null;
    }
    public override void Show(bool isBack = false)
    {
        base.Show(isBack);
    }

    public override void Recover()
    {
        base.Recover();
    }

}
