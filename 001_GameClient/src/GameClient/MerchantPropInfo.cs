/*
 * Holds the state of one merchant item on the sub island: its tile, whether it is shown, and when
 * it may respawn. That state is loaded either from JSON or from a protobuf message. Spawn records
 * the tile in the island's merchant position list and places a MerchantItem prefab there. OnPick
 * removes the tile again and sets the next respawn time from the island's merchant refresh time.
 * MerchantRevivingInfo reuses that same refresh time as its restore interval.
 */
using System.Collections.Generic;
using UnityEngine;
using Auth;
using GameClient;
using Google.Protobuf;
using Google.Protobuf.Collections;
using DG.Tweening;
using Util;
using UI;
using XPlugin.Data.Json;
using XPlugin.Update;
using UnityEngine.SceneManagement;

namespace GameClient {
    public class MerchantPropInfo {
        public int itemId;
        private long _respawnTime = 0;

        public bool isShowing = false;

        public long respawnTime {
            get {
                return _respawnTime;
            }
            set {
                _respawnTime = value;
            }
        }

        public Vector3Int tilePos;

        protected int cd;

        public MerchantPropInfo(int id) {
            itemId = id;
            respawnTime = 0;
            // The cooldown is read once, when the object is built, so later changes to
            // merchantItemRefreshTime do not reach existing items.
            cd = Client.Ins.SubIsland.merchantItemRefreshTime;
        }

        public void InitJson(JObject json) {
            isShowing = json["IsShowing"].OptBool();
            tilePos = GALTAVIOUtil.ParsePosInt(json["pos"].OptString());
            respawnTime = json["RespawnTime"].OptLong();
        }
        
        public void InitProtobuf(PbSubIslandMerchant pb) {
            isShowing = pb.IsShowing;
            tilePos = GALTAVIOUtil.ParsePosInt(pb.Pos);
            respawnTime = pb.RespawnTime;
        }

        /// <summary>
        /// When pos is null, the tile already stored (from InitJson or InitProtobuf) is used.
        /// </summary>
        public void Spawn(Vector3Int? pos = null) {
            if (pos != null) {
                tilePos = (Vector3Int) pos;
            }
            isShowing = true;
            Client.Ins.SubIsland.merchantItemPosList.Add(tilePos);
            GameObject item = GameObject.Instantiate(UResources.Load<GameObject>("MerchantItem"));
            MerchantItem itemInstance = item.GetComponent<MerchantItem>();
            item.transform.position = Client.Ins.SubIsland.CellToWorld(tilePos);
            // The +1 draws the icon above anything whose sorting order comes from the same world
            // y.
            itemInstance.icon.sortingOrder = Client.Ins.SubIsland.CalcSortingOrder(item.transform.position.y)+1;
            itemInstance.Init(this);
            Client.Ins.SubIsland.merchantItemInstanceList.Add(itemInstance);
        }

        public void OnPick() {
            isShowing = false;
            // This undoes the position entry that Spawn added, so the two calls should stay
            // paired.
            Client.Ins.SubIsland.merchantItemPosList.Remove(tilePos);
            // For example, if TimeUtil.Timestamp is 1000 and cd is 300, the item may respawn at
            // 1300, in TimeUtil.Timestamp's units.
            respawnTime = TimeUtil.Timestamp + cd;
            
        }
    }

    public class MerchantRevivingInfo : RevivingItemInfoBase {

        public MerchantRevivingInfo(int _itemId,long _endTime, bool _hasDone) : base(_itemId,_endTime, _hasDone) {
            restoreInterval = Client.Ins.SubIsland.merchantItemRefreshTime;
            type = RevivingItemType.MerchantRevivingInfo;
        }
    }
}
