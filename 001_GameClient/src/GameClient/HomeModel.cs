/*
 * Holds the player's home state: the unlock flag, the set of newly obtained decoration IDs, the
 * NPC cake counter, the saved camera size, and a value object with rooms, bags, level and exp.
 * InitJson and InitProtobuf load that state, and ToJsonValue and ToProtobuf write it back. Both
 * loaders apply a one-time conversion of exp from an older per-level table into the configured
 * level table. Lookup helpers create room, decoration position, wall and bag entries on first
 * access. They switch to the friend dictionaries while Vo.isNoMyHome is set, so the same calls
 * serve both the player's own home and a visited home. Most changes end with
 * Client.Ins.SetAndSaveLocalUploadTime on the home model.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Sprites;
using UnityEngine.Tilemaps;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Pathfinding;
using TMPro;
using Game;

using XPlugin.Data.Json;
using XPlugin.Security;
using System.Linq;
using Google.Protobuf;
using GameClient;

namespace GameClient
{
	/// <summary>
	/// 家园Model
	/// </summary>
    public class HomeModel : BaseModel
    {
		public readonly HomeVo Vo = new HomeVo();//vo
		public readonly HomeProxy Proxy = new HomeProxy();//Proxy
		public readonly HomeConfig Config = new HomeConfig();//配置
		
		#region Init

		public HomeModel()
		{
			// Hands the value object, proxy and config to the base model; HomeProxy.GetVo reads
			// the value object back through Client.Ins.Home rather than this field.
			RegisterVPC(Vo, Proxy, Config);
		}

		public override void InitJson(JObject json)
		{
			// Missing keys fall back to the defaults passed here: Unlock 0 means locked, and
			// NewCoverOldHomeExp defaults to true, so a save without that key gets the exp
			// conversion below.
			IsHomeUnlock = json["Unlock"].OptInt(0) != 0;

			NewCoverOldHomeExp = json["NewCoverOldHomeExp"].OptBool(true);

			var newTagsData = json["NewTags"].OptArray();
			// A new set is built on every load, so tags from an earlier load never carry over.
			NewDecorateTags = new ObservableHashSet<int>(ObserveType.Home);
			foreach (var item in newTagsData)
			{
				NewDecorateTags.Add(item.OptInt(0));
			}

			NPCCakeNum = json["NPCCakeNum"].OptInt(0);
			var eatNpcCakeTimeStamp = json["EatNPCCakeTime"].OptLong(0);
			EatNPCCakeTime = SUtility.Stamp_StampToTime(eatNpcCakeTimeStamp);
			// Runs only after both the count and the timestamp are set, because it adds the cakes
			// recovered since EatNPCCakeTime and may overwrite both.
			RefreshNPCCakeNum();

			var dataJson = json["HomeData"].OptObject();
			Vo.InitData(dataJson);

			//处理家园等级变化后导致经验变化
			if (NewCoverOldHomeExp)
			{
				// The flag is cleared first so it is saved as false, and the conversion runs only
				// once per save.
				NewCoverOldHomeExp = false;
				int OldTotalExp = 0;
				for (var i = 1; i < Vo.Level; i++)
				{
					OldTotalExp += oldExp[i - 1];
				}
				OldTotalExp += Vo.Exp;
				int newLevel = 1;
				foreach (var item in Config.HomeLevelList)
				{
					if (OldTotalExp - item.MaxExp <= 0)
					{
						break;
					}
					OldTotalExp -= item.MaxExp;
					newLevel++;
				}
				Vo.Level = newLevel;
				Vo.Exp = OldTotalExp;
			}

			SavedCameraSize = json["CameraSize"].OptFloat(0);
		}

		public override void InitProtobuf(Google.Protobuf.ByteString msg)
		{
			// ExchangePoint 100 and Level 1 are seeded before the merge. A null or empty message
			// yields a level-1 home with 100 points, and proto3 fields absent from msg keep these
			// values.
			var pbMsg = new Auth.PbHome { ExchangePoint = 100, Level = 1 };
			if(msg != null)
				pbMsg.MergeFrom(msg);

			IsHomeUnlock = pbMsg.IsHomeUnlock;
			// Unlike the JSON path, a message without this field reads as false, so the exp
			// conversion below is skipped for it.
			NewCoverOldHomeExp = pbMsg.NewCoverOldHomeExp;
			NewDecorateTags = new ObservableHashSet<int>(ObserveType.Home);
			if (pbMsg.NewTags != null)
			{
				foreach (var item in pbMsg.NewTags)
				{
					NewDecorateTags.Add(item);
				}
			}
			NPCCakeNum = pbMsg.NPCCakeNum;
			long eatNpcCakeTimeStamp = pbMsg.EatNPCCakeTime;
			EatNPCCakeTime = SUtility.Stamp_StampToTime(eatNpcCakeTimeStamp);
			RefreshNPCCakeNum();

			Vo.InitProtobuf(pbMsg);

			//处理家园等级变化后导致经验变化
			if (NewCoverOldHomeExp)
			{
				NewCoverOldHomeExp = false;
				int OldTotalExp = 0;
				for (var i = 1; i < Vo.Level; i++)
				{
					OldTotalExp += oldExp[i-1];
				}
				OldTotalExp += Vo.Exp;
				int newLevel = 1;
				foreach (var item in Config.HomeLevelList)
				{
					if (OldTotalExp - item.MaxExp <= 0)
					{
						break;
					}
					OldTotalExp -= item.MaxExp;
					newLevel++;
				}
				Vo.Level = newLevel;
				Vo.Exp = OldTotalExp;
			}

			SavedCameraSize = pbMsg.CameraSize;
		}

		public override EDataType GetDataType()
		{
			return EDataType.HomeData;
		}

		public override string ToJsonKey()
		{
			return "Home";
		}

		public override JObject ToJsonValue()
		{
			var json = new JObject();
			// Keys and encodings mirror InitJson: the unlock flag is written as 1/0 and the cake
			// time as a timestamp, so a save reloads to the same state.
			json["Unlock"] = IsHomeUnlock ? 1 : 0;
			json["NewCoverOldHomeExp"] = NewCoverOldHomeExp;
			var newTagsData = new JArray();
			foreach (var tag in NewDecorateTags)
			{
				newTagsData.Add(tag);
			}
			json["NewTags"] = newTagsData;

			json["NPCCakeNum"] = NPCCakeNum;
			json["EatNPCCakeTime"] = SUtility.Stamp_TimeToStamp(EatNPCCakeTime);

			json["HomeData"] = Vo.ToJson();

			json["CameraSize"] = SavedCameraSize;

			return json;
		}

		public override IMessage ToProtobuf()
		{
			// The value object builds the message, and the model-level fields are added on top;
			// NewTags is appended to whatever repeated entries that message already holds.
			var pbMsg = Vo.ToProtobuf();
			pbMsg.IsHomeUnlock = IsHomeUnlock;
			pbMsg.NewCoverOldHomeExp = NewCoverOldHomeExp;
			foreach (var item in NewDecorateTags)
			{
				pbMsg.NewTags.Add(item);
			}
			pbMsg.NPCCakeNum = NPCCakeNum;
			pbMsg.EatNPCCakeTime = SUtility.Stamp_TimeToStamp(EatNPCCakeTime);
			pbMsg.CameraSize = SavedCameraSize;
			return pbMsg;
		}

		/// <summary>
		/// 解锁家园功能
		/// </summary>
		public void UnlockHomeFunction()
		{
			IsHomeUnlock = true;
			// The null-conditional lets the flag be set even when no HomeTileManager instance
			// exists yet.
			Singleton<HomeTileManager>.Ins?.home.RefreshState();
		}

		#endregion Init

		#region 数据
		/// <summary>
		/// Static events are shared by every HomeModel instance, and listeners subscribe without
		/// needing a model reference.
		/// </summary>
		public static readonly ClientEvent EventOnHomeAndUILoadFinish = new ClientEvent();
		public static readonly ClientEvent EventOnRoomChange = new ClientEvent();
		public static readonly ClientEvent EventOnRefreshLevelAndExp = new ClientEvent();
		public static readonly ClientEvent EventOnRefreshEatCakeNum = new ClientEvent();
		public static readonly ClientEvent EventHideTips = new ClientEvent();
		public static readonly ClientEvent EventRefreshPreposeUnlockBtn = new ClientEvent();
		public static readonly ClientEvent EventRefreshPrenontation = new ClientEvent();
		public bool IsHomeUnlock = false;
		public bool NewCoverOldHomeExp = true;
		public ObservableHashSet<int> NewDecorateTags;
		/// <summary>
		/// Exp needed to leave each level under the previous table, with index 0 for level 1; only
		/// the conversion in the two loaders reads it.
		/// </summary>
		private int[] oldExp = new int[] { 85, 170, 260, 355, 455, 560, 670, 830, 9999, 9999, 9999 };
		public const int TerracePosID = 1801004;// 露台的装饰位ID
		/// <summary>
		/// Seconds per cake, 14400 s = 4 hours.
		/// </summary>
		public const float RecoveryOneCakeTime = 14400; // 恢复一个蛋糕需要的时间
		public int NPCCakeNum;
		public DateTime EatNPCCakeTime;
		/// <summary>
		/// Upper bound of the NPC cake count, used by RefreshNPCCakeNum and by GetMaxCakeNum inside
		/// an NPC home.
		/// </summary>
		public const int NPCCakeMaxNum = 6;
		public float SavedCameraSize;
		#endregion 数据

		#region 玩家数据
		/// <summary>
		/// 获得房间数据
		/// </summary>
		/// <param name="ID"></param>
		/// <returns></returns>
		public RoomData GetRoomData(int ID)
		{
			// Returns null with an error log for unknown IDs; GetRoomInfo dereferences the result
			// when it creates a room.
			if (Config.RoomDataDict.ContainsKey(ID))
				return Config.RoomDataDict[ID];
			Debug.LogError("数值表未找到对应的房间：" + ID);
			return null;
		}

		/// <summary>
		/// 获得房间序列化数据
		/// </summary>
		/// <param name="ID"></param>
		/// <returns></returns>
		public RoomInfo GetRoomInfo(int ID)
		{
			// In a visited home, unknown rooms get an empty entry in the friend dictionary and
			// nothing is unlocked or saved.
			if (Vo.isNoMyHome)
			{
				if (Vo.FriendRoomInfoDict.ContainsKey(ID))
					return Vo.FriendRoomInfoDict[ID];
				var FriendRoomInfo = new RoomInfo(ID);
				Vo.FriendRoomInfoDict.Add(ID, FriendRoomInfo);
				return FriendRoomInfo;
			}
			if (Vo.RoomInfoDict.ContainsKey(ID))
			{
				return Vo.RoomInfoDict[ID];
			}
			else
			{
				RoomInfo me = new RoomInfo(ID);
				Vo.RoomInfoDict.Add(ID, me);

				// The unlock check runs only when the entry is first created; a room already in
				// the dictionary is returned as stored, even if locked.
				if (Vo.Level >= GetRoomData(ID).UnlockLevel)
				{
					Debug.Log("解锁房间");
					me.IsUnlock = true;
					StatEvent.Room_Unlock?.Trigger("room_unlock_id", me.RoomID);
					Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Home);
				}

				return me;
			}
		}

		/// <summary>
		/// 检查一个未知大类的ID是否属于装饰物（装饰物or墙or地板）
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public bool IsUnknownIDDecorateItem(int id)
		{
			// IDs below 1100000 are decoration items, 1100000–1109999 are floor trims, and
			// 1110000–1119999 are wall trims; other methods treat any ID that is not a decoration
			// item as a trim.
			return id < 1100000;
		}
		public bool IsUnknownIDTrimFloor(int id)
		{
			return id >= 1100000 && id < 1110000;
		}
		public bool IsUnknownIDTrimWall(int id)
		{
			return id >= 1110000 && id < 1120000;
		}

		/// <summary>
		/// 获取一个未知大类的ID的图片
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public Sprite GetImageByUnknownID(int id, string from = null)
		{
			if (IsUnknownIDDecorateItem(id))
				return GetDecorateItemData(id).GetThumbnail();
			// Passes "UI" only when from equals "UI"; any other value, including null, reaches
			// GetResourceSprite as null.
			if (from != null && from == "UI")
				return GetTrimData(id).GetResourceSprite(0, false, from);
			return GetTrimData(id).GetResourceSprite(0, false, null);
		}

		/// <summary>
		/// 为未知大类ID且属于装饰物的ID创建一个物件
		/// </summary>
		/// <param name="id"></param>
		public void AddUnknownTypeDecorate(int id, Action successCB = null)
		{
			if (IsUnknownIDDecorateItem(id))
				AddOneDecorate(id, successCB);
			else
				AddOneTrim(id, successCB);
		}

		/// <summary>
		/// 装饰物添加一个
		/// </summary>
		/// <param name="DecorateID"></param>
		public void AddOneDecorate(int DecorateID, Action successCB = null)
		{
			// The count is raised before the check, so TotalNum == 1 means this is the first copy
			// ever owned and only then is it tagged as new.
			CreateDecorateItemInfo(DecorateID);
			if (GetDecorateItemBagInfo(DecorateID).TotalNum == 1)
			{
				AddNewDecorateTag(DecorateID);
			}
			successCB?.Invoke();
			EventOnRefreshLevelAndExp?.Trigger();
			Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Home);
		}

		/// <summary>
		/// 自由装饰添加一个
		/// </summary>
		/// <param name="TrimID"></param>
		public void AddOneTrim(int TrimID, Action successCB = null)
		{
			// Same flow as AddOneDecorate, but on the trim bag.
			GetTrimBagInfo(TrimID).AddNum(1);
			if (GetTrimBagInfo(TrimID).TotalNum == 1)
			{
				AddNewDecorateTag(TrimID);
			}
			successCB?.Invoke();
			EventOnRefreshLevelAndExp?.Trigger();
			Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Home);
		}

		/// <summary>
		/// 是否有新获得装饰物的标志
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public bool HasNewDecorateTag(int id)
		{
			return NewDecorateTags.Contains(id);
		}

		/// <summary>
		/// 新获得装饰物数量
		/// </summary>
		/// <returns></returns>
		public int GetNewDecorateTagNum()
		{
			return NewDecorateTags.Count;
		}

		/// <summary>
		/// 添加新获得装饰物的标志
		/// </summary>
		/// <param name="id"></param>
		public void AddNewDecorateTag(int id)
		{
			// A repeated tag is logged as an error and left as it is.
			if (NewDecorateTags.Contains(id))
            {
				Debug.LogError("重复添加");
				return;
            }				
			NewDecorateTags.Add(id);
		}

		/// <summary>
		/// 移除新获得装饰物的标志
		/// </summary>
		/// <param name="id"></param>
		public void RemoveNewDecorateTag(int id)
		{
			if (NewDecorateTags.Contains(id))
			{
				NewDecorateTags.Remove(id);
			}
		}

		/// <summary>
		/// 初始化背包中物品的New状态
		/// </summary>
		public void InitDecorateItemNewTag()
		{
			InitDecorateItemNewTag(Vo.DecorateItemBagInfoDict.Values);
		}
		public void InitDecorateItemNewTag(ICollection<DecorateItemBagInfo> decorateItems)
		{
			// Sets NewTag both ways, so items whose tag was removed are cleared in the same pass.
			foreach (var decorateItem in decorateItems)
			{
				if (HasNewDecorateTag(decorateItem.DecorateItemID))
				{
					decorateItem.NewTag = true;
				}
				else
				{
					decorateItem.NewTag = false;
				}
			}
		}

		/// <summary>
		/// 初始化背包中物品的New状态
		/// </summary>
		public void InitTrimItemNewTag()
		{
			InitTrimItemNewTag(Vo.TrimBagInfoDict.Values);
		}
		public void InitTrimItemNewTag(ICollection<TrimBagInfo> trimItems)
		{
			foreach (var trimItem in trimItems)
			{
				if (HasNewDecorateTag(trimItem.TrimID))
				{
					trimItem.NewTag = true;
				}
				else
				{
					trimItem.NewTag = false;
				}
			}
		}

		/// <summary>
		/// 获得固定装饰位数据
		/// </summary>
		/// <param name="ID"></param>
		/// <returns></returns>
		public DecoratePosData GetDecoratePosData(int ID)
		{
			if (Config.DecoratePosDataDict.ContainsKey(ID))
				return Config.DecoratePosDataDict[ID];
			Debug.LogError("数值表未找到对应的固定装饰位：" + ID);
			return null;
		}

		/// <summary>
		/// 获得固定装饰位序列化数据
		/// </summary>
		/// <param name="decotatePosID"></param>
		/// <returns></returns>
		public DecoratePosInfo GetDecoratePosInfo(int decotatePosID)
		{
			// Finds the owning room through the config map, so GetRoomInfo may create and unlock
			// that room as a side effect before the position entry is created.
			var info = GetRoomInfo(Config.DecoratePosID2RoomID[decotatePosID]);
			if (info.DecoratePosInfoDict.ContainsKey(decotatePosID))
				return info.DecoratePosInfoDict[decotatePosID];
			var myInfo = new DecoratePosInfo(decotatePosID);
			info.DecoratePosInfoDict.Add(decotatePosID, myInfo);
			return myInfo;
		}

		/// <summary>
		/// 解锁固定装饰位
		/// </summary>
		/// <param name="decoratePosID"></param>
		public void UnlockDecoratePos(int decoratePosID, Action cb = null)
		{
			Debug.Log("解锁固定装饰");
			var data = GetDecoratePosData(decoratePosID);
			var info = GetDecoratePosInfo(decoratePosID);
			info.IsUnlock = true;

			// Wall IDs of zero or below are skipped.
			foreach (var wallID in data.UnlockWall)
			{
				if (wallID > 0)
				{
					GetWallInfo(wallID).IsUnlock = true;
				}
			}
			EventRefreshPreposeUnlockBtn?.Trigger();

			// Adds one copy of the default item and then marks one copy as placed, so the default
			// item ends up on the position. Unlike AddOneDecorate, no new tag or level/exp event
			// is raised here.
			CreateDecorateItemInfo(data.DefaultItem);
			info.DecorateItemID = data.DefaultItem;
			GetDecorateItemBagInfo(info.DecorateItemID).ChangeLeftNum(-1);
			cb?.Invoke();
			Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Home);
			// The terrace position also calls Client.Ins.CheckUploadData after the save.
			if(decoratePosID== TerracePosID)
			{
				Client.Ins.CheckUploadData();
			}
		}

		/// <summary>
		/// 更换固定装饰位上的物品
		/// </summary>
		/// <param name="decotatePosID"></param>
		/// <param name="decorateItemID"></param>
		public void ChangeDecoratePosItem(int decotatePosID, int decorateItemID)
		{
			var info = GetDecoratePosInfo(decotatePosID);
			int oldDlecorateItemID = info.DecorateItemID;
			info.DecorateItemID = decorateItemID;
			// Returns one copy of the old item to the bag and takes one copy of the new item, so
			// each bag's left count stays consistent with what is placed.
			GetDecorateItemBagInfo(oldDlecorateItemID).ChangeLeftNum(1);
			GetDecorateItemBagInfo(decorateItemID).ChangeLeftNum(-1);
		}

		/// <summary>
		/// 获得装饰物数据
		/// </summary>
		/// <param name="ID"></param>
		/// <returns></returns>
		public DecorateItemData GetDecorateItemData(int ID)
		{
			if (Config.DecorateItemDataDict.ContainsKey(ID))
				return Config.DecorateItemDataDict[ID];
			Debug.LogError("数值表未找到对应的固定装饰位：" + ID);
			return null;
		}

		/// <summary>
		/// 获得对应装饰物背包数据
		/// </summary>
		/// <param name="decorateID"></param>
		/// <returns></returns>
		public DecorateItemBagInfo GetDecorateItemBagInfo(int decorateID, bool createNew = true)
		{
			// In a visited home a missing entry is always created, whatever createNew says; in the
			// player's own home, createNew false returns null instead.
			if (Vo.isNoMyHome)
			{
				if (!Vo.FriendDecorateItemBagInfoDict.ContainsKey(decorateID))
				{
					var FriendDecorateItemBagInfo = new DecorateItemBagInfo(decorateID);
					Vo.FriendDecorateItemBagInfoDict.Add(decorateID, FriendDecorateItemBagInfo);
					return FriendDecorateItemBagInfo;
				}
				return Vo.FriendDecorateItemBagInfoDict[decorateID];
			}

			if (Vo.DecorateItemBagInfoDict.ContainsKey(decorateID))
				return Vo.DecorateItemBagInfoDict[decorateID];
			if (createNew)
			{
				var DecorateItemBagInfo = new DecorateItemBagInfo(decorateID);
				Vo.DecorateItemBagInfoDict.Add(decorateID, DecorateItemBagInfo);
				return DecorateItemBagInfo;
			}
			return null;
		}

		/// <summary>
		/// 创造一个装饰物
		/// </summary>
		/// <param name="DecorateItemID"></param>
		public void CreateDecorateItemInfo(int DecorateItemID)
		{
			GetDecorateItemBagInfo(DecorateItemID).AddNum(1);
		}

		/// <summary>
		/// 获得墙壁序列化数据
		/// </summary>
		/// <param name="wallID"></param>
		/// <returns></returns>
		public WallInfo GetWallInfo(int wallID)
		{
			var info = GetRoomInfo(Config.WallID2RoomID[wallID]);
			if (info.WallInfoDict.ContainsKey(wallID))
				return info.WallInfoDict[wallID];
			var myInfo = new WallInfo(wallID);
			info.WallInfoDict.Add(wallID, myInfo);
			return myInfo;
		}

		/// <summary>
		/// 获得自由装饰物数据
		/// </summary>
		/// <param name="trimID"></param>
		/// <returns></returns>
		public TrimData GetTrimData(int trimID)
		{
			if (Config.TrimDataDict.ContainsKey(trimID))
				return Config.TrimDataDict[trimID];
			Debug.LogError("数值表未找到对应的自由装饰物：" + trimID);
			return null;
		}

		/// <summary>
		/// 获得对应自由装饰背包数据
		/// </summary>
		/// <param name="trimID"></param>
		/// <returns></returns>
		public TrimBagInfo GetTrimBagInfo(int trimID, bool createNew = true)
		{
			if (Vo.isNoMyHome)
			{
				if (!Vo.FriendTrimBagInfoDict.ContainsKey(trimID))
				{
					var FriendTrimBagInfo = new TrimBagInfo(trimID);
					Vo.FriendTrimBagInfoDict.Add(trimID, FriendTrimBagInfo);
					return FriendTrimBagInfo;
				}
				return Vo.FriendTrimBagInfoDict[trimID];
			}

			if (Vo.TrimBagInfoDict.ContainsKey(trimID))
			{
				return Vo.TrimBagInfoDict[trimID];
			}
			if (createNew)
			{
				var TrimBagInfo = new TrimBagInfo(trimID);
				Vo.TrimBagInfoDict.Add(trimID, TrimBagInfo);

				return TrimBagInfo;
			}
			return null;
		}

		/// <summary>
		/// 房屋是否在配表列表中
		/// </summary>
		/// <param name="level"></param>
		/// <returns></returns>
		public bool HaveLevel(int level)
		{
			// Valid levels are 1 through HomeLevelList.Count.
			return !(level <= 0 || level > Config.HomeLevelList.Count);
		}

		/// <summary>
		/// 获得房间等级列表的信息
		/// </summary>
		/// <param name="level"></param>
		/// <returns></returns>
		public HomeLevelData GetLevelData(int level)
		{
			// Levels are 1-based, so level 1 reads index 0. Only the upper bound is checked here;
			// HaveLevel checks both bounds.
			if (level > Config.HomeLevelList.Count)
			{
				Debug.LogError("等级超出范围，请检查配表");
				return null;
			}
			return Config.HomeLevelList[level - 1];
		}

		/// <summary>
		/// 获得繁荣度
		/// </summary>
		/// <returns></returns>
		public int GetProsperity()
		{
			// Total exp earned across all levels. Example: level 3 with MaxExp values 100 and 150
			// and Exp 40 gives 100+150+40 = 290.
			int allExp = 0;
			var level = Client.Ins.Home.Vo.Level;
			for (int i = 1; i < level; i++)
			{
				var data = Client.Ins.Home.GetLevelData(i);
				allExp += data.MaxExp;
			}
			allExp += Client.Ins.Home.Vo.Exp;
			return allExp;
		}

		/// <summary>
		/// 获得本家园本级最大经验值
		/// </summary>
		/// <returns></returns>
		public int GetMaxExp()
		{
			return GetLevelData(Vo.Level).MaxExp;
		}

		/// <summary>
		/// 家园升级
		/// </summary>
		public void UpgradeLevel()
		{
			// Leftover exp carries into the new level: Exp 130 with MaxExp 100 becomes Exp 30 at
			// the next level.
			var levelDataNow = GetLevelData(Vo.Level);
			Vo.Exp -= levelDataNow.MaxExp;
			Vo.Level++;
			Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Home);
			StatEvent.Manor_Level_Up?.Trigger("level_manor", Vo.Level, "main_level_now", Client.Ins.Experience.NowLevel);
		}

		/// <summary>
		/// 获得经验
		/// </summary>
		/// <param name="addition"></param>
		public void AddExp(int addition)
		{
			// Applies the VIP bonus as a multiplier and rounds up. Example: addition 10 with
			// HomeExpIncrease 0.15 gives 11.5, stored as 12. No event or save happens here.
			float increase = 1 + Client.Ins.Player.Me.VipLevel.Data.HomeExpIncrease;
			Vo.Exp += Mathf.CeilToInt(addition * increase);
		}

		/// <summary>
		/// 进入好友家园后初始数据
		/// </summary>
		public void SetFriendData(BaseUserInfo userInfo, JObject json)
		{
			// Setting isNoMyHome redirects room and bag lookups to the friend dictionaries until
			// BackToSelfHome clears it.
			Vo.isNoMyHome = true;
			Vo.CurHomeUserData = userInfo;
			Debug.Log(json);

			{
				Vo.eatCakeTime = json["eatTime"].OptInt(0);
				var cakeInfo = json["cakeInfo"].OptObject();

				IsInNPCHome = json["Npc"].OptBool(false);
				if (IsInNPCHome)
				{
					RefreshNPCCakeNum();
					Vo.FriendCakeNum = NPCCakeNum;
					// Time left on the NPC cake is the interval minus the time since the last eat.
					// Example: 1 hour ago gives 14400 - 3600 = 10800 seconds.
					Vo.FriendCakeRecoveryTime = (float)(RecoveryOneCakeTime - (DateTime.Now - EatNPCCakeTime).TotalSeconds);
					Debug.Log("NPC家园");
				}
				else
				{
					Vo.FriendCakeNum = cakeInfo["cakeNum"].OptInt(0);
					Vo.FriendCakeRecoveryTime = cakeInfo["restoreCakeTime"].OptInt(0);
				}
				Vo.FriendCakeEatToday = json["CakeEatToday"].OptBool(false);

				// The friend's home arrives as base64 of compressed protobuf bytes; it is decoded
				// and decompressed before parsing.
				byte[] compressedData = Convert.FromBase64String(json["homeData"].OptObject()["Home"].OptString());
				byte[] decompressedData = Utils.DecompressBytes(compressedData);
				InitFriendData(Google.Protobuf.ByteString.CopyFrom(decompressedData));
			}
		}

		/// <summary>
		/// 从好友家园回到自己家园
		/// </summary>
		public void BackToSelfHome()
		{
			Vo.isNoMyHome = false;
		}

		public bool IsInNPCHome;
		public bool IsFakeReward;
		/// <summary>
		/// 初始化好友家园数据
		/// </summary>
		public void InitFriendData(Google.Protobuf.ByteString msg)
		{
			// No defaults are seeded here, unlike InitProtobuf. Each friend dictionary is
			// replaced, and a repeated ID in the message makes Dictionary.Add throw.
			var pbMsg = new Auth.PbHome();
			if (msg != null)
				pbMsg.MergeFrom(msg);

			Vo.FriendLevel = pbMsg.Level;

			var rooom = pbMsg.RoomInfoArray;
			Vo.FriendRoomInfoDict = new Dictionary<int, RoomInfo>();
			foreach (var item in rooom)
			{
				RoomInfo roomInfo = new RoomInfo();
				roomInfo.InitProtobuf(item);
				Vo.FriendRoomInfoDict.Add(roomInfo.RoomID, roomInfo);
			}

			var decorate = pbMsg.DecorateBagData;
			Vo.FriendDecorateItemBagInfoDict = new Dictionary<int, DecorateItemBagInfo>();
			foreach (var item in decorate)
			{
				DecorateItemBagInfo info = new DecorateItemBagInfo();
				info.InitProtobuf(item.Value);
				Vo.FriendDecorateItemBagInfoDict.Add(info.DecorateItemID, info);
			}

			var trimBagInfo = pbMsg.TrimBagData;
			Vo.FriendTrimBagInfoDict = new Dictionary<int, TrimBagInfo>();
			foreach (var item in trimBagInfo)
			{
				TrimBagInfo info = new TrimBagInfo();
				info.InitProtobuf(item.Value);
				Vo.FriendTrimBagInfoDict.Add(info.TrimID, info);
			}
		}

		
		/// <summary>
		/// 吃别人家的
		/// </summary>
		public void EatFriendCake(Action cb)
        {
			// All state changes happen only inside the callback passed to StealVeGeTables; cb is
			// called directly there, so it must not be null.
			Client.Ins.Friend.StealVeGeTables(Vo.CurHomeUserID, () =>
			{
				// A full stack does not recover, so eating from a full stack starts the recovery
				// clock now; for an NPC home, the eat time is also saved.
				if (Vo.FriendCakeNum == GetMaxCakeNum())
				{
					Vo.FriendCakeRecoveryTime = RecoveryOneCakeTime;
					if (IsInNPCHome)
					{
						EatNPCCakeTime = DateTime.Now;
						Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Home);
					}
				}
				Vo.FriendCakeNum--;
				Vo.FriendCakeEatToday = true;

				if (IsInNPCHome)
				{
					// The NPC count lives on this model, so it is mirrored from the visited-home
					// count and saved.
					NPCCakeNum = Vo.FriendCakeNum;
					Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Home);
				}
				
				Client.Ins.Friend.EatFriendCake(Vo.CurHomeUserID);
				Vo.eatCakeTime--;

				cb();
			});
		}
		
		/// <summary>
		/// 获取当前数量
		/// </summary>
		/// <returns></returns>
		public int GetCurCakeNum()
		{
			return Vo.isNoMyHome ? Vo.FriendCakeNum : Vo.curCakeNum;
		}

		/// <summary>
		/// 获取最大数量
		/// </summary>
		/// <returns></returns>
		public int GetMaxCakeNum()
		{
			// NPC homes use the fixed cap, other visited homes use the friend's level, and the
			// player's own home uses its own level.
			if (Vo.isNoMyHome)
			{
				if(IsInNPCHome)
					return NPCCakeMaxNum;
				else
					return GetLevelData(Vo.FriendLevel).MaxCake;
			}
			return GetLevelData(Vo.Level).MaxCake;
		}

		/// <summary>
		/// 冷却时间
		/// </summary>
		/// <param name="deltaTime"></param>
		public bool ReduceRecoverTime(float deltaTime)
		{
			// Called with elapsed time; it returns true when one cake is restored. At most one
			// cake is added per call, however large deltaTime is, and this method does not check
			// the count against the cap.
			if (Vo.isNoMyHome)
			{
				Vo.FriendCakeRecoveryTime -= deltaTime;
				if (Vo.FriendCakeRecoveryTime < 0)
				{
					Vo.FriendCakeRecoveryTime = RecoveryOneCakeTime;
					Vo.FriendCakeNum++;
					if (IsInNPCHome)
					{
						NPCCakeNum = Vo.FriendCakeNum;
						// Moving the eat time forward by one interval keeps RefreshNPCCakeNum from
						// counting this cake again on the next load.
						EatNPCCakeTime = EatNPCCakeTime.AddSeconds(RecoveryOneCakeTime);
						Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Home);
					}
					Debug.Log("恢复一个");
					return true;
				}
				return false;
			}
			else
			{
				Vo.cakeRecoveryTime -= deltaTime;
				if (Vo.cakeRecoveryTime < 0)
				{
					Vo.cakeRecoveryTime = RecoveryOneCakeTime;
					Vo.curCakeNum++;
					Debug.Log("恢复一个");
					return true;
				}
				return false;
			}
		}

		#endregion 玩家数据

		#region NPC
		public void RefreshNPCCakeNum()
        {
			// An empty or negative count refills to the cap and restarts the clock.
			if(NPCCakeNum <= 0)
            {
				NPCCakeNum = NPCCakeMaxNum;
				EatNPCCakeTime = DateTime.Now;
				Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Home);
			}

			if (NPCCakeNum < NPCCakeMaxNum)
            {
				// Offline recovery counts whole intervals only. Example: 3 cakes and 9 hours
				// elapsed gives 32400/14400 = 2 cakes, so 5 cakes. The eat time moves forward 8
				// hours, keeping the last hour as partial progress, and the result is capped at 6.
				var spanTime = (DateTime.Now - EatNPCCakeTime).TotalSeconds;
				var recoverNum = (int)(spanTime / RecoveryOneCakeTime);
				NPCCakeNum = NPCCakeNum + recoverNum;
				EatNPCCakeTime = EatNPCCakeTime.AddSeconds(recoverNum * RecoveryOneCakeTime);
				if(NPCCakeNum > NPCCakeMaxNum)
                {
					NPCCakeNum = NPCCakeMaxNum;
                }
			}
			Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Home);
		}

		public void CreateNPCFakeReward(Action cb = null)
        {
			// On success with NPC data present, the reward list is replaced by a single entry
			// built from the NPC. The scene is refreshed only if HomeManager has initialized, and
			// cb runs only in this case.
			Client.Ins.Friend.GetFriendList((success) => {
				if (success && Client.Ins.Friend.NPCData != null)
				{
					IsFakeReward = true;
					Vo.eatCakeRewardInfoList.Clear();
					var item = new EatCakeInfo(Vo.Level, Client.Ins.Friend.NPCData.Avatar, Client.Ins.Friend.NPCData.Name);
					Vo.eatCakeRewardInfoList.Add(item);
					if (HomeManager.HasInit)
					{
						Singleton<HomeManager>.Ins.cake.RefreshCakeReward();
					}
					cb?.Invoke();
				}
			});
		}

		public void RefreshCakeInfo(Action cb = null)
        {
			// NPC cake counts are local, so no request is made inside an NPC home.
			if (Vo.isNoMyHome && IsInNPCHome)
				return;
			int userID = Vo.isNoMyHome ? Vo.CurHomeUserID : Client.Ins.Player.Me.ID;
			Client.Ins.Friend.RefreshCakeInfo(userID, (data) =>
			{
				if (Vo.isNoMyHome)
				{
					Vo.FriendCakeNum = data["cakeNum"].OptInt(0);
					Vo.FriendCakeRecoveryTime = data["restoreCakeTime"].OptInt(0);
					Vo.FriendCakeEatToday = data["CakeEatToday"].OptBool(false);
				}
				else
				{
					Vo.curCakeNum = data["cakeNum"].OptInt(0);
					Vo.cakeRecoveryTime = data["restoreCakeTime"].OptInt(0);
					{
						// Only the player's own home rebuilds the eat-cake reward list and reads
						// the clear time.
						var eatCakeRewardInfo = data["eatCakeInfo"].OptArray();
						Vo.eatCakeRewardInfoList.Clear();
						foreach (var item in eatCakeRewardInfo)
						{
							EatCakeInfo info = new EatCakeInfo();
							info.InitData(item.OptObject());
							Vo.eatCakeRewardInfoList.Add(info);
						}
						Vo.rewardClearTime = data["rewardClearTime"].OptInt(0);
					}
				}
				cb?.Invoke();
			});
		}

		#endregion NPC

		#region 绿植之家

		/// <summary>
		/// 获得绿植兑换点数
		/// </summary>
		/// <param name="count"></param>
		public void AddExchangePoint(int count)
		{
			Vo.AddExchangePoint(count);
			EventRefreshPrenontation?.Trigger();
			Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Home);
		}
		/// <summary>
		/// Same as AddExchangePoint but without the presentation refresh event.
		/// </summary>
		public void AddExchangePointNoRefresh(int count)
		{
			Vo.AddExchangePointNoRefresh(count);
			Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Home);
		}
		/// <summary>
		/// 使用绿植兑换点数
		/// </summary>
		/// <param name="count"></param>
		public bool SpendExchangePoint(int count)
		{
			// Not enough points shows a tip and returns false with nothing changed; spending
			// exactly the balance is allowed and leaves 0.
			if (Vo.ExchangePoint < count)
			{
				global::CommonTip.Show(LocalizedUtil.T("CommonTip_ExchangePointLack"), false);
				return false;
			}
			Vo.ExchangePoint -= count;

			EventRefreshPrenontation?.Trigger();
			Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Home);
			return true;
		}
		#endregion 绿植之家

		#region 装修缓存
		/// <summary>
		/// Builds new dictionaries of entries constructed from each current room and bag entry, to
		/// be swapped in later by UseTemp.
		/// </summary>
		public void CreateTemp()
		{
			Vo.HaveTemp = true;

			Vo.TempRoom = new Dictionary<int, RoomInfo>();
			foreach (var item in Vo.RoomInfoDict)
			{
				Vo.TempRoom.Add(item.Key, new RoomInfo(item.Value));
			}

			Vo.TempDecorateBag = new Dictionary<int, DecorateItemBagInfo>();
			foreach (var item in Vo.DecorateItemBagInfoDict)
			{
				Vo.TempDecorateBag.Add(item.Key, new DecorateItemBagInfo(item.Value));
			}

			Vo.TempTrimBag = new Dictionary<int, TrimBagInfo>();
			foreach (var item in Vo.TrimBagInfoDict)
			{
				Vo.TempTrimBag.Add(item.Key, new TrimBagInfo(item.Value));
			}
		}

		public void UseTemp()
		{
			if (!Vo.HaveTemp)
			{
				Debug.LogError("未找到缓存");
				return;
			}

			// After this swap, the live and snapshot dictionaries are the same objects, and
			// HaveTemp stays true; call CreateTemp again before relying on a snapshot a second
			// time.
			Vo.RoomInfoDict = Vo.TempRoom;
			Vo.DecorateItemBagInfoDict = Vo.TempDecorateBag;
			Vo.TrimBagInfoDict = Vo.TempTrimBag;
		}

		public void GiveUpTemp()
		{
			Vo.HaveTemp = false;
			Vo.TempRoom = null;
			Vo.TempDecorateBag = null;
			Vo.TempTrimBag = null;
		}
		#endregion 装修缓存

		#region 请求网络数据

		public void GetCakeReward(Action cb)
        {
			// cb runs only when the response reports success.
			Client.Ins.NewNetWork.Req("Home.getCakeReward",null, true, (resp) =>
			{
				if (resp.Success) {
					cb?.Invoke();
				}
				return;
			}, true, false);
		}
		#endregion 请求网络数据
	}
}
