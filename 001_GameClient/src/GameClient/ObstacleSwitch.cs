/*
 * A switch that opens like ObstacleShallow but locks hero actions during a throw. It first checks
 * story and task conditions for two specific switch ids. When it opens, it may send the hero along
 * a zipline and records its area as unlocked. Its extra parameters supply the switch id, zipline
 * id and bubble tip. Clicking only shows the tip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UI;
using XPlugin.Data.Json;

namespace GameClient {
    public class ObstacleSwitch : ObstacleShallow {
        private string switchId;
        private int zipLineId;
        int areaId;
        int bubbleTipIndex;

        public override void Start() {
            base.Start();
            // .Value throws if the switch's position has no area.
            areaId = Client.Ins.SubIsland.GetCellAreaId(transform.position).Value;
            JObject extraData = JObject.OptParse(_info.extraParam);
            this.switchId = extraData["Id"].OptString ();
            this.zipLineId = extraData["ZiplineId"].OptInt ();
            bubbleTipIndex = extraData["BubbleTipIndex"].OptInt ();
            // A missing or zero BubbleTipIndex falls back to tip 19.
            bubbleTipIndex = bubbleTipIndex == 0 ? 19 : bubbleTipIndex;
        }

        protected override IEnumerator DoThrowProp(SubItemData prop, string type, Vector3 pos, int propIndex) {
            // The action lock set here is released on every exit: an early gate exit, a throw that
            // does not finish, or OpenDone.
            Client.Ins.SubIsland.lockAction = true;
            yield return StartCoroutine(ThrowProp(prop, type, pos));
            // These gates exit before any prop is spent and before OnUseProp, so a blocked throw
            // costs nothing.
            if (this.switchId.Equals ("map1_2") && !Client.Ins.SubTask.TaskHasDone(132) && Client.Ins.SubIsland.SubNpcMgr[500001].npcBehavior.AngryValue>0) {
                Client.Ins.SubIsland.lockAction = false;
                yield break;
            }
            if (this.switchId.Equals ("map1_1") && !Client.Ins.SubStory.GetStory (17).HasDone) {
                Client.Ins.SubIsland.lockAction = false;
                yield break;
            }
            bool openDone = GetNeedItemAmountAndUse(prop);
            yield return ChangeSliderIcon(prop);
            yield return SliderFadeIn();
            RefreshProgress();
            RefreshPropMgr();
            // The 0.5 s wait matches the progress tween length, because RefreshProgress gets no
            // callback here.
            yield return new WaitForSeconds (0.5f);
            if (openDone)
            {
                OpenDone();
            }else
            {
                Client.Ins.SubIsland.lockAction = false;
            }
            Client.Ins.SubIsland.OnUseProp (propIndex);
            Client.Ins.SaveDataSub();
        }

        /// <summary>
        /// With a zipline, the lock is released only when the zipline callback runs. Otherwise it
        /// is released at once.
        /// </summary>
        protected override void OpenDone() {
            base.OpenDone();
            if (this.zipLineId != 0) {
                Client.Ins.SubIsland.HeroPassZipline(this.zipLineId, () => {
                    Client.Ins.SubIsland.lockAction = false;
                });
            } else {
                Client.Ins.SubIsland.lockAction = false;
            }

            Client.Ins.SubIsland.UnlockedAreaId = areaId;
        }

        public override void OnClick() {
            BubbleTipDialog.Show (this.bubbleTipIndex);
        }
    }
}
