/*
 * Runs the star design room: it builds the activity room, switches its decorate modes, places
 * trims, scores the design and plays the score shine animation. Start creates the activity bag,
 * instantiates the room prefab named by the current activity under HomeRoot, and sets curRoom,
 * which every other method depends on. CalculateScore walks decoration positions and trims to fill
 * four ShineData lists and the score fields. ShineAnim then replays one list at a time, so it must
 * come after a CalculateScore call. The static Ins resolves to this manager or, when none is
 * registered, to the HomeCallForIdeasManager instance.
 */
using DG.Tweening;
using GameClient;
using System.Collections.Generic;
using UI;
using UnityEngine;
using XPlugin.Update;

namespace Game
{
   /// <summary>
   /// Pairs an object that can shine with the score shown for it. Because it is a struct, reading
   /// it from a list gives a copy.
   /// </summary>
   public struct ShineData
   {
        public IShine ShineObj;
        public float score;

        public ShineData(IShine shineObj, float score)
        {
            this.ShineObj = shineObj;
            this.score = score;
        }
    }

    /// <summary>
    /// 星星屋装修光效管理器
    /// </summary>
    public class HomeStarDesignManager : MonoBehaviour
    {
        /// <summary>
        /// This is read from Client.Ins on every access rather than cached.
        /// </summary>
        protected IHomeStarDesignModule module { get { return Client.Ins.HomeDesign; } }

        #region 场景逻辑数据管理
        /// <summary>
        /// 房间信息
        /// </summary>
        public Transform HomeRoot;
        public Room curRoom;
        #endregion

        /// <summary>
        /// 是否已经初始化了
        /// </summary>
        public static bool HasInit = false;

        /// <summary>
        /// 静态对象
        /// </summary>
        public static HomeStarDesignManager Ins 
        {
            get 
            {
                // Falls back to the subclass's own static, because HomeCallForIdeasManager
                // overrides Awake without setting _instance.
                if (_instance == null)
                {
                    return HomeCallForIdeasManager.Ins;
                }
                else
                {
                    return _instance;
                }
            }
        }
        protected static HomeStarDesignManager _instance;
        /// <summary>
        /// 副画布
        /// </summary>
        public Canvas CanvasWorld;
        #region 评分器 
        /// <summary>  
        /// 得分_基础  
        /// </summary>
        public int ScoreBase;
        /// <summary>  
        /// 得分_风格加成  
        /// </summary>
        public int ScoreStyle;
        /// <summary>  
        /// 得分_ 特殊能力  
        /// </summary>
        public int ScoreSpecial;
        /// <summary>  
        /// 得分_ 繁荣度  
        /// </summary>
        public int ScoreProsperity;

        /// <summary>   
        /// 最终得分  
        /// </summary>
        public int ScoreTotal;

        /// <summary>
        /// Shine entries for each score category. CalculateScore rebuilds them and ShineAnim reads
        /// them; they stay null until the first scoring.
        /// </summary>
        public List<ShineData> ShineListBase;
        public List<ShineData> ShineListStyle;
        public List<ShineData> ShineListSpecial;
        public List<ShineData> ShineListProsperity;

        public Shader ShaderShine;

        /// <summary>
        /// Both tables are indexed by a preference plus 3, so preferences -3..3 map to the seven
        /// entries. Preference 0 gives style factor 1 and target factor 0, which means no effect.
        /// </summary>
        public static float[] StyleFactor = new float[] { 0.4f, 0.65f, 0.9f, 1f, 1.1f, 1.35f, 1.6f};
        /// <summary>
        /// Each fulfilled target adds its factor to a multiplier that starts at 1, so one target
        /// can lower or raise the base-plus-style score by up to a quarter.
        /// </summary>
        public static float[] TargetFactor = new float[] { -0.25f, -0.15f, -0.1f, 0f, 0.1f, 0.15f, 0.25f};
        #endregion

        #region 生命周期
        protected virtual void Awake()
        {
            // Registers this object as the current instance. Subclasses that override Awake must
            // set their own static.
            _instance = this;
        }

        /// <summary>
        /// 销毁
        /// </summary>
        protected virtual void OnDestroy()
        {
            // The static is cleared only while this object is still the registered instance.
            if (_instance == this)
            {
                _instance = null;
            }
        }

