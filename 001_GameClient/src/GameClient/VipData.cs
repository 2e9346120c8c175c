/*
 * Holds one row of the VIP table: its experience threshold, the bonus values it grants, and its
 * purchasable package. While the row is built, it compares each positive bonus with the row of the
 * previous level. From that it makes the list of attribute entries that describe the level,
 * numbered in display order and marked as new or raised.
 */
using System.Collections.Generic;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class VipData
    {
        public int Level;
        /// <summary>
        /// Passed straight to VIPLevel as the threshold for this level.
        /// </summary>
        public int Exp;
        public VIPPackage Package;
        public int AdditionalStaminaBought; // 额外购买体力数量的增加
        public int AdditionalStaminaLimit; // 额外购买体力量上限增加
        public float BuildSpeedIncrease; // 加速木工和装修时间
        public float ProcessingSpeedUp; // 加速加工间
        public float FruitRipeSpeedIncrease; // n%加速果实成熟
        public float OrderSpeedIncrease; // 加速订单时间
        public int StaminaBuyTimeIncrease; // 体力购买次数的增加
        public float HomeExpIncrease; // n%增加家园经验
        public int FriendCountLimitIncrease; // 增加可添加好友上限
        public int BuySubStaminaGroupTimeLimit; // 矿脉每周限购体力次数
        public int VipGridLandUnlock; // vip解锁地块
        public int ProcessingSlot; // 加工槽位
        public int GuildHelpTimeMax; // 加速拜访次数
        public List<VipAttributeStruct> AttributeList = new List<VipAttributeStruct>();

        public VipData(JsonLiteDB.TableReader reader)
        {
            Level = reader["Level"].AsInt();
            Exp = reader["Exp"].AsInt();
            AdditionalStaminaBought = reader["VitalityBagADD"].AsInt();
            AdditionalStaminaLimit = reader["VitalityUpLimitADD"].AsInt();
            // Speed and experience bonuses are stored as the result of GetPercentValue on the
            // table's integer. CalcTimeInt and CalcTimeFloat add that result to 1 and divide the
            // time by the sum.
            BuildSpeedIncrease = Util.GALTAVIOUtil.GetPercentValue(reader["BuildSpeedUp"].AsInt());
            ProcessingSpeedUp = Util.GALTAVIOUtil.GetPercentValue(reader["ProcessingSpeedUp"].AsInt());
            FruitRipeSpeedIncrease = Util.GALTAVIOUtil.GetPercentValue(reader["FruitFinishSpeedUp"].AsInt());
            OrderSpeedIncrease = Util.GALTAVIOUtil.GetPercentValue(reader["OrderSpeedUp"].AsInt());
            StaminaBuyTimeIncrease = reader["ExtraBuyVitalityNum"].AsInt();
            HomeExpIncrease = Util.GALTAVIOUtil.GetPercentValue(reader["ManorProsperityBoost"].AsInt());
            FriendCountLimitIncrease = reader["FriendUpLimitADD"].AsInt();

            // Pack, Price and Original_Price are read with defaults, so a row without a package
            // still gets a VIPPackage object with an empty reward list.
            Package = new VIPPackage(Level, reader["Pack"].OptString(""), reader["Price"].OptInt(), reader["Original_Price"].OptInt());
            BuySubStaminaGroupTimeLimit = reader["SubisLandWeeklyBugEnergyNum"].OptInt();
            VipGridLandUnlock = reader["VipGridLandUnlock"].OptInt();
            ProcessingSlot = reader["ProcessingSlot"].OptInt();
            GuildHelpTimeMax = reader["GuildAccelerationTimes"].OptInt();
            // Runs last so that every field it compares is already filled in.
            InitAttributeList();
        }

        private void InitAttributeList()
        {
            // Level 0 gets no attribute entries and never looks for a previous row.
            if (Level == 0)
            {
                return;
            }

            var index = 0;
            // Needs the row for Level - 1 already stored in the module. The indexer returns null
            // for a level that is not there yet, so the reads of lastVipData below depend on rows
            // being loaded in ascending order.
            var lastVipData = Client.Ins.VIP[Level - 1];
            if (AdditionalStaminaBought > 0)
            {
                // index counts only the attributes that are shown, starting at 1, so numbers stay
                // consecutive when a bonus is 0. The order here is not field order:
                // ProcessingSpeedUp comes after BuySubStaminaGroupTimeLimit.
                index++;
                var lastValue = lastVipData.AdditionalStaminaBought;
                // A bonus is new at level 1 or when the previous level had 0. It is raised only
                // when it is not new and is larger than before. For example, 0.2 after 0.1 is
                // raised; 0.2 after 0 is new; 0.2 after 0.2 is neither, yet it is still listed.
                var isNew = Level == 1 || lastValue == 0;
                var isUp = !isNew && AdditionalStaminaBought > lastValue;
                AddAttribute(index, AdditionalStaminaBought, "VIP_LeftInfo1", isNew, isUp, false);
            }

            if (AdditionalStaminaLimit > 0)
            {
                index++;
                var lastValue = lastVipData.AdditionalStaminaLimit;
                var isNew = Level == 1 || lastValue == 0;
                var isUp = !isNew && AdditionalStaminaLimit > lastValue;
                AddAttribute(index, AdditionalStaminaLimit, "VIP_LeftInfo2", isNew, isUp, false);
            }

            if (BuildSpeedIncrease > 0)
            {
                index++;
                var lastValue = lastVipData.BuildSpeedIncrease;
                var isNew = Level == 1 || lastValue == 0;
                var isUp = !isNew && BuildSpeedIncrease > lastValue;
                // The last argument asks for a percent display; it is true only for the float
                // speed and experience bonuses.
                AddAttribute(index, BuildSpeedIncrease, "VIP_LeftInfo3", isNew, isUp, true);
            }

            if (FruitRipeSpeedIncrease > 0)
            {
                index++;
                var lastValue = lastVipData.FruitRipeSpeedIncrease;
                var isNew = Level == 1 || lastValue == 0;
                var isUp = !isNew && FruitRipeSpeedIncrease > lastValue;
                AddAttribute(index, FruitRipeSpeedIncrease, "VIP_LeftInfo4", isNew, isUp, true);
            }

            if (OrderSpeedIncrease > 0)
            {
                index++;
                var lastValue = lastVipData.OrderSpeedIncrease;
                var isNew = Level == 1 || lastValue == 0;
                var isUp = !isNew && OrderSpeedIncrease > lastValue;
                AddAttribute(index, OrderSpeedIncrease, "VIP_LeftInfo5", isNew, isUp, true);
            }

            if (StaminaBuyTimeIncrease > 0)
            {
                index++;
                var lastValue = lastVipData.StaminaBuyTimeIncrease;
                var isNew = Level == 1 || lastValue == 0;
                var isUp = !isNew && StaminaBuyTimeIncrease > lastValue;
                AddAttribute(index, StaminaBuyTimeIncrease, "VIP_LeftInfo6", isNew, isUp, false);
            }

            if (HomeExpIncrease > 0)
            {
                index++;
                var lastValue = lastVipData.HomeExpIncrease;
                var isNew = Level == 1 || lastValue == 0;
                var isUp = !isNew && HomeExpIncrease > lastValue;
                AddAttribute(index, HomeExpIncrease, "VIP_LeftInfo7", isNew, isUp, true);
            }

            if (FriendCountLimitIncrease > 0)
            {
                var lastValue = lastVipData.FriendCountLimitIncrease;
                index++;
                var isNew = Level == 1 || lastValue == 0;
                var isUp = !isNew && FriendCountLimitIncrease > lastValue;
                AddAttribute(index, FriendCountLimitIncrease, "VIP_LeftInfo8", isNew, isUp, false);
            }

            if (BuySubStaminaGroupTimeLimit > 0)
            {
                var lastValue = lastVipData.BuySubStaminaGroupTimeLimit;
                index++;
                var isNew = Level == 1 || lastValue == 0;
                var isUp = !isNew && BuySubStaminaGroupTimeLimit > lastValue;
                AddAttribute(index, BuySubStaminaGroupTimeLimit, "VIP_LeftInfo9", isNew, isUp, false);
            }

            if (ProcessingSpeedUp > 0)
            {
                index++;
                var lastValue = lastVipData.ProcessingSpeedUp;
                var isNew = Level == 1 || lastValue == 0;
                var isUp = !isNew && ProcessingSpeedUp > lastValue;
                AddAttribute(index, ProcessingSpeedUp, "VIP_LeftInfo11", isNew, isUp, true);
            }

            if (VipGridLandUnlock > 0)
            {
                index++;
                // Land unlocks are always marked new and never raised, without looking at the
                // previous level.
                var isNew = true;
                var isUp = !isNew;
                AddAttribute(index, VipGridLandUnlock, "VIP_LeftInfo10", isNew, isUp, false);
            }

            if (ProcessingSlot > 0)
            {
                index++;
                // Processing slots follow the same fixed new-and-not-raised marking as land
                // unlocks.
                var isNew = true;
                var isUp = !isNew;
                AddAttribute(index, ProcessingSlot, "VIP_LeftInfo13", isNew, isUp, false);
            }

            if (GuildHelpTimeMax > 0)
            {
                index++;
                var lastValue = lastVipData.GuildHelpTimeMax;
                var isNew = Level == 1 || lastValue == 0;
                var isUp = !isNew && GuildHelpTimeMax > lastValue;
                AddAttribute(index, GuildHelpTimeMax, "VIP_LeftInfo14", isNew, isUp, false);
            }
        }

        /// <summary>
        /// showAdd is never passed by the calls above, so every entry gets the default true.
        /// </summary>
        private void AddAttribute(int index, float value, string name, bool isNew, bool isUp, bool showPercent, bool showAdd = true)
        {
            AttributeList.Add(new VipAttributeStruct(index, value, name, isNew, isUp, showPercent, showAdd));
        }
    }

    /// <summary>
    /// Immutable display entry for one VIP attribute; the constructor takes isUp before showPercent
    /// but stores the fields in another order.
    /// </summary>
    public struct VipAttributeStruct
    {
        public readonly int index;
        public readonly float value;
        public readonly string name;
        public readonly bool isNew;
        public readonly bool showPercent;
        public readonly bool showAdd;
        public readonly bool isUp;

        public VipAttributeStruct(int _index, float _value, string _name, bool _isNew, bool _isUp, bool _showPercent,
            bool _showAdd)
        {
            index = _index;
            value = _value;
            name = _name;
            isNew = _isNew;
            showPercent = _showPercent;
            showAdd = _showAdd;
            isUp = _isUp;
        }
    }
}
