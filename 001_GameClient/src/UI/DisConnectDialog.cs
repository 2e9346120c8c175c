/*
 * Disconnect overlay on the ModTip layer. Showing it sets NotSave on the client, and its two
 * buttons either restart the game with IsReload cleared or quit the application.
 */
using XUI;
using UnityEngine;

namespace UI
{
    public class DisConnectDialog : UIBehaviour
    {

        public static void Show()
        {
            UIMod<ModTip>.Ins.Overlay(new[] { "UI/MergeForest/DisConnectDialog" });
        }

        public override void OnUIShow(params object[] args)
        {
            GameClient.Client.Ins.NotSave = true;
        }



        //重连按钮
        public void OnClickReLogin()
        {
            GameClient.Client.IsReload = false;
            GameClient.Client.Ins.RestartGame();
        }

        //退出游戏
        public void OnClienExitGame()
        {
            Application.Quit();
        }
    }
}
