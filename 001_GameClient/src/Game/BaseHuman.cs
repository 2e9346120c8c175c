/*
 * A human item that points the player to a terrain building whose character id matches its own.
 * While the building is unlocked and its raw material is not full, the human shows a
 * put-into-building tip, which is refreshed by event after Init registers it and removed in
 * OnDisable. A tap also opens an NPC tip for that building.
 */
using GameClient;
using XPlugin.Data.Json;
using GameClient;

namespace Game
{
    public class BaseHuman : BaseGoods
    {
        #region event

        protected override void OnDisable()
        {
            base.OnDisable();
            MergeForestGameModule.EventOnRefreshHumanPutInToBuildingIcon.Remove(RefreshPutIntoBuildingIcon);
            // Despawns the tip together with the unregistering, so a disabled human leaves no tip
            // on screen.
            item.mHUDDisplay.DespawnPutIntoBuildingTips();
        }

        #endregion
        public override void Init(Item item)
        {
            base.Init(item);
            MergeForestGameModule.EventOnRefreshHumanPutInToBuildingIcon.Register(RefreshPutIntoBuildingIcon);
            
            // Called directly with the default null arguments to set the tip's initial state.
            RefreshPutIntoBuildingIcon();
        }


       

        public override void OnClick()
        {
            base.OnClick();
            TerrainBuildingInfo buildingInfo = Client.Ins.TerrainBuilding.GetTerrainBuildingInfoByCharacterID(goodsInfo.id);
            if (buildingInfo != null)
            {
                // The flag passed tells the tip whether the building can take input now: it must
                // be unlocked and not full of raw material.
                this.item.mHUDDisplay.InitPutNPCTips(this.item.transform, this.item._spriteRenderer.sortingOrder, this,  buildingInfo.BuildingState == TerrainBuildingState.Unlock && !buildingInfo.IsRawMaterialFull(),PutIntoBuildingType.NPC);
            }
        }

        #region 放入建筑界面按钮

        /// <summary>
        /// The default parameters let this run both as the event handler and as a direct call.
        /// </summary>
        public void RefreshPutIntoBuildingIcon(ClientEvent clientEvent = null, object[] args = null)
        {
            TerrainBuildingInfo terrainBuildingInfo = Client.Ins.TerrainBuilding.GetTerrainBuildingInfoByCharacterID(goodsInfo.id);
            if (terrainBuildingInfo != null && !terrainBuildingInfo.IsRawMaterialFull() && terrainBuildingInfo.BuildingState == TerrainBuildingState.Unlock)
            {
                item.mHUDDisplay.InitPutIntoBuildingTips(item.transform);
            }
            else
            {
                item.mHUDDisplay.DespawnPutIntoBuildingTips();
            }
        }

        #endregion
    }
}
