/*
 * Settings popup showing the player's avatar, frame, name, ID, flag and version. It also shows the
 * on/off state of music, sound and two collect options, plus account binding buttons whose
 * visibility follows whether the account is bound. While the dialog's object is enabled it listens
 * for avatar, flag and binding events and for language changes, and OnEvent refreshes the matching
 * parts. Toggles change settings through Client.Ins.Game and then re-read them, except that
 * turning a collect option off opens a confirmation dialog instead. Other buttons open further
 * dialogs, native views or the binding flow.
 */
using System;
using DG.Tweening;
using FX;
using Game;
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Localization;
using XUI;

public class SettingDialog : SingleUiBehaviour<SettingDialog>
{
    public Transform TransLogin;
    public Transform TransAccount;
    public GameObject ObjGoogleLogin;
    public GameObject ObjFaveBookLogin;
    public Transform Main;
    public Image Mask;
    public Text Text_lang;
    public GameObject Btn_Music;
    public GameObject Btn_Sound;
    public GameObject Btn_Collect;
    public GameObject Btn_FruitCollect;
    public GameObject Btn_Logout;
    public GameObject BtnApple;
    public GameObject BtnGoogle;
    public GameObject Btn_Out_Login;
    public GameObject Btn_Out_LoginOut;

    [Header("登录ID")] public Text ShowID;

    [Header("玩家信息")] public Image Heart;

    public Image ImgHeardFrame;
    public Image ImgHeardBG;
    public Text Name;

    [Header("国旗区旗")] 
    public Image Flag;

    public Text Version;
    /// <summary>
    /// Diamonds granted when a bind event reports success.
    /// </summary>
    private int _loginSuccessReward = 100;

    /// <summary>
    /// Evaluated on each read, so RefreshViewInfo always reflects the current bind state.
    /// </summary>
    private bool isBind => Client.Ins.Player.Me.CheckBind();

    public static void Show()
    {
        UIMod<ModMenu>.Ins.Overlay("UI/MergeForest/SettingDialog");
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);

        if (EffectManager.Ins.sceneType == LoadingScene.TileScene) SmoothFollow.Ins.IsCanMove = false;

