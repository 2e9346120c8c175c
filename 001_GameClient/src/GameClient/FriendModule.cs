/*
 * Keeps the client's friend lists (friends, the apply list, visitors, recommendations and search
 * results) as dictionaries keyed by user ID. It fills and updates them from "Friend.*" network
 * requests and from server-pushed RPC handlers. Most request methods change a map only when the
 * response reports success, then pass the success flag to an optional callback; several return
 * early without sending anything. _myApplyIds holds IDs this player has applied to: SendApply and
 * RequestByIds add to it, and an ID is removed when it appears as a friend. Static events fire
 * after list changes, and two stored stamps drive 60-unit cooldown countdowns for recommendations
 * and search.
 */
using System.Collections.Generic;
using System.Linq;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.RPC;
using Google.Protobuf;
using UnityEngine;
using XPlugin.Request;

namespace GameClient
{
    public class FriendModule : BaseModule
    {
        /// <summary>
        /// Keyed by FriendData.ID. Dictionary.Add throws on a duplicate key, which is why
        /// GetFriendList clears the map before refilling it.
        /// </summary>
        public IDictionary<int, FriendData> FriendMap = new Dictionary<int, FriendData>();
        public IDictionary<int, FriendData> ApplyFriendMap = new Dictionary<int, FriendData>();
        public IDictionary<int, FriendData> VisitorsMap = new Dictionary<int, FriendData>();
        public IDictionary<int, FriendData> RecommendMap = new Dictionary<int, FriendData>();
        public IDictionary<int, FriendData> FindMap = new Dictionary<int, FriendData>();
        /// <summary>
        /// Set only when a recommendation fetch succeeds. A value of 0 means nothing has been
        /// fetched yet, and RecommendedFriendTimeCountDow then reports -1.
        /// </summary>
        private long _recordRecommendedFriendTime;
        /// <summary>
        /// Set when a search succeeds. 0 means no cooldown, and SearchFriendTimeCountDown writes it
        /// back to 0 once 60 units have passed.
        /// </summary>
        private long _searchFriendTime;
        /// <summary>
        /// A list searched with Contains; every add first checks Contains, so an ID is stored at
        /// most once.
        /// </summary>
        private List<int> _myApplyIds = new List<int>();
        /// <summary>
        /// GetFriendList assigns it from the first friend while it is still null, then replaces it
        /// with each friend flagged NPC. It is never reset between refreshes, so it can keep an
        /// entry from an earlier list.
        /// </summary>
        public FriendData NPCData;

        /// <summary>
        /// A base of 30 plus the VIP level's increase, so an increase of 5 gives 35.
        /// </summary>
        public int FriendAmountMax { get => 30 + Client.Ins.Player.Me.VipLevel.Data.FriendCountLimitIncrease; }

        /// <summary>
        /// Static and triggered with no payload, so subscribers must re-read the maps to see what
        /// changed.
        /// </summary>
        public static readonly ClientEvent EventOnDeleteFriend = new ClientEvent();
        public static readonly ClientEvent EventOnAddFriend = new ClientEvent();
        public static readonly ClientEvent EventOnNewApplyFriend = new ClientEvent();
        public static readonly ClientEvent EventNoLikeFriend = new ClientEvent();

        #region override
        /// <summary>
        /// Loads nothing from db or json and only calls cb, so callers waiting on it continue
        /// straight away.
        /// </summary>
        public void InitData(JsonLiteDB db, JObject json, System.Action cb)
        {
            cb?.Invoke();
        }

        public void InitJson(JObject json) { }
        public void Ready() { }

        public void Destroy() { }

        /// <summary>
        /// The key for this module's JSON data; ToJsonValue and ToProtobuf both return null.
        /// </summary>
        public string ToJsonKey()
        { return "Friend"; }

        public JObject ToJsonValue()
        {
            return null;
        }

        public void InitProtobuf(ByteString msg) { }

        public IMessage ToProtobuf()
        {
            return null;
        }

        public void Clear()
        {
        }

        #endregion

        #region normal
        public bool IsMyFriend(int id)
        {
            return FriendMap.ContainsKey(id);
        }

        public bool IsApplyFriend(int id)
        {
            return _myApplyIds.Contains(id);
        }

