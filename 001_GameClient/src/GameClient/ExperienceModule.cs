/*
 * Tracks player experience as a cumulative committed total plus a pending amount that is still
 * flying as an effect, and derives the level from the LevelExp table. Table rows are read in order
 * and chained into cumulative thresholds, where each level starts at the summed exp of all earlier
 * levels. Experience is committed either directly or after a fly effect finishes. Each commit runs
 * IsLevelUp, which raises the level one step at a time, queues a level-up dialog for each step,
 * and fires level-specific unlocks. GetExpJson and GetExpProtobuf expose both values, and every
 * change marks the Bag module for upload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Auth;
using FX;
using Google.Protobuf;
using UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Security;
namespace GameClient
{

    /// <summary>
    /// 经验储存模块
    /// </summary>
    public class ExperienceModule : BaseModule
    {
        public static readonly ClientEvent ExpChangeEvent = new ClientEvent();
        public static readonly ClientEvent ExpLevelUpEvent = new ClientEvent();
        /// <summary>
        ///等级数据
        /// </summary>
        public Dictionary<int, int> ExperienceLevelDict = new Dictionary<int, int>();

        /// <summary>
        /// Subtracts experience, clamping at 0 (50 minus 80 gives 0), and recomputes the level from
        /// the new total, so the level can drop.
        /// </summary>
        public void RemainExperience(int num)
        {
            _nowExperience = _nowExperience > num ? (_nowExperience - num) : 0;
            _nowLevel = CalCurLevel(_nowExperience);
            Client.Ins.Player.CheckMyLevel(_nowLevel);
            ExpChangeEvent?.Trigger();
        }

        /// <summary>
        /// 升到最大值，用于gm指定等级
        /// </summary>
        public void GMAddLevel()
        {
            // Sets experience to the current level's TotalExp, the exact threshold for the next
            // level, and lets IsLevelUp raise the level. Nothing happens when experience is
            // already at AllExp or beyond, or when the current level's threshold reaches AllExp.
            if (_nowExperience >= AllExp)
            {
                return;
            }

            var expLevelUpData = LevelUpRewardDatas[_nowLevel];
            var totalExp = expLevelUpData.TotalExp;
            if (totalExp >= AllExp)
            {
                return;
            }
            _nowExperience = totalExp;
            IsLevelUp();
            ExpChangeEvent?.Trigger();
        }

        /// <summary>
        /// Sum of every row's Exp, which equals the last row's TotalExp; set in LoadJsonTable.
        /// </summary>
        private int AllExp;

        /// <summary>
        /// Moves count from pending to committed experience and clamps pending at 0. Only once
        /// pending is drained is the player level rechecked with the recalculated level.
        /// </summary>
        private void SubtracAddExp(int count)
        {
            _nowExperience += count;
            if (_addExp > count)
            {
                _addExp -= count;
            }

            else
            {
                _addExp = 0;
                Client.Ins.Player.CheckMyLevel(CalCurLevel(_nowExperience));
            }

            Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Bag);
        }

        /// <summary>
        /// Experience granted but not yet committed, kept while fly effects play; saved together
        /// with the committed total.
        /// </summary>
        private int _addExp;

        private void AddTempExp(int count)
        {
            _addExp += count;
            Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Bag);
        }

        /// <summary>
        /// Cumulative committed experience counted from level 1.
        /// </summary>
        private int _nowExperience;

        public int NowLevel
        {
            get { return _nowLevel; }
            set
            {
                _nowLevel = value;
            }
        }

        /// <summary>
        /// The level comes from committed experience only. The sub-island check and CheckMyLevel
        /// use committed plus pending, so a level reached through pending experience already counts
        /// for them.
        /// </summary>
        public void InitExp(int exp, int addExp)
        {
            _nowExperience = exp;
            _addExp = addExp;
            _nowLevel = CalCurLevel(_nowExperience);
            var addExpLevel = CalCurLevel(_nowExperience + _addExp);
            if (Client.Ins.Player.unlockSubIslandTime == 0 && addExpLevel > 6)
            {
                Client.Ins.Player.unlockSubIslandTime = SUtility.Stamp_NowDateTime;
            }
            Client.Ins.Player.CheckMyLevel(addExpLevel);
        }


        /// <summary>
        /// 升级数据列表
        /// </summary>
        private Dictionary<int, LevelExpData> LevelUpRewardDatas = new Dictionary<int, LevelExpData>();

        /// <summary>
        /// 根据现有经验计算当前等级
        /// </summary>
        /// <param name="exp"></param>
        public int CalCurLevel(int exp)
        {
            // Picks the highest level whose BeginExp does not exceed exp, whatever the dictionary
            // order. With rows Lv1 Exp 100 and Lv2 Exp 200, BeginExp is 0 and 100, so 150 gives
            // level 2, and anything below 100, negatives included, gives 1.
            int level = 1;
            foreach (LevelExpData ledData in LevelUpRewardDatas.Values)
            {
                if (exp >= ledData.BeginExp && level < ledData.level)
                {
                    level = ledData.level;
                }
            }

            return level;
        }

        int _nowLevel = 1;

        public JObject GetExpJson()
        {
            return new JObject
            {
                { "Amount", _nowExperience },
                { "Add", _addExp }
            };
        }

        public void InitProtobuf(ByteString msg)
        {
        }

        public PbBagInfo GetExpProtobuf()
        {
            return new PbBagInfo()
            {
                Amount = _nowExperience,
                Add = _addExp
            };
        }

        #region 基类实现

        public void InitJson(JObject json)
        {
        }

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            //读取经验资源
            LoadJsonTable(db);

            cb?.Invoke();
        }

        private void LoadJsonTable(JsonLiteDB db)
        {
            JsonLiteDB.TableReader reader = db["LevelExp"].GetReader();
            // AllExp also serves as the running total: each row's BeginExp is the sum of all
            // earlier rows, so table row order defines the thresholds.
            AllExp = 0;
            while (reader.Read())
            {
                LevelExpData data = new LevelExpData(reader, AllExp);
                AllExp = data.TotalExp;
                // Both dictionaries use Add, so a repeated Lv throws.
                LevelUpRewardDatas.Add(data.level, data);
                ExperienceLevelDict.Add(reader["Lv"].AsInt(), reader["Exp"].AsInt());
            }
        }

        /// <summary>
        /// 飞经验
        /// </summary>
        /// <param name="experience"></param>
        public void ExpFly(int experience, Transform createPos = null, bool fromWord = true)
        {
            // The callback runs when the effect finishes. Only then is the experience moved from
            // pending to committed and the level checked.
            Singleton<EffectManager>.Ins.ShowExperienceEffect(createPos, experience, fromWord, () =>
            {
                Singleton<AudioManager>.Ins.SfxPlayer.Play(Singleton<AudioManager>.Ins.Triad);
                SubtracAddExp(experience);
                if (IsLevelUp())
                {
                    HomeModel.EventOnRefreshLevelAndExp?.Trigger();
                }

                ExpChangeEvent?.Trigger();
            });
            if (fromWord) Singleton<EffectManager>.Ins.ShowGetTipEffectWord(CollectType.Experience, createPos, experience, fromWord);
        }

        public int NextLevelExp()
        {
            // Returns the next level's raw Exp, or the current level's when there is no next row.
            // Throws if the current level has no row.
            int nextLevel = _nowLevel + 1;
            if (ExperienceLevelDict.ContainsKey(nextLevel))
            {
                return ExperienceLevelDict[nextLevel];
            }

            return ExperienceLevelDict[_nowLevel];
        }


        public float CurrentLevelReceivedExp()
        {
            return LevelReceivedExp(_nowLevel, _nowExperience);
        }

        public int LevelReceivedExp(int level, int exp)
        {
            // Experience earned inside the given level; with BeginExp 100 and a total of 150 this
            // is 50.
            return exp - LevelUpRewardDatas[level].BeginExp;
        }

        public int PreLevelAllExp()
        {
            if (_nowLevel == 1)
            {
                return 0;
            }

            // The previous level's TotalExp, which equals the current level's BeginExp.
            return LevelUpRewardDatas[_nowLevel - 1].TotalExp;
        }

        /// <summary>
        /// 当前等级所用总经验 
        /// </summary>
        /// <returns></returns>
        public float CurrentLevelAllExp()
        {
            return LevelUpRewardDatas[_nowLevel].TotalExp;
        }

        /// <summary>
        /// 当前等级升级所需经验
        /// </summary>
        /// <returns></returns>
        public float NowLevelNeedExp()
        {
            return LevelUpRewardDatas[_nowLevel].exp;
        }

        /// <summary>
        /// 判断是否升级
        /// </summary>
        /// <returns></returns>
        private bool IsLevelUp()
        {
            // The last level in the table never levels up, and a level without a row stops here.
            if (!LevelUpRewardDatas.ContainsKey(_nowLevel + 1) || !LevelUpRewardDatas.ContainsKey(_nowLevel))
            {
                return false;
            }

            var levelUpRewardData = LevelUpRewardDatas[_nowLevel];
            if (_nowExperience >= levelUpRewardData.TotalExp)
            {
                _nowLevel++;
                Client.Ins.Player.CheckMyLevel(_nowLevel);
                // The dialog lambda reads _nowLevel when it runs. After several level-ups in one
                // gain, every queued dialog reports the level current at the time it is shown.
                Client.Ins.DialogQueue.Enqueue(() =>
                {
                    LevelUpgradeDialog.Show();

                    ExpLevelUpEvent?.Trigger(_nowLevel);
                }, DialogType.GrowUp, "升级");

                CanOpenOneCollectDialog();
                CheckOpenSubIsland();
                if (Client.Ins.Home.GetDecoratePosData(1801004).UnlockLevel == NowLevel && !Client.Ins.NewNetWork.IsInNPCModel)
                {
                    Client.Ins.Guide.Guide21.IsActive = true;
                }
                if (_nowLevel == 6)
                {
                    TaskEvent.EventOnFirstTarget?.Trigger();
                }
                Client.Ins.Guild.CheckOpenGuide30();
                // Recurses to take further levels when one gain crosses several thresholds; with
                // TotalExp 100 and 300, reaching 350 from level 1 raises the level twice.
                IsLevelUp();
                return true;
            }

            return false;
        }

        private void CanOpenPassCard()
        {
            if (NowLevel == 7)//开通
            {
                Client.Ins.PassCardModule.UnlockGamePass((ret) =>
                {
                    if (ret)
                    {
                        XUI.SingleUiBehaviour<UI.MainDialog>.Ins.DisplayBtnPassCard();
                    }
                });
            }
        }

        private void CanOpenOneCollectDialog()
        {
            // At level 8, turns on fruit collection and queues a tip as First priority, which Sort
            // places after the GrowUp level-up dialog.
            if (NowLevel == 8)
            {
                Client.Ins.Game.SetFruitCollectState(true);

                Client.Ins.DialogQueue.Enqueue(() =>
                                  {
                                      BubbleTipDialog.Show(16);
                                  }, DialogType.First, "引导一键收集");
            }
        }
        
        private void CheckOpenSubIsland()
        {
            // At level 7, stores the current timestamp as the sub-island unlock time, overwriting
            // any earlier value.
            if (NowLevel == 7)
            {
                Client.Ins.Player.unlockSubIslandTime = TimeUtil.Timestamp;
            }
        }

        public LevelExpData GetLevelUpReward()
        {
            if (LevelUpRewardDatas.ContainsKey(NowLevel))
            {
                return LevelUpRewardDatas[NowLevel];
            }

            return null;
        }

        public void Ready()
        {
        }

        public void Destroy()
        {
        }

        public string ToJsonKey()
        {
            return "";
        }

        public JObject ToJsonValue()
        {
            return null;
        }

        public IMessage ToProtobuf()
        {
            return null;
        }

        public void Clear()
        {
        }

        public void CheckLevelUp()
        {
            // Commits leftover pending experience at once. The pending total is cleared first and
            // then added through the direct path so it counts only once, and game data is saved
            // locally afterwards.
            if (_addExp > 0)
            {
                var nowExp = _addExp;
                _addExp = 0; //有经验未飞完升级重置多余经验
                
                AddExpFly(nowExp);
                Client.Ins.SaveLocalGameData(false);
            }
        }

        /// <summary>
        /// With fly set, experience only goes to pending; the fly effect commits it later, and
        /// without a transform it stays pending until CheckLevelUp. Without fly, it is committed,
        /// marked for upload and level-checked immediately.
        /// </summary>
        public void AddExpFly(int exp, bool fly = false, Transform nowTra = null,bool fromWord = true)
        {
            if (fly)
            {
                AddTempExp(exp);
                if (nowTra != null)
                {
                    ExpFly(exp, nowTra, fromWord);
                    return;
                }
            }
            else
            {
                _nowExperience += exp;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Bag);
                if (IsLevelUp())
                {
                    HomeModel.EventOnRefreshLevelAndExp?.Trigger();
                }

                ExpChangeEvent?.Trigger();
            }
        }
        #endregion
    }
}
