/*
 * A honey tree that needs three cuts, counted in _info.hasCutCount. The first cut costs energy,
 * plays an insect attack and locks input for 2 s. The second drops the honeycomb. The third resets
 * the count and breaks the tree normally. Fire on a neighbouring cell can skip straight to the
 * honeycomb drop. Clicks are forwarded only while the count is 2.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameClient {
    public class ObstacleHoneyTree : ObstacleBase {
        public override void Init(ObstacleInfo info) {
            base.Init (info);
        }
        
        public void OnFireEvent(ClientEvent e, params object[] args) {
            // args[0] must be a boxed Vector3Int, or the cast throws.
            Vector3Int pos = (Vector3Int) args[0];
            if (_info.GetNeighborPos().Contains(pos)) {
                // The honeycomb drops only if it has not dropped yet, except for data ID 117,
                // which drops on every neighbouring fire.
                if (_info.hasCutCount < 2 || _info.Data.ID == 117) {
                    _info.hasCutCount = 2;
                    DropHoneyComb();
                }
            }
        }
        
        public override void Break(bool userFire = false) {
            _info.hasCutCount+=1;
            switch (_info.hasCutCount) {
                case 1:
                    // The special value must parse as an int, or int.Parse throws.
                    int val = int.Parse(Client.Ins.SubIsland.GetSpecialValue("Land2HoneycombPhy"));
                    Client.Ins.SubPlayer.SpendEnergyIgnoreLack(val);
                    Client.Ins.SubIsland.RecoverDisCell(_info.ID);
                    // Saving right after RecoverDisCell keeps this cut stored.
                    Client.Ins.SaveDataSub();
                    var fx = Instantiate(Resources.Load<GameObject>("FX/InsectAttack"),Client.Ins.SubIsland.heroNode.Head);
                    fx.transform.localPosition = Vector3.zero;
                    
                    Client.Ins.SubIsland.lockClick = true;
                    Client.Ins.SubIsland.lockAction = true;
                    StopClickAnimate();
                    // The hit reaction plays after 1 s. After 2 s the effect is removed and click
                    // and action input are unlocked again.
                    Singleton<Utility>.Ins.Delay(() =>
                    {
                        Client.Ins.SubIsland.SendFsmEvent(Game.CharacterFSM.Event.Hit);
                    },1);
                    Singleton<Utility>.Ins.Delay(() =>
                    {
                        Destroy(fx);
                        Client.Ins.SubIsland.lockClick = false;
                        Client.Ins.SubIsland.lockAction = false;
                    },2);
                    break;
                case 2:
                    StopClickAnimate();
                    DropHoneyComb();
                    break;
                case 3:
                    // The count goes back to 0 before the normal break, so a restored tree starts
                    // from the first stage.
                    _info.hasCutCount = 0;
                    _info.RemoveHoneyTreeRestore();
                    base.Break (userFire);
                    break;
            }
        }

        public void DropHoneyComb() {
            // This records the tree's restore state, drops the data's items at the tree's centre,
            // swaps the build and recovers the cell.
            _info.SetHoneyTreeRestore(null, null); 
            Client.Ins.SubIsland.FallItems(_info.Data.DropItems, _info.worldCenterPos);
            Client.Ins.SubIsland.ChangeBuild(_info.ID);
            Client.Ins.SubIsland.RecoverDisCell(_info.ID);
        }

        public override void OnClick() {
            if (_info.hasCutCount == 2) {
                base.OnClick ();
            } else {
                BubbleTipDialog.Show (18);
            }
        }

        /// <summary>
        /// The fire subscription follows the enabled state, so disabled trees ignore fires.
        /// </summary>
        private void OnEnable()
        {
            SubIslandModule.ObstacleOnFire.Register(OnFireEvent);
        }

        private void OnDisable () {
            SubIslandModule.ObstacleOnFire.Remove(OnFireEvent);
        }

    }

}