        /// <summary>
        /// Returns -1 if recommendations were never fetched, 0 once 60 units have passed, and
        /// otherwise the time left. Example: recorded 1000 and now 1025 gives 60 - 25 = 35.
        /// </summary>
        public int RecommendedFriendTimeCountDow
        {
            get
            {
                if (_recordRecommendedFriendTime <= 0) return -1;
                var now = SUtility.Stamp_NowDateTime;
                if (now >= _recordRecommendedFriendTime + 60L) return 0;
                var val = 60L - (now - _recordRecommendedFriendTime);
                return (int)val; ;
            }
        }

        #region 蛋糕相关

        public void EatFriendCake(int id)
        {
            if (FriendMap.ContainsKey(id))
            {
                FriendMap[id].EatCake();
            }
        }
        #endregion

        /// <summary>
        /// Unlike the recommendation countdown, this returns 0 when unset, and reading it after
        /// expiry clears the stamp. Example: recorded 500 and now 560 resets the stamp to 0 and
        /// returns 0.
        /// </summary>
        public int SearchFriendTimeCountDown
        {
            get
            {
                if (_searchFriendTime == 0) return 0;
                var now = SUtility.Stamp_NowDateTime;
                if (now >= _searchFriendTime + 60L)
                {
                    _searchFriendTime = 0;
                    return 0;
                }
                var val = 60L - (now - _searchFriendTime);
                return (int)val; ;
            }
        }

        /// <summary>
        /// Returns a new list copied from the matching map, and an empty list for an unhandled
        /// type. For Apply, the first NPC entry found at index 1 or later is swapped to the front,
        /// so [A, B, N, C] becomes [N, B, A, C]. If the NPC is already first, nothing moves.
        /// </summary>
        public List<FriendData> GetFriendListByType(EFriendType type)
        {
            var res = new List<FriendData>();
            switch (type)
            {
                case EFriendType.Friend:
                    res = FriendMap.Values.ToList();
                    break;
                case EFriendType.Apply:
                    res = ApplyFriendMap.Values.ToList();
                    for (var i = 1; i < res.Count; i++)
                    {
                        if (res[i].NPC)
                        {
                            var t = res[0];
                            res[0] = res[i];
                            res[i] = t;
                            break;
                        }
                    }
                    break;
                case EFriendType.Recommend:
                    res = RecommendMap.Values.ToList();
                    break;
                case EFriendType.Search:
                    res = FindMap.Values.ToList();
                    break;
                case EFriendType.Visitor:
                    res = VisitorsMap.Values.ToList();
                    break;
            }
            return res;
        }

        /// <summary>
        /// Collects the IDs whose Apply flag is false from the list for that type. RequestByIds
        /// sends these in one request.
        /// </summary>
        public JArray GetUnApplyIds(EFriendType type)
        {
            var arr = new JArray();
            foreach (var item in GetFriendListByType(type))
            {
                if (!item.Apply)
                {
                    arr.Add(item.ID);
                }
            }
            return arr;
        }

        #region 网络请求
        /// <summary>
        /// On success it rebuilds FriendMap from the response array and drops each listed ID from
        /// _myApplyIds. On failure the old map stays as it was. The callback gets the success flag
        /// either way.
        /// </summary>
        public void GetFriendList(System.Action<bool> act = null)
        {
            Client.Ins.NewNetWork.Req("Friend.getFriendList", null, true, ret =>
            {
                if (ret.Success)
                {
                    // Clearing first keeps the Add below from throwing on IDs loaded by an earlier
                    // refresh.
                    FriendMap.Clear();
                    foreach (var item in ret.Ret.OptArray())
                    {
                        var data = new FriendData(item.OptObject());
                        FriendMap.Add(data.ID, data);
                        if (_myApplyIds.Contains(data.ID))
                        {
                            _myApplyIds.Remove(data.ID);
                        }

                        if (NPCData == null || data.NPC)
                        {
                            NPCData = data;
                        }
                    }
                }

                if (act != null)
                { act(ret.Success); }
            }, true);
        }

        /// <summary>
        /// Returns without a request or a callback when there are no visitors. The map is cleared
        /// only if the server accepts.
        /// </summary>
        public void ClearVistorList(System.Action<bool> act = null)
        {
            if (VisitorsMap.Count == 0) return;
            Client.Ins.NewNetWork.Req("Friend.ignoreAccess", null, false, ret =>
            {
                if (ret.Success)
                {
                    VisitorsMap.Clear();
                }

                if (act != null)
                { act(ret.Success); }
            }, true);
        }

