/*
 * Opens the sub-island exit dialog as a tip cover that carries an optional callback; on show it
 * returns to the map menu, shows loading, and after 1.3 seconds leaves the sub island, passing
 * that callback on.
 */
using GameClient;
using System;
using UI;
using XUI;

public class SubIslandOutDialog : XUI.UIBehaviour
{
    private Action callback;

    public static void Show(Action cb = null)
    {
        UIMod<ModTip>.Ins.Cover(new string[] { "UI/SubisLand/SubIslandOutDialog" }, false, cb);
    }

    public override void OnUIShow(params object[] args)
    {
        // Show always passes the callback as the first argument, which may be null.
        callback = (Action)args[0];

        //返回大地图菜单
        UIMod<ModMenu>.Ins.BackTo(null, true);
        //等待点返回结果
        LoadingDialog.OnShow();
        Singleton<Utility>.Ins.Delay(() =>
        {
            Client.Ins.SubIsland.LeaveSubIsland2(callback);
        }, 1.3f);
    }
}
