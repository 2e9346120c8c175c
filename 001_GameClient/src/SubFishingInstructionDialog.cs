/*
 * A fishing instruction dialog whose close button stays hidden until the reader switches to tab
 * index 2, unless it was opened with needReadToLast set to false, in which case the close button
 * shows at once.
 */
using UI;
using XUI;
using UnityEngine;

public class SubFishingInstructionDialog : TheTreeDescribeDialog
{
    public GameObject closeBtn;
    private bool needReadToLast;
    public static void Show(int index, bool _needReadToLast = true)
    {
        ModMenu.Ins.Overlay(new[] { "UI/SubisLand/SubFishingInstructionDialog" }, index, _needReadToLast);
    }


    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        // args[1] is the second value that Show passes, after the tab index.
        needReadToLast = (bool) args[1];
        if (!needReadToLast)
        {
            closeBtn.SetActive(true);
        }
    }

    public override void ChangeRightTab()
    {
        base.ChangeRightTab();
        if (SelectIndex == 2)
        {
            closeBtn.SetActive(true);
        }
    }
}
