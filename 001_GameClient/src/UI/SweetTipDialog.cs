/*
 * Runs a paged tip dialog whose pages and index markers are the two serialized arrays, with _page
 * counted from 1. The arrow clicks move the page within 1 to Pages.Length. RefreshUI activates
 * only the matching page and marker and greys out an arrow at either end. The close button depends
 * on where the dialog was opened from and on the Guide25 tutorial: from "SweetActivityPrefab" it
 * shows at once, otherwise only on page 3, and during the guide only after page 3 has been
 * reached.
 */
using GameClient;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class SweetTipDialog : SingleUiBehaviour<SweetTipDialog>
    {
        public static void Show(string from = null)
        {
            UIMod<ModMenu>.Ins.Overlay("UI/Activity/InventionActivity/SweetTipDialog", from);
        }

        public Image ImgLeft;
        public Image ImgRight;
        public GameObject BtnClose;
        [ReorderableList]
        [Header("分页")]
        public GameObject[] Pages;
        [Header("页签")]
        [ReorderableList]
        public GameObject[] IdxObs;

        private int _page = 1;
        private string ComeFrom;
        private bool isLast;

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);

            // RefreshUI runs before ComeFrom is set, so the close-button lines below settle the
            // button's state for the first page.
            _page = 1;
            RefreshUI();
            
            ComeFrom = (string)args[0];
            BtnClose.SetActive(ComeFrom == "SweetActivityPrefab");

            //如果处于引导阶段，隐藏关闭按钮
            if(Client.Ins.Guide.Guide25.IsStayGuide())
                BtnClose.SetActive(false);
        }

        public void OnClickLeft()
        {
            if (_page > 1)
            {
                _page --;
                RefreshUI();
            }
        }

        public void OnClickRight()
        {
            if (_page < Pages.Length)
            {
                _page ++;
                RefreshUI();
            }
        }

        void RefreshUI()
        {
            // isLast is set only here and stays true, so once page 3 has been seen the close
            // button stays available during the guide, even when paging back.
            if (_page == 3)
                isLast = true;
            
            //刷新关闭按钮显示状态
            if (Client.Ins.Guide.Guide25.IsStayGuide())
                BtnClose.SetActive(isLast);

            //刷新左右切换按钮状态
            UGUIGrey.SetGreyMaterail(ImgLeft, _page == 1);
            UGUIGrey.SetGreyMaterail(ImgRight, _page == Pages.Length);
            
            //刷新分页显示状态
            for (int i = 0; i < Pages.Length; i++)
            {
                Pages[i].SetActive(i == _page - 1);
            }
            
            //刷新指示器显示状态
            for (int i = 0; i < IdxObs.Length; i++)
            {
                IdxObs[i].SetActive(i == _page - 1);
            }
            
            if (ComeFrom == "SweetActivityPrefab")
                return;
            
            // Outside the activity entry, the close button shows only on page 3; with five pages,
            // for example, it hides again on pages 4 and 5.
            BtnClose.SetActive(_page == 3);
        }

        public void OnClickClose()
        {
            UIMod<ModMenu>.Ins.Back();
            Client.Ins.Guide.Guide25.NextGuide(17);
        }
    }
}
