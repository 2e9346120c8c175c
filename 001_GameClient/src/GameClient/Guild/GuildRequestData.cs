/*
 * Models one guild join request or invite seen from the local player's side. It can be built from
 * a server JSON object or directly when the player sends a request, in which case it starts in
 * Waiting. The request type, the state and whether the player sent it together choose a localized
 * action text, a status text and their colors. SetActionString and SetStateString write these into
 * a UI Text. Any state change away from Waiting raises GuildModule.OnRequstDataStateChanged.
 */
using UnityEngine;
using XPlugin.Data.Json;
using UnityEngine.UI;

namespace GameClient.Guild
{
    public class GuildRequestData
    {
        private GuildRequestState _state;
        public GuildRequestState CurrentState
        {
            get => _state;
            set
            {
                // The flag is read before the assignment, so the event fires only on leaving
                // Waiting. Changes between other states, or into Waiting, stay silent.
                var isLastWaiting = _state == GuildRequestState.Waiting && value != GuildRequestState.Waiting;
                _state = value;
                if (isLastWaiting) GuildModule.OnRequstDataStateChanged.Trigger();
            }
        }

        public BaseUserInfo UserInfo;

        public bool SendByMe;

        /// <summary>
        /// Both colors are built from 0–255 channel values divided by 255, because Color takes
        /// components from 0 to 1.
        /// </summary>
        private Color greenColor = new Color(70f / 255, 178f / 255, 25f / 255);
        private Color brownColor = new Color(181f / 255, 121f / 255, 51f / 255);

        public GuildRequestData(GuildRequestType type, JObject json, bool sendByMe)
        {
            RequestType = type;
            // The state is assigned through the property, so this can raise the change event if
            // _state already held Waiting.
            CurrentState = json["state"].OptEnum(GuildRequestState.None);
            var userInfoJson = json["user"].OptObject(null);
            // The user and guild parts are optional, so either UserInfo or GuildInfo can stay null
            // when its key is absent.
            if (userInfoJson != null)
            {
                UserInfo = new BaseUserInfo(userInfoJson);
            }

            var guildInfoJson = json["guild"].OptObject(null);
            if (guildInfoJson != null)
            {
                GuildInfo = new GuildData(guildInfoJson);
            }

            SendByMe = sendByMe;
        }

        public GuildRequestData(GuildRequestType type,GuildData guildData,BaseUserInfo userInfo,bool sendByMe) {
            RequestType = type;
            // A request made locally always starts out Waiting, with no server reply yet.
            CurrentState = GuildRequestState.Waiting;
            UserInfo = userInfo;
            SendByMe = sendByMe;
            GuildInfo = guildData;
            
        }
        public GuildData GuildInfo;