        /// <summary>
        /// The map is cleared before the request, so a failed fetch leaves it empty. The cooldown
        /// stamp is set only on success.
        /// </summary>
        public void GetReferFriendList(System.Action<bool> act = null)
        {
            RecommendMap.Clear();
            Client.Ins.NewNetWork.Req("Friend.referFriend", null, false, ret =>
            {
                if (ret.Success)
                {
                    foreach (var item in ret.Ret.OptArray())
                    {
                        var data = new FriendData(item.OptObject());
                        RecommendMap.Add(data.ID, data);
                    }

                    _recordRecommendedFriendTime = SUtility.Stamp_NowDateTime;
                }

                if (act != null)
                { act(ret.Success); }
            }, true);
        }

        /// <summary>
        /// An empty string returns at once with no callback. FindMap is cleared before sending, and
        /// the callback runs only on success, with true.
        /// </summary>
        public void SearchUsers(string searchParam, System.Action<bool> act = null)
        {
            if (searchParam == "") return;
            FindMap.Clear();
            var sd = new JObject { { "name", searchParam } };
            Client.Ins.NewNetWork.Req("Friend.searchUser", sd, false, ret =>
            {
                if (ret.Success)
                {
                    foreach (var item in ret.Ret.OptArray())
                    {
                        var data = new FriendData(item.OptObject());
                        FindMap.Add(data.ID, data);
                    }

                    _searchFriendTime = SUtility.Stamp_NowDateTime;

                    if (act != null)
                    { act(true); }
                }
            }, true);
        }

        /// <summary>
        /// 是否有申请
        /// </summary>
        /// <param name="act"></param>
        public void GetHaveApply(System.Action<bool> act)
        {
            // act is called without a null check, so it is required. It gets true when the
            // server's count is nonzero; a missing count reads as 0, giving false.
            Client.Ins.NewNetWork.Req("Friend.getReqCount", null, false, ret =>
            {
                if (ret.Success)
                {
                    var res = ret.Ret.OptObject();
                    act(res["count"].OptInt(0) != 0);
                }
                else
                {
                    act(false);
                }
            });
        }

        /// <summary>
        /// Clears the apply list before requesting. On success it refills the list and fires
        /// EventOnNewApplyFriend even if the array is empty.
        /// </summary>
        public void GetApplyListToMe(System.Action<bool> act = null)
        {
            ApplyFriendMap.Clear();
            Client.Ins.NewNetWork.Req("Friend.getReqList", null, false, ret =>
            {
                if (ret.Success)
                {
                    foreach (var item in ret.Ret.OptArray())
                    {
                        var data = new FriendData(item.OptObject());
                        ApplyFriendMap.Add(data.ID, data);
                    }

                    EventOnNewApplyFriend?.Trigger();
                }

                if (act != null)
                { act(ret.Success); }
            }, true);
        }
        /// <summary>
        /// On success it marks matching search and recommendation entries as applied, so
        /// GetUnApplyIds skips them, and records uid in _myApplyIds.
        /// </summary>
        public void SendApply(int uid, System.Action<bool> act = null)
        {
            var sd = new JObject { { "uid", uid } };
            Client.Ins.NewNetWork.Req("Friend.request", sd, false, ret =>
            {
                if (ret.Success)
                {
                    if (FindMap.ContainsKey(uid))
                    {
                        FindMap[uid].Apply = true;
                    }

                    if (RecommendMap.ContainsKey(uid))
                    {
                        RecommendMap[uid].Apply = true;
                    }

                    if (!_myApplyIds.Contains(uid))
                    {
                        _myApplyIds.Add(uid);
                    }
                }

                if (act != null)
                { act(ret.Success); }
            }, true);
        }

