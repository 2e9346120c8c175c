/*
 * Shows an info popup that activates one theme object by index and sets the explanation text for
 * the current golden ticket type, which is box, merge or order. Any other type leaves the text
 * unchanged. Closing animates the popup out, then goes back one menu step and sets SmoothFollow's
 * IsCanMove to false.
 */
using FX;
using Game;
using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;

namespace UI
{
    public class PassCardTipsDialog : SingleUiBehaviour<PassCardTipsDialog>
    {
        public GameObject[] Themes;
        public Transform Root = null;
        public Image Black = null;
        public Text Text_PassCardSpecify;
        public static void Show(int themesIndex)
        {
            UIMod<ModMenu>.Ins.Overlay("UI/PassCard/PassCardTipsDialog", themesIndex);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            EffectManager.Ins.PopupDialogShow(Root, Black);
            // themesIndex为0：普通通行证  themesIndex为1：战令通行
            int themesIndex = (int) args[0];
            // Only the theme at themesIndex stays active, and an index outside the array hides all
            // of them.
            for (int i = 0; i < Themes.Length; i++)
            {
                Themes[i].SetActive(themesIndex == i);
            }
            if (Client.Ins.PassCardModule.GoldenTicketType == GoldenTicketType.Box)
            {
                Text_PassCardSpecify.text = LocalizedUtil.T("PassCard_Specify_Box");
            }else if (Client.Ins.PassCardModule.GoldenTicketType == GoldenTicketType.Merge)
            {
                Text_PassCardSpecify.text = LocalizedUtil.T("PassCard_Specify_Merge");
            }
            else if (Client.Ins.PassCardModule.GoldenTicketType == GoldenTicketType.Order)
            {
                Text_PassCardSpecify.text = LocalizedUtil.T("PassCard_Specify_Order");
            }
            
        }
        public void ClickOnClose()
        {
            EffectManager.Ins.PopupDialogClose(Root, Black, () =>
            {
                UIMod<ModMenu>.Ins.Back(true);
                SmoothFollow.Ins.IsCanMove=false;
            });
        }
    }
}
