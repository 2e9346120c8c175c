/*
 * Draws one avatar choice in a scroller cell. UpdateCell stores the cell data as a JSON token, and
 * InitHeard draws it in one of two ways: a string token as a web image with a Google Play or
 * Facebook badge, or a number as a built-in icon whose lock state grays the image. Clicking an
 * unlocked avatar that is not current asks the player module to change the avatar, keeping frame
 * and background, then updates the avatar info entries. The check mark follows EventOnChangeAvatar
 * while the cell is enabled.
 */
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using OSA;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;


namespace UI
{
    public class ItemAvatarUI : SimpleCellView
    {
       
        public Image Heard;

        public GameObject GoogleHeard;

        public GameObject FBHeard;
        public GameObject Locked;

        public GameObject CheckIcon;
        public Material GrayUI;
        private Material _grayMat;

        private JToken _token;

        /// <summary>
        /// Reset to true on every UpdateCell; only a numeric token can set it false, so a string
        /// token is always selectable.
        /// </summary>
        private bool _unlock;

        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            _token = JToken.Create(data);
            _unlock = true;
            InitHeard();
        }

        public void OnClickSelf()
        {
            if (!_unlock)
            {
                CommonTip.Show(LocalizedUtil.T("AVATAR_LOCKED"));
                return;
            }

            // Clicking the avatar already in use does nothing.
            if (_token == GameClient.Client.Ins.Player.Me.Avatar)
            {
                return;
            }

            GameClient.Client.Ins.Player.ChangeAvatar(_token,GameClient.Client.Ins.Player.Me.AvatarFrame,GameClient.Client.Ins.Player.Me.AvatarBG);

            foreach (var info in GameClient.Client.Ins.Player.AvatarInfoList)
            {
                // Entries whose Heard matches the current frame or background are left alone. Of
                // the rest, the one matching the chosen token gets Use() and every other gets
                // Reset().
                if (info.Data.Heard != GameClient.Client.Ins.Player.Me.AvatarFrame&&info.Data.Heard !=GameClient.Client.Ins.Player.Me.AvatarBG)
                {
                    if (info.Data.Heard != _token)
                    {
                        info.Reset();
                    }
                    else
                    {
                        info.Use();
                    }
                }
            }
        }

        private void OnEnable()
        {
            GameClient.PlayerModule.EventOnChangeAvatar.Register(OnEvent);
        }

        private void OnDisable()
        {
            GameClient.PlayerModule.EventOnChangeAvatar.Remove(OnEvent);
        }

        private void OnEvent(GameClient.ClientEvent eve, params object[] args)
        {
        
            if (_token == GameClient.Client.Ins.Player.Me.Avatar) {
                CheckIcon.SetActive(true);
            } else {
                if (CheckIcon.activeSelf)
                {
                    CheckIcon.SetActive(false);
                }
            }
        }

        private void InitHeard()
        {
            // All badges are hidden first, so a recycled cell never keeps the previous item's
            // badge.
            Locked.SetActive(false);
            GoogleHeard.SetActive(false);
            FBHeard.SetActive(false);
            if (_token.IsString)
            {
                GameClient.Client.Ins.Player.LoadWebImage(_token.OptString(), Heard,
                    sprite => { Heard.sprite = sprite; });
                // The type string picks the badge: "facebook" shows FBHeard only, "googleplay"
                // shows GoogleHeard only, and any other value shows neither.
                var type = GameClient.Client.Ins.Player.GetAvatarType(_token.OptString());
                GoogleHeard.SetActive(type == "googleplay");
                FBHeard.SetActive(type == "facebook");
            }
            else if (_token.IsNumber)
            {
                
                _unlock = GameClient.Client.Ins.Player.AvatarIsUnlock(_token.OptInt());
                // If the Icon lookup yields null, the sprite is left null.
                Heard.sprite = GameClient.Client.Ins.Icon[_token.OptInt()]?.GetIcon();
                
            }
           
            Locked.SetActive(!_unlock);
            CheckIcon.SetActive(GameClient.Client.Ins.Player.CheckAvatar(_token));
            if (Locked.activeSelf)
            {
                // The gray material is instantiated once per cell and then reused. Setting the
                // material to null on unlocked items puts the Image back to its default.
                if (_grayMat == null)
                {
                    _grayMat = Instantiate(GrayUI);
                }

                Heard.material = _grayMat;
            }
            else
            {
                Heard.material = null;
            }
        }
    }
}
