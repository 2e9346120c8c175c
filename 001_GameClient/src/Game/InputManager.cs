using Game;
using GameClient;

/// <summary>
/// 棋盘输入管理. IsTouchOnUI is set by UI that is being touched over the board (goods and
/// buildings ignore clicks while it is set); IsTouchTips while a tip is touched. Selecting a
/// goods releases the chosen landmark building, and choosing a building hides the goods tips,
/// so only one of them is selected at a time.
/// </summary>
public class InputManager : Singleton<InputManager>
{
    public bool IsTouchOnUI;
    public bool IsTouchTips;

    public void OnConfirmSelectGoods()
    {
        var buildings = TerrainBuildingManager.Ins;
        if (buildings != null)
        {
            buildings.ChooseTerrainBuilding = null;
        }
        MergeForestGameModule.EventHideTips.Trigger();
    }

    public void OnComfirmSelectBuilding()
    {
        MergeForestGameModule.EventHideTips.Trigger();
    }
}
