/*
 * Describes the star-design activity module. It holds the current room and its decoration and trim
 * bags keyed by int id, and offers lookups and edits of walls, decorate positions and bag items.
 */
using System;
using System.Collections.Generic;

namespace GameClient
{
    public interface IHomeStarDesignModule
    {
        RoomInfo CurActivityRoomInfo { get;set; }
        Dictionary<int, DecorateItemBagInfo> ActivityDecorateBag { get;set; }
        Dictionary<int, TrimBagInfo> ActivityTrimBag { get;set; }
        StarDesignData GetCurActivityData();
        /// <summary>
        /// Gives its yes-or-no answer through callBack rather than a return value.
        /// </summary>
        void IsCanDesiRoom(Action<bool> callBack);
        RoomInfo CreateRoomInfo();
        WallInfo GetWallInfo(int wallID);
        DecoratePosInfo GetDecoratePosInfo(int decoratePosID);
        void ChangeDecoratePosItem(int decotatePosID,int decorateItemID);
        void CreateActivityBag();
        DecorateItemBagInfo GetDecorateItemBagInfo(int decorateID);
        TrimBagInfo GetTrimItemBagInfo(int trimID);
    }
}
