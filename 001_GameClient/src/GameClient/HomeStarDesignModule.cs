/*
 * Holds the client state for the home star-design activity. This covers the persisted unlock and
 * season flags, the season and ranking data fetched from the server, and a separate copy of the
 * player's decoration inventory that is used while designing the activity room. InitData loads the
 * static tables. The flags round-trip through InitJson/ToJsonValue or InitProtobuf/ToProtobuf.
 * Server requests write their fields and call the caller's callback only on success. Room editing
 * needs CreateActivityBag and CreateRoomInfo to run first, because the slot and bag getters read
 * those objects without null checks.
 */
using System;
using System.Collections.Generic;
using Auth;
using Google.Protobuf;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Request;

namespace GameClient
{
	public class HomeStarDesignModule : BaseModule, IHomeStarDesignModule
	{
		private bool isUnlock;

		private bool hasShowUnlock;

		public int HighScore;

		public bool isTomorrow;

		public bool isSeasonFirstOpen;

		private int seasonID;

		public string Title;

		public long SeasonStartTime;

		public long SeasonEndTime;

		public long SeasonRemainTime;

		public int CurDay;

		public int CurActivityID;

		public int DesignTimes;

		public bool IsGetReward;

		public int MyTodayRank;

		public int MyTodayScore;

		public int MySeasonRank;

		public int MySeasonScore;

		private long rankTwoHours;

		private RoomInfo _curActivityRoomInfo;

		/// <summary>
		/// Activity-only decoration inventory; null until CreateActivityBag builds it.
		/// </summary>
		private Dictionary<int, DecorateItemBagInfo> _activityDecorateBag;

		private Dictionary<int, TrimBagInfo> _activityTrimBag;

		/// <summary>
		/// Keyed by the ID of each StarDesign table row; filled once by InitData.
		/// </summary>
		public Dictionary<int, StarDesignData> StarDesignActivityList = new Dictionary<int, StarDesignData>();

		public Dictionary<int, StarRankRewardData> StarRankRewardList = new Dictionary<int, StarRankRewardData>();

		public long UnlockTime;

		public List<HomeStarUserRankData> TodayRankDatas = new List<HomeStarUserRankData>();

		public List<HomeStarUserRankData> SeasonRankDatas = new List<HomeStarUserRankData>();

		public RoomInfo CurActivityRoomInfo
		{
			get
			{
				return _curActivityRoomInfo;
			}
			set
			{
				_curActivityRoomInfo = value;
			}
		}

		public Dictionary<int, DecorateItemBagInfo> ActivityDecorateBag
		{
			get
			{
				return _activityDecorateBag;
			}
			set
			{
				_activityDecorateBag = value;
			}
		}

		public Dictionary<int, TrimBagInfo> ActivityTrimBag
		{
			get
			{
				return _activityTrimBag;
			}
			set
			{
				_activityTrimBag = value;
			}
		}

		public bool IsUnlock
		{
			get
			{
				return isUnlock;
			}
			set
			{
				isUnlock = value;
				// Each persisted setter in this class makes this call, so even the assignments
				// made while loading in InitJson and InitProtobuf mark the module for saving and
				// upload.
				Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.HomeStarDesign);
			}
		}

