/*
 * A map lock widget that shows an area's required home level and forwards taps to
 * MapLockCondManager. BindData stores the entry's area and writes SolicitationID into both labels;
 * IsLock(true) activates unLockNode and hides lockNode, false the reverse.
 */
using GameClient;
using TMPro;
using UnityEngine;

namespace Game
{
    public class MapLockHome : MonoBehaviour
    {
        public GameObject lockNode;
        public GameObject unLockNode;
        public TextMeshPro lockText;
        public TextMeshPro unLockText;

        private GridArea _gridArea;

        public bool _isLocked = false;

        public void BindData(int index)
        {
            var lockCondData = Client.Ins.MapLockCond.MapLockCondData.TryGetValue(index, out var data);

            _gridArea = (GridArea) data.MapID;

            lockText.text = unLockText.text = data.SolicitationID.ToString();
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

        public void ClickHomeNode()
        {
            // Taps are ignored during the first guide before small step 20 and during guide big
            // step 22; otherwise they reach ChangeMapLockStat as a map tap, not a cloud tap.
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
