/*
 * Overlay dialog that asks the player to confirm removing one friend. Show passes the friend
 * record to the menu overlay, and OnUIShow stores it and fills the text. The delete button asks
 * the friend module to remove that ID and closes the dialog only when the callback reports
 * success.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using GameClient;

public class ConfirmDeleteFriendDialog : XUI.SingleUiBehaviour<ConfirmDeleteFriendDialog>
{
    public Image Mask;
    public Transform Main;
    public Text Text_Content;
    public Text Text_ContentName;

    FriendData _data;

    public static void Show(FriendData friendData)
    {
        XUI.UIMod<UI.ModMenu>.Ins.Overlay(new string[] { "UI/ConfirmDeleteFriendDialog" }, friendData);
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);

        // args[0] must be the FriendData given to Show; InitData reads its Name and
        // OnClickDeleteFriend reads its ID.
        _data = (FriendData)args[0];

        Singleton<FX.EffectManager>.Ins.PopupDialogShow(Main, Mask);
        InitData();
        Singleton<UI.AudioManager>.Ins.ShowDialogAudioClip();
    }

    public override void OnUIClose()
    {
        base.OnUIClose();
    }

    private void InitData()
    {
        Text_Content.text = LocalizedUtil.T("CONFIRMDELETEFRIENDDIALOG_INITDATA");
        Text_ContentName.text = _data.Name;
    }

    public void OnClickClose()
    {
        Singleton<FX.EffectManager>.Ins.PopupDialogClose(Main, Mask,
             ()=>
             {
                 XUI.UIMod<UI.ModMenu>.Ins.Back();
             });
        Singleton<UI.AudioManager>.Ins.CloseDialogAudioClip();
    }

    public void OnClickDeleteFriend()
    {
        Client.Ins.Friend.DeleteFriend(_data.ID,
            (ret) =>
            {
                // On a false result the dialog stays open, so the player can try again or close
                // it.
                if (ret)
                {
                    OnClickClose();
                }
            }
        );
    }
}
