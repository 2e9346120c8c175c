/*
 * Keeps the client's mail in a dictionary keyed by mail ID and updates it through server requests.
 * FetchMailList merges the server list into the dictionary, GetDetail fills in a mail's content on
 * first read, GetReward and ReceiveAll claim attachments, and DelMail and DelRead remove entries.
 * A red-dot count is shared by these handlers and by a 60-second CheckNewMail poll. The UI learns
 * of changes only through three static events that carry no data, so listeners re-read state
 * through the indexer, GetMailIds and SelectedMid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game;
using UI;
using UnityEngine;
using XPlugin;
using XPlugin.Data;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Request;
using IMessage = Google.Protobuf.IMessage;

namespace GameClient
{
    public class MailModule : BaseModule
    {
        public void Destroy()
        {
        }

        /// <summary>
        /// No table or saved data is read here, so the callback is invoked right away.
        /// </summary>
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            cb?.Invoke();
        }

        public void InitJson(JObject json)
        {
        }

        public void Ready()
        {
        }

        public string ToJsonKey()
        {
            return "Mail";
        }

        public JObject ToJsonValue()
        {
            return null;
        }

        public void InitProtobuf(Google.Protobuf.ByteString msg)
        {
        }

        public IMessage ToProtobuf()
        {
            return null;
        }

        public void Clear()
        {
        }

        public void StartUpdate()
        {
            // Polling is skipped while the dot is already on; RefreshPointCount calls back here
            // when the count drops to zero.
            if (IsPoint)
            {
                return;
            }

            // One immediate check, then GetMailRed every 60 seconds.
            GetMailRed();
            // Any existing registration for the same interval and callback is removed before it is
            // added again.
            Utility.Ins.RemoveUpdateTimer(60f, GetMailRed);
            Utility.Ins.AddUpdateTimer(60f, GetMailRed);
        }

        public static readonly ClientEvent MailRedEvent = new ClientEvent();

        public static readonly ClientEvent MailCountEvent = new ClientEvent();

        public static readonly ClientEvent MailInfoEvent = new ClientEvent();

        /// <summary>
        /// Mails by ID; entries survive list refreshes, so content already fetched by ReadMail is
        /// kept on the same MailInfo object.
        /// </summary>
        private Dictionary<int, MailInfo> _mailMap = new Dictionary<int, MailInfo>();

        /// <summary>
        /// -1 means no mail is selected; every path that drops the selected mail resets it to this
        /// value.
        /// </summary>
        private int _selectMid = -1;
        /// <summary>
        /// Red-dot count: the number of unclaimed mails after RefreshPointCount, or 1/0 from the
        /// CheckNewMail poll.
        /// </summary>
        private int _pointCount;

        #region 界面功能相关操作

        public int SelectedMid
        {
            set
            {
                // The event fires only on an actual change; the direct writes to _selectMid
                // elsewhere in this class do not fire it.
                if (_selectMid != value)
                {
                    _selectMid = value;
                    MailInfoEvent.Trigger();
                }
            }
            get => _selectMid;
        }

        /// <summary>
        /// Returns IDs with mails not yet rewarded ahead of rewarded ones, since false sorts before
        /// true; an empty map gives an empty list.
        /// </summary>
        public List<int> GetMailIds()
        {
            var idList = new List<int>();
            var list = _mailMap.Values.ToList();
            list.Sort((a, b) => a.ID.CompareTo(b.ID));
            list.Sort((a, b) => a.IsReward.CompareTo(b.IsReward));
            foreach (var mail in list)
            {
                idList.Add(mail.ID);
            }

            return idList;
        }

        public MailInfo this[int id]
        {
            get
            {
                // An unknown ID yields the type's default value instead of throwing.
                _mailMap.TryGetValue(id, out var value);
                return value;
            }
        }

        public bool CurIsReward
        {
            get
            {
                // False when nothing is selected or the selected ID is no longer in the map.
                if (_mailMap.ContainsKey(_selectMid))
                {
                    return _mailMap[_selectMid].IsReward;
                }

                return false;
            }
        }

        // 用于判断是否显示红点
        public bool IsPoint
        {
            get
            {
                return _pointCount > 0;
            }
        }

        // 检查邮件是否为新邮件
        private void RefreshPointCount()
        {
            // Every mail whose IsReward is false counts, so five mails with two claimed give 3 and
            // keep the dot on; at 0 the dot goes off and the server poll is restarted to catch
            // mail that arrives later.
            _pointCount = 0;
            foreach (var mail in _mailMap.Values)
            {
                if (!mail.IsReward)
                {
                    _pointCount++;
                }
            }

            MailRedEvent.Trigger();
            if (this._pointCount == 0)
            {
                StartUpdate();
            }
        }
        
        private void GetMailRed()
        {   
            // The reply is read as one boolean. The poll removes its own timer once new mail
            // exists, and StartUpdate re-adds it only after RefreshPointCount brings the count
            // back to zero.
            Client.Ins.NewNetWork.Req("Mail.CheckNewMail", null, false, ret =>
            {
                if (ret.Success)
                {
                    _pointCount = ret.Ret.OptBool() ? 1 : 0;
                    MailRedEvent.Trigger();
                    if (_pointCount > 0)
                    {
                        Utility.Ins.RemoveUpdateTimer(60f, GetMailRed);
                    }
                }
            });
        }
        
        public void GetMailInfo(Action<bool> act)
        {
            _selectMid = -1;
            Client.Ins.NewNetWork.Req("Mail.FetchMailList", null, true, ret =>
            {
                if (ret.Success)
                {
                    // Starts with every local ID and strikes out each one the server still lists;
                    // the IDs that remain are removed locally. Example: local {1, 2} and server
                    // [2, 3] leave removeIds as [1], so 3 is added and 1 is removed.
                    var removeIds = _mailMap.Keys.ToList();
                    // 计算有无新邮件
                    this._pointCount = 0;
                    foreach (var t in ret.Ret.OptArray())
                    {
                        var id = t["id"].AsInt();
                        // Known mails keep their existing object, so fetched content and claim
                        // flags are not replaced by the list entry.
                        if (_mailMap.ContainsKey(id))
                        {
                            removeIds.Remove(id);
                            continue;
                        }

                        MailInfo info = new MailInfo(t.OptObject());
                        _mailMap.Add(id, info);
                    }

                    foreach (var id in removeIds)
                    {
                        _mailMap.Remove(id);
                    }

                    if (removeIds.Contains(_selectMid))
                    {
                        _selectMid = -1;
                    }

                    RefreshPointCount();
                }

                // The callback gets the request's success flag whether or not the map changed.
                act.Invoke(ret.Success);
            });
        }

        public void ReadMail(int mid)
        {
            if (_mailMap.ContainsKey(mid))
            {
                var mail = _mailMap[mid];
                // Empty content means the detail has not been fetched yet; otherwise the cached
                // mail is selected without a request.
                if (mail.Content != "")
                {
                    SelectedMid = mid;
                }
                else
                {
                    JObject json = new JObject() { { "mailId", mid } };
                    Client.Ins.NewNetWork.Req("Mail.GetDetail", json, false, ret =>
                    {
                        if (ret.Success)
                        {
                            // The mail may have been deleted while the request was pending, so it
                            // is checked again before it is updated and selected.
                            if (_mailMap.ContainsKey(mid))
                            {
                                var data = ret.Ret.OptObject();
                                mail.SetData(data);
                                SelectedMid = mid;
                                // The red-dot count is recomputed from the map after the detail is
                                // applied.
                                RefreshPointCount();
                            }
                        }
                    });
                }
            }
        }

        public void ReceiveOneMail(int mid, Action<bool> act)
        {
            if (_mailMap.ContainsKey(mid))
            {
                var mail = _mailMap[mid];
                // An already-claimed mail only shows a tip and fires MailInfoEvent again so the
                // view can refresh.
                if (mail.IsReward)
                {
                    CommonTip.Show(LocalizedUtil.T("Received"));
                    MailInfoEvent.Trigger();
                    return;
                }

                // With 50 or more entries in the merge forest's BubbleList, a mail that carries
                // merge items is refused before any request is sent.
                if (Client.Ins.MergeForest.BubbleList.Count >= 50 && mail.IsMergeItem())
                {
                    CommonTip.Show(LocalizedUtil.T("GAME_SHOPITEMS_CLICKBUY"));
                    return;
                }

                // A mail that IsUnknownItem flags is logged and not claimed.
                if (mail.IsUnknownItem())
                {
                    Debug.LogError($"存在无法判断的物品 {mail.ID}");
                    return;
                }

                JObject json = new JObject() { { "mailId", mid } };
                Client.Ins.NewNetWork.Req("Mail.GetReward", json, false, ret =>
                {
                    if (ret.Success)
                    {
                        mail.IsReward = true;
                        var list = new List<int>();
                        // Each reply element is an array describing one reward, and entries with
                        // fewer than two values are skipped. Merge items are expanded to one ID
                        // per unit, so ID 7 with Count 3 adds 7, 7, 7 for the dialog.
                        foreach (var value in ret.Ret.OptArray())
                        {
                            var info = value.OptArray();
                            if (info.Count > 1)
                            {
                                MailRewardInfo rewardInfo = new MailRewardInfo(info);
                                rewardInfo.Recived();
                                if (rewardInfo.IsMergeItem())
                                {
                                    for (int i = 0; i < rewardInfo.Count; i++)
                                    {
                                        list.Add(rewardInfo.ID);
                                    }
                                }
                            }
                        }

                        if (list.Count > 0)
                        {
                            ShowGetRewardInShopDialog.Show(list);
                        }

                        MailInfoEvent.Trigger();
                        RefreshPointCount();
                    }
                });
            }
        }

        /// <summary>
        /// The mail is removed locally only after the server confirms, and the selection is cleared
        /// whichever mail was deleted.
        /// </summary>
        public void DeleteOneMail(int mid)
        {
            JObject json = new JObject() { { "mailId", mid } };
            Client.Ins.NewNetWork.Req("Mail.DelMail", json, false, ret =>
            {
                if (ret.Success)
                {
                    _mailMap.Remove(mid);
                    _selectMid = -1;
                    MailCountEvent.Trigger();
                }
            });
        }

        /// <summary>
        /// Claims, in one request, every mail that has a gift and is not yet rewarded. If any one
        /// of those mails fails the bubble-capacity check or the unknown-item check, the whole
        /// batch is abandoned before anything is sent.
        /// </summary>
        public void ReceiveAllMail(Action<bool> act)
        {
            // Bubble capacity is read once, before the loop.
            var isMaxBubbleTreeCapacity = Client.Ins.MergeForest.BubbleList.Count >= 50;
            var ids = new JArray();
            foreach (var mail in _mailMap.Values)
            {
                if (mail.HaveGift && !mail.IsReward)
                {
                    ids.Add(mail.ID);
                    if (isMaxBubbleTreeCapacity && mail.IsMergeItem())
                    {
                        CommonTip.Show(LocalizedUtil.T("GAME_SHOPITEMS_CLICKBUY"));
                        return;
                    }

                    if (mail.IsUnknownItem())
                    {
                        Debug.LogError($"存在无法判断的物品 {mail.ID}");
                        return;
                    }
                }
            }

            if (ids.Count > 0)
            {
                JObject json = new JObject() { { "mailIds", ids } };
                Client.Ins.NewNetWork.Req("Mail.ReceiveAll", json, false, ret =>
                {
                    if (ret.Success)
                    {
                        // Only the IDs that were sent are marked, and only those still in the map,
                        // since the map may have changed while the request was pending.
                        foreach (var jToken in ids)
                        {
                            var id = (int)jToken;
                            if (_mailMap.ContainsKey(id))
                            {
                                _mailMap[id].State = EMailState.Readed;
                                _mailMap[id].IsReward = true;
                            }
                        }

                        // The reply holds one reward array per mail, and rewards with the same
                        // item ID are merged. For example, [5, 2] from one mail and [5, 1] from
                        // another become one entry built from the first, with 1 passed to
                        // AddCount.
                        Dictionary<int, MailRewardInfo> rewardList = new Dictionary<int, MailRewardInfo>();
                        foreach (var rewards in ret.Ret.OptArray())
                        {
                            foreach (var value in rewards.OptArray())
                            {
                                var info = value.OptArray();
                                if (info.Count > 1)
                                {
                                    var id = info[0].OptInt();
                                    if (rewardList.ContainsKey(id))
                                    {
                                        rewardList[id].AddCount(info[1].OptInt());
                                    }
                                    else
                                    {
                                        rewardList.Add(id, new MailRewardInfo(info));
                                    }
                                }
                            }
                        }

                        List<int> list = new List<int>();
                        foreach (var rewardInfo in rewardList.Values)
                        {
                            // Recived is called once per merged reward, not once per mail.
                            rewardInfo.Recived();
                            if (rewardInfo.IsMergeItem())
                            {
                                for (int i = 0; i < rewardInfo.Count; i++)
                                {
                                    list.Add(rewardInfo.ID);
                                }
                            }
                        }

                        if (list.Count > 0)
                        {
                            ShowGetRewardInShopDialog.Show(list);
                        }

                        MailInfoEvent.Trigger();
                        RefreshPointCount();
                    }
                });
            }
        }

        /// <summary>
        /// Here a mail counts as read when IsReward is true; all such mails are deleted in one
        /// request and removed locally only on success.
        /// </summary>
        public void DeleteReadMail()
        {
            var ids = new JArray();
            foreach (var mail in _mailMap.Values)
            {
                if (mail.IsReward)
                {
                    ids.Add(mail.ID);
                }
            }

            if (ids.Count > 0)
            {
                JObject json = new JObject() { { "mailIds", ids }};
                Client.Ins.NewNetWork.Req("Mail.DelRead", json, false, ret =>
                {
                    if (ret.Success)
                    {
                        foreach (var v in ids)
                        {
                            var id = (int)v;
                            _mailMap.Remove(id);
                            if (id == _selectMid)
                            {
                                _selectMid = -1;
                            }
                        }

                        MailCountEvent.Trigger();
                    }
                });
            }
        }

        #endregion
    }
}
