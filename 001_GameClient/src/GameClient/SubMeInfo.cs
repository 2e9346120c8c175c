/*
 * The local player's sub-island record, which owns a Stamina built from three special values: the
 * upper limit, the restore time and the initial amount.
 */
using Auth;
using XPlugin.Data.Json;

namespace GameClient
{
    public class SubMeInfo : SubPlayerInfo
    {
        public Stamina Stamina;
        public SubMeInfo()
        {
            int MaxStamina = System.Convert.ToInt32(Client.Ins.SubIsland.SpecialValueDic["Land2PhyUplimit"]);
            int RestoreTime = System.Convert.ToInt32(Client.Ins.SubIsland.SpecialValueDic["Land2PhyRestoreTime"]);
            int InitStamina = System.Convert.ToInt32(Client.Ins.SubIsland.SpecialValueDic["Land2PhyInit"]);
            Stamina = new Stamina(MaxStamina, RestoreTime, MaxStamina);
            // The Stamina is constructed with the maximum as its third argument, then set to the
            // configured initial value.
            Stamina.SetValue(InitStamina, 0, false);
        }

        public void InitData(int amount, long time)
        {
            // A negative stored amount is ignored, which keeps the initial stamina set in the
            // constructor.
            if (amount >= 0)
                Stamina.SetValue(amount, time, true);
        }
        public JObject ToJson()
        {
            return Stamina.ToJson();
        }
        public PbBagInfo ToProtobuf()
        {
            return Stamina.ToProtobuf();
        }
    }
}
