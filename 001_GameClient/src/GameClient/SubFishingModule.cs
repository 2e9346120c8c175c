/*
 * Runs the sub-island fishing minigame and persists how many fish have been caught. InitData loads
 * the fish and bait tables and the tuning values from SpecialValueDic. PreStartFish checks and
 * spends one bait, picks a fish, either guaranteed by catch count or drawn by the bait's weights,
 * and schedules ShowBattleUI and StartFish. StartFish and NextTurn raise OnNextTurn with a
 * randomly placed target band whose length shrinks each turn or sometimes expands. The UI calls
 * FishingHit, CheckFishFailed and finally EndFish, which awards the fish if the score reached 1
 * and resets all per-round state.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Auth;
using Google.Protobuf;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Security;
using AntiCheatValue = XPlugin.Security.AntiCheatValue;
using Random = System.Random;

namespace GameClient
{

    /// <summary>
    /// Per-turn data for OnNextTurn: centerPercent and validTargetArea are fractions of a 0–1 bar,
    /// and turnTime is drawn from turnTimeRange.
    /// </summary>
    public struct FishingTurnInfo
    {
        public float centerPercent;
        public UnityEngine.Vector2 validTargetArea;
        public float turnTime;
    }

    public class SubFishingModule : BaseModule
    {
        public  Dictionary<int,Fish.SubFishData> FishDataList = new();
        public Dictionary<int, Fish.SubBaitData> BaitDataList = new();
        /// <summary>
        /// Keyed by a catch position within the guarantee cycle; Add throws if two fish list the
        /// same position.
        /// </summary>
        public Dictionary<int, Fish.SubFishData> GuaranteedToReceiveFishDataList = new();
        public  Fish.SubFishData currentFish;
        public bool FishingStarted = false;
        public int baitBtnCount = 10;
        public float eachCheckInterval = 1;
        private float hitAddPoint = 0.17f;
        public float fishFloatSliderDownSpeed = 0.1f;
        public int maxCheckCount = 10;
        public float liftRodAddPoint = 0.1f;
        public int tensionExpandCountMax = 4;
        /// <summary>
        /// Centre of the previous turn's band, which the next centre must move away from;
        /// ResetFishing sets it back to 0.5.
        /// </summary>
        private float lastCenterLocation = 0.5f;
        /// <summary>
        /// Half the room left beside the widest band; for example, a max length of 0.4 gives 0.3.
        /// </summary>
        private float tensionMoveDistanceMin;
        
        public int currentBaitId = 0;
        /// <summary>
        /// Together with lastTurnExpanded and currentTensionLength, this holds the band state of
        /// one round; a currentTensionLength of 0 means it is not yet set from the fish.
        /// </summary>
        private int tensionHasExpandedCount = 0;
        private float currentTensionLength = 0;
        private bool lastTurnExpanded = false;
        public Action<FishingTurnInfo> OnNextTurn;
        public Action OnStartFish;
        public Action ShowBattleUI;
        /// <summary>
        /// Length of the guarantee cycle, taken as the largest position in any fish's
        /// guaranteedToReceiveTimes; stays 0 if no fish lists one.
        /// </summary>
        private int GuaranteedToReceiveInterval = 0;

        public AntiCheatValue.cint energyCost;

        #region Data

        // 钓鱼计数
        private AntiCheatValue.cint _fishingCount;
        /// <summary>
        /// Every assignment marks this module for local save and upload, including loads from JSON
        /// or protobuf.
        /// </summary>
        private AntiCheatValue.cint FishingCount { 
            get => _fishingCount;
            set {
                _fishingCount = value;
                Client.Ins.SetAndSaveLocalUploadTime(this);
            }
        }
        #endregion

        #region 回合

        // 有效范围百分比区间
        public float tensionAreaMinValue = 0;
        public float tensionAreaMaxValue = 0;
            
        // 有效范围变化值 每回合
        public float tensionAreaReduce; //递减
        public float tensionAreaIncrease; //递增

        // 当前回合数 进入下一回合+1
        public int currentTurnCount = 0;
        private UnityEngine.Vector2 turnTimeRange;
        
        #endregion

        #region 鱼进度

        public float currentPoint; // 当前积分
        public List<int> BaitBtnIndexList;

        /// <summary>
        /// Builds indexes that fan out alternately from the middle; for a count of 10, n is 5 and
        /// the list is 5,4,6,3,7,2,8,1,9,0, and the wrap checks never fire.
        /// </summary>
        void SetIndexList(int count)
        {
            var n = UnityEngine.Mathf.CeilToInt(count / 2f);
            var isLeft = 1;
            var num = n;
            BaitBtnIndexList.Add(n);
            for (var i = 0; i < count - 1; i++)
            {
                var num2 = i + 1;
                isLeft *= -1;
                num = num + num2 * isLeft;
                if (num < 0)
                {
                    num += count;
                }
                if (num > count)
                {
                    num -= count;
                }
                BaitBtnIndexList.Add(num);
            }
        }

        /// <summary>
        /// Built lazily once, so changing baitBtnCount afterwards does not rebuild the list.
        /// </summary>
        public List<int> GetBaitBtnIndexList()
        {
            if (BaitBtnIndexList == null)
            {
                BaitBtnIndexList = new List<int>();
                SetIndexList(baitBtnCount);
            }
            return BaitBtnIndexList;
        }
        #endregion

        /// <summary>
        /// Duplicate fish or bait IDs make Add throw. The band and speed settings are whole
        /// percentages turned into fractions, FishStrainMoveTimeRange is "min,max" in invariant
        /// culture, and FishDetection is "count|interval".
        /// </summary>
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            //鱼
            JsonLiteDB.TableReader FishReader = db["Fish"].GetReader();
            while (FishReader.Read())
            {
                var fishData = new Fish.SubFishData(FishReader);
                FishDataList.Add(fishData.Id, fishData);
                
                foreach (var item in fishData.guaranteedToReceiveTimes)
                {
                    if (GuaranteedToReceiveInterval < item) GuaranteedToReceiveInterval = item;
                    GuaranteedToReceiveFishDataList.Add(item, fishData);
                }
            }
            //饵
            JsonLiteDB.TableReader BaitReader = db["Bait"].GetReader();
            while (BaitReader.Read())
            {
                var baitData = new Fish.SubBaitData(BaitReader);
                BaitDataList.Add(baitData.Id, baitData);
            }

            tensionAreaReduce = GetPercentValueInSpecialValue("FishStrainLessenLength");
            tensionAreaIncrease = GetPercentValueInSpecialValue("FishStrainExpandLength");
            tensionAreaMinValue = GetPercentValueInSpecialValue("FishStrainMinLength");
            tensionAreaMaxValue = GetPercentValueInSpecialValue("FishStrainMaxLength");
            var timeMoveRangeStrList = Client.Ins.SubIsland.SpecialValueDic["FishStrainMoveTimeRange"].Split(",");
            var s1 = float.Parse(timeMoveRangeStrList[0], CultureInfo.InvariantCulture);
            var s2 = float.Parse(timeMoveRangeStrList[1], CultureInfo.InvariantCulture);
            turnTimeRange = new UnityEngine.Vector2(s1, s2);

            fishFloatSliderDownSpeed = GetPercentValueInSpecialValue("FishBuoyDescendPercent");
            liftRodAddPoint = GetPercentValueInSpecialValue("FishClickUpPercent");

            var reference = Client.Ins.SubIsland.SpecialValueDic["FishDetection"].Split("|");
            maxCheckCount = int.Parse(reference[0]);
            eachCheckInterval = Util.GALTAVIOUtil.ParseFloat(reference[1]);
            hitAddPoint = GetPercentValueInSpecialValue("FishAddPoints");

            // Must come after tensionAreaMaxValue is loaded, since it is derived from it.
            tensionMoveDistanceMin = (1.0f - tensionAreaMaxValue) / 2;
            
            // Indexes the dictionary directly, so a missing key throws instead of falling back to
            // "0" as GetSpecialValue does.
            energyCost = int.Parse(Client.Ins.SubIsland.SpecialValueDic["Land2FinishEnergyPoint"]);

            if (cb != null)
            {
                cb.Invoke();
            }
            
        }
        /// <summary>
        /// The table stores whole percentages, so "17" becomes 0.17; a missing key logs an error
        /// and yields 0.
        /// </summary>
        private float GetPercentValueInSpecialValue(string key)
        {
            return int.Parse(GetSpecialValue(key)) / 100f;
        }

        private string GetSpecialValue(string key)
        {
            if (Client.Ins.SubIsland.SpecialValueDic.TryGetValue(key,out var valueStr))
            {
                return valueStr;
            }
            else
            {
                UnityEngine.Debug.LogError("没有找到杂项表的值->" + key);
                return "0";
            }
        }
        private float GetPercentValue(int value)
        {
            return value / 100f;
        }
        public void Ready()
        {

        }

        public void Destroy()
        {
        }

        public void InitJson(JObject json)
        {
            FishingCount = json["FishingCount"].OptInt();
        }

        public string ToJsonKey()
        {
            return "SubFishing";
        }

        public JObject ToJsonValue()
        {
            var json = new JObject
            {
                ["FishingCount"] = FishingCount.Value
            };
            return json;
        }

        /// <summary>
        /// A null message leaves the fresh message's FishingCount at 0.
        /// </summary>
        public void InitProtobuf(ByteString msg)
        {
            var pb = new PbSubFishing();
            if (msg != null)
            {
                pb.MergeFrom(msg);
            }

            FishingCount = pb.FishingCount;
        }

        public IMessage ToProtobuf()
        {
            return new PbSubFishing
            {
                FishingCount = FishingCount
            };
        }

        public void Clear()
        {
        }

        #region implemented abstract members of BaseModule
        public EDataType GetDataType()
        {
            return EDataType.SubIslandRim;
        }
        #endregion
        
        /// <summary>
        /// The BaitDataList indexer throws if the selected bait is not in the table. Bait is only
        /// spent once a fish has been picked. A true result means the battle UI is scheduled for
        /// 1.5 s and StartFish for 2 s from now, not that fishing has begun.
        /// </summary>
        public bool PreStartFish()
        {
            if (currentBaitId == 0)
            {
                UnityEngine.Debug.LogError("未选择鱼饵");
                return false;
            }

            var currentBaitData = BaitDataList[currentBaitId];
            if (Client.Ins.SubBag[currentBaitData.Id].Amount <= 0)
            {
                UnityEngine.Debug.LogError("鱼饵数量不足"); 
                return false;
            }
            
            currentFish = GetRandomFish(currentBaitId);
            if (currentFish != null)
            {
                Client.Ins.SubBag.AddItem(currentBaitData.Id, -1);   
            }
            else
            {
                UnityEngine.Debug.LogError(string.Format("请检查鱼饵{0}的概率",currentBaitId)); 
                return false;
            }
            
            Singleton<Utility>.Ins.Delay(ShowBattleUI,1.5f);
            Singleton<Utility>.Ins.Delay(StartFish,2f);
            return true;
        }

        public void StartFish()
        {
            UnityEngine.Debug.LogError( "钓鱼开始");
            FishingStarted = true;
            OnStartFish?.Invoke();
            NextTurn();
        }

        public void NextTurn()
        {
            // Incremented before the turn info is built, so the first turn is 1 and
            // GetTensionLength leaves the band unscaled on it.
            ++currentTurnCount; //从第1回合开始
            OnNextTurn?.Invoke(CreateFishingStepInfo());
        }

        /// <summary>
        /// The callback gets null when no round is running, and null with isFirst false when the
        /// goal was not reached.
        /// </summary>
        public void EndFish( Action<Fish.SubFishData, bool> cb = null)
        {
            UnityEngine.Debug.LogError( "钓鱼结束");
            var isFirst = false;
            if (currentFish == null || !FishingStarted)
            {
                cb?.Invoke(null, isFirst);
                return;
            }

            Fish.SubFishData fishData = null;
            if (CheckGoal())
            {
                fishData = currentFish;
                // Read before AddItem, so it reflects the history as it stood before this catch.
                isFirst = !Client.Ins.SubBag.historyItemGet.Contains(currentFish.Id);
                Client.Ins.SubBag.AddItem(currentFish.Id, 1);
                FishingCount = FishingCount + 1;
            }

            // Reset runs before the callback, so the callback sees cleared module state and
            // receives the fish only through its argument.
            ResetFishing();
            cb?.Invoke(fishData, isFirst);
        }

        /// <summary>
        /// With no current fish, this returns an all-zero info.
        /// </summary>
        private FishingTurnInfo CreateFishingStepInfo()
        {
            FishingTurnInfo info = new FishingTurnInfo();
            if (currentFish != null)
            { 
                var tensionLength = GetTensionLength();

                var random = new Random();
                // 定义允许范围
                float lowerBound = tensionLength / 2; // 安全边界0
                float upperBound = 1 - tensionLength / 2; // 安全边界1
                // 生成随机数
                var centerPercent = Util.GALTAVIOUtil.GenerateRandomFloat(lowerBound, upperBound, lastCenterLocation, tensionMoveDistanceMin);
                lastCenterLocation = centerPercent;
                info.centerPercent = centerPercent;
                info.validTargetArea = new UnityEngine.Vector2(centerPercent - tensionLength / 2, centerPercent + tensionLength / 2);
                info.turnTime = UnityEngine.Random.Range(turnTimeRange.x, turnTimeRange.y);
            }

            return info;
        }

        /// <summary>
        /// The first call of a round starts from the fish's InitialTensionLength. From turn 2 on,
        /// there is a 50% chance to expand, never on two turns in a row and at most
        /// tensionExpandCountMax times per round; otherwise the band shrinks. For example, 0.4 with
        /// a 10% reduce gives 0.36, and with a 20% increase gives 0.48 before clamping.
        /// </summary>
        private float GetTensionLength()
        {
            if (currentTensionLength == 0)
            {
                currentTensionLength = currentFish.InitialTensionLength;
            }

            bool currentTurnExpanded = false;
            if (!lastTurnExpanded)
            {
                if (tensionHasExpandedCount < tensionExpandCountMax)
                {
                    if (currentTurnCount > 1)
                    {
                        if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                        {
                            currentTurnExpanded = true;
                            tensionHasExpandedCount++;
                        }
                    }   
                }
            }

            lastTurnExpanded = currentTurnExpanded;
            
            if (currentTurnCount > 1)
            {
                if (currentTurnExpanded)
                {
                    currentTensionLength *= 1 + tensionAreaIncrease;
                }
                else
                {
                    currentTensionLength *= 1 - tensionAreaReduce;
                }
            }
            
            // Clamping applies on turn 1 too, so an initial length outside [min, max] is pulled
            // into range.
            currentTensionLength = UnityEngine.Mathf.Clamp(currentTensionLength, tensionAreaMinValue, tensionAreaMaxValue);
            return currentTensionLength;
        }

        /// <summary>
        /// Weights are summed until the sum reaches a draw in [0, 1). With weights [0.5, 0.3, 0.2]
        /// and a draw of 0.65, the sum is 0.8 at index 1, so fishList[1] is chosen. If that fish ID
        /// is missing from FishDataList, the loop goes on to later entries. The result is null if
        /// the weights never reach the draw.
        /// </summary>
        private Fish.SubFishData GetRandomFish(int baitId)
        {
            var guaranteedFish = GetGuaranteedFish();
            if (guaranteedFish != null) return guaranteedFish;
            var random = new Random();
            var baitData = BaitDataList[baitId];
            var probabilityList = baitData.probabilityList;
            var number = random.NextDouble();
            var ad = 0.0f;
            for (var i = 0; i < probabilityList.Count; i++)
            {
                var p = probabilityList[i];
                ad += p;
                if (ad >= number)
                {
                    var fishId = baitData.fishList[i];
                    if (FishDataList.TryGetValue(fishId, out var fishData))
                    {
                        return fishData;
                    }
                }
            }

            return null;

        }

        /// <summary>
        /// The position is (FishingCount + 1) modulo the cycle, with 0 mapped to the cycle length;
        /// with a cycle of 10, a count of 9 gives 10 and a count of 12 gives 3. The result is null
        /// when no fish is guaranteed at that position.
        /// </summary>
        private Fish.SubFishData GetGuaranteedFish()
        {
            
           var guaranteedIndex = (FishingCount + 1) % GuaranteedToReceiveInterval;
           guaranteedIndex = guaranteedIndex == 0 ? GuaranteedToReceiveInterval : guaranteedIndex;
           GuaranteedToReceiveFishDataList.TryGetValue(guaranteedIndex, out var guaranteedFish);
           return guaranteedFish;
        }
        
        /// <summary>
        /// Each hit adds hitAddPoint, capped at 1, the goal that CheckGoal tests.
        /// </summary>
        public void FishingHit()
        {
            currentPoint = currentPoint + hitAddPoint;
            currentPoint = UnityEngine.Mathf.Min(currentPoint, 1);
        }

        /// <summary>
        /// Clears only per-round state; currentBaitId and FishingCount are kept.
        /// </summary>
        public void ResetFishing()
        {
            FishingStarted = false;
            currentPoint = 0;
            currentTurnCount = 0;
            currentFish = null;
            currentTensionLength = 0;
            tensionHasExpandedCount = 0;
            lastTurnExpanded = false;
            lastCenterLocation = 0.5f;
        }

        public bool CheckGoal()
        {
            return currentPoint >= 1;
        }

        /// <summary>
        /// Fails when even hitting every remaining check cannot reach 1; with 10 max checks, check
        /// 6, 0.17 per hit and 0.3 points, 4 × 0.17 + 0.3 = 0.98, so it fails.
        /// </summary>
        public bool CheckFishFailed(int currentCheckCount)
        {
            float maxPoint = (maxCheckCount - currentCheckCount) * hitAddPoint + currentPoint;
            return maxPoint < 1;
        }
    }
}
