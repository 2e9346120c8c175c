/*
 * Renders one guild chat message inside a list cell by picking one of three prefab variants: the
 * player's own message, another member's message, or a system line. GuildChatItem.SetData chooses
 * the variant from the message type and sender. For player messages it hands off to
 * GuildChatItemInfo.SetData, which fills in the avatar, frame, time, name and text.
 */
using UnityEngine;
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.DataHelpers;
using Com.TheFallenGames.OSA.CustomAdapters.GridView;
using UnityEngine.UI;
using GameClient;
using GameClient.Guild;
using Com.TheFallenGames.OSA.Util;
using OSA;

namespace UI
{
    public class GuildChatItem : SimpleCellView
    {
        /// <summary>
        /// Holds the last message passed to SetData; only SetData reads it.
        /// </summary>
        ChatMsg chatMsg = null;

        [Header("自己")]
        public GuildChatItemInfo selfItem;
        [Header("别人")]
        public GuildChatItemInfo otherItem;
        [Header("系统消息")]
        public Text systemItemText;
        public override void UpdateCell(CellViewsHolder holder, object data)
        {
            // Only the base update runs here; the cell's content is filled by a separate SetData
            // call.
            base.UpdateCell(holder, data);

        }
        public void SetData(ChatMsg _msg)
        {
            chatMsg = _msg;
            // All three variants are hidden first, so a recycled cell never keeps a leftover
            // variant. A type other than Normal or SystemInfo leaves the cell blank.
            selfItem.gameObject.SetActive(false);
            otherItem.gameObject.SetActive(false);
            systemItemText.gameObject.SetActive(false);
            switch (chatMsg.type)
            {
                case ChatMsgType.Normal:
                    // A sender uid equal to the local player's ID uses the self layout; every
                    // other sender uses the other layout.
                    if (chatMsg.uid == Client.Ins.Player.Me.ID)
                    {
                        selfItem.gameObject.SetActive(true);
                        selfItem.SetData(chatMsg);
                    }
                    else
                    {
                        otherItem.gameObject.SetActive(true);
                        otherItem.SetData(chatMsg);
                    }
                    break;
                case ChatMsgType.SystemInfo:
                    systemItemText.gameObject.SetActive(true);
                    systemItemText.text = chatMsg.msg;
                    break;
            }

        }
    }
    public class GuildChatItemInfo : MonoBehaviour
    {
        public Image avatar;
        public Image avatarFrame;
        public Text time;
        public Text userName;
        public Text msgText;

        public void SetData(ChatMsg msg)
        {
            Client.Ins.Player.LoadAvatar(avatar, msg.player.Avatar);
            Client.Ins.Player.LoadAvatarFrame(avatarFrame, msg.player.AvatarFrame);
            // sendTime is converted with SUtility.Stamp_StampToTime and shown through ToString, so
            // the format comes from that return type.
            time.text = SUtility.Stamp_StampToTime(msg.sendTime).ToString();
            userName.text = msg.player.Name;
            msgText.text = msg.msg;
        }
    }
}
