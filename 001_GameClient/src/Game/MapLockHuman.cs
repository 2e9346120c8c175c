/*
 * A map lock widget for an area's character requirement. BindData finds the area's condition entry
 * and puts the required character's avatar sprite on both the locked and unlocked images.
 * IsLock(true) activates unLockNode and hides lockNode, false the reverse, and taps go to
 * MapLockCondManager through ClickAreaMapEvent.
 */
using GameClient;
using TMPro;
using UnityEngine;

namespace Game
{
    public class MapLockHuman : MonoBehaviour
    {
        public GameObject lockNode;
        public GameObject unLockNode;

        public GameObject lockHuman;
        public GameObject unLockHuman;
        
        private GridArea _gridArea;
        
        public bool _isLocked = false;

        public void BindData(int index)
        {
            var lockCondData = Client.Ins.MapLockCond.MapLockCondData.TryGetValue(index, out var data);

            int avatarID = data.CharacterID;
            _gridArea = (GridArea) data.MapID;

            var tokenHumanData = Client.Ins.MergeForest.TokenHumanDatas;
            
            // CharacterID is matched against HumanID to get an AvatarID; with no match,
            // CharacterID itself is used as the resource id.
            for (int i = 0; i < tokenHumanData.Count; i++)
            {
                if (tokenHumanData[i].HumanID == avatarID)
                {
                    avatarID = tokenHumanData[i].AvatarID;
                }
            }
            
            var unlockImg = unLockHuman.transform.GetComponent<SpriteRenderer>().sprite =
                lockHuman.transform.GetComponent<SpriteRenderer>().sprite =
                    Utility.Ins.GetSpriteByResourcesID(avatarID);
        }

        public void IsLock(bool isLock)
        {
            _isLocked = isLock;
            if (isLock)
            {
                lockNode.SetActive(false);
                unLockNode.SetActive(true);
            }
            else
            {
                lockNode.SetActive(true);
                unLockNode.SetActive(false);
            }
        }

        public void ClickHumanNode()
        {
            // Taps are ignored during the first guide before small step 20 and during guide big
            // step 22; otherwise they reach ChangeMapLockStat as a map tap.
            if (Client.Ins.Guide.IsGuiding)
            {
                if (Client.Ins.Guide.NowGuidingBigStep == 0 && Client.Ins.Guide.NowGuidingSmallStep(0) < 20)
                {
                    return;
                }            
                // 假引导
                if (Client.Ins.Guide.NowGuidingBigStep == 22)
                {
                    return;
                }
            }
            MapLockCondModule.ClickAreaMapEvent?.Trigger(_gridArea, true, false);
        }
    }

}
