/*
 * Where a sub-island shop is opened from: main scene 0 or world map 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public enum SubIslandShopOpenType
    {
        MainScene = 0,      //主场景
        WorldMap  = 1,      //世界地图
    }
}