		public bool HasShowUnlock
		{
			get
			{
				return hasShowUnlock;
			}
			set
			{
				hasShowUnlock = value;
				Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.HomeStarDesign);
			}
		}

		public int SeasonID
		{
			get
			{
				return seasonID;
			}
			set
			{
				seasonID = value;
				Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.HomeStarDesign);
			}
		}

		public long RankTwoHours
		{
			get
			{
				return rankTwoHours;
			}
			set
			{
				rankTwoHours = value;
				Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.HomeStarDesign);
			}
		}

		public bool IsSeasonFirstOpen
		{
			get
			{
				return isSeasonFirstOpen;
			}
			set
			{
				isSeasonFirstOpen = value;
				Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.HomeStarDesign);
			}
		}

		public void Destroy()
		{
		}

		public void InitData(JsonLiteDB db, JObject json, Action cb)
		{
			// Dictionary.Add throws on a repeated key, so row IDs must be unique, and a second
			// InitData call would throw because neither dictionary is cleared first.
			JsonLiteDB.TableReader reader = db["StarDesign"].GetReader();
			while (reader.Read())
			{
				StarDesignData starDesignData = new StarDesignData(reader);
				StarDesignActivityList.Add(starDesignData.ID, starDesignData);
			}
			JsonLiteDB.TableReader reader2 = db["StarDesignReward"].GetReader();
			while (reader2.Read())
			{
				StarRankRewardData starRankRewardData = new StarRankRewardData(reader2);
				StarRankRewardList.Add(starRankRewardData.ID, starRankRewardData);
			}
			cb?.Invoke();
		}

		public void InitJson(JObject json)
		{
			IsUnlock = json["IsUnlock"].OptBool();
			HasShowUnlock = json["HasShowUnlock"].OptBool();
			UnlockTime = json["UnlockTime"].OptLong();
			// Unlock is re-evaluated on every load, so a player who passes the level threshold
			// becomes unlocked even if the saved flag was false.
			if (!IsUnlock)
			{
				CheckUnlock();
			}
			// Stamps the first unlock. For example, saved IsUnlock false, call-for-ideas level 16,
			// CheckUnlock sets true, UnlockTime 0, so it becomes the current stamp and is saved
			// from then on.
			if (IsUnlock && UnlockTime == 0L)
			{
				UnlockTime = SUtility.Stamp_NowDateTime;
			}
			// Read as an int and widened into the long property.
			RankTwoHours = json["RankTwoHours"].OptInt();
			SeasonID = json["SeasonID"].OptInt();
			IsSeasonFirstOpen = json["IsSeasonFirstOpen"].OptBool();
		}

		public EDataType GetDataType()
		{
			return EDataType.HomeData;
		}

		public void InitProtobuf(ByteString msg)
		{
			PbHomeStarDesign pbHomeStarDesign = new PbHomeStarDesign();
			// A null message leaves a default message (false and zero everywhere), which still
			// goes through the unlock check below.
			if (msg != null)
			{
				pbHomeStarDesign.MergeFrom(msg);
			}
			IsUnlock = pbHomeStarDesign.IsUnlock;
			HasShowUnlock = pbHomeStarDesign.HasShowUnlock;
			UnlockTime = pbHomeStarDesign.UnlockTime;
			if (!IsUnlock)
			{
				CheckUnlock();
			}
			if (IsUnlock && UnlockTime == 0L)
			{
				UnlockTime = SUtility.Stamp_NowDateTime;
			}
			SeasonID = pbHomeStarDesign.SeasonID;
			RankTwoHours = pbHomeStarDesign.RankTwoHours;
			IsSeasonFirstOpen = pbHomeStarDesign.IsSeasonFirstOpen;
		}

		public void Ready()
		{
		}

		public string ToJsonKey()
		{
			return "HomeStarDesign";
		}

		public JObject ToJsonValue()
		{
			JObject jObject = new JObject();
			jObject["IsUnlock"] = IsUnlock;
			jObject["HasShowUnlock"] = HasShowUnlock;
			jObject["SeasonID"] = SeasonID;
			jObject["RankTwoHours"] = RankTwoHours;
			jObject["IsSeasonFirstOpen"] = IsSeasonFirstOpen;
			// UnlockTime is written only while unlocked, so a locked player's save reloads it as 0
			// through OptLong.
			if (isUnlock)
			{
				jObject["UnlockTime"] = UnlockTime;
			}
			return jObject;
		}

		public IMessage ToProtobuf()
		{
			return new PbHomeStarDesign
			{
				IsUnlock = IsUnlock,
				HasShowUnlock = HasShowUnlock,
				SeasonID = SeasonID,
				RankTwoHours = RankTwoHours,
				IsSeasonFirstOpen = IsSeasonFirstOpen,
				UnlockTime = UnlockTime
			};
		}

		public void Clear()
		{
		}

		public void CheckUnlock()
		{
			// Strictly greater than 15: level 15 stays locked and 16 unlocks. It only ever sets
			// true and never locks again.
			if (Client.Ins.HomeCallForIdeas.CurLevel > 15)
			{
				IsUnlock = true;
			}
		}

		public void GetContextQueToNet(Action callBack)
		{
			// Refreshes the current season and today's topic. On a failed request nothing changes
			// and callBack is not called.
			Client.Ins.NewNetWork.Req("Design.GetSeason", null, false, delegate(HttpResp ret)
			{
				if (ret.Success)
				{
					JObject jObject = ret.Ret.OptObject();
					SeasonID = jObject["season"].OptInt();
					Title = jObject["title"].OptString();
					SeasonStartTime = jObject["start"].OptLong();
					SeasonEndTime = jObject["end"].OptLong();
					SeasonRemainTime = jObject["remain"].OptLong();
					CurDay = jObject["day"].OptInt();
					CurActivityID = jObject["topic"].OptInt();
					DesignTimes = jObject["times"].OptInt();
					IsGetReward = jObject["reward"].OptBool();
					callBack?.Invoke();
				}
			});
		}

		public StarDesignData GetCurActivityData()
		{
			// Looks up the topic returned by Design.GetSeason. It logs and returns null when the
			// table lacks that ID, and CreateRoomInfo dereferences the result.
			if (StarDesignActivityList.ContainsKey(CurActivityID))
			{
				return StarDesignActivityList[CurActivityID];
			}
			Debug.LogError("未在数据表中找到对应的活动ID" + CurActivityID);
			return null;
		}

		public void IsCanDesiRoom(Action callBack)
		{
		}

		public void GetRankTodayData(Action callBack)
		{
			Client.Ins.NewNetWork.Req("Design.GetDailyRank", null, false, delegate(HttpResp ret)
			{
				if (ret.Success)
				{
					JObject jObject = ret.Ret.OptObject();
					MyTodayRank = jObject["myRank"].OptInt();
					MyTodayScore = jObject["myScore"].OptInt();
					// The old list is cleared only after a successful response, so a failed
					// request keeps the previous ranking.
					TodayRankDatas.Clear();
					foreach (JObject item in jObject["list"].OptArray())
					{
						TodayRankDatas.Add(new HomeStarUserRankData(item));
					}
					callBack?.Invoke();
				}
			});
		}

		public void GetRankSeasonData(Action callBack)
		{
			Client.Ins.NewNetWork.Req("Design.GetSeasonRank", null, false, delegate(HttpResp ret)
			{
				if (ret.Success)
				{
					JObject jObject = ret.Ret.OptObject();
					MySeasonRank = jObject["myRank"].OptInt();
					MySeasonScore = jObject["myScore"].OptInt();
					SeasonRankDatas.Clear();
					foreach (JObject item in jObject["list"].OptArray())
					{
						SeasonRankDatas.Add(new HomeStarUserRankData(item));
					}
					callBack?.Invoke();
				}
			});
		}

		/// <summary>
		/// Runs only when unlocked. callBack1 fires when the server season is newer than a stored
		/// non-zero SeasonID; otherwise callBack3 gets the remaining time. For example, stored 0
		/// with server 3 goes to callBack3. callBack2 is checked separately and fires when times is
		/// at least 1 and reward is true. SeasonID itself is not updated here.
		/// </summary>
		public void JudgeIsNewSeason(Action callBack1, Action callBack2, Action<long> callBack3)
		{
			if (IsUnlock)
			{
				Client.Ins.NewNetWork.Req("Design.GetSeason", null, false, delegate(HttpResp ret)
				{
					if (ret.Success)
					{
						JObject jObject = ret.Ret.OptObject();
						int num = jObject["season"].OptInt();
						int num2 = jObject["times"].OptInt();
						bool flag2 = jObject["reward"].OptBool();
						long num3 = jObject["remain"].OptLong();
						if (num > SeasonID && SeasonID != 0)
						{
							callBack1?.Invoke();
						}
						else
						{
							callBack3?.Invoke(num3);
						}
						if (num2 >= 1 && flag2)
						{
							callBack2?.Invoke();
						}
					}
				});
			}
		}

		public void GetLaseSeasonInfo(Action<JObject> callBack)
		{
			// Sends the stored SeasonID, which still refers to the previous season when
			// JudgeIsNewSeason has just reported a newer one.
			Client.Ins.NewNetWork.Req("Design.GetLastSeasonInfo", new JObject { 
			{
				"season",
				SeasonID
			} }, false, delegate(HttpResp resp)
			{
				if (resp.Success)
				{
					JObject obj = resp.Ret.OptObject();
					callBack?.Invoke(obj);
				}
			});
		}

		public void IsCanDesiRoom(Action<bool> callBack)
		{
			Client.Ins.NewNetWork.Req("Design.CheckCanDesign", new JObject
			{
				{
					"season",
					SeasonID
				},
				{
					"day",
					CurDay
				}
			}, true, delegate(HttpResp resp)
			{
				if (resp.Success)
				{
					// The server's boolean result is passed on; a failed request calls nothing.
					callBack?.Invoke(resp.Ret.OptBool());
				}
			});
		}

		public RoomInfo CreateRoomInfo()
		{
			// Builds a fresh room from the current activity's room data on each call, replacing
			// any slot state from earlier calls.
			CurActivityRoomInfo = new RoomInfo(GetCurActivityData().ActivityRoom);
			return CurActivityRoomInfo;
		}

		public WallInfo GetWallInfo(int wallID)
		{
			// Walls not yet in the room are created on demand and marked unlocked.
			if (CurActivityRoomInfo.WallInfoDict.ContainsKey(wallID))
			{
				return CurActivityRoomInfo.WallInfoDict[wallID];
			}
			WallInfo wallInfo = new WallInfo(wallID);
			CurActivityRoomInfo.WallInfoDict.Add(wallID, wallInfo);
			wallInfo.IsUnlock = true;
			return wallInfo;
		}

		public DecoratePosInfo GetDecoratePosInfo(int decoratePosID)
		{
			// On first access a slot receives the default item from the home decorate-position
			// data, and that item is taken from the activity bag.
			if (CurActivityRoomInfo.DecoratePosInfoDict.ContainsKey(decoratePosID))
			{
				return CurActivityRoomInfo.DecoratePosInfoDict[decoratePosID];
			}
			DecoratePosInfo decoratePosInfo = new DecoratePosInfo(decoratePosID);
			CurActivityRoomInfo.DecoratePosInfoDict.Add(decoratePosID, decoratePosInfo);
			DecorateItemBagInfo decorateItemBagInfo = GetDecorateItemBagInfo(Client.Ins.Home.GetDecoratePosData(decoratePosID).DefaultItem);
			// An empty bag entry is not decremented below zero; CreateActivityDefaultNum is called
			// on it instead.
			if (decorateItemBagInfo.LeftNum == 0)
			{
				decorateItemBagInfo.CreateActivityDefaultNum();
			}
			else
			{
				decorateItemBagInfo.ChangeLeftNum(-1);
			}
			decoratePosInfo.IsUnlock = true;
			decoratePosInfo.DecorateItemID = decorateItemBagInfo.DecorateItemID;
			return decoratePosInfo;
		}

		public void ChangeDecoratePosItem(int decotatePosID, int decorateItemID)
		{
			// Getting the slot first means an untouched slot is given its default item before
			// being replaced. For example, default 101 is placed, then 101 gets +1 back, and the
			// new item 205 gets -1.
			DecoratePosInfo decoratePosInfo = GetDecoratePosInfo(decotatePosID);
			int decorateItemID2 = decoratePosInfo.DecorateItemID;
			decoratePosInfo.DecorateItemID = decorateItemID;
			GetDecorateItemBagInfo(decorateItemID2).ChangeLeftNum(1);
			GetDecorateItemBagInfo(decorateItemID).ChangeLeftNum(-1);
			// The decorate board re-checks its target preferences for both the newly used item and
			// the removed one.
			UI.HomeStarDecorateBoard.Ins.CheckTargetPreferenceUse(decorateItemID);
			UI.HomeStarDecorateBoard.Ins.CheckTargetPreferenceRemove(decorateItemID2);
		}

		public void CreateActivityBag()
		{
			// Builds activity entries from every home bag entry with LeftNum reset to TotalNum, so
			// designing starts with all owned items available and only these activity dictionaries
			// are written here.
			ActivityDecorateBag = new Dictionary<int, DecorateItemBagInfo>();
			foreach (KeyValuePair<int, DecorateItemBagInfo> decorateItemBagInfo in Client.Ins.Home.Vo.DecorateItemBagInfoDict)
			{
				DecorateItemBagInfo decorateItemBagInfo2 = new DecorateItemBagInfo(decorateItemBagInfo.Value);
				decorateItemBagInfo2.LeftNum = decorateItemBagInfo2.TotalNum;
				ActivityDecorateBag.Add(decorateItemBagInfo.Key, decorateItemBagInfo2);
			}
			ActivityTrimBag = new Dictionary<int, TrimBagInfo>();
			foreach (KeyValuePair<int, TrimBagInfo> item in Client.Ins.Home.Vo.TrimBagInfoDict)
			{
				TrimBagInfo trimBagInfo = new TrimBagInfo(item.Value);
				trimBagInfo.LeftNum = trimBagInfo.TotalNum;
				ActivityTrimBag.Add(item.Key, trimBagInfo);
			}
		}

		public DecorateItemBagInfo GetDecorateItemBagInfo(int decorateID)
		{
			if (ActivityDecorateBag.ContainsKey(decorateID))
			{
				return ActivityDecorateBag[decorateID];
			}
			// Items the player does not own get a new entry added, so a later ChangeLeftNum still
			// has an entry to act on.
			DecorateItemBagInfo decorateItemBagInfo = new DecorateItemBagInfo(decorateID);
			ActivityDecorateBag.Add(decorateID, decorateItemBagInfo);
			return decorateItemBagInfo;
		}

		public TrimBagInfo GetTrimItemBagInfo(int trimID)
		{
			if (ActivityTrimBag.ContainsKey(trimID))
			{
				return ActivityTrimBag[trimID];
			}
			TrimBagInfo trimBagInfo = new TrimBagInfo(trimID);
			ActivityTrimBag.Add(trimID, trimBagInfo);
			return trimBagInfo;
		}

		public void SubmitScore(int score, Action<JObject> act)
		{
			Client.Ins.NewNetWork.Req("Design.UploadScore", new JObject
			{
				{
					"season",
					SeasonID
				},
				{
					"day",
					CurDay
				},
				{
					"score",
					score
				}
			}, true, delegate(HttpResp resp)
			{
				if (resp.Success)
				{
					JObject obj = resp.Ret.OptObject();
					// act is invoked without a null check, so callers must pass one.
					act(obj);
				}
				else
				{
					// On failure, checks whether designing is still allowed. If it is not, the
					// player is sent back to the home scene through the loading dialog.
					IsCanDesiRoom(delegate(bool iscan)
					{
						if (!iscan)
						{
							UI.ModMenu.Ins.BackTo(null, immediately: true);
							UI.LoadingDialog.OnShow();
							UI.LoadingDialog.Ins.StartLoad("HomeScene", UI.LoadingScene.HomeScene);
						}
					});
				}
			});
		}
	}
}
