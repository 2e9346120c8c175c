/*
 * Loads the rows of the "FeatureManual" table, restores from JSON or protobuf which version
 * announcements were seen and which preview entries are unlocked or claimed, and counts red points
 * through static events. Both restore paths register the three red-point handlers, split the
 * Preview rows into unlocked and locked lists, and then seed the red points, so InitData has to
 * fill FeatureManualDatas first. The announce and preview handlers add to their own counter and
 * forward the same delta to the total event. CheckPreviewUnlockState promotes locked previews
 * whose goals are all met, and GetReward hands out the rewards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Auth;
using Google.Protobuf;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
	public class FeatureManualModule : BaseModule
	{
		/// <summary>
		/// Receives every delta that the announce and preview handlers forward, so it tracks their
		/// running sum.
		/// </summary>
		public int TotalRedPointCount = 0;
		public int AnnounceRedPointCount = 0;
		public int PreviewRedPointCount = 0;
		
		/// <summary>
		/// The manual opens at player level 5 or higher.
		/// </summary>
		public bool iSUnlock => Client.Ins.Experience.NowLevel >= 5;
		
		public static readonly ClientEvent EventOnRedPointChange = new ClientEvent();
		public static readonly ClientEvent EventOnAnnounceRedPointChange = new ClientEvent();
		public static readonly ClientEvent EventOnPreviewRedPointChange = new ClientEvent();
		
		public static readonly ClientEvent EventOnRefreshRedPoint = new ClientEvent();
		public static readonly ClientEvent EventOnGotPreviewReward = new ClientEvent();

		public List<UI.FeatureManualData> FeatureManualDatas = new List<UI.FeatureManualData>();

		public List<UI.FeatureManualData> UnlockedPreviewData = new List<UI.FeatureManualData>();
		public List<UI.FeatureManualData> LockedPreviewData = new List<UI.FeatureManualData>();

		/// <summary>
		/// Version strings whose announcement has been seen. InitRedPoint raises one announce red
		/// point when the current config version is not in this list.
		/// </summary>
		public List<string> VersionReward = new List<string>();
		/// <summary>
		/// Keyed by preview ID: a key that is present means unlocked, and a true value means the
		/// reward was claimed. For example, {7: false} is an unlocked, unclaimed entry and counts
		/// as one preview red point.
		/// </summary>
		public Dictionary<int, bool> PreviewReward = new Dictionary<int, bool>();

		/// <summary>
		/// Appends every table row in reader order, then runs the callback.
		/// </summary>
		public void InitData(JsonLiteDB db, JObject json, Action cb)
		{
			var reader = db["FeatureManual"].GetReader();
			while (reader.Read())
			{
				var data = new UI.FeatureManualData(reader);
				FeatureManualDatas.Add(data);
			}
			cb?.Invoke();
		}

		public void Ready()
		{
		}

		public void Destroy()
		{
		}

		public void InitJson(JObject json)
		{
			foreach (var VR in json["VersionReward"].OptArray())
			{
				VersionReward.Add(VR.AsString());
			}
			var PR = json["PreviewReward"].OptObject(null);
			if (PR != null)
			{
				foreach (var item in PR)
				{
					// A name that does not parse as an integer is stored under ID 0.
					int.TryParse(item.Name, out var id);
					// Only the value 1 counts as claimed.
					PreviewReward.Add(id, item.AsInt() == 1);
				}
			}
			
			// The handlers must be registered before InitRedPoint triggers the events, or the
			// counters would miss the seeded red points.
			EventOnRedPointChange.Register(OnChangeRedPoint);
			EventOnAnnounceRedPointChange.Register(OnChangeAnnounceRedPoint);
			EventOnPreviewRedPointChange.Register(OnChangePreviewRedPoint);
			
			FilterPreviewData();
			
			InitRedPoint();
		}

		public EDataType GetDataType() => EDataType.GameData;
		public string ToJsonKey() => "FeatureManual";

		/// <summary>
		/// Uses the same keys InitJson reads. PreviewReward is written only when it is non-empty,
		/// and InitJson copes with its absence through OptObject(null).
		/// </summary>
		public JObject ToJsonValue()
		{
			var jo = new JObject();
			var arr = new JArray();
			foreach (var v in VersionReward)
			{
				arr.Add(v);
			}
			jo["VersionReward"] = arr;
			if (PreviewReward.Count > 0)
			{
				var jo2 = new JObject();
				foreach (var kv in PreviewReward)
				{
					jo2.Add(kv.Key.ToString(), kv.Value ? 1 : 0);
				}
				jo["PreviewReward"] = jo2;
			}
			return jo;
		}

		/// <summary>
		/// With a null msg the empty message is used, so both collections are replaced by its empty
		/// contents.
		/// </summary>
		public void InitProtobuf(ByteString msg)
		{
			PbFeatureManual data = new PbFeatureManual();
			if (msg != null) data.MergeFrom(msg);
			if (data.VersionReward != null)
			{
				VersionReward.Clear();
				foreach (string reward in data.VersionReward) VersionReward.Add(reward);
			}
			if (data.PreviewReward != null)
			{
				PreviewReward.Clear();
				// Keys that do not parse become 0, and only the value 1 means claimed.
				foreach (KeyValuePair<string, int> previewReward in data.PreviewReward) PreviewReward.Add(int.TryParse(previewReward.Key, out var id) ? id : 0, previewReward.Value == 1);
			}
			EventOnRedPointChange.Register(OnChangeRedPoint);
			EventOnAnnounceRedPointChange.Register(OnChangeAnnounceRedPoint);
			EventOnPreviewRedPointChange.Register(OnChangePreviewRedPoint);
			FilterPreviewData();
			InitRedPoint();
		}

		/// <summary>
		/// Protobuf map keys are strings here, so the int preview IDs are turned back into text.
		/// </summary>
		public IMessage ToProtobuf()
		{
			Dictionary<string, int> d = new Dictionary<string, int>();
			if (PreviewReward.Count > 0)
			{
				foreach (KeyValuePair<int, bool> kv in PreviewReward)
				{
					d.Add(kv.Key.ToString(), kv.Value ? 1 : 0);
				}
			}
			return new PbFeatureManual() { VersionReward = { VersionReward }, PreviewReward = { d } };
		}

		public void Clear()
		{
		}

		public List<UI.FeatureManualData> GetDataByType(UI.FeatureType type)
		{
			return FeatureManualDatas.Where((data) => data.Type == type).ToList();
		}

		/// <summary>
		/// Being a key is enough, whether or not the reward was claimed.
		/// </summary>
		public bool IsPreviewUnlock(int id)
		{
			if (PreviewReward.ContainsKey(id))
			{
				return true;
			}
			return false;
		}

		public bool IsPreviewAllUnlock()
		{
			return LockedPreviewData.Count == 0;
		}
		
		/// <summary>
		/// Returns false for locked previews as well as for unclaimed ones.
		/// </summary>
		public bool IsPreviewRewardGot(int id)
		{
			if (!PreviewReward.ContainsKey(id))
			{
				return false;
			}
			return PreviewReward[id];
		}

		private void FilterPreviewData()
		{
			var searchData = GetDataByType(UI.FeatureType.Preview);
			// Sorting by SequenceIndex keeps both lists in display order.
			searchData.Sort((data1, data2) => data1.SequenceIndex.CompareTo(data2.SequenceIndex));
			foreach (var data in searchData)
			{
				if (PreviewReward.ContainsKey(data.ID))
				{
					UnlockedPreviewData.Add(data);
				}
				else
				{
					LockedPreviewData.Add(data);
				}
			}
		}

		/// <summary>
		/// Seeds the counters. For example, with an unseen version and PreviewReward {3:false,
		/// 4:true, 5:false}, it gives announce 1 and preview 2, so the total is 3, before any newly
		/// met goals add more. It ends with the refresh event, which carries no arguments.
		/// </summary>
		private void InitRedPoint()
		{
			if (!VersionReward.Contains(Client.Ins.Config.Version))
			{
				EventOnAnnounceRedPointChange.Trigger(1);
			}

			foreach (var kv in PreviewReward)
			{
				if (!kv.Value)
				{
					EventOnPreviewRedPointChange.Trigger(1);
				}
			}

			CheckPreviewUnlockState();
			
			EventOnRefreshRedPoint.Trigger(Array.Empty<object>());
		}

		/// <summary>
		/// Can be called again after game progress to promote previews whose goals are now met.
		/// Matches are gathered first and moved after the loop, because removing from
		/// LockedPreviewData inside its own foreach would throw.
		/// </summary>
		public void CheckPreviewUnlockState()
		{
			var list = new List<UI.FeatureManualData>();
			foreach (var data in LockedPreviewData)
			{
				// Entries with no goals are never promoted here.
				if (data.UnlockGoal.Count <= 0) continue;

				var isUnlock = true;
				for (var index = 0; index < data.UnlockGoal.Count; index++)
				{
					var goal = data.UnlockGoal[index];
					// Every goal must pass, and the first failing goal ends the check.
					isUnlock = IsUnlockGoalComplete(goal);
					if (!isUnlock) break;
				}
				if (!isUnlock)
				{
					continue;
				}
				list.Add(data);
				// Newly unlocked entries start unclaimed (false) and each adds one preview red
				// point.
				PreviewReward.Add(data.ID, false);
				EventOnPreviewRedPointChange.Trigger(1);
			}

			if (list.Count > 0)
			{
				foreach (var data in list)
				{
					LockedPreviewData.Remove(data);
					UnlockedPreviewData.Add(data);
				}
			}
		}

		/// <summary>
		/// The key selects the kind of goal and the value is its threshold or target ID. An unknown
		/// key returns false. Kinds 10 and 11 read the local day of the week, so their result
		/// changes with the date.
		/// </summary>
		public bool IsUnlockGoalComplete(KeyValuePair<int, int> goalData)
		{
			var goalConst = goalData.Key;
			switch (goalConst)
			{
				case 1: //玩家等级
				{
					if (Client.Ins.Experience.NowLevel >= goalData.Value)
					{
						return true;
					}
					break;
				}
				case 2: //解锁地块
				{
					if (Client.Ins.MergeForest.allUnlockFogArea.Contains((GridArea)goalData.Value))
					{
						return true;
					}
					break;
				}
				case 3: //庄园等级
				{
					if (Client.Ins.Home.Vo.Level >= goalData.Value)
					{
						return true;
					}
					break;
				}
				case 4: //点子墙解锁
				{
					if (Client.Ins.HomeCallForIdeas.CurLevel >= goalData.Value)
					{
						return true;
					}
					break;
				}
				case 5: //星星DIY解锁
				{
					if (Client.Ins.HomeStarDesign.IsUnlock)
					{
						return true;
					}
					break;
				}
				case 6: //解锁并修好指定id房间，同时点子墙解锁
				{
					var room = Client.Ins.Home.GetRoomInfo(goalData.Value);
					if (room.IsUnlock && Client.Ins.HomeCallForIdeas.isUnLock)
					{
						return true;
					}
					break;
				}
				case 7: //甜品计划开放次数
				{
					if (Client.Ins.Game.SweetActivityOpenTimes >= goalData.Value)
					{
						return true;
					}
					break;
				}
				case 8: //开店成功
				{
					Client.Ins.SpriteMap.SpriteMapInfos.TryGetValue(800103, out var data);
					if (data != null && data.IsUnLock)
					{
						return true;
					}
					break;
				}
				case 9: //新手任务结束
				{
					if (Client.Ins.Tasks.IsNewbieTaskEnd())
					{
						return true;
					}
					break;
				}
				case 10: //周二
				{
					if (DateTime.Now.DayOfWeek == DayOfWeek.Tuesday)
					{
						return true;
					}
					break;
				}
				case 11: //周六
				{
					if (DateTime.Now.DayOfWeek == DayOfWeek.Saturday)
					{
						return true;
					}
					break;
				}
			}

			return false;
		}
		
		/// <summary>
		/// Keys that are defined ItemTypes add Value to the matching bag item and play its collect
		/// effect from rewardBox. If the bag has no info for that type, the reward is skipped. Any
		/// other key is treated as a bubble item and repeated Value times; for example, (k, 2) adds
		/// k twice to bubbles.
		/// </summary>
		public void GetReward(List<KeyValuePair<int, int>> rewardData, GameObject rewardBox)
		{
			var bubbles = new List<int>();
			foreach (var data in rewardData)
			{
				ItemType itemType = (ItemType)data.Key;
				if (Enum.IsDefined(typeof(ItemType), data.Key))
				{
					if (Client.Ins.Bag.AcquireItemInfo(itemType)!=null)
					{
						Client.Ins.Bag.AcquireItemInfo(itemType).ChangeAmount(data.Value);
						EffectCollect(itemType,data.Value,rewardBox);
					}
				}
				else
				{
					for (int i = 0; i < data.Value; i++)
					{
						bubbles.Add(data.Key);
					}
				}
			}
			
			// From the main dialog, the bubbles join MergeForest and the whole BubbleList is
			// shown. From the home board, only these bubbles are shown. If neither screen is open,
			// they are neither added nor shown.
			if (bubbles.Count > 0)
			{
				if(UI.MainDialog.Ins!=null)
				{
					Client.Ins.MergeForest.AddBubbleItemList(bubbles);
					Game.ShowGetRewardInShopDialog.Show(Client.Ins.MergeForest.BubbleList);
				}
				else if (UI.HomeMainBoard.Ins != null)
				{
					Game.ShowGetRewardInShopDialog.Show(bubbles);
				}
			}
		}

		#region 红点相关
		private void OnChangeRedPoint(ClientEvent clientEvent = null, params object[] args)
		{
			// args[0] must be a boxed int, or the cast throws.
			int num = (int)args[0];
			TotalRedPointCount += num;
		}

		private void OnChangeAnnounceRedPoint(ClientEvent clientEvent = null, params object[] args)
		{
			int num = (int)args[0];
			AnnounceRedPointCount += num;
			EventOnRedPointChange.Trigger(num);
		}

		private void OnChangePreviewRedPoint(ClientEvent clientEvent = null, params object[] args)
		{
			int num = (int)args[0];
			PreviewRedPointCount += num;
			EventOnRedPointChange.Trigger(num);
		}
		#endregion

		/// <summary>
		/// Picks a fly or add effect by item type, starting from the given object's transform.
		/// DecoratePoint also adds exchange points here. Types not listed get no effect.
		/// </summary>
		public void EffectCollect(ItemType itemType,int amount,GameObject gameObject)
		{
				switch (itemType)
				{
					case ItemType.Gold:
						Client.Ins.Player.CoinFly(amount, gameObject.transform);
						break;
					case ItemType.Diamond:
						Client.Ins.Player.DiamondFly(amount, gameObject.transform);
						break;
					case ItemType.CurrencyKey:
						Client.Ins.Player.AddRelic(amount, gameObject.transform);
						break;
					case ItemType.Stamina:
						Client.Ins.Player.EnergyFly(amount, gameObject.transform);
						break;
					case ItemType.Exp:
						Client.Ins.Experience.ExpFly(amount, gameObject.transform);
						break;
					case ItemType.Candy:
						Client.Ins.Player.AddCandy(amount, gameObject.transform);
						break;
					case ItemType.Wheat:
						Client.Ins.Player.AddWheat(amount, gameObject.transform);
						break;
					case ItemType.Strawberry:
						Client.Ins.Player.AddStrawberry(amount, gameObject.transform);
						break;
					case ItemType.Corn:
						Client.Ins.Player.AddCorn(amount, gameObject.transform);
						break;
					case ItemType.Tomato:
						Client.Ins.Player.AddTomato(amount, gameObject.transform);
						break;
					case ItemType.DecoratePoint:
					{
						Client.Ins.Home.AddExchangePoint(amount);
						Singleton<FX.EffectManager>.Ins.ShowExPointEffect(gameObject.transform, amount);
						break;
					}
					default:
						break;
			}
		}
	}
}
