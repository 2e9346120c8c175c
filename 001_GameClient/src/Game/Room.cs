/*
 * Manages one room of the home scene: it loads the room's state, owns a floor and up to two walls
 * plus fixed decorate positions, and answers nearest-grid queries for placing trims. It also keeps
 * a per-cell collision bitmask and switches objects between normal and decorate-mode visibility.
 * Init, or InitStarDesignRoom for the designer module, must run first: it loads room info, clears
 * collisions, registers the walls in allWall and the positions in DecoratePosDic, and then
 * computes render order. The Reload methods refresh contents on those existing registrations.
 * ResetImageSortingOrder turns occupied 3D cells into view-cell entries, builds a cover graph in
 * RoomSortingTree and writes the resulting depths into sprite sortingOrder.
 */
using GameClient;
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Update exists only for the F-key debug log; all other work is driven by callers of the
    /// public methods.
    /// </summary>
    public class Room : MonoBehaviour
    {
        /// <summary>
        /// 房间编号ID，服务器唯一标识
        /// </summary>
        public int RoomID;
        /// <summary>
        /// 服务器返回的当前房间信息，记录是否解锁、已安装的所有固定装饰的装饰编号
        /// </summary>
        public RoomInfo curRoomInfo;
        /// <summary>
        /// 房间解锁按钮，当房间未解锁时使用
        /// </summary>
        public RoomUnlockButton roomUnlockButton;
        /// <summary>
        /// 房间的x大小
        /// </summary>
        public int RoomSize_X;
        /// <summary>
        /// 房间的y大小
        /// </summary>
        public int RoomSize_Y;
        /// <summary>
        /// 房间的z大小
        /// </summary>
        public int RoomSize_Z;
        /// <summary>
        /// 摄像机应该聚焦的房间中心点
        /// </summary>
        public Transform CenterPos;
        /// <summary>
        /// 地板墙壁
        /// </summary>
        public Wall wall_Floor;
        /// <summary>
        /// 正面墙壁，如果房间是在另一面墙中，则该值为空
        /// </summary>
        public Wall wall_Front;
        /// <summary>
        /// 右面墙壁，如果房间是在另一面墙中，则该值为空
        /// </summary>
        public Wall wall_Right;
        /// <summary>
        /// 墙壁id和墙壁的对应集合，用于提供墙壁的查找效率
        /// </summary>
        Dictionary<int, Wall> allWall;

        /// <summary>
        /// 边框的初始渲染层级
        /// </summary>
        public int PlatTrimSortingOrder;
        /// <summary>
        /// 边框的默认渲染层级
        /// </summary>
        public int DefaultTrimSortingOrder;

        /// <summary>
        /// 该房间的所有固定装饰位
        /// </summary>
        public DecoratePos[] DecoratePosArr;

        /// <summary>
        /// 字典，储存所有本房间的固定装饰位
        /// </summary>
        Dictionary<int, DecoratePos> DecoratePosDic = new Dictionary<int, DecoratePos>();

        /// <summary>
        /// 进入装饰状态时需要隐藏（或半隐藏）的固定装饰位
        /// </summary>
        public HideDecoratePos[] DecorateStateHide_DecoratePos;

        /// <summary>
        /// 进入装饰状态时需要隐藏的墙壁
        /// </summary>
        public Wall[] DecorateStateHide_Wall;

        /// <summary>
        /// 房间空间中每个格子的碰撞层占用，按[y][z][x]索引
        /// </summary>
        public int[][][] CollisionArea;

        /// <summary>
        /// Designer-mode data source; InitStarDesignRoom and ReloadStarRoom take room info from it
        /// instead of Client.Ins.Home.
        /// </summary>
        protected IHomeStarDesignModule module => Client.Ins.HomeDesign;

        /// <summary>
        /// 初始化本房间
        /// </summary>
        public void Init()
        {
            // Room info must be loaded before RefreshBtn, which reads curRoomInfo.IsUnlock.
            curRoomInfo = Client.Ins.Home.GetRoomInfo(RoomID);
            RefreshBtn(true);
            // Collisions are cleared before the walls and decorate positions below are initialised
            // with this room, so they start from an all-zero grid.
            ResetCollisionArea();
            // allWall is rebuilt on every Init; Dictionary.Add throws if two of the walls share a
            // WallID.
            allWall = new Dictionary<int, Wall>();
            // Each wall gets its two in-plane extents: floor X by Z, front Y by Z, right Y by X.
            wall_Floor.Init(this, RoomSize_X, RoomSize_Z);
            allWall.Add(wall_Floor.WallID, wall_Floor);
            // Front and right walls are optional and skipped when null, so the floor is the only
            // wall always registered.
            if (wall_Front != null)
            {
                wall_Front.Init(this, RoomSize_Y, RoomSize_Z);
                allWall.Add(wall_Front.WallID, wall_Front);
            }
            if (wall_Right != null)
            {
                wall_Right.Init(this, RoomSize_Y, RoomSize_X);
                allWall.Add(wall_Right.WallID, wall_Right);
            }
            // DecoratePosDic is filled here and never cleared, so Add throws on a repeated
            // DecoratePosID, including a second Init or a later InitStarDesignRoom on the same
            // instance.
            foreach (DecoratePos decoratePos in DecoratePosArr)
            {
                decoratePos.Init(this);
                DecoratePosDic.Add(decoratePos.DecoratePosID, decoratePos);
            }
            // Sorting comes last because it reads the trims and decorate positions that the steps
            // above have just loaded.
            ResetImageSortingOrder();
        }

        /// <summary>
        /// 重载整个房间
        /// </summary>
        public void ReloadRoom()
        {
            // Reload reuses the wall and decorate registrations built by Init and only refreshes
            // their contents; the unlock button is not refreshed here.
            curRoomInfo = Client.Ins.Home.GetRoomInfo(RoomID);
            ResetCollisionArea();
            foreach (var keyValue in allWall)
            {
                keyValue.Value.ReloadWall();
            }
            foreach (DecoratePos decoratePos in DecoratePosArr)
            {
                decoratePos.ReloadDecoratePos();
            }
            // Contents may have moved, so render order is recomputed from scratch.
            ResetImageSortingOrder();
        }

        /// <summary>
        /// 刷新本房间的解锁按钮显示
        /// </summary>
        public void RefreshBtn(bool isInit = false)
        {
            // Unlocked rooms hide the button; locked rooms show it, and only the first call
            // (isInit) hands the button this room and the unlock level from room data.
            if (curRoomInfo.IsUnlock)
            {
                roomUnlockButton.gameObject.SetActive(false);
            }
            else
            {
                roomUnlockButton.gameObject.SetActive(true);
                if (isInit)
                {
                    roomUnlockButton.Init(this, Client.Ins.Home.GetRoomData(RoomID).UnlockLevel);
                }
            }
        }

        /// <summary>
        /// 隐藏解锁按钮
        /// </summary>
        public void HideAllBtn()
        {
            roomUnlockButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// 解锁房间，隐藏解锁按钮并刷新固定装饰位
        /// </summary>
        public void UnlockRoom()
        {
            // Only the button and each decorate position's unlock display are updated; curRoomInfo
            // keeps the value loaded earlier.
            roomUnlockButton.gameObject.SetActive(false);
            foreach (DecoratePos decoratePos in DecoratePosArr)
            {
                decoratePos.RefreshRoomUnlockState();
            }
        }

        /// <summary>
        /// 当解锁按钮被点击时调用，提示解锁所需等级
        /// </summary>
        public void OnBtnUnlockClick()
        {
            // Shows the localized unlock-level text with this room's UnlockLevel substituted into
            // its format placeholder.
            global::CommonTip.Show(string.Format(LocalizedUtil.T("Home_UnlockLevel"), Client.Ins.Home.GetRoomData(this.RoomID).UnlockLevel), false);
        }

        /// <summary>
        /// 根据固定装饰位ID返回固定装饰位对象
        /// </summary>
        /// <param name="DecoratePosID">固定装饰位id</param>
        public DecoratePos GetDecoratePos(int DecoratePosID)
        {
            // An unknown ID logs an error and returns null, so callers must null-check.
            if (DecoratePosDic.ContainsKey(DecoratePosID))
            {
                return DecoratePosDic[DecoratePosID];
            }
            Debug.LogError("未找到对应的固定装饰位");
            return null;
        }

        /// <summary>
        /// 进入桌子装饰状态，方便玩家进行操作
        /// </summary>
        public void EnterTableDecorateState()
        {
            // Positions without a table are skipped; only their table walls switch state.
            foreach (DecoratePos decoratePos in DecoratePosArr)
            {
                if (decoratePos.HaveTable)
                {
                    decoratePos.wallTable.EnterDecorateState();
                }
            }
        }
        /// <summary>
        /// 退出桌子装饰状态前调用
        /// </summary>
        public void ExitTableDecorateState()
        {
            foreach (DecoratePos decoratePos in DecoratePosArr)
            {
                if (decoratePos.HaveTable)
                {
                    decoratePos.wallTable.ExitDecorateState();
                }
            }
        }

        /// <summary>
        /// 找到房间中离触屏位置最近的格子
        /// </summary>
        /// <param name="curPos">触屏位置</param>
        /// <param name="targetTrim">需要寻找最近点的装饰物</param>
        public Vector2 FindNearGrid(Vector3 curPos, TrimData targetTrim, bool isRotate, out Wall Targetwall)
        {
            // Nearest-wall search: among unlocked walls whose wallType is listed in
            // targetTrim.WallType, the wall whose transform lies closest to curPos wins, and on
            // ties the first one found is kept.
            float minDis = float.MaxValue;
            Wall minDisWall = null;
            foreach (KeyValuePair<int, Wall> keyValuePair in allWall)
            {
                if (keyValuePair.Value.curWallInfo.IsUnlock && targetTrim.WallType.Contains((int)keyValuePair.Value.wallType))
                {
                    Vector3 disVec = curPos - keyValuePair.Value.transform.position;
                    // Z is zeroed so that only the X-Y offset counts toward the distance.
                    disVec.z = 0;
                    if (disVec.magnitude < minDis)
                    {
                        minDis = disVec.magnitude;
                        minDisWall = keyValuePair.Value;
                    }
                }
            }
            // At least one wall must qualify, because minDisWall is dereferenced without a null
            // check; the cell search itself is delegated to that wall.
            Targetwall = minDisWall;
            return minDisWall.FindNearGrid(curPos, targetTrim, isRotate);
        }


        // Update is called once per frame
        void Update()
        {
            // Debug hook: when F is released, it logs the wall and grid cell nearest the virtual
            // camera for a fixed trim data id, without rotation.
            if (Input.GetKeyUp(KeyCode.F))
            {
                Wall nearWall;
                Vector2 nearGridPos = FindNearGrid(Singleton<CameraManager>.Ins.Camera_Virture.transform.position, Client.Ins.Home.GetTrimData(1101001), false, out nearWall);
                Debug.Log("最近的墙：" + nearWall.gameObject.name);
                Debug.Log("最近坐标" + nearGridPos.x.ToString() + "," + nearGridPos.y.ToString());
            }
        }

        /// <summary>
        /// 返回一面指定编号的墙壁
        /// </summary>
        /// <param name="wallID">墙壁编号ID</param>
        public Wall GetWall(int wallID)
        {
            // An ID not in this room logs an error and returns null; allWall exists only after
            // Init or InitStarDesignRoom.
            if (allWall.ContainsKey(wallID))
            {
                return allWall[wallID];
            }
            Debug.LogError("房间中没有这面墙");
            return null;
        }

        /// <summary>
        /// Whether pos lies over the top of an unlocked table (cabinet) of this room, i.e. on a cell
        /// of one of its table walls.
        /// </summary>
        public bool CheckInCloth(Vector3 pos)
        {
            foreach (DecoratePos decoratePos in DecoratePosArr)
            {
                // Tables that are missing or belong to a locked position cannot hold the position.
                if (!decoratePos.HaveTable || !decoratePos.curDecoratePosInfo.IsUnlock)
                {
                    continue;
                }
                Wall table = decoratePos.wallTable;
                // The Vector3 difference converts to Vector2, dropping z, and the table's matrix
                // maps that local offset to fractional grid indices.
                Vector2 local = pos - table.transform.position;
                Vector2 index = table.Matrix_LocalPos2GridIndex.Multiple(local);
                // Math.Round picks the nearest cell, with halves going to the even integer: an
                // index of (2.4, 0.6) gives x 2, y 1, and 2.5 also gives 2.
                int x = (int)System.Math.Round(index.x);
                int y = (int)System.Math.Round(index.y);
                // On the table when the position's cell lies inside its grid.
                if (y >= 0 && y < table.girdsMap.Length && x >= 0 && x < table.girdsMap[y].Length)
                {
                    return true;
                }
            }
            // False when no unlocked table exists or the position falls outside every table grid.
            return false;
        }

        /// <summary>
        /// 找到离指定位置最近的桌子上的格子
        /// </summary>
        public Vector2 FindNearGridOnTable(Vector3 curPos, TrimData targetTrim, bool isRotate, out Wall Targetwall)
        {
            // Same nearest search as FindNearGrid, but over the table walls of unlocked decorate
            // positions; at least one table must accept the trim's wall type, since minDisWall is
            // dereferenced unchecked.
            float minDis = float.MaxValue;
            Wall minDisWall = null;
            foreach (DecoratePos decoratePos in DecoratePosArr)
            {
                if (decoratePos.HaveTable && decoratePos.curDecoratePosInfo.IsUnlock && targetTrim.WallType.Contains((int)decoratePos.wallTable.wallType))
                {
                    Vector3 disVec = curPos - decoratePos.wallTable.transform.position;
                    disVec.z = 0;
                    if (disVec.magnitude < minDis)
                    {
                        minDis = disVec.magnitude;
                        minDisWall = decoratePos.wallTable;
                    }
                }
            }
            Targetwall = minDisWall;
            return minDisWall.FindNearGrid(curPos, targetTrim, isRotate);
        }

        /// <summary>
        /// 进入装饰状态，隐藏需要隐藏的固定装饰位和墙壁，半隐藏的固定装饰位只显示指定范围
        /// </summary>
        public void EnterDecorateState()
        {
            // Positions flagged IsHideHalf stay active and are clipped through shader properties;
            // all other listed positions are deactivated.
            foreach (HideDecoratePos hideDecoratePos in DecorateStateHide_DecoratePos)
            {
                if (hideDecoratePos.IsHideHalf)
                {
                    foreach (SpriteRenderer renderer in hideDecoratePos.decoratePos.Imgs_Broken)
                    {
                        // The block is first filled from the renderer because SetPropertyBlock
                        // replaces the whole block, so other per-renderer properties survive.
                        MaterialPropertyBlock materialPropertyBlock_Broken = new MaterialPropertyBlock();
                        renderer.GetPropertyBlock(materialPropertyBlock_Broken);
                        // The range comes from the HideDecoratePos entry and is set on both the
                        // broken and the unlocked sprites, so either visible state is clipped the
                        // same way.
                        materialPropertyBlock_Broken.SetFloat("_HideXMin", hideDecoratePos.HideXMin);
                        materialPropertyBlock_Broken.SetFloat("_HideXMax", hideDecoratePos.HideXMax);
                        renderer.SetPropertyBlock(materialPropertyBlock_Broken);
                    }
                    foreach (SpriteRenderer renderer in hideDecoratePos.decoratePos.Imgs_Unlock)
                    {
                        MaterialPropertyBlock materialPropertyBlock_Unlock = new MaterialPropertyBlock();
                        renderer.GetPropertyBlock(materialPropertyBlock_Unlock);
                        materialPropertyBlock_Unlock.SetFloat("_HideXMin", hideDecoratePos.HideXMin);
                        materialPropertyBlock_Unlock.SetFloat("_HideXMax", hideDecoratePos.HideXMax);
                        renderer.SetPropertyBlock(materialPropertyBlock_Unlock);
                    }
                }
                else
                {
                    hideDecoratePos.decoratePos.gameObject.SetActive(false);
                }
            }
            // Walls listed for decorate mode are deactivated outright.
            foreach (var wall in DecorateStateHide_Wall)
            {
                wall.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// 退出本房间装饰状态，让隐藏的物体重新可见
        /// </summary>
        public void ExitDecorateState()
        {
            // Mirror of EnterDecorateState; it restores exactly the entries listed in the two
            // arrays, so both arrays must match their contents at entry.
            foreach (HideDecoratePos hideDecoratePos in DecorateStateHide_DecoratePos)
            {
                if (hideDecoratePos.IsHideHalf)
                {
                    foreach (SpriteRenderer renderer in hideDecoratePos.decoratePos.Imgs_Broken)
                    {
                        MaterialPropertyBlock materialPropertyBlock_Broken = new MaterialPropertyBlock();
                        renderer.GetPropertyBlock(materialPropertyBlock_Broken);
                        // Fixed values 0 and 1 are written back, not any values the block held
                        // before entry.
                        materialPropertyBlock_Broken.SetFloat("_HideXMin", 0f);
                        materialPropertyBlock_Broken.SetFloat("_HideXMax", 1f);
                        renderer.SetPropertyBlock(materialPropertyBlock_Broken);
                    }
                    foreach (SpriteRenderer renderer in hideDecoratePos.decoratePos.Imgs_Unlock)
                    {
                        MaterialPropertyBlock materialPropertyBlock_Unlock = new MaterialPropertyBlock();
                        renderer.GetPropertyBlock(materialPropertyBlock_Unlock);
                        materialPropertyBlock_Unlock.SetFloat("_HideXMin", 0f);
                        materialPropertyBlock_Unlock.SetFloat("_HideXMax", 1f);
                        renderer.SetPropertyBlock(materialPropertyBlock_Unlock);
                    }
                }
                else
                {
                    hideDecoratePos.decoratePos.gameObject.SetActive(true);
                }
            }
            foreach (var wall in DecorateStateHide_Wall)
            {
                wall.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// 重置碰撞区域
        /// </summary>
        public void ResetCollisionArea()
        {
            // The array is allocated once, sized from the room sizes at that moment, as Y planes
            // of Z rows of X cells; later calls only zero it.
            if (CollisionArea == null)
            {
                CollisionArea = new int[RoomSize_Y][][];
                for (int y = 0; y < RoomSize_Y; y++)
                {
                    CollisionArea[y] = new int[RoomSize_Z][];
                    for (int z = 0; z < RoomSize_Z; z++)
                    {
                        CollisionArea[y][z] = new int[RoomSize_X];
                    }
                }
            }

            // Zero means no collision layer occupies the cell.
            for (int y = 0; y < RoomSize_Y; y++)
            {
                for (int z = 0; z < RoomSize_Z; z++)
                {
                    for (int x = 0; x < RoomSize_X; x++)
                    {
                        CollisionArea[y][z][x] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// 设置区域被指定碰撞层占用
        /// </summary>
        public void SetAreaOccupy(int posX, int posY, int posZ, HomeCollisionLayer collisionLayer)
        {
            // Each cell is a bitmask with bit n for layer value n: layer 3 sets bit 8, turning
            // 0b0001 into 0b1001. Layer values must stay below 32 for an int, and out-of-room
            // indices throw IndexOutOfRangeException.
            CollisionArea[posY][posZ][posX] |= 1 << (int)collisionLayer;
        }

        /// <summary>
        /// 将区域取消指定碰撞层占用
        /// </summary>
        public void CancelAreaOccupy(int posX, int posY, int posZ, HomeCollisionLayer collisionLayer)
        {
            // Only that layer's bit is cleared; other layers stay set, and clearing an unset bit
            // changes nothing.
            CollisionArea[posY][posZ][posX] &= ~(1 << (int)collisionLayer);
        }

        /// <summary>
        /// 该区域是否包含指定碰撞层占用
        /// </summary>
        public bool CheckCollision(int posX, int posY, int posZ, int canCollisionData)
        {
            // canCollisionData is a mask of layers, not a layer value: cell 0b0101 with mask
            // 0b0100 gives true, and with mask 0b0010 gives false.
            return (CollisionArea[posY][posZ][posX] & canCollisionData) != 0;
        }

        /// <summary>
        /// 重新进行物件的Order排序
        /// </summary>
        public void ResetImageSortingOrder()
        {
            // Every projected view position lands on the plane x + y + z = ViewDepth, so its x and
            // y alone identify it.
            int ViewDepth = RoomSize_X + RoomSize_Y + RoomSize_Z;
            // Buckets are keyed by view y, and each holds view cells that SearchFromBucket keeps
            // sorted by x.
            var viewPosBucket = new Dictionary<int, List<RoomViewPosGrid>>();

            //将房间中的所有固定物件初始化为虚拟视图格子
            foreach (DecoratePos decoratePos in DecoratePosArr)
            {
                // Zero-height positions are skipped entirely, including their table trims below,
                // so none of them receives a sortingOrder here.
                if (decoratePos.height <= 0)
                {
                    continue;
                }
                List<Vector2> finalTargetColliderGrids = decoratePos.ColliderGrids;
                foreach (Vector2 panePos in finalTargetColliderGrids)
                {
                    for (int i = 0; i < decoratePos.height; i++)
                    {
                        // Each collider cell (px, py) on the position's plane is stacked height
                        // times along the plane's normal: floor gives (px, i, py), front (i, px,
                        // py), right (py, px, i).
                        MyPos3 curPos;
                        switch (decoratePos.ColliderDirection)
                        {
                            //在room的自建坐标系中，z轴朝向画面内部（前景图），y轴朝向画面外部（背景图），x轴朝向画面右侧
                            case WallType.Floor:
                                curPos = new MyPos3((int)panePos.x, i, (int)panePos.y);
                                break;
                            case WallType.WallFront:
                                curPos = new MyPos3(i, (int)panePos.x, (int)panePos.y);
                                break;
                            case WallType.WallRight:
                                curPos = new MyPos3((int)panePos.y, (int)panePos.x, i);
                                break;
                            default:
                                Debug.LogError("错误的墙壁类型");
                                curPos = new MyPos3(0, 0, 0);
                                break;
                        }
                        RoomWorldPosGrid worldPosGrid = new RoomWorldPosGrid(curPos, decoratePos);
                        // One world cell lands in one or three view cells, and each view cell
                        // collects every item that reaches it, ordered by depth.
                        List<MyPos3> viewPosList = RoomViewPosGrid.ProjectionToVirtualView(curPos, ViewDepth);
                        foreach (MyPos3 viewPos in viewPosList)
                        {
                            RoomViewPosGrid curViewPosGrid = SearchFromBucket(viewPosBucket, viewPos);
                            //将每个墙壁位置加入实体视图的渲染层级
                            curViewPosGrid.AddWorldPosGridToRenderList(worldPosGrid);
                        }
                    }
                }
                if (decoratePos.HaveTable)
                {
                    // TablePlace is truncated to whole cells. A fractional part above 0.01 on an
                    // axis means the table sits half a cell off, so trims on it get one extra cell
                    // on that axis to cover both cells they straddle.
                    int curTablePos_X = (int)decoratePos.wallTable.TablePlace.x;
                    int curTablePos_Y = (int)decoratePos.wallTable.TablePlace.y;
                    int curTablePos_Z = (int)decoratePos.wallTable.TablePlace.z;
                    bool isTablePos_X_HaveHalfTrim = decoratePos.wallTable.TablePlace.x - curTablePos_X > 0.01F;
                    bool isTablePos_Y_HaveHalfTrim = decoratePos.wallTable.TablePlace.y - curTablePos_Y > 0.01F;
                    bool isTablePos_Z_HaveHalfTrim = decoratePos.wallTable.TablePlace.z - curTablePos_Z > 0.01F;

                    foreach (Trim trim in decoratePos.wallTable.WallTrimList)
                    {
                        // Flat trims get a fixed order and are never added to the view cells, so
                        // they take no part in the cover graph.
                        if (trim.curTrimData.Height == 0)
                        {
                            //是平面边框，不在同一个坐标系中进行计算，直接设置为默认渲染层级
                            trim.imgTrim.sortingOrder = PlatTrimSortingOrder;
                        }
                        else
                        {
                            // Rotation swaps the footprint: when rotated, SizeX runs along y and
                            // SizeY along x.
                            int lenthY = trim.curTrimInfo.IsRotate ? trim.curTrimData.SizeX : trim.curTrimData.SizeY;
                            int lenthX = trim.curTrimInfo.IsRotate ? trim.curTrimData.SizeY : trim.curTrimData.SizeX;
                            int lenthZ = trim.curTrimData.Height;
                            if (isTablePos_X_HaveHalfTrim)
                            {
                                lenthX++;
                            }
                            if (isTablePos_Y_HaveHalfTrim)
                            {
                                lenthY++;
                            }
                            if (isTablePos_Z_HaveHalfTrim)
                            {
                                lenthZ++;
                            }
                            // Table trims map to room axes with TablePlace.x plus PosX as x,
                            // TablePlace.z as the y base, and TablePlace.y plus PosY as z.
                            MyPos3 trimMinPos = new MyPos3(curTablePos_X + trim.curTrimInfo.PosX, curTablePos_Z, curTablePos_Y + trim.curTrimInfo.PosY);
                            // Inclusive box: an unrotated 2 by 1 trim of height 1 at PosX 0, PosY
                            // 0 on a table at (3, 4, 1.5) has lenthZ 2 from the half step and
                            // spans (3,1,4) to (4,2,4).
                            MyPos3 trimMaxPos = new MyPos3(trimMinPos.x + lenthX - 1, trimMinPos.y + lenthZ - 1, trimMinPos.z + lenthY - 1);
                            // The loops start at PosX and PosY, so only the table base is added
                            // when each cell is built.
                            for (int y = trim.curTrimInfo.PosY; y < trim.curTrimInfo.PosY + lenthY; y++)
                            {
                                for (int x = trim.curTrimInfo.PosX; x < trim.curTrimInfo.PosX + lenthX; x++)
                                {
                                    for (int z = 0; z < lenthZ; z++)
                                    {
                                        MyPos3 curPos;
                                        curPos = new MyPos3(curTablePos_X + x, curTablePos_Z + z, curTablePos_Y + y);
                                        // This constructor stores the box, which IsTrimContainPos
                                        // later uses when two table trims are compared.
                                        RoomWorldPosGrid worldPosGrid = new RoomWorldPosGrid(curPos, trim, trimMinPos, trimMaxPos);
                                        List<MyPos3> viewPosList = RoomViewPosGrid.ProjectionToVirtualView(curPos, ViewDepth);
                                        foreach (MyPos3 viewPos in viewPosList)
                                        {
                                            RoomViewPosGrid curViewPosGrid = SearchFromBucket(viewPosBucket, viewPos);
                                            //将每个墙壁位置加入实体视图的渲染层级
                                            curViewPosGrid.AddWorldPosGridToRenderList(worldPosGrid);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            //将房间中墙壁的所有物件初始化为虚拟视图格子,并标记未平面物件
            foreach (var keyValuePair in allWall)
            {
                // Wall trims go through the same cell expansion without half-cell padding, mapped
                // by wall type, with z as the height step: floor (x, z, y), front (z, x, y), right
                // (y, x, z).
                foreach (Trim trim in keyValuePair.Value.WallTrimList)
                {
                    if (trim.curTrimData.Height == 0)
                    {
                        //是平面边框，绕开总排序，直接设置为默认渲染层级
                        trim.imgTrim.sortingOrder = PlatTrimSortingOrder;
                    }
                    else
                    {
                        int lenthY = trim.curTrimInfo.IsRotate ? trim.curTrimData.SizeX : trim.curTrimData.SizeY;
                        int lenthX = trim.curTrimInfo.IsRotate ? trim.curTrimData.SizeY : trim.curTrimData.SizeX;
                        for (int y = trim.curTrimInfo.PosY; y < trim.curTrimInfo.PosY + lenthY; y++)
                        {
                            for (int x = trim.curTrimInfo.PosX; x < trim.curTrimInfo.PosX + lenthX; x++)
                            {
                                for (int z = 0; z < trim.curTrimData.Height; z++)
                                {
                                    MyPos3 curPos;
                                    switch (keyValuePair.Value.wallType)
                                    {
                                        //在room的自建坐标系中，z轴朝向画面内部（前景图），y轴朝向画面外部（背景图），x轴朝向画面右侧
                                        case WallType.Floor:
                                            curPos = new MyPos3(x, z, y);
                                            break;
                                        case WallType.WallFront:
                                            curPos = new MyPos3(z, x, y);
                                            break;
                                        case WallType.WallRight:
                                            curPos = new MyPos3(y, x, z);
                                            break;
                                        default:
                                            Debug.LogError("错误的墙壁类型");
                                            curPos = new MyPos3(0, 0, 0);
                                            break;
                                    }
                                    // No box is stored here; the pair test below calls
                                    // IsTrimContainPos only when neither trim has isOnWall set.
                                    RoomWorldPosGrid worldPosGrid = new RoomWorldPosGrid(curPos, trim);
                                    List<MyPos3> viewPosList = RoomViewPosGrid.ProjectionToVirtualView(curPos, ViewDepth);
                                    foreach (MyPos3 viewPos in viewPosList)
                                    {
                                        RoomViewPosGrid curViewPosGrid = SearchFromBucket(viewPosBucket, viewPos);
                                        //将每个墙壁位置加入实体视图的渲染层级
                                        curViewPosGrid.AddWorldPosGridToRenderList(worldPosGrid);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Nodes for every entry of a view cell are added before that cell's pairs are
            // compared, so GetNode never misses in the loop below.
            RoomSortingTree roomSortingTree = new RoomSortingTree();
            foreach (var keyValuePair in viewPosBucket)
            {
                foreach (RoomViewPosGrid viewPosGrid in keyValuePair.Value)
                {
                    foreach (RoomWorldPosGrid posGrid in viewPosGrid.RenderdepthList)
                    {
                        roomSortingTree.TryAddNode(posGrid);
                    }
                    // Pairs are taken within one view cell only, where the items overlap in view.
                    // i stops one short of the end but j runs the whole list, so j may also be
                    // shallower than i.
                    for (int i = 0; i < viewPosGrid.RenderdepthList.Count - 1; i++)
                    {
                        for (int j = 0; j < viewPosGrid.RenderdepthList.Count; j++)
                        {
                            if (viewPosGrid.RenderdepthList[i].ItemDepth != viewPosGrid.RenderdepthList[j].ItemDepth)
                            {
                                // A pair counts only between different items: different kinds, two
                                // different decorate positions, or two different trims where one
                                // has isOnWall set or j's cell lies outside i's box.
                                if (viewPosGrid.RenderdepthList[i].isTrim != viewPosGrid.RenderdepthList[j].isTrim
                                    || (viewPosGrid.RenderdepthList[i].isTrim
                                        ? viewPosGrid.RenderdepthList[i].CurTrim != viewPosGrid.RenderdepthList[j].CurTrim && (viewPosGrid.RenderdepthList[i].CurTrim.isOnWall || viewPosGrid.RenderdepthList[j].CurTrim.isOnWall || !viewPosGrid.RenderdepthList[i].IsTrimContainPos(viewPosGrid.RenderdepthList[j].WorldPos))
                                        : viewPosGrid.RenderdepthList[i].CurDecoratePos != viewPosGrid.RenderdepthList[j].CurDecoratePos))
                                {
                                    // Skips the case where i is a trim without isOnWall and j is
                                    // the decorate position whose wallTable holds that trim, so a
                                    // table's own trims are not ordered against it.
                                    if (!viewPosGrid.RenderdepthList[i].isTrim || viewPosGrid.RenderdepthList[i].CurTrim.isOnWall || viewPosGrid.RenderdepthList[j].isTrim || viewPosGrid.RenderdepthList[i].CurTrim.curWall != viewPosGrid.RenderdepthList[j].CurDecoratePos.wallTable)
                                    {
                                        // The depth gap divided by three, truncated toward zero,
                                        // is the number of diagonal steps that j moves back toward
                                        // i; the shift applies only when j is deeper.
                                        int worldPosOffest_IKeepEqual = (viewPosGrid.RenderdepthList[j].ItemDepth - viewPosGrid.RenderdepthList[i].ItemDepth) / 3;
                                        MyPos3 worldPos_I = viewPosGrid.RenderdepthList[i].WorldPos;
                                        MyPos3 worldPos_J = viewPosGrid.RenderdepthList[j].WorldPos;
                                        if (worldPosOffest_IKeepEqual > 0)
                                        {
                                            worldPos_J.x -= worldPosOffest_IKeepEqual;
                                            worldPos_J.y -= worldPosOffest_IKeepEqual;
                                            worldPos_J.z -= worldPosOffest_IKeepEqual;
                                        }
                                        if (worldPos_I.x <= worldPos_J.x && worldPos_I.y <= worldPos_J.y && worldPos_I.z <= worldPos_J.z)
                                        {
                                            RoomSortingNode nodeI;
                                            if (viewPosGrid.RenderdepthList[i].isTrim)
                                            {
                                                nodeI = roomSortingTree.GetNode(viewPosGrid.RenderdepthList[i].CurTrim);
                                            }
                                            else
                                            {
                                                nodeI = roomSortingTree.GetNode(viewPosGrid.RenderdepthList[i].CurDecoratePos);
                                            }
                                            RoomSortingNode nodeJ;
                                            if (viewPosGrid.RenderdepthList[j].isTrim)
                                            {
                                                nodeJ = roomSortingTree.GetNode(viewPosGrid.RenderdepthList[j].CurTrim);
                                            }
                                            else
                                            {
                                                nodeJ = roomSortingTree.GetNode(viewPosGrid.RenderdepthList[j].CurDecoratePos);
                                            }
                                            nodeJ.AddChildNode(nodeI);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }


            // Memo flags are reset and every depth is set to -1 before the depth pass.
            roomSortingTree.InitSortingTree();

            // A node's depth is 1 when it covers nothing, else one more than its deepest covered
            // node; memoisation lets later calls reuse results.
            foreach (RoomSortingNode node in roomSortingTree.treeAllNodeList)
            {
                node.GetSortingDepth();
            }
            foreach (RoomSortingNode node in roomSortingTree.treeAllNodeList)
            {
                if (node.isTrim)
                {
                    // Final order is DefaultTrimSortingOrder plus depth. A decorate position
                    // applies the same value to both its broken and its unlocked sprites.
                    node.CurGridTrim.imgTrim.sortingOrder = DefaultTrimSortingOrder + node.sortingDepth;
                }
                else
                {
                    foreach (SpriteRenderer renderer in node.CurDecoratePos.Imgs_Broken)
                    {
                        renderer.sortingOrder = DefaultTrimSortingOrder + node.sortingDepth;
                    }
                    foreach (SpriteRenderer renderer in node.CurDecoratePos.Imgs_Unlock)
                    {
                        renderer.sortingOrder = DefaultTrimSortingOrder + node.sortingDepth;
                    }
                }
            }

            Debug.Log("渲染排序完成");
        }

        /// <summary>
        /// Finds or creates the view cell at targetPos by binary search on x, with y equal within a
        /// bucket and z implied by the plane. On a miss, left is the insertion point: xs [1,3,5]
        /// and target 4 end with left 2, giving [1,3,4,5].
        /// </summary>
        public RoomViewPosGrid SearchFromBucket(Dictionary<int, List<RoomViewPosGrid>> targetBucket, MyPos3 targetPos)
        {
            if (!targetBucket.ContainsKey(targetPos.y))
            {
                targetBucket.Add(targetPos.y, new List<RoomViewPosGrid>());
            }
            List<RoomViewPosGrid> viewPosGridList = targetBucket[targetPos.y];
            int left = 0;
            int right = viewPosGridList.Count - 1;
            while (left <= right)
            {
                int halfPos = (left + right) / 2;
                if (viewPosGridList[halfPos].ViewWorldPos.x == targetPos.x && viewPosGridList[halfPos].ViewWorldPos.y == targetPos.y)
                {
                    return viewPosGridList[halfPos];
                }
                if (viewPosGridList[halfPos].ViewWorldPos.x > targetPos.x || (viewPosGridList[halfPos].ViewWorldPos.x == targetPos.x &&  viewPosGridList[halfPos].ViewWorldPos.y > targetPos.y))
                {
                    right = halfPos - 1;
                }
                else
                {
                    left = halfPos + 1;
                }
            }
            RoomViewPosGrid newViewPosGrid = new RoomViewPosGrid(targetPos);
            viewPosGridList.Insert(left, newViewPosGrid);
            return newViewPosGrid;
        }

        /// <summary>
        /// 房间进入布局器模式后，所有相关状态设置为该样式
        /// </summary>
        public void InitStarDesignRoom()
        {
            // Designer mode: room info comes from the module, walls and positions use their
            // InitStarDesign paths, and the unlock button is not touched.
            curRoomInfo = module.CreateRoomInfo();
            ResetCollisionArea();
            allWall = new Dictionary<int, Wall>();
            wall_Floor.InitStarDesign(this, RoomSize_X, RoomSize_Z);
            allWall.Add(wall_Floor.WallID, wall_Floor);
            if (wall_Front != null)
            {
                wall_Front.InitStarDesign(this, RoomSize_Y, RoomSize_Z);
                allWall.Add(wall_Front.WallID, wall_Front);
            }
            if (wall_Right != null)
            {
                wall_Right.InitStarDesign(this, RoomSize_Y, RoomSize_X);
                allWall.Add(wall_Right.WallID, wall_Right);
            }
            foreach (DecoratePos decoratePos in DecoratePosArr)
            {
                decoratePos.InitStarDesign(this);
                // Shares DecoratePosDic with Init, so the same rule against repeated Add applies.
                DecoratePosDic.Add(decoratePos.DecoratePosID, decoratePos);
            }
            ResetImageSortingOrder();
        }

        /// <summary>
        ///  房间数据更新后，重载并刷新房间和房间中的所有物件
        /// </summary>
        public void ReloadStarRoom()
        {
            // Designer counterpart of ReloadRoom: it refreshes contents on the existing
            // registrations and then re-sorts.
            curRoomInfo = module.CreateRoomInfo();
            ResetCollisionArea();
            foreach (var keyValue in allWall)
            {
                keyValue.Value.ReloadStarWall();
            }
            foreach (DecoratePos decoratePos in DecoratePosArr)
            {
                decoratePos.ReloadStarDecoratePos();
            }
            ResetImageSortingOrder();
        }

        /// <summary>
        /// 返回本房间墙壁上的所有自由物件
        /// </summary>
        public List<Trim> GetAllTrims()
        {
            // Only walls in allWall are read, so trims on decorate positions' table walls are not
            // returned.
            List<Trim> trims = new List<Trim>();
            foreach (var keyValuePair in allWall)
            {
                trims.AddRange(keyValuePair.Value.WallTrimList);
            }
            return trims;
        }
    }
}
