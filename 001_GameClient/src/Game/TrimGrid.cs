/*
 * A placement cell with an offset from its piece; SetGridState tints its background green when the
 * cell can be placed and red otherwise.
 */
using UnityEngine;

namespace Game
{
    public class TrimGrid : MonoBehaviour
    {
        //绿色
        public static Color GreenColor = new Color(0, 1, 0, 1);
        //红色
        public static Color RedColor = new Color(1, 0, 0, 1);

        //栅格坐标X
        public int PosX;
        //栅格坐标Y
        public int PosY;
        //栅格背景图
        public SpriteRenderer imgBG;

        //设置栅格的状态
        public void SetGridState(bool canPut)
        {
            imgBG.color = canPut?GreenColor:RedColor;
        }
    }
}