        /// <summary>
        /// If uid is not in the apply list, the callback gets true and no request is sent. On
        /// success the entry moves into FriendMap.
        /// </summary>
        public void AcceptApply(int uid, System.Action<bool> act = null)
        {
            if (!ApplyFriendMap.ContainsKey(uid))
            {
                if (act != null)
                {
                    act(true);
                }
                return;
            }
            var sd = new JObject { { "uid", uid } };
            Client.Ins.NewNetWork.Req("Friend.accept", sd, false, ret =>
            {
                if (ret.Success)
                {
                    if (ApplyFriendMap.ContainsKey(uid))
                    {
                        var data = ApplyFriendMap[uid];
                        ApplyFriendMap.Remove(uid);
                        EventOnNewApplyFriend?.Trigger();
                        var obj = ret.Ret.OptObject();

                        // Level and cake fields are copied only when the response id matches uid;
                        // a missing level defaults to 1.
                        if (obj["id"].OptInt(0) == uid)
                        {
                            data.HomeLevel = obj["level"].OptInt(1);
                            data.StealCakeNum = obj["stealCakeNum"].AsInt();
                            data.OfflineTime = obj["offlineTime"].AsLong();
                            data.CakeNum = obj["cakeNum"].OptInt();
                        }

                        FriendMap.Add(data.ID, data);
                        if (_myApplyIds.Contains(data.ID))
                        {
                            _myApplyIds.Remove(data.ID);
                        }
                    }
                    // Fires on every successful response, even when the entry had left the apply
                    // list while the request was in flight.
                    EventOnAddFriend.Trigger();
                }

                if (act != null)
                { act(ret.Success); }
            }, true);
        }

        /// <summary>
        /// An unknown uid reports true without a request. On success the entry is removed and apply
        /// listeners are notified.
        /// </summary>
        public void RefuseApply(int uid, System.Action<bool> act = null)
        {
            if (!ApplyFriendMap.ContainsKey(uid))
            {
                if (act != null)
                {
                    act(true);
                }
                return;
            }
            var sd = new JObject { { "uid", uid } };
            Client.Ins.NewNetWork.Req("Friend.refuse", sd, false, ret =>
            {
                if (ret.Success)
                {
                    ApplyFriendMap.Remove(uid);
                    EventOnNewApplyFriend?.Trigger();
                }

                if (act != null)
                { act(ret.Success); }
            }, true);
        }

        /// <summary>
        /// An empty apply list reports true without a request. On success the whole list is cleared
        /// at once.
        /// </summary>
        public void RefuseAllApply(System.Action<bool> act = null)
        {
            if (ApplyFriendMap.Count == 0)
            {
                if (act != null)
                {
                    act(true);
                }
                return;
            }
            Client.Ins.NewNetWork.Req("Friend.refuseList", null, false, ret =>
            {
                if (ret.Success)
                {
                    ApplyFriendMap.Clear();
                    EventOnNewApplyFriend?.Trigger();
                }

                if (act != null)
                { act(ret.Success); }
            }, true);
        }

        /// <summary>
        /// An empty apply list reports true without a request. On success, each friend in the
        /// response moves from the apply list into FriendMap. No event fires, and the callback runs
        /// only on success.
        /// </summary>
        public void AssentAllApply(System.Action<bool> act = null)
        {
            if (ApplyFriendMap.Count == 0)
            {
                if (act != null)
                {
                    act(true);
                }
                return;
            }
            Client.Ins.NewNetWork.Req("Friend.assentAllApply", null, false, ret =>
            {
                if (ret.Success)
                {
                    foreach (var item in ret.Ret.OptArray())
                    {
                        var data = new FriendData(item.OptObject());
                        ApplyFriendMap.Remove(data.ID);
                        FriendMap.Add(data.ID, data);
                        if (_myApplyIds.Contains(data.ID))
                        {
                            _myApplyIds.Remove(data.ID);
                        }
                    }

                    if (act != null)
                    { act(true); }
                }
            }, true);
        }

        /// <summary>
        /// Returns with no callback when uid is not a friend. The map changes only after the server
        /// accepts.
        /// </summary>
        public void DeleteFriend(int uid, System.Action<bool> act = null)
        {
            if (!FriendMap.ContainsKey(uid)) return;
            var sd = new JObject { { "uid", uid } };
            Client.Ins.NewNetWork.Req("Friend.deleteFriend", sd, false, ret =>
            {
                if (ret.Success)
                {
                    FriendMap.Remove(uid);
                    EventOnDeleteFriend.Trigger();
                }

                if (act != null)
                { act(ret.Success); }
            }, true);
        }

