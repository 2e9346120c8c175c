/*
 * Coordinates the home scene's rooms and its editing modes. Start builds a room lookup from
 * roomList, and most later calls act on the room named by currentRoomID. The enter and exit
 * methods switch walls, tables, decorate positions and the camera manager between normal, decorate
 * and photo states. Edits are collected in changeRooms through the room-change event, and either
 * SaveRoomsChange or GiveUpChange then empties that list. The placement helpers check unlock state
 * and free space before CreateEditorTrim creates a trim and brings the camera to it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using XUI;
using XPlugin.Update;
using UI;
using GameClient;

namespace Game
{
    public class HomeManager : Singleton<HomeManager>
    { 
        /// <summary>
        /// Keyed by RoomID and filled once in Start from roomList; Add throws if two rooms share an
        /// ID, so every room in roomList needs a distinct RoomID.
        /// </summary>
        private Dictionary<int, Room> roomDictionary = new Dictionary<int, Room>();
        /// <summary>
        /// IDs of rooms edited since the last save or discard; OnChangeRoom keeps each ID at most
        /// once, so GiveUpChange reloads each room a single time.
        /// </summary>
        public List<int> changeRooms = new List<int>();
        /// <summary>
        /// Starts at 1, so a room with ID 1 must exist in roomList. Otherwise GetRoom logs an error
        /// and returns null to the methods below that read the current room.
        /// </summary>
        public int currentRoomID = 1;
        public Trim curTrim;
        public List<Room> roomList;
        public Cake cake;
        /// <summary>
        /// Set only by EnterDecorateState and ExitDecorateState; ChangeDecorateRoom moves between
        /// rooms without touching it.
        /// </summary>
        public bool IsInDecorateState = false;
        
        // 碰撞层级(layer->group)
        public static readonly int[][] HomeCollisionMatrix = new int[][]
        {
            new int[] {1,1,1,0}, // Ground
            new int[] {1,1,1,1}, // Edge
            new int[] {1,1,1,1}, // Decoration
            new int[] {0,1,1,0}, // OutBuilding
        };

        /// <summary>
        /// Static, so other code can check it without an instance; it is set true only at the end
        /// of Start, after the rooms and the cake are initialized and the room-change handler is
        /// registered.
        /// </summary>
        public static bool HasInit = false;
        // Start is called before the first frame update
        void Start()
        {
            // Each room is initialized before it is added, so any room GetRoom returns has already
            // run Init.
            foreach (var item in roomList)
            {
                item.Init();
                roomDictionary.Add(item.RoomID, item);
            }
            cake.Init(true);

            // Paired with the Remove in OnDestroy; without that removal the event would keep
            // calling back into a destroyed manager.
            HomeModel.EventOnRoomChange.Register(OnChangeRoom);
            HasInit = true;


            // Guide steps need the home main board; if it already exists they run now, otherwise
            // they wait for the event that fires once both the home and its UI have loaded.
            if (UI.HomeMainBoard.Ins != null)
            {
                Debug.Log("正常引导");
                GuideStep();
            }
            else
            {
                // Because of the null-conditional, nothing is registered when the event is null,
                // and GuideStep is then never reached from this path.
                HomeModel.EventOnHomeAndUILoadFinish?.Register(EventOnHomeUIFinish);
            }
            
        }

        private void EventOnHomeUIFinish(ClientEvent clientEvent, object[] arguments)
        {
            Debug.Log("等UI加载之后引导");
            // The handler removes itself first, so the guide steps run only once for this load
            // even if the event fires again.
            HomeModel.EventOnHomeAndUILoadFinish?.Remove(EventOnHomeUIFinish);
            GuideStep();
        }

        /// <summary>
        /// Acts only while a guide is running. For big steps 0, 8 and 20 it may advance the small
        /// step with UpStep before CheckGuide; big step 10 only gets CheckGuide. For example, at
        /// big step 0 a small step of 12 skips UpStep, while 9 or 16 call UpStep first. The four
        /// ifs are separate and each reads NowGuidingBigStep again.
        /// </summary>
        private void GuideStep()
        {
            if (Client.Ins.Guide.IsGuiding)
            {
                if (Client.Ins.Guide.NowGuidingBigStep == 0)
                {
                    if (Client.Ins.Guide.NowGuidingSmallStep(0) <= 10 || 
                        Client.Ins.Guide.NowGuidingSmallStep(0) >= 15)
                    {
                        Client.Ins.Guide.Guide1.UpStep();
                    }
                    
                    Client.Ins.Guide.Guide1.CheckGuide();
                }

                if (Client.Ins.Guide.NowGuidingBigStep == 8)
                {
                    if (Client.Ins.Guide.NowGuidingSmallStep(8) <= 2)
                    {
                        Client.Ins.Guide.Guide9.UpStep();
                    }
                    
                    Client.Ins.Guide.Guide9.CheckGuide();
                }
                
                if (Client.Ins.Guide.NowGuidingBigStep == 10)
                {
                    Client.Ins.Guide.Guide11.CheckGuide();
                }

                if (Client.Ins.Guide.NowGuidingBigStep == 20)
                {
                    if (Client.Ins.Guide.NowGuidingSmallStep(20) <= 1)
                    {
                        Client.Ins.Guide.Guide21.UpStep();
                    }

                    Client.Ins.Guide.Guide21.CheckGuide();
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            //Debug
            if (Input.GetKeyUp(KeyCode.F4))
            {
                // Debug aid in Update: when F4 is released it logs the two UI module instances and
                // shows a tip saying F4.
                Debug.Log(UIMod<ModTip>.Ins);
                Debug.Log(UIMod<ModMenu>.Ins);
                global::CommonTip.Show("F4");
            }
        }

        protected override void OnDestroy()
        {
            // Removes the handler registered in Start.
            HomeModel.EventOnRoomChange.Remove(OnChangeRoom);
        }

        /// <summary>
        /// Returns null and logs for an unknown ID instead of throwing, so callers that use the
        /// result straight away depend on the ID being valid.
        /// </summary>
        public Room GetRoom(int roomID)
        {
            if (roomDictionary.ContainsKey(roomID))
            {
                return roomDictionary[roomID];
            }
            else
            {
                UnityEngine.Debug.LogError("未找到对应房间信息" + roomID);
                return null;
            }
        }

        public Room GetCurrentRoom()
        {
            return GetRoom(currentRoomID);
        }
        public DecoratePos GetDecoratePos(int decoratePosID)
        {
            // The config maps the decorate position to its room; the room found there is then
            // asked for the position itself.
            Room needFindRoom = GetRoom(Client.Ins.Home.Config.DecoratePosID2RoomID[decoratePosID]);
            if (needFindRoom == null)
            {
                UnityEngine.Debug.LogError("未找到固定装饰位对应房间" + decoratePosID);
                return null;
            }
            else
            {
                return needFindRoom.GetDecoratePos(decoratePosID);
            }
        }

        /// <summary>
        /// 获取需要解锁表格的装饰坐
        /// </summary>
        /// <param name="wallID">表格对应的墙壁位置ID</param>
        public DecoratePos GetDecoratePosCanUnlockWall(int wallID)
        {
            // Searches only the current room's positions and returns the first one whose data
            // lists wallID in UnlockWall; it returns null when none match.
            Room NowRoom = GetCurrentRoom();
            foreach (var item in NowRoom.DecoratePosArr)
            {
                if (Client.Ins.Home.GetDecoratePosData(item.DecoratePosID).UnlockWall.Contains(wallID))
                {
                    return item;
                }
            }
            return null;
        }

        public void ClearChangeHistory()
        {
            changeRooms.Clear();
        }

        /// <summary>
        /// Records the current room, not any room carried in the event arguments, which are
        /// ignored; the default parameters let other code call it directly.
        /// </summary>
        public void OnChangeRoom(ClientEvent clientEvent = null, object[] args = null)
        {
            if (!changeRooms.Contains(currentRoomID))
            {
                changeRooms.Add(currentRoomID);
            }
        }

        //编辑模式下，确定按钮，保存Temp到数据，并进入真实数据上传队列
        public void SaveRoomsChange(System.Action successCB = null)
        {
            // GiveUpTemp runs even when nothing changed. With an empty history the method returns
            // early, so the upload, the tip, the history clear and successCB are all skipped.
            Client.Ins.Home.GiveUpTemp();
            if (changeRooms.Count == 0)
            {
                return;
            }
            // The upload time is stored for the home data first, then the upload queue is checked.
            Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.Home);
            Client.Ins.CheckUploadData();
            global::CommonTip.Show(LocalizedUtil.T("HomeDecorate_Save"));
            ClearChangeHistory();
            successCB?.Invoke();
        }

        //放弃编辑模式下的更改
        public void GiveUpChange(System.Action successCB = null)
        {
            // After UseTemp, every room in the change history is reloaded. Unlike SaveRoomsChange,
            // successCB is invoked here even when the history is empty.
            Client.Ins.Home.UseTemp();
            foreach (int roomID in changeRooms)
            {
                GetRoom(roomID).ReloadRoom();
            }
            ClearChangeHistory();
            successCB?.Invoke();
        }

        /// <summary>
        /// 判断某个房间是否处于装修状态
        /// </summary>
        /// <param name="roomID"></param>
        /// <returns></returns>
        public bool IsRoomInDecorateState(int roomID)
        {
            // True only for the current room while decorate mode is active; every other room
            // reports false.
            return IsInDecorateState && roomID == currentRoomID;
        }


        /// <summary>
        /// Picks the unlocked room whose CenterPos is nearest the main camera. The comparison is
        /// strict, so on a tie the earlier room in roomList wins. If no room is unlocked,
        /// currentRoomID keeps its old value.
        /// </summary>
        void SetNearestRoom()
        {
            float nearestDistance = float.MaxValue;
            Vector3 currentPos = Singleton<CameraManager>.Ins.Camera_Main.transform.position;
            foreach (Room room in roomList)
            {
                if (room.curRoomInfo.IsUnlock)
                {
                    float curDistance = Vector3.Distance(currentPos, room.CenterPos.position);
                    if (curDistance < nearestDistance)
                    {
                        nearestDistance = curDistance;
                        currentRoomID = room.RoomID;
                    }
                }
            }
        }

        /// <summary>
        /// The old room's buttons, wall and table states and decorate state are cleared before
        /// currentRoomID changes, because those helpers act on whichever room is current. Swapping
        /// the order would clear the new room instead and leave the old one active.
        /// </summary>
        public void ChangeDecorateRoom(int roomID)
        {
            SetDecorateBtnDecorateState(false);
            ExitAllWallDecorateState();
            GetCurrentRoom().ExitDecorateState();
            currentRoomID = roomID;
            Room curRoom = GetCurrentRoom();
            curRoom.EnterDecorateState();
            Singleton<CameraManager>.Ins.EnterRoom(currentRoomID, curRoom.CenterPos.position);
        }

        /// <summary>
        /// The nearest room must be chosen before the current room is read. Button hiding then
        /// covers every unlocked room, including the one that just entered decorate state.
        /// </summary>
        public void EnterDecorateState()
        {
            IsInDecorateState = true;

            SetNearestRoom();

            Room curRoom = GetCurrentRoom();
            curRoom.EnterDecorateState();
            Singleton<CameraManager>.Ins.EnterRoom(currentRoomID, curRoom.CenterPos.position);
            foreach (Room room in roomList)
            {
                if (room.curRoomInfo.IsUnlock)
                {
                    foreach (DecoratePos decoratePos in room.DecoratePosArr)
                    {
                        decoratePos.HideAllBtn();
                    }
                }
            }
        }

        /// <summary>
        /// ExitAllWallDecorateState runs last and on the same current room, clearing any wall,
        /// floor or table mode that was left active.
        /// </summary>
        public void ExitDecorateState()
        {
            IsInDecorateState = false;

            Singleton<CameraManager>.Ins.ExitRoom();
            GetCurrentRoom().ExitDecorateState();
            foreach(Room room in roomList)
            {
                if (room.curRoomInfo.IsUnlock)
                {
                    foreach (DecoratePos decoratePos in room.DecoratePosArr)
                    {
                        decoratePos.RefreshBtn();
                    }
                }
            }
            ExitAllWallDecorateState();
        }

        public void SetDecorateBtnDecorateState(bool isShow)
        {
            Room curRoom = GetRoom(currentRoomID);
            // Only the current room's decorate positions change; other rooms keep their button
            // state.
            foreach (DecoratePos decoratePos in curRoom.DecoratePosArr)
            {
                decoratePos.SetBtnDecorateState(isShow);
            }
        }

        /// <summary>
        /// For Wall, only the front and right walls are touched and either may be null. For Table,
        /// only positions with a table are touched. For Floor, wall_Floor is used without a null
        /// check.
        /// </summary>
        public void SetTrimBtnDecorateState(bool isShow, TrimClassify trimClassify)
        {
            Room curRoom = GetRoom(currentRoomID);
            switch (trimClassify)
            {
                case TrimClassify.Wall:
                    if (isShow)
                    {
                        curRoom.wall_Front?.RefreshTrimBtnDecorateState();
                        curRoom.wall_Right?.RefreshTrimBtnDecorateState();
                    }
                    else
                    {
                        curRoom.wall_Front?.HideTrimBtnDecorate();
                        curRoom.wall_Right?.HideTrimBtnDecorate();
                    }
                    break;
                case TrimClassify.Table:
                    foreach (DecoratePos COM_DecoratePos in curRoom.DecoratePosArr)
                    {
                        if (COM_DecoratePos.HaveTable)
                        {
                            if (isShow)
                            {
                                COM_DecoratePos.wallTable.RefreshTrimBtnDecorateState();
                            }
                            else
                            {
                                COM_DecoratePos.wallTable.HideTrimBtnDecorate();
                            }
                        }
                    }
                    break;
                case TrimClassify.Floor:
                    if (isShow)
                    {
                        curRoom.wall_Floor.RefreshTrimBtnDecorateState();
                    }
                    else
                    {
                        curRoom.wall_Floor.HideTrimBtnDecorate();
                    }
                    break;
            }
        }

        public void EnterWallDecorateState(TrimClassify trimClassify)
        {
            Room curRoom = GetRoom(currentRoomID);
            // Exactly one kind of surface (walls, tables or floor) is left in decorate state in
            // the current room, and the other two are exited.
            switch (trimClassify)
            {
                case TrimClassify.Wall:
                    curRoom.wall_Floor.ExitDecorateState();
                    curRoom.wall_Front?.EnterDecorateState();
                    curRoom.wall_Right?.EnterDecorateState();
                    curRoom.ExitTableDecorateState();
                    break;
                case TrimClassify.Table:
                    curRoom.wall_Floor.ExitDecorateState();
                    curRoom.wall_Front?.ExitDecorateState();
                    curRoom.wall_Right?.ExitDecorateState();
                    curRoom.EnterTableDecorateState();
                    break;
                case TrimClassify.Floor:
                    curRoom.wall_Floor.EnterDecorateState();
                    curRoom.wall_Front?.ExitDecorateState();
                    curRoom.wall_Right?.ExitDecorateState();
                    curRoom.ExitTableDecorateState();
                    break;
            }
        }

        public void ExitAllWallDecorateState()
        {
            // Exits every surface mode of the current room; wall_Floor is called directly, while
            // the front and right walls may be null.
            Room curRoom = GetRoom(currentRoomID);
            curRoom.wall_Floor.ExitDecorateState();
            curRoom.wall_Front?.ExitDecorateState();
            curRoom.wall_Right?.ExitDecorateState();
            curRoom.ExitTableDecorateState();
        }

        /// <summary>
        /// Room buttons are hidden in every room, but decorate position buttons only in unlocked
        /// rooms; ExitPhotoState mirrors this with RefreshBtn.
        /// </summary>
        public void EnterPhotoState()
        {
            Singleton<CameraManager>.Ins.EnterPhotoMode();
            foreach (Room room in roomList)
            {
                room.HideAllBtn();
                if (room.curRoomInfo.IsUnlock)
                {
                    foreach (DecoratePos decoratePos in room.DecoratePosArr)
                    {
                        decoratePos.HideAllBtn();
                    }
                }
            }
        }

        public void ExitPhotoState()
        {
            Singleton<CameraManager>.Ins.ExitPhotoMode();
            foreach (Room room in roomList)
            {
                room.RefreshBtn(false);
                if (room.curRoomInfo.IsUnlock)
                {
                    foreach (DecoratePos decoratePos in room.DecoratePosArr)
                    {
                        decoratePos.RefreshBtn();
                    }
                }
            }
        }

        /// <summary>
        /// True if any surface of the requested kind in the current room exists and is unlocked;
        /// the front wall is checked before the right one, and unknown kinds return false.
        /// </summary>
        public bool CanPutTrim(TrimClassify trimClassify)
        {
            Room curRoom = GetRoom(currentRoomID);
            switch (trimClassify)
            {
                #region 墙饰，墙地版图不为null，且对应位置为解锁状态
                case TrimClassify.Wall:
                    if (curRoom.wall_Front != null && curRoom.wall_Front.curWallInfo.IsUnlock)
                    {
                        return true;
                    }
                    else if (curRoom.wall_Right != null && curRoom.wall_Right.curWallInfo.IsUnlock)
                    {
                        return true;
                    }
                    return false;
                #endregion

                #region 摆件，摆放的位置对应装饰位处于解锁状态
                case TrimClassify.Table:
                    foreach (DecoratePos COM_DecoratePos in curRoom.DecoratePosArr)
                    {
                        if (COM_DecoratePos.HaveTable && COM_DecoratePos.curDecoratePosInfo.IsUnlock)
                        {
                            return true;
                        }
                    }
                    return false;
                #endregion

                #region 地饰，地版图不为null
                case TrimClassify.Floor:
                    if (curRoom.wall_Floor != null && curRoom.wall_Floor.curWallInfo.IsUnlock)
                    {
                        return true;
                    }
                    return false;
                #endregion

                default:
                    return false;
            }
        }

        //获取摆放对应装饰物，需要解锁的装饰位
        public DecoratePos GetTrimPutNeedUnlockDecoratePos(TrimClassify trimClassify)
        {
            // For Wall, the front wall is used whenever it exists and the right wall only when
            // there is no front wall, even if the front wall's search returns null. For Table, the
            // first position with a table is returned whatever its unlock state.
            Room curRoom = GetRoom(currentRoomID);
            switch (trimClassify)
            {
                case TrimClassify.Wall:
                    if (curRoom.wall_Front != null)
                    {
                        return GetDecoratePosCanUnlockWall(curRoom.wall_Front.WallID);
                    }
                    else if (curRoom.wall_Right != null)
                    {
                        return GetDecoratePosCanUnlockWall(curRoom.wall_Right.WallID);
                    }
                    return null;
                case TrimClassify.Table:
                    foreach (DecoratePos COM_DecoratePos in curRoom.DecoratePosArr)
                    {
                        if (COM_DecoratePos.HaveTable)
                        {
                            return COM_DecoratePos;
                        }
                    }
                    return null;
                case TrimClassify.Floor:
                    if (curRoom.wall_Floor != null)
                    {
                        return GetDecoratePosCanUnlockWall(curRoom.wall_Floor.WallID);
                    }
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Results come back through the ref flags, so any case that never assigns them leaves the
        /// caller's values unchanged.
        /// </summary>
        public void CanSpacePutTrim(TrimClassify trimClassify, TrimData targetTrim, ref bool isEnough_XY, ref bool isEnough_Z)
        {
            Room curRoom = GetRoom(currentRoomID);
            switch (trimClassify)
            {
                case TrimClassify.Wall:
                    // For walls, room Y must cover SizeX and both X and Z must cover SizeY. For
                    // example, a 2 by 3 trim of height 1 in a room with X 4, Y 3, Z 2 gives
                    // isEnough_XY false (Z 2 is less than 3) and isEnough_Z true.
                    isEnough_XY = (curRoom.RoomSize_Y >= targetTrim.SizeX) && (curRoom.RoomSize_X >= targetTrim.SizeY) && (curRoom.RoomSize_Z >= targetTrim.SizeY);
                    //无论如何，必须满足墙试最小需求的横向放置
                    isEnough_Z = (curRoom.RoomSize_X >= targetTrim.Height) && (curRoom.RoomSize_Z >= targetTrim.Height);
                    break;
                case TrimClassify.Table:
                    foreach (DecoratePos COM_DecoratePos in curRoom.DecoratePosArr)
                    {
                        if (COM_DecoratePos.HaveTable)
                        {
                            // The trim must fit the table in both orientations. A 3 by 2 table
                            // takes a 2 by 1 trim (3≥2, 2≥1, 2≥2, 3≥1) but not a 3 by 1 trim,
                            // because 2 is less than 3.
                            isEnough_XY = (COM_DecoratePos.TableSize_X >= targetTrim.SizeX) && (COM_DecoratePos.TableSize_Y >= targetTrim.SizeY) && (COM_DecoratePos.TableSize_Y >= targetTrim.SizeX) && (COM_DecoratePos.TableSize_X >= targetTrim.SizeY);
                            // Height is measured from the table's TablePlace.z, so the room's Y
                            // size must cover the table top plus the trim height.
                            isEnough_Z = (curRoom.RoomSize_Y >= COM_DecoratePos.wallTable.TablePlace.z + targetTrim.Height);
                            if (isEnough_XY && isEnough_Z)
                            {
                                // This break leaves only the foreach. If no table fits, the flags
                                // keep the values from the last table checked, and if no table
                                // exists they are never assigned.
                                break;
                            }
                        }
                    }
                    break;
                case TrimClassify.Floor:
                    // For the floor, both SizeX and SizeY must fit within both the X and Z sizes
                    // of the room, so the trim fits either way round.
                    isEnough_XY = (curRoom.RoomSize_X >= targetTrim.SizeX) && (curRoom.RoomSize_X >= targetTrim.SizeY) && (curRoom.RoomSize_Z >= targetTrim.SizeX) && (curRoom.RoomSize_Z >= targetTrim.SizeY);
                    isEnough_Z = (curRoom.RoomSize_Y >= targetTrim.Height);
                    break;
            }
        }

        /// <summary>
        /// 设置装饰物层级
        /// </summary>
        /// <param name="trimClassify">装饰物类型</param>
        /// <returns></returns>
        public void SetTrimOrder(TrimClassify trimClassify, Trim trim)
        {
            // Table trims get OutBuilding at 10, plus Cloth 20 and BackGround 30 when CheckInCloth
            // is true for their position, or -20 and -30 otherwise. Every other kind uses fixed
            // orders of -10, -20 and -30.
            if (trimClassify == TrimClassify.Table)
            {
                trim.OutBuilding.sortingOrder = 10;
                //判断是否在柜子上
                if (GetRoom(currentRoomID).CheckInCloth(trim.transform.position))
                {
                    trim.Cloth.sortingOrder = 20;
                    trim.BackGround.sortingOrder = 30;
                }
                else
                {
                    trim.Cloth.sortingOrder = -20;
                    trim.BackGround.sortingOrder = -30;
                }
            }
            else
            {
                trim.OutBuilding.sortingOrder = -10;
                trim.Cloth.sortingOrder = -20;
                trim.BackGround.sortingOrder = -30;
            }
        }

        /// <summary>
        /// 创建用户放置新装饰物实例
        /// </summary>
        /// <param name="TrimID"></param>
        /// <param name="trimClassify"></param>
        /// <param name="PosX"></param>
        /// <param name="PosY"></param>
        /// <returns></returns>
        public Trim CreateEditorTrim(int TrimID, TrimClassify trimClassify, int PosX = -1, int PosY = -1)
        {
            // The prefab path is built from the trim size; a wall trim with SizeX 2 and SizeY 3
            // loads "Trim/TrimWall2_3". Table trims use the TrimFloor prefabs, parented under the
            // table's TrimRoot.
            Trim newTrim = null;
            Room curRoom = GetRoom(currentRoomID);
            TrimData trimData = Client.Ins.Home.GetTrimData(TrimID);
            Vector3 checkPos = Vector3.zero;
            switch (trimClassify)
            {
                case TrimClassify.Wall:
                    {
                        Wall usedWall;
                        Vector2 usedGrid = curRoom.FindNearGrid(Game.CameraManager.Ins.Camera_Virture.transform.position, trimData, false, out usedWall);
                        newTrim = GameObject.Instantiate(UResources.Load<GameObject>("Trim/TrimWall" + trimData.SizeX + "_" + trimData.SizeY), usedWall.TrimRoot).GetComponent<Trim>();
                        newTrim.CreateTrim(TrimID, usedWall, usedGrid);
                        checkPos = newTrim.transform.position;
                        break;
                    }
                case TrimClassify.Floor:
                    {
                        Wall usedWall;
                        Vector2 usedGrid;
                        // An explicit grid is used only when both PosX and PosY are 0 or more, and
                        // it always goes on the floor wall. The default of -1 falls back to the
                        // grid nearest the virtual camera.
                        if (PosX >= 0 && PosY >= 0)
                        {
                            usedWall = curRoom.wall_Floor;
                            usedGrid = new Vector2(PosX, PosY);
                        }
                        else
                        {
                            usedGrid = curRoom.FindNearGrid(Game.CameraManager.Ins.Camera_Virture.transform.position, trimData, false, out usedWall);
                        }

                        newTrim = GameObject.Instantiate(UResources.Load<GameObject>("Trim/TrimFloor" + trimData.SizeX + "_" + trimData.SizeY), usedWall.TrimRoot).GetComponent<Trim>();
                        newTrim.CreateTrim(TrimID, usedWall, usedGrid);
                        checkPos = newTrim.transform.position;
                        break;
                    }
                case TrimClassify.Table:
                    Wall usedTable;
                    Vector2 usedGrid1 = curRoom.FindNearGridOnTable(Game.CameraManager.Ins.Camera_Virture.transform.position, trimData, false, out usedTable);
                    newTrim = GameObject.Instantiate(UResources.Load<GameObject>("Trim/TrimFloor" + trimData.SizeX + "_" + trimData.SizeY), usedTable.TrimRoot).GetComponent<Trim>();
                    newTrim.CreateTrim(TrimID, usedTable, usedGrid1);
                    checkPos = newTrim.transform.position;
                    break;
            }
            // The same bounds of 1/6 and 5/6 are passed for both pairs of arguments. The camera
            // moves to the new trim only when IsPosInCameraCenter reports that it is not already
            // inside them.
            if (!Singleton<CameraManager>.Ins.IsPosInCameraCenter(checkPos, 0.5f/3f, 1-0.5f/3f, 0.5f / 3f, 1 - 0.5f / 3f))
            {
                Singleton<CameraManager>.Ins.MoveToTargetPos(checkPos);
            }
            return newTrim;
        }


        //根据碰撞层的值，获取到他能碰撞的其他层的集合
        public int GetCanCollisionData(HomeCollisionLayer collisionLayer)
        {
            // Sets bit i for each nonzero entry in the layer's row of HomeCollisionMatrix, with
            // the enum value used as the row index. For example, the OutBuilding row {0,1,1,0}
            // gives binary 0110, which is 6, and the Ground row gives 7.
            int result = 0;
            for (int i = 0; i < HomeCollisionMatrix[(int)collisionLayer].Length; i++)
            {
                if (HomeCollisionMatrix[(int)collisionLayer][i] > 0)
                {
                    result |= 1 << i;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// A plain pair of integer coordinates; the constructor only copies its arguments.
    /// </summary>
    public struct MyPos
    {
        public int x, y;

        public MyPos(int px,int py)
        {
            this.x = px;
            this.y = py;
        }
    }
    /// <summary>
    /// Three integer coordinates set directly by the constructor.
    /// </summary>
    public struct MyPos3
    {
        public int x, y, z;

        public MyPos3(int px, int py, int pz)
        {
            this.x = px;
            this.y = py;
            this.z = pz;
        }
    }
}