        protected virtual void Start()
        {
            Debug.LogError("start");

            // The activity bag is created before the room is built; ResetRoom repeats the same
            // order.
            module.CreateActivityBag();

            // The room prefab path ends with the activity's ActivityRoom value. The room is
            // initialised, and HasInit set, only after instantiation.
            GameObject roomPrefab = Resources.Load<GameObject>("HomeStarDesignRoom/StarDesignRoom" + module.GetCurActivityData().ActivityRoom);
            curRoom = Instantiate(roomPrefab, HomeRoot).GetComponent<Room>();
            curRoom.InitStarDesignRoom();
            HasInit = true;
        }
        #endregion

        #region 动态方法

        /// <summary>
        /// 打开装修模式 - 隐藏装修UI
        /// </summary>
        public void EnterDecorateState()
        {
            // Hides every decoration position's buttons while decorate mode is on.
            foreach (DecoratePos decoratePos in curRoom.DecoratePosArr)
            {
                decoratePos.HideAllBtn();
            }
        }
        /// <summary>
        /// 关闭装修模式 - 恢复状态
        /// </summary>
        public void ExitDecorateState()
        {
            foreach (DecoratePos decoratePos in curRoom.DecoratePosArr)
            {
                decoratePos.RefreshBtn();
            }

            // Leaving decorate mode also leaves the wall, floor and table modes.
            ExitAllWallDecorateState();
        }

        /// <summary>
        /// 取消家具操作按钮的显示
        /// </summary>
        public void SetDecorateBtnDecorateState(bool isShow)
        {
            foreach (DecoratePos decoratePos in curRoom.DecoratePosArr)
            {
                decoratePos.SetBtnDecorateState(isShow);
            }
        }