        /// <summary>
        /// With no friends it reports true and sends nothing. On success it rebuilds VisitorsMap
        /// from every returned entry, including users who are not friends.
        /// </summary>
        public void GetVisitorList(System.Action<bool> act = null)
        {
            if (FriendMap.Count() == 0)
            {
                if (act != null)
                {
                    act(true);
                }
                return;
            }
            Client.Ins.NewNetWork.Req("Friend.accessInfo", null, false, ret =>
            {
                if (ret.Success)
                {
                    VisitorsMap.Clear();
                    foreach (JObject item in ret.Ret.OptArray())
                    {
                        var userId = item["id"].AsInt();
                        // For visitors who are also friends, their FriendMap entry takes access
                        // time, level, cake-steal count and like flags from the visit record.
                        // targetLike counts as true only when it equals 1.
                        if (FriendMap.ContainsKey(userId))
                        {
                            FriendMap[userId].AccessTime = item["accessTime"].AsLong();
                            FriendMap[userId].HomeLevel = item["level"].AsInt();
                            FriendMap[userId].StealCakeNum = item["stealCakeNum"].AsInt();
                            FriendMap[userId].EAT = item["eat"].OptBool(false);
                            FriendMap[userId].TargetLike = item["targetLike"].OptInt() == 1;
                        }
                        VisitorsMap.Add(userId, new FriendData(item));
                    }

                    if (act != null)
                    { act(true); }
                }
                else
                {
                    if (act != null)
                    { act(false); }
                }
            }, true);
        }

        /// <summary>
        /// On success the response object and the user info go to Home.SetFriendData. The map in
        /// this module is not changed.
        /// </summary>
        public void AccessFriend(BaseUserInfo data, System.Action<bool> act = null)
        {
            var sd = new JObject { { "uid", data.ID } };
            Client.Ins.NewNetWork.Req("Friend.accessFriend", sd, true, ret =>
            {
                if (ret.Success)
                {
                    Client.Ins.Home.SetFriendData(data, ret.Ret.OptObject());
                }
                if (act != null)
                { act(ret.Success); }
            }, true);
        }

        /// <summary>
        /// act runs only on success and receives the raw response object. On failure nothing is
        /// called.
        /// </summary>
        public void RefreshCakeInfo(int uid, System.Action<XPlugin.Data.Json.JObject> act)
        {
            var sd = new JObject { { "uid", uid } };
            Client.Ins.NewNetWork.Req("Friend.getCakeInfoById", sd, false, resp =>
            {
                if (resp.Success)
                {
                    var res = resp.Ret.OptObject();
                    act(res);
                }
            });
        }

        /// <summary>
        /// On failure it shows a dialog whose retry action calls this method again with the same
        /// uid and act. This can repeat until the request succeeds, and act runs only then.
        /// </summary>
        public void StealVeGeTables(int uid, System.Action act)
        {
            var sd = new JObject { { "uid", uid } };
            Client.Ins.NewNetWork.Req("Friend.stealVeGeTables", sd, false, resp =>
            {
                if (resp.Success)
                {
                    act();
                }
                else
                {
                    UI.NetworkFailHomeDialog.Show(() =>
                    {
                        StealVeGeTables(uid, act);
                    });
                }
            });
        }

        /// <summary>
        /// Returns with no callback when every entry is already applied. On success, Apply flags
        /// are updated only for the Recommend and Search maps, while other types only add to
        /// _myApplyIds.
        /// </summary>
        public void RequestByIds(EFriendType type, System.Action<bool> act)
        {
            var ids = GetUnApplyIds(type);
            if (ids.Count == 0) return;
            var sd = new JObject { { "ids", ids } };
            Client.Ins.NewNetWork.Req("Friend.requestByIds", sd, false, resp =>
            {
                if (resp.Success)
                {
                    foreach (int uid in ids)
                    {
                        if (type == EFriendType.Recommend)
                        {
                            if (RecommendMap.ContainsKey(uid))
                            {
                                RecommendMap[uid].Apply = true;
                            }
                        }
                        else if (type == EFriendType.Search)
                        {
                            if (FindMap.ContainsKey(uid))
                            {
                                FindMap[uid].Apply = true;
                            }
                        }
                        if (!_myApplyIds.Contains(uid))
                        {
                            _myApplyIds.Add(uid);
                        }
                    }
                }
                act?.Invoke(resp.Success);
            });
        }
        #endregion

        #region rpc

        /// <summary>
        /// Adds the pushed user to the apply list. Add throws if that ID is already there.
        /// </summary>
        [RPCInvoke]
        private void OnRequest(RPCReq req)
        {
            var data = new FriendData(req.Param.OptObject());
            ApplyFriendMap.Add(data.ID, data);
            EventOnNewApplyFriend?.Trigger();
        }

