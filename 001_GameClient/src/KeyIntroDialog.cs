/*
 * Overlay dialog explaining keys. It turns off SmoothFollow movement while shown and turns it back
 * on when closed. Apart from the back button, which pops the menu, its handlers perform no action.
 */
using FX;
using Game;
using GameClient;
using UI;
using UnityEngine;
using XUI;

public class KeyIntroDialog : SingleUiBehaviour<KeyIntroDialog>
{
    public static void Show()
    {
        UIMod<ModMenu>.Ins.Overlay("UI/MergeForest/KeyIntroDialog");
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        // SmoothFollow movement is off only while this dialog is open; OnUIClose turns it back on.
        SmoothFollow.Ins.IsCanMove=false;
        Init();
    }

    public override void OnUIClose()
    {
        base.OnUIClose();
        SmoothFollow.Ins.IsCanMove=true;
    }

    public void Init()
    {
        
    }

    public void OnClickCollectFood()
    {
        
    }

    public void OnClickMakeOrder()
    {
        
    }

    public void OnClickMergeKey()
    {
        
    }

    public void OnClickUnlockArea()
    {

    }

    public void OnClickBack()
    {
        ModMenu.Ins.Back();
    }
}