        /// <summary>
        /// 取消装修操作按钮的显示
        /// </summary>
        public void SetTrimBtnDecorateState(bool isShow, TrimClassify trimClassify)
        {
            // wall_Front and wall_Right are null-checked and may be absent, while wall_Floor is
            // used directly. Table mode touches only positions whose HaveTable is set.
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

                    foreach (DecoratePos decoratePos in curRoom.DecoratePosArr)
                    {
                        if (decoratePos.HaveTable)
                        {
                            if (isShow)
                            {
                                decoratePos.wallTable.RefreshTrimBtnDecorateState();
                            }
                            else
                            {
                                decoratePos.wallTable.HideTrimBtnDecorate();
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

        /// <summary>
        /// 打开墙面装修模式
        /// </summary>
        public void EnterWallDecorateState(TrimClassify trimClassify)
        {
            // Only the chosen surface kind stays in decorate mode: it is entered and the other
            // surfaces are exited.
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

        /// <summary>
        /// 关闭墙面装修模式
        /// </summary>
        public void ExitAllWallDecorateState()
        {
            curRoom.wall_Floor.ExitDecorateState();
            curRoom.wall_Front?.ExitDecorateState();
            curRoom.wall_Right?.ExitDecorateState();
            curRoom.ExitTableDecorateState();
        }

        /// <summary>
        /// 重置房间
        /// </summary>
        public void ResetRoom()
        {
            // The bag is rebuilt before the room reloads, in the same order as Start.
            module.CreateActivityBag();
            curRoom.ReloadStarRoom();
        }

        /// <summary>
        /// Returns the IDs of all decoration positions in DecoratePosArr order, including any
        /// duplicates.
        /// </summary>
        public List<int> GetSupplyDecoratePos()
        {
            List<int> temp = new List<int>();
            foreach(DecoratePos item in curRoom.DecoratePosArr)
            {
                temp.Add(item.DecoratePosID);
            }
            return temp;
        }

        /// <summary>
        /// Results come back through the ref flags: XY tells whether the footprint fits and Z
        /// whether the height fits. For Wall, SizeX is checked against RoomSize_Y, SizeY against
        /// both RoomSize_X and RoomSize_Z, and Height against both RoomSize_X and RoomSize_Z.
        /// </summary>
        public void CanSpacePutTrim(TrimClassify trimClassify, TrimData targetTrim, ref bool isEnough_XY, ref bool isEnough_Z)
        {
            switch (trimClassify)
            {
                case TrimClassify.Wall:
                    isEnough_XY = curRoom.RoomSize_Y >= targetTrim.SizeX && curRoom.RoomSize_X >= targetTrim.SizeY && curRoom.RoomSize_Z >= targetTrim.SizeY;
                    isEnough_Z = curRoom.RoomSize_X >= targetTrim.Height && curRoom.RoomSize_Z >= targetTrim.Height;
                    break;
                case TrimClassify.Table:
                    // The loop stops at the first table where both checks pass. If none passes,
                    // the flags hold the last table checked; with no tables, they keep the
                    // caller's values.
                    foreach (DecoratePos decoratePos in curRoom.DecoratePosArr)
                    {
                        if (decoratePos.HaveTable)
                        {
                            isEnough_XY = decoratePos.TableSize_X >= targetTrim.SizeX && decoratePos.TableSize_X >= targetTrim.SizeY && decoratePos.TableSize_Y >= targetTrim.SizeX && decoratePos.TableSize_Y >= targetTrim.SizeY; ;
                            isEnough_Z = curRoom.RoomSize_Y >= decoratePos.wallTable.TablePlace.z + targetTrim.Height;

                            if (isEnough_XY && isEnough_Z)
                            {
                                break;
                            }
                        }
                    }
                    break;
                case TrimClassify.Floor:
                    // The footprint must fit in either orientation, so both sizes are checked
                    // against both room sides. Example: a 6 by 4 room and a 3 by 5 trim fail
                    // because 4 < 5.
                    isEnough_XY = curRoom.RoomSize_X >= targetTrim.SizeX && curRoom.RoomSize_X >= targetTrim.SizeY && curRoom.RoomSize_Z >= targetTrim.SizeX && curRoom.RoomSize_Z >= targetTrim.SizeY;
                    isEnough_Z = curRoom.RoomSize_Y >= targetTrim.Height;
                    break;
            }
        }
        /// <summary>
        /// 创建一个临时trim
        /// </summary>
        /// <param name="trimData"></param>
        public Trim CreateEditorTrim(int TrimID, TrimClassify trimClassify, int PosX = -1, int PosY = -1)
        {
            // Creates a trim in editing state near the virtual camera and returns it. It returns
            // null for any TrimClassify this switch does not handle.
            Trim trim = null;
            TrimData curTrimData = Client.Ins.Home.GetTrimData(TrimID);
            Vector3 firstPointLocalPos = Vector3.zero;
            switch (trimClassify)
            {
                case TrimClassify.Wall:
                    Wall targetWall;
                    // Wall trims always start at the grid nearest the virtual camera; PosX and
                    // PosY are ignored here.
                    Vector2 wallPoint = curRoom.FindNearGrid(Singleton<CameraManager>.Ins.Camera_Virture.transform.position, curTrimData, false, out targetWall);

                    trim = Instantiate(UResources.Load<GameObject>("Trim/TrimWall" + curTrimData.SizeX + "_" + curTrimData.SizeY), targetWall.TrimRoot).GetComponent<Trim>();
                    trim.CreateTrim(TrimID, targetWall, wallPoint);
                    firstPointLocalPos = trim.transform.position;
                    break;
                case TrimClassify.Floor:

                    Wall trimSpace;
                    Vector2 targetPoint;
                    // An explicit floor grid is used only when both coordinates are non-negative.
                    if (PosX >= 0 && PosY >= 0)
                    {
                        trimSpace = curRoom.wall_Floor;
                        targetPoint = new Vector2(PosX, PosY);
                    }
                    else
                    {
                        targetPoint = curRoom.FindNearGrid(Singleton<CameraManager>.Ins.Camera_Virture.transform.position, curTrimData, false, out trimSpace);
                    }

                    trim = Instantiate(UResources.Load<GameObject>("Trim/TrimFloor" + curTrimData.SizeX + "_" + curTrimData.SizeY), trimSpace.TrimRoot).GetComponent<Trim>();
                    trim.CreateTrim(TrimID, trimSpace, targetPoint);
                    firstPointLocalPos = trim.transform.position;
                    break;
                case TrimClassify.Table:

                    Wall tableSpace;
                    Vector2 targetPointTable = curRoom.FindNearGridOnTable(Singleton<CameraManager>.Ins.Camera_Virture.transform.position, curTrimData, false, out tableSpace);

                    // Table trims reuse the TrimFloor prefab of the same size, placed under the
                    // table surface found near the camera.
                    trim = Instantiate(UResources.Load<GameObject>("Trim/TrimFloor" + curTrimData.SizeX + "_" + curTrimData.SizeY), tableSpace.TrimRoot).GetComponent<Trim>();
                    trim.CreateTrim(TrimID, tableSpace, targetPointTable);
                    firstPointLocalPos = trim.transform.position;

                    break;
            }

            // If the new trim's position lies outside the middle two-thirds of the view on either
            // axis (1/6 to 5/6), the camera recentres on it.
            if (!Singleton<CameraManager>.Ins.IsPosInCameraCenter(firstPointLocalPos, 0.1667f, 0.8333f, 0.1667f, 0.8333f))
            {
                Singleton<CameraManager>.Ins.MoveToTargetPos(firstPointLocalPos, 0.5f, 0.5f);
            }

            return trim;
        }

        /// <summary>
        /// Scores the room item by item. Each item's base is the sum of its parts' BaseScore, its
        /// style value applies StyleFactor per part, and matching a target item marks that target.
        /// Decoration positions whose item has no BaseScore are skipped.
        /// </summary>
        public virtual void CalculateScore()
        {
            StarDesignData data = module.GetCurActivityData();

            // There is one flag per target, so several items matching the same target count once
            // in the factor.
            List<bool> targetComplete = new List<bool>();
            for (int i = 0; i < data.TargetItems.Count; i++)
            {
                targetComplete.Add(false);
            }

            ShineListBase = new List<ShineData>();
            ShineListStyle = new List<ShineData>();
            ShineListSpecial = new List<ShineData>();
            ShineListProsperity = new List<ShineData>();

            float curScore = 0, scoreD = 0;
            float factor = 1;

            float scoreGet = 0;

            foreach (DecoratePos decoratePos in curRoom.DecoratePosArr)
            {
                DecorateItemData tempData = Client.Ins.Home.GetDecorateItemData(decoratePos.curDecoratePosInfo.DecorateItemID);
                if (tempData.BaseScore != null)
                {
                    float base_base = 0;
                    float base_D = 0;

                    scoreGet = 0;

                    bool flag = false; // 风格无加成设为否
                    for (int i = 0; i < tempData.BaseScore.Count; i++)
                    {
                        base_base += tempData.BaseScore[i];
                        // Example: a part with base 10 and preference -1 uses index 2, factor 0.9,
                        // giving base_D 9 and a style gain of -1.
                        base_D += tempData.BaseScore[i] * StyleFactor[3 + data.StylePreference[tempData.Style[i]]];
                        if (data.StylePreference[tempData.Style[i]] != 0) // 存在风格的部件
                            flag = true; // 风格无加成设为是
                    }

                    curScore += base_base;
                    scoreD += base_D;

                    ShineListBase.Add(new ShineData(decoratePos, base_base));
                    scoreGet += base_base;

                    // Style entries are added only for items with a styled part, so ShineListStyle
                    // can be shorter than ShineListBase.
                    if (flag)
                    {
                        ShineListStyle.Add(new ShineData(decoratePos, base_D - base_base));
                        scoreGet += base_D - base_base;
                    }

                    // Only the first match counts, so an item fulfils at most one target.
                    for (int i = 0; i < data.TargetItems.Count; i++)
                    {
                        if (data.TargetItems[i] == tempData.ID)
                        {
                            targetComplete[i] = true;
                            ShineListSpecial.Add(new ShineData(decoratePos, TargetFactor[3 + data.TargetPreference[i]]));
                            scoreGet += TargetFactor[3 + data.TargetPreference[i]];
                            break;
                        }
                    }
                    // Each item's prosperity shine is 40% of its own base, style gain and target
                    // factor.
                    ShineListProsperity.Add(new ShineData(decoratePos, scoreGet * 0.4f));
                }
            }

            foreach(Trim trim in curRoom.GetAllTrims())
            {
                float base_base = 0;
                float base_D = 0;

                scoreGet = 0;

                TrimData tempData = trim.curTrimData;
                bool flag = false; // 风格无加成设为否
                for (int i = 0; i < tempData.BaseScore.Count; i++)
                {
                    base_base += tempData.BaseScore[i];
                    base_D += tempData.BaseScore[i] * StyleFactor[3 + data.StylePreference[tempData.Style[i]]];
                    if (data.StylePreference[tempData.Style[i]] != 0) // 存在风格的部件
                        flag = true; // 风格无加成设为是
                }

                curScore += base_base;
                scoreD += base_D;

                ShineListBase.Add(new ShineData(trim, base_base));
                scoreGet += base_base;

                if (flag)
                {
                    ShineListStyle.Add(new ShineData(trim, base_D - base_base));
                    scoreGet += base_D - base_base;
                }

                for (int i = 0; i < data.TargetItems.Count; i++)
                {
                    if (data.TargetItems[i] == tempData.ID)
                    {
                        targetComplete[i] = true;
                        ShineListSpecial.Add(new ShineData(trim, TargetFactor[3 + data.TargetPreference[i]]));
                        scoreGet += TargetFactor[3 + data.TargetPreference[i]];
                        break;
                    }
                }

                ShineListProsperity.Add(new ShineData(trim, scoreGet * 0.4f));
            }

            // 基础分(带风格)
            ScoreBase = (int)curScore;
            // The base and style-inclusive totals are truncated separately, then subtracted to get
            // the style score.
            ScoreStyle = (int)scoreD - ScoreBase;

            // 3.特殊能力
            for (int i = 0; i < targetComplete.Count; i++)
            {
                if (targetComplete[i] == true)
                {
                    factor += TargetFactor[3 + data.TargetPreference[i]];
                }
            }

            int addScore = ScoreBase + ScoreStyle;
            // ShineData is a struct, so each entry is copied, scaled and stored back. Afterwards
            // each special shine holds its factor × (base + style).
            for (int i = 0; i < ShineListSpecial.Count; i++)
            {
                ShineData tempData = ShineListSpecial[i];
                tempData.score *= addScore;
                ShineListSpecial[i] = tempData;
            }

            // Here the prosperity bonus depends on the home's prosperity, not on the design.
            // Example: prosperity 125 gives floor(50) = 50.
            int prosper = Client.Ins.Home.GetProsperity();
            ScoreProsperity = Mathf.FloorToInt(prosper * 0.4f);
            
            // Example: base plus style of 200 with one fulfilled target at factor 0.25 gives 250,
            // so ScoreSpecial is 50, and the prosperity bonus is added after that.
            ScoreTotal = (int)(addScore * factor);
            ScoreSpecial = ScoreTotal - addScore;
            ScoreTotal += ScoreProsperity;
            Debug.Log("得分" + ScoreBase + "," + ScoreStyle + "," + ScoreSpecial + "," + ScoreTotal);
        }

        /// <summary>
        /// Plays one category's shine and returns how long the caller should wait. Each entry
        /// shines for 0.5 s, starting i × delta seconds in, and the start times span min(count ×
        /// 0.5, 2) seconds.
        /// </summary>
        public float ShineAnim(ShineType shineType)
        {
            List<ShineData> ShineList = null;
            switch (shineType)
            {
                case ShineType.Base:
                    ShineList = ShineListBase;
                    break;
                case ShineType.Style:
                    ShineList = ShineListStyle;
                    break;

                case ShineType.Special:
                    ShineList = ShineListSpecial;
                    break;

                case ShineType.Prosperity:
                    ShineList = ShineListProsperity;
                    break;
            }
            // An empty list still returns 0.5 without playing anything.
            if (ShineList.Count == 0)
            {
                return 0.5f;
            }

            // Example: 3 entries give 1.5 s with delta 0.5, while 8 entries are capped at 2 s with
            // delta 0.25.
            float predictedAnimeTime = ShineList.Count * 0.5f;
            if (predictedAnimeTime > 2)
            {
                predictedAnimeTime = 2;
            }

            float delta = predictedAnimeTime / ShineList.Count;
            HashSet<int> addIDs_Trim = new HashSet<int>();
            for (int i = 0; i < ShineList.Count; i++)
            {
                bool flag = true;
                // In special shine, only the first trim with a given TrimID passes flag true;
                // later trims with the same ID pass false. Decoration positions always pass true.
                if (shineType == ShineType.Special)
                {
                    Trim trim = ShineList[i].ShineObj as Trim;
                    if (trim != null)
                    {
                        if (addIDs_Trim.Contains(trim.curTrimInfo.TrimID))
                        {
                            flag = false;
                        }
                        else
                        {
                            addIDs_Trim.Add(trim.curTrimInfo.TrimID);
                        }
                    }
                }
                ShineList[i].ShineObj.Shine(0.5f, i * delta, shineType, ShineList[i].score, flag);
            }

            return predictedAnimeTime;
        }
        #endregion
    }
}