        public GuildRequestType RequestType;
        private string GetActionString()
        {
            var result = "";
            // The text depends on the type, the state and the sender. A request received by the
            // player uses one key for every state, and so does an invite received by the player. A
            // state not listed here returns an empty string.
            switch (RequestType)
            {
                case GuildRequestType.Request:
                    switch (CurrentState)
                    {
                        case GuildRequestState.Waiting:
                            result = SendByMe ? LocalizedUtil.T("GAMECLIENT_GUILD_GUILDREQUESTDAT_GETACTIONSTRING") : LocalizedUtil.T("GAMECLIENT_GUILD_GUILDREQUESTDAT_GETACTIONSTRING");
                            break;
                        case GuildRequestState.Accepted:
                            result = SendByMe ? LocalizedUtil.T("GAMECLIENT_GUILD_GUILDREQUESTDAT_GETACTIONSTRING_1") : LocalizedUtil.T("GAMECLIENT_GUILD_GUILDREQUESTDAT_GETACTIONSTRING");
                            break;
                        case GuildRequestState.Refused:
                            result = SendByMe ? LocalizedUtil.T("GAMECLIENT_GUILD_GUILDREQUESTDAT_GETACTIONSTRING_2") : LocalizedUtil.T("GAMECLIENT_GUILD_GUILDREQUESTDAT_GETACTIONSTRING");
                            break;
                    }

                    break;
                case GuildRequestType.Invite:
                    switch (CurrentState)
                    {
                        case GuildRequestState.Waiting:
                            result = SendByMe ? LocalizedUtil.T("GAMECLIENT_GUILD_GUILDREQUESTDAT_GETACTIONSTRING_3") : LocalizedUtil.T("GAMECLIENT_GUILD_GUILDREQUESTDAT_GETACTIONSTRING_4");
                            break;
                        case GuildRequestState.Accepted:
                            result = SendByMe ? LocalizedUtil.T("GAMECLIENT_GUILD_GUILDREQUESTDAT_GETACTIONSTRING_5") : LocalizedUtil.T("GAMECLIENT_GUILD_GUILDREQUESTDAT_GETACTIONSTRING_4");
                            break;
                        case GuildRequestState.Refused:
                            result = SendByMe ? LocalizedUtil.T("GAMECLIENT_GUILD_GUILDREQUESTDAT_GETACTIONSTRING_6") : LocalizedUtil.T("GAMECLIENT_GUILD_GUILDREQUESTDAT_GETACTIONSTRING_4");
                            break;
                    }

                    break;
            }

            return result;
        }

        private string GetStateString()
        {
            var result = "";
            // Waiting has no status text, and neither does anything the player sent. Only received
            // items show an accepted or refused label.
            switch (RequestType)
            {
                case GuildRequestType.Request:
                    switch (CurrentState)
                    {
                        case GuildRequestState.Waiting:
                            result = "";
                            break;
                        case GuildRequestState.Accepted:
                            result = SendByMe ? "" : LocalizedUtil.T("GAMECLIENT_GUILD_GUILDREQUESTDAT_GETSTATESTRING");
                            break;
                        case GuildRequestState.Refused:
                            result = SendByMe ? "" : LocalizedUtil.T("GAMECLIENT_GUILD_GUILDREQUESTDAT_GETSTATESTRING_1");
                            break;
                    }

                    break;
                case GuildRequestType.Invite:
                    switch (CurrentState)
                    {
                        case GuildRequestState.Waiting:
                            result = "";
                            break;
                        case GuildRequestState.Accepted:
                            result = SendByMe ? "" : LocalizedUtil.T("GAMECLIENT_GUILD_GUILDREQUESTDAT_GETSTATESTRING");
                            break;
                        case GuildRequestState.Refused:
                            result = SendByMe ? "" : LocalizedUtil.T("GAMECLIENT_GUILD_GUILDREQUESTDAT_GETSTATESTRING_1");
                            break;
                    }

                    break;
            }

            return result;
        }

        private Color GetActionStringColor()
        {
            switch (CurrentState)
            {
                case GuildRequestState.Waiting:
                case GuildRequestState.Accepted:
                    return greenColor;
                case GuildRequestState.Refused:
                    // A refused item turns grey, except for an invite the player received, which
                    // stays green.
                    if (RequestType == GuildRequestType.Invite && !SendByMe)
                    {
                        return greenColor;
                    }

                    return Color.grey;
            }

            // States not listed, such as None, take the same color as Waiting.
            return greenColor;
        }

        private Color GetStateStringColor()
        {
            switch (CurrentState)
            {
                case GuildRequestState.Waiting:
                case GuildRequestState.Accepted:
                    return brownColor;
                case GuildRequestState.Refused:
                    return Color.grey;
            }

            return brownColor;
        }

        public void SetActionString(Text text)
        {
            // The text and its color come from separate helpers that branch on the same state, so
            // changing one state's wording or color means updating both.
            text.text = GetActionString();
            text.color = GetActionStringColor();
        }

        public void SetStateString(Text text)
        {
            text.text = GetStateString();
            text.color = GetStateStringColor();
        }
    }
}
