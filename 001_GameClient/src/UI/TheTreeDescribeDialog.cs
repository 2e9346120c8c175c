/*
 * Paged description popup with three views, a row of page dots and left and right buttons, all
 * driven by a single SelectIndex. Show opens it at a given page. The arrow handlers move the index
 * within 0 to 2 and refresh the dots, buttons and views together. Closing plays the popup-close
 * effect and then returns control to the dialog queue.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
public class TheTreeDescribeDialog : SingleUiBehaviour<TheTreeDescribeDialog>
{
    public Transform Main;
    public Image Black;
    public Transform SelectPointMgr;

    public Transform View1;
    public Transform View2;
    public Transform View3;

    public Transform BtnLeft;
    public Transform BtnRight;
    /// <summary>
    /// Current page; the arrow handlers keep it between 0 and 2.
    /// </summary>
    protected int SelectIndex;
    

    /// <summary>
    /// Opens on page 0 unless another index is given. OnUIShow reads it from args[0] as an int.
    /// </summary>
    public static void Show(int index = 0)
    {
        UIMod<ModMenu>.Ins.Overlay(new[]{"UI/TheTreeOfWorld/TheTreeDescribeDialog"}
            ,index);
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);

        //获得传入的参数
        SelectIndex = (int)args[0];

        //执行开启弹框
        Singleton<FX.EffectManager>.Ins.PopupDialogShow(Main, Black, null);
        // The dots, buttons and views are all refreshed from the same SelectIndex, so they always
        // match.
        RenewSelectPoint();
        RenewBtnInfo();
        RenewDescribeTab();
    }

    /// <summary>
    /// Each dot is a child of SelectPointMgr; its first child is active only for the dot at the
    /// current index.
    /// </summary>
    void RenewSelectPoint()
    {
        for (int i = 0; i < SelectPointMgr.childCount; i++)
        {
            if (SelectIndex == i)
            {
                SelectPointMgr.GetChild(i).GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                SelectPointMgr.GetChild(i).GetChild(0).gameObject.SetActive(false);
            }
        }
    }

    void RenewBtnInfo()
    {
        // The left button's first child is shown only on page 0, and the right button's only on
        // page 2.
        if (SelectIndex == 0)
        {
            BtnLeft.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            BtnLeft.GetChild(0).gameObject.SetActive(false);
        }

        if (SelectIndex == 2)
        {
            BtnRight.GetChild(0).gameObject.SetActive(true);
        }
        else
        {
            BtnRight.GetChild(0).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Every branch shows only the view that matches the index. An index outside 0 to 2 leaves the
    /// views as they were.
    /// </summary>
    void RenewDescribeTab()
    {
        if (SelectIndex == 0)
        {
            View1.gameObject.SetActive(SelectIndex == 0);
            View2.gameObject.SetActive(SelectIndex == 1);
            View3.gameObject.SetActive(SelectIndex == 2);
        }
        else if (SelectIndex == 1)
        {
            View1.gameObject.SetActive(SelectIndex == 0);
            View2.gameObject.SetActive(SelectIndex == 1);
            View3.gameObject.SetActive(SelectIndex == 2);
        }
        else if (SelectIndex == 2)
        {
            View1.gameObject.SetActive(SelectIndex == 0);
            View2.gameObject.SetActive(SelectIndex == 1);
            View3.gameObject.SetActive(SelectIndex == 2);
        }
    }

    /// <summary>
    /// 左切换
    /// </summary>
    public void ChangeLeftTab()
    {
        // Does nothing on the first page, so the index never drops below 0.
        if (SelectIndex <= 0)
            return;
        SelectIndex--;

        RenewSelectPoint();
        RenewBtnInfo();
        RenewDescribeTab();
    }

    /// <summary>
    /// 右切换
    /// </summary>
    public virtual void ChangeRightTab()
    {
        // Does nothing on page 2, so the index never rises above 2.
        if (SelectIndex >= 2)
            return;
        SelectIndex++;

        RenewSelectPoint();
        RenewBtnInfo();
        RenewDescribeTab();
    }

    /// <summary>
    /// 按钮事件：点击关闭
    /// </summary>
    public void ClickOnClose()
    {
        //执行关闭弹框
        Singleton<FX.EffectManager>.Ins.PopupDialogClose(Main, Black, () =>
        {
            // Runs after the close effect finishes: the menu is popped first, and then the next
            // queued dialog is dequeued.
            UIMod<ModMenu>.Ins.Back(true);

            Client.Ins.DialogQueue.TryDequeue();
        });
    }

    public override void OnUIClose()
    {
        base.OnUIClose();
    }
}
}
