/*
 * Shows a tip over a goods item that offers to put it into a terrain building, either as a
 * character (NPC) or as wood material. RefreshInfo stores the goods and type, shows either the
 * active or the greyed button, and subscribes to the hide-tips event. The add click finds the
 * building, hides this tip and the item's put-in tip, and switches off the item's colliders. It
 * then moves the camera and flies the item along a bezier path. On arrival the item's material is
 * counted into the building, the building's lock state is refreshed, and the item is despawned and
 * its data cleared.
 */
using DG.Tweening;
using GameClient;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class PutNPCTips : SingletonTips
    {
        public GameObject BtnPut;
        public GameObject BtnPutGray;
        /// <summary>
        /// The goods this tip belongs to. It is read by the add button and copied into the fly
        /// callback.
        /// </summary>
        private BaseGoods curGoods;
        public PutIntoBuildingType putInType;

        public void RefreshInfo(BaseGoods curGoods, bool canPut, PutIntoBuildingType putIntoBuildingType)
        {
            Show();
            this.curGoods = curGoods;
            //判断是否能上阵，显示不同的按钮
            BtnPut.SetActive(canPut);
            BtnPutGray.SetActive(!canPut);

            putInType = putIntoBuildingType;

            GameClient.MergeForestGameModule.EventHideTips?.Register(EventHideTip);
        }

        private void EventHideTip(GameClient.ClientEvent clientEvent, object[] args)
        {
            Despawn();
        }

        public override void Despawn()
        {
            GameClient.MergeForestGameModule.EventHideTips?.Remove(EventHideTip);
            base.Despawn();
        }

        public void OnBtnExplainClick()
        {
            // Both buttons stop here while the camera follow reports it cannot move, which this
            // code treats as UI covering the scene.
            if (!Singleton<SmoothFollow>.Ins.IsCanMove)
            {
                Debug.Log("被UI盖住");
                return;
            }

            switch (putInType)
            {
                case PutIntoBuildingType.NPC:
                    // For NPCs the explanation dialog's close callback dequeues the client's
                    // dialog queue; the wood dialog gets no callback.
                    UI.PutNPCExplainDialog.Show(() =>
                    {
                        Client.Ins.DialogQueue.TryDequeue();
                    });
                    break;
                case PutIntoBuildingType.Wood:
                    UI.PutWoodExplainDialog.Show(null);
                    break;
            }
        }

        public void OnBtnAddClick()
        {
            if (!Singleton<SmoothFollow>.Ins.IsCanMove)
            {
                Debug.Log("被UI盖住");
                return;
            }


            Debug.Log("添加" + curGoods.goodsInfo.id);


            TerrainBuilding terrainBuilding;
            TerrainBuildingInfo terrainBuildingInfo = null;
            Renderer itemRenderer = null;
            switch (putInType)
            {
                case PutIntoBuildingType.NPC:
                    terrainBuildingInfo = Client.Ins.TerrainBuilding.GetTerrainBuildingInfoByCharacterID(curGoods.goodsInfo.id);
                    // The renderer lifted above the scene is the Spine renderer for characters and
                    // the plain sprite renderer for wood.
                    itemRenderer = (curGoods.item as ItemHuman).HumanSpineRenderer;
                    break;
                case PutIntoBuildingType.Wood:
                    int terrainUpgradeID;
                    // terrainUpgradeID is only filled because the lookup has an out parameter;
                    // nothing below reads it.
                    terrainBuildingInfo = Client.Ins.TerrainBuilding.GetTerrainBuildingInfoByCurrentUpgradeMaterialID(curGoods.goodsInfo.id, out terrainUpgradeID);
                    itemRenderer = curGoods.item._spriteRenderer;
                    break;
            }

            Despawn();
            curGoods.item.mHUDDisplay.DespawnPutIntoBuildingTips();
            // Colliders stay off during the flight so the moving item takes no touches or grid
            // hits; the arrival callback turns them back on.
            curGoods.item.gridCollider.enabled = false;
            curGoods.item.gridBoxCollider.enabled = false;

            // A sorting order this high draws the flying item over the scene.
            itemRenderer.sortingOrder = 19999;
            terrainBuilding = Singleton<TerrainBuildingManager>.Ins.GetTerrainBuilding(terrainBuildingInfo.TerrainBuildingID);

            Transform targetTransform;

            // Characters fly to the building's spine character. Wood flies to the camera-centre
            // point and shrinks to zero over 0.25 s after a 0.75 s delay, so it ends invisible
            // just as the 1 s flight ends.
            if (putInType == PutIntoBuildingType.NPC)
            {
                targetTransform = terrainBuilding.spineCharacter.transform;
            }
            else
            {
                targetTransform = terrainBuilding.trans_CameraCenter;

                //地块缩放
                curGoods.item.transform.DOScale(0, 0.25f).SetDelay(0.75f);
            }

            //屏幕移动
            Singleton<SmoothFollow>.Ins.MoveToTerrainBuilding(terrainBuilding.trans_CameraCenter,1);

            // Copied into locals so the callback uses this click's goods and type even if
            // RefreshInfo reassigns the fields during the 1 s flight.
            BaseGoods flyingGoods = curGoods;
            PutIntoBuildingType flyingType = putInType;
            Singleton<FX.EffectManager3D>.Ins.ItemBezierFly(flyingGoods.item.gameObject, targetTransform.position, 1, () =>
            {
                flyingGoods.item.gridCollider.enabled = true;
                flyingGoods.item.gridBoxCollider.enabled = true;
                if (flyingType == PutIntoBuildingType.NPC)
                {
                    var item = flyingGoods.item as ItemHuman;
                    item?.OnRemoveHumanInPutTerrain();
                }

                // The material is counted first, then the building's lock state is refreshed with
                // that new count, and only then is the item despawned and cleared.
                Client.Ins.TerrainBuilding.AddRawMaterialNum(terrainBuildingInfo);
                Singleton<TerrainBuildingManager>.Ins.RefreshBuildLockState(terrainBuildingInfo.TerrainBuildingID);

                flyingGoods.item.DespawnItem();
                flyingGoods.item.ClearGridData();
                flyingGoods.item.ClearSelfData();
            });
        }
    }
}
