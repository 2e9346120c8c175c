/*
 * Keeps the client's pass-card state: it loads every GoldenTicket row, selects the rows of the
 * active pass type and tracks the player's score, reached level and reward flags against them.
 * InitJson and InitProtobuf both end in InitialCurrentGoldenTicketData, so the rows from InitData
 * must already be loaded. OpenPassCard asks the server for the active type and resets level and
 * flags when it changes. AddPassCardScore adds score during play, reports it to the server and
 * queues level-up dialogs. ToJsonValue and ToProtobuf write the same seven saved fields.
 */
using System;
using System.Collections.Generic;
using Auth;
using Google.Protobuf;
using UI;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class PassCardModule : BaseModule
    {
        /// <summary>
        /// Every row of the GoldenTicket table, filled by InitData and never filtered.
        /// </summary>
        public List<GoldenTicketData> GoldenTicketDataList = new List<GoldenTicketData>();
        /// <summary>
        /// Rows of GoldenTicketDataList whose TicketType equals GoldenTicketType, in table order;
        /// every level lookup indexes into this list.
        /// </summary>
        public List<GoldenTicketData> CurrentGoldenTicketList = new List<GoldenTicketData>();
        /// <summary>
        /// The player's total pass score, set by InitialNowScore and raised by AddPassCardScore; it
        /// is not saved with the other fields.
        /// </summary>
        public int NowScore = 0;
        public int GoldenTicketAmount;
        public static readonly ClientEvent EventOnBuyMonthCardPass = new();
        
        /// <summary>
        /// Each saved property's setter calls SetAndSaveLocalUploadTime with this module, so any
        /// assignment, even of the same value, marks the data for upload.
        /// </summary>
        public int CurrentLevel
        {
            get
            {
                return currentLevel;
            }
            set
            {
                currentLevel = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.PassCardModule);
            }
        }
        
        private int currentLevel;
        
        /// <summary>
        /// Sum of TicketScore over the current rows, recomputed whenever the current list is
        /// rebuilt.
        /// </summary>
        public int FullLevelScore;
        /// <summary>
        /// Comes from the server's highPass flag in GetPassCardInfo or is set to true by
        /// RenovateBuyHighPass; it is never saved.
        /// </summary>
        public bool IsBuyGoldenTiket = false;
        
        private bool isReceiveAllLevelReward = false;
        public bool IsReceiveAllLevelReward
        {
            get
            {
                return isReceiveAllLevelReward;
            }
            set
            {
                isReceiveAllLevelReward = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.PassCardModule);
            }
        }
        
        private bool passEndAutoPopup;
        public bool PassEndAutoPopup
        {
            get
            {
                return passEndAutoPopup;
            }

            set
            {
                passEndAutoPopup = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.PassCardModule);
            }
        }

        private GoldenTicketType lastGoldenTicketType;
        /// <summary>
        /// The pass type that the saved level and flags belong to; InitialPassCardState compares
        /// the server's type with it to detect a new pass.
        /// </summary>
        public GoldenTicketType LastGoldenTicketType
        {
            get
            {
                return lastGoldenTicketType;
            }
            set
            {
                lastGoldenTicketType = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.PassCardModule);
            }
        }
        /// <summary>
        /// The active pass type, set only by InitialPassCardState. It picks the current rows, is
        /// sent with BuyHighPass and tags the level stat events.
        /// </summary>
        public GoldenTicketType GoldenTicketType;
        
        /// <summary>
        /// Starts at 1, matching the fallback InitJson uses when the key is missing.
        /// </summary>
        private int _watchAdIndex = 1;
        
        public int WatchADIndex
        {
            get
            {
                return _watchAdIndex;
            }
            set
            {
                _watchAdIndex = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.PassCardModule);
            }
        }

        private int _monthCardIndex;
        public int MonthCardIndex
        {
            get
            {
                return _monthCardIndex;
            }
            set
            {
                _monthCardIndex = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.PassCardModule);
            }
        }
        
        private int _curMonthCardIndex;
        public int CurMonthCardIndex
        {
            get
            {
                return _curMonthCardIndex;
            }
            set
            {
                _curMonthCardIndex = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.PassCardModule);
            }
        }

        public void Destroy()
        {
        }
        
        /// <summary>
        /// Reads every GoldenTicket row and then calls cb synchronously; json is not used.
        /// </summary>
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            var reader = db["GoldenTicket"].GetReader();
            while (reader.Read())
            {
                GoldenTicketDataList.Add(new GoldenTicketData(reader));
            }
            cb?.Invoke();
        }

        public void InitJson(JObject json)
        {
            // A null json keeps the saved fields as they are, but the current rows are rebuilt
            // either way. Type and WatchADIndex fall back to 1, and the two flags are stored as 0
            // or 1.
            if (json != null)
            {
                LastGoldenTicketType = (GoldenTicketType)json["Type"].OptInt(1);
                CurrentLevel = json["CurLv"].OptInt();
                IsReceiveAllLevelReward = json["Received"].OptInt() != 0;
                PassEndAutoPopup = json["AutoPopup"].OptInt() != 0;
                WatchADIndex = json["WatchADIndex"].OptInt(1);
                MonthCardIndex = json["MonthCardIndex"].OptInt();
                CurMonthCardIndex = json["CurMonthCardIndex"].OptInt();
            }
            InitialCurrentGoldenTicketData();
        }

        public void InitProtobuf(ByteString msg)
        {
            // The message starts with Type 1 before merging. A null message therefore loads type
            // 1, with every other field at its protobuf default; WatchADIndex then becomes 0.
            var bytes = new PbPassCard
            {
                Type = 1
            };
            if (msg != null)
            {
                bytes.MergeFrom(msg);
            }

            LastGoldenTicketType = (GoldenTicketType)bytes.Type;
            CurrentLevel = bytes.CurLv;
            IsReceiveAllLevelReward = bytes.Received;
            PassEndAutoPopup = bytes.AutoPopup;
            WatchADIndex = bytes.WatchADIndex;
            MonthCardIndex = bytes.MonthCardIndex;
            CurMonthCardIndex = bytes.CurMonthCardIndex;
            InitialCurrentGoldenTicketData();
        }

        public void InitialNowScore(int score)
        {
            NowScore = score;
        }

        /// <summary>
        /// 打开通行证后最新通行证的数据
        /// </summary>
        public void InitialCurrentGoldenTicketData()
        {
            CurrentGoldenTicketList.Clear();
            foreach (var a in GoldenTicketDataList)
            {
                if (a.TicketType == this.GoldenTicketType)
                {
                    CurrentGoldenTicketList.Add(a);
                }
            }
            GetFullLevelScore();
        }

        public void OpenPassCard(Action cb = null)
        {
            QueryGamePassData((success, ret) =>
            {
                if (success)
                {
                    // The server's type is applied before LastGoldenTicketType is assigned.
                    // InitialPassCardState resets level and flags only when the two differ, so
                    // assigning first would skip the reset. On failure cb is never called.
                    InitialPassCardState(ret["type"].AsInt());
                    LastGoldenTicketType = (GoldenTicketType)ret["type"].AsInt();
                    MainDialog.Ins.RenovateRemainTime(ret["endTime"].AsInt());
                    cb?.Invoke();
                }
            });
        }
        
        public void InitialPassCardState(int type)
        {
            this.GoldenTicketType = (GoldenTicketType)type;
            // A type equal to the saved one leaves everything alone; a different one starts a
            // fresh pass with level 0 and both flags false. The current row list is not rebuilt
            // here.
            if (this.GoldenTicketType != LastGoldenTicketType)
            {
                LastGoldenTicketType = this.GoldenTicketType;
                IsReceiveAllLevelReward = false;
                PassEndAutoPopup = false;
                CurrentLevel = 0;
            }
        }
        
        /// <summary>
        /// 获取最后完成的通行证等级
        /// </summary>
        /// <returns></returns>
        public int GetCurrentTicketLevel()
        {
            // Returns the index of the first tier whose cumulative score is above NowScore, which
            // is the number of completed tiers, and stores it. Example: AllScore 100, 250, 450
            // with NowScore 260 gives 2. Once NowScore reaches the last total, it returns the
            // number of tiers, and an empty list gives 0.
            for (int i = 0; i < CurrentGoldenTicketList.Count; i++)
            {
                if (NowScore < CurrentGoldenTicketList[i].CurLvAllScore)
                {
                    CurrentLevel = i;
                    return CurrentLevel;
                }
            }
            return CurrentLevel = CurrentGoldenTicketList.Count;
        }
        
        public void SetGoldenTicketAmount()
        {
            // Only the first current row's TicketPrice is used; with no matching rows the previous
            // amount stays.
            if (CurrentGoldenTicketList.Count > 0)
            {
                GoldenTicketAmount = CurrentGoldenTicketList[0].TicketPrice;
            }
        }

        /// <summary>
        /// 添加通行证分数
        /// </summary>
        /// <param name="score"></param>
        public void AddPassCardScore(int score)
        {
            // Score is ignored unless the main dialog reports the pass as Playing, so no server
            // update or level check happens either.
            if (MainDialog.Ins.PassCardState != EPassCardState.Playing)
            {
                return;
            }
            
            // Above level 4, when Shop.GetIsBuyBCard returns true, the gain is scaled to 60
            // percent and floored: 10 becomes 6, and 3 becomes 1.
            if (CurrentLevel > 4 && Client.Ins.Shop.GetIsBuyBCard())
            {
                score = Mathf.FloorToInt(score * 0.6f);
            }
            NowScore += score;
            // The full new total is reported before any level check, whether or not a level is
            // gained.
            SendScoreToServer();
            // Level checks run only below level 10; at 10 or above only the view is refreshed.
            if (CurrentLevel < 10)
            {
                  for (int i = 0; i < CurrentGoldenTicketList.Count; i++)
                    {
                        // Reaching the last row's total is handled once, guarded by the saved
                        // IsReceiveAllLevelReward flag. The level becomes the row count, the final
                        // dialog is queued with the last row's LevelRewards, and the method
                        // returns after refreshing the view.
                        if (NowScore >= CurrentGoldenTicketList[CurrentGoldenTicketList.Count - 1].CurLvAllScore)
                        {
                            if (!IsReceiveAllLevelReward)
                            {
                                Debug.LogError(CurrentLevel + "   MaxLevel  ==== ");
                                GetCurrentTicketLevel();
                                IsReceiveAllLevelReward = true;
                                TriggerPassLevel(CurrentLevel);
                                    Client.Ins.DialogQueue.Enqueue(() =>
                                    {
                                        PassCurrentLevelCompleteDialog.Show(CurrentLevel,
                                            CurrentGoldenTicketList[CurrentGoldenTicketList.Count - 1].LevelRewards,true);
                                    }, DialogType.First, "通行证奖励", false);
                                    Debug.LogError("通行证达到最高级啦!!!!");
                                    MainDialog.Ins.RenovatePassInfoInView();
                                    return;
                            }
                        }
                        else
                        {
                            // Otherwise a level-up happens when NowScore reaches the total at
                            // index CurrentLevel, and GetCurrentTicketLevel may jump several
                            // tiers. Example: totals 100, 250, 450, CurrentLevel 0, NowScore 260
                            // give level 2 and a dialog with row 1's rewards. Later passes compare
                            // against the updated level.
                            if (NowScore >= CurrentGoldenTicketList[CurrentLevel].CurLvAllScore)
                            {
                                Debug.LogError(CurrentLevel + "   LevelUp  ====");
                                var currentLevel = GetCurrentTicketLevel();
                                TriggerPassLevel(currentLevel);
                                Client.Ins.DialogQueue.Enqueue(() =>
                                {
                                    // The lambda uses the level captured when it is queued.
                                    // currentLevel - 1 is the tier just completed.
                                    PassCurrentLevelCompleteDialog.Show(currentLevel,
                                        CurrentGoldenTicketList[currentLevel - 1].LevelRewards, false);
                                }, DialogType.First, "通行证奖励", false);
                            }
                        }
                    }
            }
            MainDialog.Ins.RenovatePassInfoInView();
        }

        public void SetAutoPopupProperty()
        {
            PassEndAutoPopup = true;
        }

        /// <summary>
        /// 当前等级需要多少经验
        /// </summary>
        /// <returns></returns>
        public int NowLevelNeedScore()
        {
            // Returns the TicketScore of the row at CurrentLevel, or of the last row once
            // CurrentLevel reaches the row count. It does so only while the score gained within
            // the current level is below some row's TicketScore; otherwise, or with no rows, it
            // returns 0. Example: TicketScore 100, 150, 200, CurrentLevel 1, NowScore 180: 180 -
            // 100 = 80 < 100, so it returns 150.
            var score = 0;
            for (int i = 0; i < CurrentGoldenTicketList.Count; i++)
            {
                if (NowScore - GetCurrentLevelBeforeAllScore() < CurrentGoldenTicketList[i].TicketScore)
                {
                    if (CurrentLevel >= CurrentGoldenTicketList.Count)
                    {
                        score = CurrentGoldenTicketList[CurrentGoldenTicketList.Count - 1].TicketScore;
                    }
                    else
                    {//获取当前等级下一等级的需要经验(获取表中的下一个等级的最后值)
                        score = CurrentGoldenTicketList[CurrentLevel].TicketScore;
                    }
                    return score;
                }
            }
            return score;
        }

        /// <summary>
        /// 获取下一等级的需要总经验，用来显示个人进度
        /// </summary>
        /// <returns></returns>
        public int NextLevelNeedScore()
        {
            // Compares NowScore with the cumulative CurLvAllScore. It returns the CurLvAllScore of
            // the row after the first one above NowScore; the last row returns its own. Example:
            // 100, 250, 450 with NowScore 120 returns 450.
            var score = 0;
            for (int i = 0; i < CurrentGoldenTicketList.Count; i++)
            {
                if (NowScore < CurrentGoldenTicketList[i].CurLvAllScore)
                {
                    if (i + 1 >= CurrentGoldenTicketList.Count)
                    {
                        score = CurrentGoldenTicketList[i].CurLvAllScore;
                    }
                    else
                    {
                        score = CurrentGoldenTicketList[i+1].CurLvAllScore;
                    }
                    return score;
                }
            }
            return score;
        }
        
        /// <summary>
        /// 当前等级之前所有等级需要经验
        /// </summary>
        /// <returns></returns>
        public int GetCurrentLevelBeforeAllScore()
        {
            // Sums TicketScore over the first CurrentLevel rows, so CurrentLevel must not exceed
            // the row count. Example: 100, 150, 200 with CurrentLevel 2 gives 250.
            int score = 0;
            for (int i = 0; i < CurrentLevel; i++)
            {
                score += CurrentGoldenTicketList[i].TicketScore;
            }
            return score;
        }

        /// <summary>
        /// 满级经验
        /// </summary>
        public int GetFullLevelScore()
        {
            // With no current rows this is 0, so CurrentIsMaxLevel then returns true for any score
            // of 0 or more.
            FullLevelScore = 0;
            for (int i = 0; i < CurrentGoldenTicketList.Count; i++)
            {
                FullLevelScore += CurrentGoldenTicketList[i].TicketScore;
            }
            return FullLevelScore;
        }
        
        /// <summary>
        /// 获取通行证信息，游戏中调用
        /// </summary>
        public void GetPassCardInfo()
        {
            // Only the highPass flag is read; a failed query leaves IsBuyGoldenTiket unchanged.
            QueryGamePassData((success, ret) =>
            {
                if (success)
                {
                    IsBuyGoldenTiket = ret["highPass"].OptBool();
                }
            });
        }

        public void RenovateBuyHighPass()
        {
            // Marks the premium pass as bought locally and raises the forest module's event; no
            // request is sent here.
            IsBuyGoldenTiket = true;
            MergeForestGameModule.EventOnBuyHighPassTicket.Trigger();
        }
        public bool CurrentIsMaxLevel()
        {
            return NowScore >= FullLevelScore;
        }
        
        public EDataType GetDataType()
        {
            return EDataType.GameData;
        }
        
        public string ToJsonKey()
        {
            return "PassCard";
        }
        
        public JObject ToJsonValue()
        {
            // Uses the keys InitJson reads, with booleans written as 0 or 1.
            return new JObject
            {
                ["Type"] = (int)LastGoldenTicketType,
                ["CurLv"] = CurrentLevel,
                ["Received"] = IsReceiveAllLevelReward ? 1 : 0,
                ["AutoPopup"] = PassEndAutoPopup ? 1 : 0,
                ["WatchADIndex"] = WatchADIndex,
                ["MonthCardIndex"] = MonthCardIndex,
                ["CurMonthCardIndex"] = CurMonthCardIndex
            };
        }
        
        public IMessage ToProtobuf()
        {
            PbPassCard passCardData = new PbPassCard()
            {
                Type = (int)LastGoldenTicketType,
                CurLv = CurrentLevel,
                Received = IsReceiveAllLevelReward,
                AutoPopup = PassEndAutoPopup,
                WatchADIndex = WatchADIndex,
                MonthCardIndex = MonthCardIndex,
                CurMonthCardIndex = CurMonthCardIndex
            };
            return passCardData;
        }

        public void Clear()
        {
        }

        public void Ready()
        {
        }

        public void RefreshMonthCard()
        {
            // For any month-card state other than Havent_Buy, the current level is copied into
            // MonthCardIndex, and its setter saves it.
            if (Client.Ins.Shop.GetMonthBCardState() != EPackagePurchaseState.Havent_Buy)
            {
                MonthCardIndex = currentLevel;
            }
        }
        
        public void UnlockGamePass(Action<bool> act)
        {
            // Only the success flag reaches act; no payload is passed on.
            Client.Ins.NewNetWork.Req("GamePass.unlockGamePass", null, false, (ret) =>
            {
                act?.Invoke(ret.Success);
            });
        }
        
        public void CheckRedPoint(Action<bool> act)
        {
            Client.Ins.NewNetWork.Req("GamePass.checkRedPoint", null, false, (resp) =>
            {
                // act runs only on success, with the response read as a boolean; a failed request
                // calls nothing.
                if (resp.Success)
                {
                    act?.Invoke(resp.Ret.OptBool());
                }
            });
        }
        
        public void GetGamePassInfo(Action<JObject> act)
        {
            Client.Ins.NewNetWork.Req("GamePass.getGamePassInfo", null, false, (resp) =>
            {
                if (resp.Success)
                {
                    var stateJson = resp.Ret.OptObject();
                    // A missing state counts as Success, while PassLocked suppresses the callback
                    // entirely.
                    var state = stateJson["state"].OptEnum<ENetECode>(ENetECode.Success);
                    if (state == ENetECode.PassLocked)
                        return;
                    act?.Invoke(resp.Ret.OptObject());
                }
            });
        }

        public void DealLastInfo(bool isBuy, Action<JObject> act)
        {
            var r = new JObject();
            r.Add("isBuy", isBuy);
            Client.Ins.NewNetWork.Req("GamePass.dealLastInfo", r, false, (resp) =>
            {
                if (resp.Success)
                {
                    act?.Invoke(resp.Ret.OptObject());
                }
            });
        }

        public void QueryGamePassData(Action<bool, JObject> cb)
        {
            // Unlike the other requests, cb also runs on failure, with the success flag, so
            // callers must check it before reading the object.
            Client.Ins.NewNetWork.Req("GamePass.queryData", null, false, ret =>
            {
                cb?.Invoke(ret.Success, ret.Ret.OptObject());
            });
        }

        /// <summary>
        /// 发送当前奖杯数量到服务端，用于小红点显示
        /// </summary>
        private void SendScoreToServer()
        {
            // Sends the whole NowScore as exp, not the gain; the red point is renewed only when
            // the request succeeds.
            var r = new JObject();
                r.Add("exp", NowScore);
            Client.Ins.NewNetWork.Req("GamePass.setPassExp", r, false, ret =>
            {
                if (ret.Success)
                {
                    MainDialog.Ins.RenewPassCardRedPoint();
                }
            });
        }

        /// <summary>
        /// 购买高级通行证
        /// </summary>
        /// <param name="act"></param>
        public void BuyHighPass(Action<JObject> act)
        {
            var r = new JObject();
                // Sends the type set by the last InitialPassCardState, not the saved
                // LastGoldenTicketType.
                r.Add("type", (int)GoldenTicketType);
            Client.Ins.NewNetWork.Req("GamePass.buyHighPass", r, false, (resp) =>
            {
                if (resp.Success)
                {
                    act?.Invoke(resp.Ret.OptObject());
                }
            });
        }

        public void ReceiveAllReward(int level, Action<JObject> act)
        {
            var r = new JObject();
                r.Add("level", level);
            Client.Ins.NewNetWork.Req("GamePass.receiveAllReward", r, false, (resp) =>
            {
                if (resp.Success)
                {
                    act?.Invoke(resp.Ret.OptObject());
                }
            });
        }
        
        /// <summary>
        /// 通过广告获取奖励
        /// </summary>
        /// <param name="level"></param>
        /// <param name="act"></param>
        public void ReceiveADReward(int level, Action<JArray> act)
        {
            var r = new JObject();
            r.Add("level", level);
            Client.Ins.NewNetWork.Req("GamePass.receiveADReward", r, false, (resp) =>
            {
                if (resp.Success)
                {
                    // This reply is handed on as an array, where the other reward requests pass an
                    // object.
                    act?.Invoke(resp.Ret.OptArray());
                }
            });
        }
        
        void TriggerPassLevel(int level)
        {
            // Fires a stat event for levels 1 to 10, tagged with the active pass type; level 0, 11
            // and above send nothing.
            switch (level)
            {
                default:
                    return ;
                case 1:
                    StatEvent.Pass_level_1.Trigger("pass_level1_type", GoldenTicketType.ToString());
                    break;
                case 2:
                    StatEvent.Pass_level_2.Trigger("pass_level2_type", GoldenTicketType.ToString());
                    break;
                case 3:
                    StatEvent.Pass_level_3.Trigger("pass_level3_type", GoldenTicketType.ToString());
                    break;
                case 4:
                    StatEvent.Pass_level_4.Trigger("pass_level4_type", GoldenTicketType.ToString());
                    break;
                case 5:
                    StatEvent.Pass_level_5.Trigger("pass_level5_type", GoldenTicketType.ToString());
                    break;
                case 6:
                    StatEvent.Pass_level_6.Trigger("pass_level6_type", GoldenTicketType.ToString());
                    break;
                case 7:
                    StatEvent.Pass_level_7.Trigger("pass_level7_type", GoldenTicketType.ToString());
                    break;
                case 8:
                    StatEvent.Pass_level_8.Trigger("pass_level8_type", GoldenTicketType.ToString());
                    break;
                case 9:
                    StatEvent.Pass_level_9.Trigger("pass_level9_type", GoldenTicketType.ToString());
                    break;
                case 10:
                    StatEvent.Pass_level_10.Trigger("pass_level10_type", GoldenTicketType.ToString());
                    break;
            }
        }
    }
}
