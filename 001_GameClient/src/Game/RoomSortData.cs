/*
 * Holds the data used for render-order sorting. RoomWorldPosGrid wraps one occupied 3D room cell
 * with its owning trim or decorate position and its depth x + y + z. RoomViewPosGrid groups all
 * world cells projected onto one view position, kept ascending by depth. ProjectionToVirtualView
 * slides a cell along the (1,1,1) diagonal onto the plane whose coordinate sum equals the room's
 * ViewDepth, and Room.ResetImageSortingOrder compares the entries within each view cell.
 */
using GameClient;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Room中的虚拟视图格子，对该方向展现的一切世界格子进行了收集
    /// </summary>
    public class RoomViewPosGrid
    {
        /// <summary>
        /// 当前虚拟视图中，坐标和原坐标一致情况下的世界格坐标
        /// </summary>
        public MyPos3 ViewWorldPos;
        /// <summary>
        /// 该虚拟视图中的世界格坐标，将按远近排序，用于计算交叉点
        /// </summary>
        public List<RoomWorldPosGrid> RenderdepthList;

        /// <summary>
        /// ViewWorldPos is the plane point that Room.SearchFromBucket uses as the lookup key.
        /// </summary>
        public RoomViewPosGrid(MyPos3 worldPos)
        {
            ViewWorldPos = worldPos;
            RenderdepthList = new List<RoomWorldPosGrid>();
        }

        /// <summary>
        /// 将实际世界的格子放置到对应的虚拟视图种，并按照XYZ总和距离视图的相对距离排序
        /// </summary>
        /// <param name="worldPosGrid"></param>
        public void AddWorldPosGridToRenderList(RoomWorldPosGrid worldPosGrid)
        {
            // Insertion step: the new grid moves toward the front while its ItemDepth is below its
            // neighbour's, keeping the list ascending; equal depths keep arrival order.
            RenderdepthList.Add(worldPosGrid);
            for (int i = RenderdepthList.Count - 1; i > 0; i--)
            {
                if (RenderdepthList[i].ItemDepth < RenderdepthList[i - 1].ItemDepth)
                {
                    RoomWorldPosGrid temp = RenderdepthList[i];
                    RenderdepthList[i] = RenderdepthList[i - 1];
                    RenderdepthList[i - 1] = temp;
                }
            }
        }

        /// <summary>
        /// 将一个世界格子投影到虚拟视图中，可能会出现一个格子会投影到多个虚拟视图中的情况
        /// </summary>
        /// <param name="worldPos">指定的世界格子</param>
        /// <param name="ViewDepth">当前所在房间的深度总和，用于描述视图深度</param>
        public static List<MyPos3> ProjectionToVirtualView(MyPos3 worldPos, int ViewDepth)
        {
            // With ViewDepth 12, cell (1,2,3) has sum 6 and gap 6, so it takes two whole steps
            // with remainder 0 and lands on (3,4,5). Cell (0,0,1) has gap 11, so three steps reach
            // (3,3,4) with remainder 2.
            int DepthItem = worldPos.x + worldPos.y + worldPos.z;
            int targetViewDepth = ViewDepth - DepthItem;
            int projectionSpaceNum = targetViewDepth / 3;
            int projectionFrameNum = targetViewDepth % 3;
            MyPos3 baseViewPos = worldPos;
            baseViewPos.x += projectionSpaceNum;
            baseViewPos.y += projectionSpaceNum;
            baseViewPos.z += projectionSpaceNum;
            
            List<MyPos3> myPosList = new List<MyPos3>();
            if (projectionFrameNum == 0)
            {
                myPosList.Add(baseViewPos);
            }
            else
            {
                MyPos3 addX = baseViewPos;
                MyPos3 addY = baseViewPos;
                MyPos3 addZ = baseViewPos;
                // Remainder 1 leaves the base one short of the plane, so each neighbour adds 1 on
                // one axis. Remainder 2 adds 1 on two axes, so (3,3,4) gives (4,4,4), (3,4,5) and
                // (4,3,5), each summing to 12.
                if (projectionFrameNum == 1)
                {
                    addX.x += 1;
                    addY.y += 1;
                    addZ.z += 1;
                }
                else
                {
                    addX.x += 1;
                    addX.y += 1;

                    addY.y += 1;
                    addY.z += 1;

                    addZ.x += 1;
                    addZ.z += 1;
                }
                myPosList.Add(addX);
                myPosList.Add(addY);
                myPosList.Add(addZ);
            }

            return myPosList;
        }



    }

    /// <summary>
    /// 虚拟视图世界中的格子，对实体格子进行包裹，并附带额外的信息
    /// </summary>
    public class RoomWorldPosGrid
    {
        /// <summary>
        /// 当前世界格子的xyz坐标
        /// </summary>
        public MyPos3 WorldPos;
        /// <summary>
        /// 该世界格子不同方位投影得到的目标视图距离，每个格子的距离当然不能完全相同，但每个格子所占格子空间范围的远近应相同，因此需要按范围做比较分析
        /// </summary>
        public int ItemDepth;
        /// <summary>
        /// 该格子对应的物件ID
        /// </summary>
        public int ItemID;
        /// <summary>
        /// Tells which of CurTrim and CurDecoratePos this grid uses.
        /// </summary>
        public bool isTrim;
        /// <summary>
        /// 该格子对应的自由物件
        /// </summary>
        public Trim CurTrim;
        /// <summary>
        /// 该格子对应的装饰物件
        /// </summary>
        public DecoratePos CurDecoratePos;
        /// <summary>
        /// 自由物件范围的起始点XYZ，在结果坐标系中
        /// </summary>
        public MyPos3 TrimMinPos;
        /// <summary>
        /// 自由物件范围的终点XYZ，在结果坐标系中
        /// </summary>

        public MyPos3 TrimMaxPos;

        public RoomWorldPosGrid(MyPos3 curPos, DecoratePos decoratePos)
        {
            WorldPos = curPos;        
            // Depth is the coordinate sum, the same quantity the projection measures, so within a
            // view cell a lower value lies further from the view plane.
            ItemDepth = WorldPos.x + WorldPos.y + WorldPos.z;
            ItemID = decoratePos.DecoratePosID;
            isTrim = false;
            CurDecoratePos = decoratePos;        
        }

        public RoomWorldPosGrid(MyPos3 curPos, Trim trim)
        {
            WorldPos = curPos;
            ItemDepth = WorldPos.x + WorldPos.y + WorldPos.z;
            ItemID = trim.curTrimData.ID;
            isTrim = true;
            CurTrim = trim;
        }

        /// <summary>
        /// Used for table trims; IsTrimContainPos checks this inclusive box, and the other
        /// constructors leave both bounds at their defaults.
        /// </summary>
        public RoomWorldPosGrid(MyPos3 curPos, Trim trim, MyPos3 TrimMinPos, MyPos3 TrimMaxPos)
        {
            WorldPos = curPos;
            ItemDepth = WorldPos.x + WorldPos.y + WorldPos.z;
            ItemID = trim.curTrimData.ID;
            isTrim = true;
            CurTrim = trim;
            this.TrimMinPos = TrimMinPos;
            this.TrimMaxPos = TrimMaxPos;
        }

        /// <summary>
        /// 判断自由装饰的连续判定点中是否包含指定位置
        /// </summary>
        /// <param name="targetPos"></param>
        public bool IsTrimContainPos(MyPos3 targetPos)
        {
            // Bounds are inclusive on every axis: with box (3,1,4) to (4,2,4), the position
            // (4,2,4) is inside and (4,2,5) is not.
            if (targetPos.x < TrimMinPos.x || targetPos.x > TrimMaxPos.x)
            {
                return false;
            }
            if (targetPos.y < TrimMinPos.y || targetPos.y > TrimMaxPos.y)
            {
                return false;
            }
            if (targetPos.z < TrimMinPos.z || targetPos.z > TrimMaxPos.z)
            {
                return false;
            }

            return true;
        }
    }
}