        /// <summary>
        /// A missing id reads as 0. Unknown IDs are ignored, so no event fires for them.
        /// </summary>
        [RPCInvoke]
        private void OnDelete(RPCReq req)
        {
            var id = req.Param.OptObject()["id"].OptInt(0);
            if (FriendMap.ContainsKey(id))
            {
                FriendMap.Remove(id);
                EventOnDeleteFriend.Trigger();
            }
        }

        /// <summary>
        /// Adds the new friend, removes them from the apply list if present, and notifies apply
        /// listeners only when such a removal happened. EventOnAddFriend fires every time.
        /// </summary>
        [RPCInvoke]
        private void OnAccept(RPCReq req)
        {
            var data = new FriendData(req.Param.OptObject());
            FriendMap.Add(data.ID, data);
            if (ApplyFriendMap.ContainsKey(data.ID))
            {
                ApplyFriendMap.Remove(data.ID);
                EventOnNewApplyFriend?.Trigger();
            }
            EventOnAddFriend?.Trigger();
        }

        /// <summary>
        /// Reads the parameter object and changes no state.
        /// </summary>
        [RPCInvoke]
        private void OnVisit(RPCReq req)
        {
            req.Param.OptObject();
        }
        #endregion

        #endregion



        /// <summary>
        /// Adds friendNum times the current home level to exchange points locally, with no request.
        /// Example: 3 friends at level 4 adds 12.
        /// </summary>
        public void GetExchangePointrByLike(int friendNum)
        {
            int farmLevel = Client.Ins.Home.Vo.Level;
            var addExchange = friendNum * farmLevel;
            Client.Ins.Home.Vo.AddExchangePoint(addExchange);
        }

        /// <summary>
        /// When single is false, it sends every friend whose MeLike is false. When single is true,
        /// it sends only the current home's user ID. An empty list returns with no callback. Local
        /// MeLike flags are not updated here.
        /// </summary>
        public void OnClickLike(bool single = false, System.Action<bool> act = null)
        {
            var sd = new JArray();
            if (!single)
            {
                foreach (var item in Client.Ins.Friend.FriendMap)
                {
                    if (!item.Value.MeLike)
                    {
                        sd.Add(item.Value.ID);
                    }
                }
            }
            else
            {
                sd.Add(Client.Ins.Home.Vo.CurHomeUserID);
            }



            if (sd.Count == 0) return;
            Client.Ins.NewNetWork.Req("Friend.Like", new JObject { { "ids", sd } }, false, ret =>
            {
                if (ret.Success)
                {
                    Debug.Log("成功赞");
                }
                if (act != null)
                { act(ret.Success); }
            }, true);
        }

        /// <summary>
        /// Counts friends who liked this player and whose reward is unclaimed, then sends their
        /// IDs. The count captured before the request is passed to the callback; for example, 2
        /// such friends gives (success, 2). Nothing is sent when the count is 0.
        /// </summary>
        public void GetLikeReward(System.Action<bool, int> act = null)
        {
            var sd = new JArray();
            var count = 0;
            foreach (var item in Client.Ins.Friend.FriendMap)
            {
                if (item.Value.TargetLike && !item.Value.TargetLikeReward)
                {
                    count++;
                    sd.Add(item.Value.ID);
                }
            }

            if (sd.Count == 0) return;
            Client.Ins.NewNetWork.Req("Friend.LikeReward", new JObject { { "ids", sd } }, false, ret =>
            {
                if (ret.Success)
                {
                    Debug.Log("领取");
                }
                if (act != null)
                { act(ret.Success, count); }
            }, true);
        }


        public void GetLikeNum(System.Action<bool, int> act = null, int? id = null)
        {
            // A null id sends no body. On success the response is cast directly to int; on failure
            // the callback gets a count of 0.
            Client.Ins.NewNetWork.Req("Friend.GetLikeCount", id == null ? null : new JObject { { "id", id } }, false, ret =>
            {
                var count = 0;
                if (ret.Success)
                {
                    count = (int)ret.Ret;
                    Debug.Log("数量");
                }
                if (act != null)
                { act(ret.Success, count); }
            }, true);
        }

        /// <summary>
        /// The callback runs only on success, with true.
        /// </summary>
        public void ClearLike(System.Action<bool> act = null)
        {
            Client.Ins.NewNetWork.Req("Friend.LikeClear", null, false, ret =>
            {
                if (ret.Success)
                {
                    if (act != null)
                    { act(ret.Success); }
                }
            }, true);
        }
    }
}
