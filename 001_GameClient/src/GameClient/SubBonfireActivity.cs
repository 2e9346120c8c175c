/*
 * Defines a reviving-item record for combs, whose restore interval is the sub-island honey restore
 * time. It also defines a drop condition built from a table row, which passes only when the super
 * bonfire level is high enough and the current stage is in the row's allowed map list.
 */
using UnityEngine;
using XPlugin.Data.JsonLiteDB;

namespace GameClient
{
    public class CombRevivingInfo : RevivingItemInfoBase
    {
        public CombRevivingInfo(int _itemId, long _endTime,bool _hasDone) : base(_itemId, _endTime,_hasDone)
        {
            this.restoreInterval = Client.Ins.SubIsland.honeyRetoreTime;
            this.type = RevivingItemType.CombRevivingInfo;
        }
    }

    public class FireDropCondition
    {
        public int ItemId;
        public int BonfireLevel;

        public System.Collections.Generic.HashSet<int> AvailableMapList =
            new System.Collections.Generic.HashSet<int>();

        public FireDropCondition(JsonLiteDB.TableReader db)
        {
            ItemId = db["ItemId"].AsInt();
            BonfireLevel = db["BonfireLevel"].AsInt();
            
            // AvailableMapId is a comma-separated list, so "1,3" gives the set {1, 3}; a
            // non-numeric entry makes int.Parse throw.
            var availableMapArray = Util.GALTAVIOUtil.GetTokenOptStringValue(db["AvailableMapId"]).Split(",");
            foreach (var item in availableMapArray)
            {
                AvailableMapList.Add(int.Parse(item));
            }
        }


        public bool Check()
        {
            // Returns false instead of throwing while the sub-island or its bonfire info is not
            // loaded.
            if (Client.Ins.SubIsland == null || Client.Ins.SubIsland.stageBonfireInfo == null) return false;
            return Client.Ins.SubIsland.stageBonfireInfo.superBonfireLevel >= BonfireLevel &&
                   AvailableMapList.Contains(Client.Ins.SubIsland.CurrentStage);
        }
    }
}
