/*
 * Holds guild help requests in two shapes: GuildHelpData, built locally with a per-request target
 * count from the guild settings, and GuildHelpInfo, parsed from a server JSON object. Both set an
 * icon the same way: crop requests look up the item table and use that entry's ItemID, order-speed
 * requests use one fixed sprite ID, and any other type uses the stored item id directly as the
 * sprite ID. GuildHelpInfo also resizes the image to fit the rect it already has.
 */
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;

namespace GameClient
{
    /// <summary>
    /// 公会帮助数据
    /// </summary>
    public class GuildHelpData
    {
        public GuildHelpType type;
        public int itemId;
        public long finishTime;// 订单完成时间 升序排序
        public int gameInfoUid;//建造物剩余时间唯一ID
        public int targetCount;

        public GuildHelpData(GuildHelpType _type, int _itemId,long _finishTime, int _infoUid)
        {
            type = _type;
            itemId = _itemId;
            finishTime = _finishTime;
            gameInfoUid = _infoUid;
            // Crop requests take requestCropCountOnce and every other type takes
            // requestSpeedCountOnce, read from the guild module when the object is built.
            targetCount = type == GuildHelpType.Crop? Client.Ins.Guild.requestCropCountOnce: Client.Ins.Guild.requestSpeedCountOnce;
        }

        public void LoadIcon(Image image)
        {
            if(type == GuildHelpType.Crop)
            {               
                // For crops, itemId is a key into the item table rather than a sprite ID; the
                // sprite comes from that entry's ItemID.
                ItemData item = Client.Ins.Item[itemId];
                image.sprite = Singleton<Utility>.Ins.GetSpriteByID(item.ItemID);
            }
            else if(type == GuildHelpType.OrderSpeed)
            {
                image.sprite = Singleton<Utility>.Ins.GetSpriteByID(10820);
            }
            else
            {
                image.sprite = Singleton<Utility>.Ins.GetSpriteByID(itemId);
            }
        }
    }

    /// <summary>
    /// 公会帮助详细数据
    /// </summary>
    public class GuildHelpInfo
    {
        public GuildHelpType requestType;
        public BaseUserInfo userInfo;
        public int targetItemId;//目标物品id
        public int targetItemCount;//需要目标物品数量
        public int helpCount;// 已完成帮助数量
        public int collectCount;// 已经被收集的数量
        public long requestTime;// 成单时间用于排序

        public int itemUid;
        public int id;//成员ID
        public int uid;

        public bool canHelp;//建造物剩余时间是否足够帮助0:不足 1:足够
        public bool isMe
        {
            get
            {
                if (userInfo == null)
                {
                    return false;
                }
                return userInfo.ID == Client.Ins.Player.Me.ID;
            }
        }

        public GuildHelpInfo(JObject json)
        {
            // userInfo is filled from the same JSON, then its ID is overwritten with uid, which
            // isMe compares against the local player.
            userInfo = new BaseUserInfo(json);
            userInfo.ID = json["uid"].AsInt();
            requestType = json["type"].AsEnum<GuildHelpType>();
            targetItemId = json["itemId"].AsInt();
            targetItemCount = json["count"].AsInt();
            helpCount = json["helpCount"].AsInt();
            collectCount = json["collectCount"].AsInt();
            requestTime = json["requestTime"].AsLong();
            // itemUid falls back to 0 and canHelp to true when their keys are absent.
            itemUid = json["itemUid"].OptInt(0);
            id = json["id"].AsInt();
            uid = json["uid"].AsInt();
            canHelp = json["canUse"].OptBool(true);
        }


        public void LoadIcon(Image image)
        {
            if (requestType == GuildHelpType.Crop)
            {
                ItemData item = Client.Ins.Item[targetItemId];
                image.sprite = Singleton<Utility>.Ins.GetSpriteByID(item.ItemID);
                SetNativeSize(image);
            }
            else if (requestType == GuildHelpType.OrderSpeed)
            {
                image.sprite = Singleton<Utility>.Ins.GetSpriteByID(10820);
                SetNativeSize(image);
            }
            else
            {
                image.sprite = Singleton<Utility>.Ins.GetSpriteByID(targetItemId);
                SetNativeSize(image);
            }
         
        }

        private void SetNativeSize(Image image)
        {
            // The current rect is read before sizeDelta changes, so the sprite is fitted against
            // the size the image already has.
            var rec = image.rectTransform.rect;
            image.GetComponent<RectTransform>().sizeDelta = UI.ImageScaleHelper.GetImageSizeWithLimit(image.sprite, new Vector2(rec.width, rec.height), false);
        }
    }


}