        EffectManager.Ins.PopupDialogShow(Main, Mask);
        AudioManager.Ins.ShowDialogAudioClip();
        InitData();
        LoadAccountInfo();
    }

    /// <summary>
    /// Registration is tied to enable and disable, so handlers are added and removed in pairs each
    /// time the object toggles.
    /// </summary>
    private void OnEnable()
    {
        RegisterEvent();
    }

    private void OnDisable()
    {
        RemoveEvent();
    }

    private void RegisterEvent()
    {
        PlayerModule.EventOnChangeAvatar.Register(OnEvent);
        FlagModule.EventChangeFlag.Register(OnEvent);
        PlayerModule.EventOnBindAccount.Register(OnEvent);
        Localization.OnChangeLanguage += InitLanguage;
    }

    /// <summary>
    /// One handler serves all three events, told apart by comparing the event reference.
    /// </summary>
    private void OnEvent(ClientEvent eve, params object[] args)
    {
        var playerModule = Client.Ins.Player;
        if (eve == PlayerModule.EventOnBindAccount)
        {
            // The reward needs a first argument that is true; an empty argument list only
            // refreshes the view.
            if (args.Length > 0 && (bool)args[0])
            {
                playerModule.AddDiamondFly(_loginSuccessReward, true, Heart.transform);
                Client.Ins.SaveLocalGameData();
            }

            LoadAccountInfo();
            RefreshViewInfo();
        }
        else if (eve == PlayerModule.EventOnChangeAvatar)
        {
            playerModule.Me.LoadAvatar(Heart);
        }
        else if (eve == FlagModule.EventChangeFlag)
        {
            playerModule.Me.LoadFlag(Flag);
        }

        // Every handled event, including a new avatar, ends with the avatar image set to 175 by
        // 175, the same size LoadAccountInfo sets.
        Heart.rectTransform.sizeDelta = 175 * Vector2.one;
    }

    private void RemoveEvent()
    {
        PlayerModule.EventOnChangeAvatar.Remove(OnEvent);
        PlayerModule.EventOnBindAccount.Remove(OnEvent);
        FlagModule.EventChangeFlag.Remove(OnEvent);
        Localization.OnChangeLanguage -= InitLanguage;
    }

    public override void OnUIClose()
    {
        base.OnUIClose();

        if (EffectManager.Ins.sceneType == LoadingScene.TileScene) SmoothFollow.Ins.IsCanMove = true;
    }


    public void InitData()
    {
        InitLanguage();
        InitMusic();
        InitSound();
        InitCollect();

        // The fruit collect toggle appears only from level 8 on, and its switch state is read only
        // when it is shown.
        Btn_FruitCollect.SetActive(Client.Ins.Experience.NowLevel >= 8);
        if (Btn_FruitCollect.activeSelf) InitFruitCollect();

        RefreshViewInfo();
        Version.text = "v" + Client.Ins.Config.Version;

        // The Google button is hidden each time the data is initialised.
        BtnGoogle.SetActive(false);
    }

    public void LoadAccountInfo()
    {
        var playerModule = Client.Ins.Player;

        playerModule.Me.LoadAvatar(Heart);
        playerModule.Me.LoadAvatarFrame(ImgHeardFrame);

        // Native size is applied after the frame sprite has been loaded into the image.
        ImgHeardFrame.SetNativeSize();

        ShowID.text = playerModule.Me.ID.ToString();
        Name.text = playerModule.Me.Name.ToString();
        playerModule.Me.LoadFlag(Flag);
        Heart.rectTransform.sizeDelta = 175 * Vector2.one;
    }

    private void InitLanguage()
    {
        Text_lang.text = "SETTINGDIALOG_INITLANGUAGE".T();
    }

    private void InitMusic()
    {
        SwitchSetActive(Btn_Music.transform, Client.Ins.Game.SwitchBGMusic);
    }

    private void InitSound()
    {
        SwitchSetActive(Btn_Sound.transform, Client.Ins.Game.SwitchSoundEffect);
    }

    private void InitCollect()
    {
        _currentCollect = Client.Ins.Game.SwitchCollect;
        SwitchSetActive(Btn_Collect.transform, Client.Ins.Game.SwitchCollect);
    }

    private void InitFruitCollect()
    {
        SwitchSetActive(Btn_FruitCollect.transform, Client.Ins.Game.SwitchFruitCollect);
    }

    /// <summary>
    /// Expects at least two children: child 0 is shown when the setting is on, child 1 when it is
    /// off.
    /// </summary>
    private void SwitchSetActive(Transform transform, bool state)
    {
        transform.GetChild(0).gameObject.SetActive(state);
        transform.GetChild(1).gameObject.SetActive(!state);
    }

    private bool _currentCollect;

    #region btn

    public void OnClickMusic()
    {
        Client.Ins.Game.SwitchMusicBtn();
        InitMusic();
    }

    public void OnClickSoundEffect()
    {
        Client.Ins.Game.SwitchSoundEffectBtn();
        InitSound();
    }

    /// <summary>
    /// Turning fruit collect off is handed to a confirmation dialog and changes nothing here;
    /// turning it on happens at once and the toggle is redrawn.
    /// </summary>
    public void OnClickFruitCollect()
    {
        if (Client.Ins.Game.SwitchFruitCollect)
        {
            FruitCollectConfirmDialog.Show();
            return;
        }

        Client.Ins.Game.SwitchFruitCollectBtn();
        InitFruitCollect();
    }
    
    /// <summary>
    /// Same pattern as fruit collect: switching off needs confirmation, switching on is applied
    /// immediately.
    /// </summary>
    public void OnClickCollect()
    {
        if (Client.Ins.Game.SwitchCollect)
        {
            CollectConfirmDialog.Show();
            return;
        }

        Client.Ins.Game.SwitchCollectBtn();
        InitCollect();
    }

    /// <summary>
    /// Ignored for accounts that are not bound.
    /// </summary>
    public void OnClickSignOut()
    {
        if (!isBind)
            return;

        SignOutDialog.Show();
    }

    /// <summary>
    /// The popup animates out before the menu goes back and the dialog queue moves on; the close
    /// sound plays immediately.
    /// </summary>
    public void OnClickBack()
    {
        EffectManager.Ins.PopupDialogClose(Main, Mask, () =>
        {
            UIMod<ModMenu>.Ins.Back();
            Client.Ins.DialogQueue.TryDequeue();
        });
        AudioManager.Ins.CloseDialogAudioClip();
    }

    public void OnClickLanguage()
    {
        LanguageDialog.Show();
    }

    public void OnClickService()
    {
        Client.Ins.Native.OpenNativeView("http://www.studio.example/terms");
    }

    public void OnClickPrivacy()
    {
        Client.Ins.Native.OpenNativeView("http://www.studio.example/privacy");
    }

    public void OnClickAppleLogin()
    {
        Client.Ins.BindAccount("AppleId");
    }

    public void OnClickGoogleLogin()
    {
        Client.Ins.BindAccount("Google");
    }

    public void OnClickAvatar()
    {
        UpAvatarDialog.Show();
    }

    public void OnClickFlag()
    {
        UpFlagDialog.Show();
    }

    public void OnClickFaceBookLogin()
    {
        Client.Ins.BindAccount("Facebook");
    }

    public void OnClickOpenFaceBookApp()
    {
        Client.Ins.Native.OpenOtherApp("facebook", "YOUR_FACEBOOK_PAGE_ID");
    }

    public void OnClickOpenDiscordApp()
    {
        Client.Ins.Native.OpenOtherApp("discord", "YOUR_DISCORD_INVITE_CODE");
    }

    /// <summary>
    /// Copies the ID as currently displayed, which LoadAccountInfo fills from the player's ID.
    /// </summary>
    public void OnClickCopyID()
    {
        CommonTip.Show("IDCopyTips".T(), false);
        GUIUtility.systemCopyBuffer = ShowID.text;
    }

    /// <summary>
    /// Bound accounts see the logout buttons. Unbound ones see Btn_Out_LoginOut and all login
    /// options.
    /// </summary>
    private void RefreshViewInfo()
    {
        Btn_Logout.SetActive(isBind);
        Btn_Out_Login.SetActive(isBind);
        Btn_Out_LoginOut.SetActive(!isBind);

        ObjGoogleLogin.SetActive(!isBind);
        ObjFaveBookLogin.SetActive(!isBind);

        BtnApple.SetActive(!isBind);
    }

    public void OnBtnLogout()
    {
        LogoutDialog.Show();
    }

    #endregion
}
