/*
 * Scores the current design room for the call-for-ideas mode and places trims into it
 * automatically. CalculateScore repeats the inherited scoring pass over decoration positions and
 * trims. It fills the four shine lists read by ShineAnim and the five score fields, but it takes
 * the prosperity bonus from a tiered multiplier on the earned score rather than from a flat share
 * of the home's prosperity. AutoCreateEditorTrim loads a trim prefab, lets the trim find a free
 * spot, and then either confirms it or takes it back. The room, shine lists and score fields
 * belong to the base class, whose inherited Start builds curRoom before either method can be used.
 */
using GameClient;
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;
using XPlugin.Update;

namespace Game
{
    /// <summary>
    /// 星星屋装修光效管理器
    /// </summary>
    public class HomeCallForIdeasManager : HomeStarDesignManager
    {
        #region 静态对象
        /// <summary>
        /// 静态对象
        /// </summary>
        public static HomeCallForIdeasManager Ins;
        #endregion

        /// <summary>
        /// 生命周期开始
        /// </summary>
        protected override void Awake()
        {
            // This overrides the base Awake without calling it, so this object never sets the base
            // _instance; HomeStarDesignManager.Ins then falls back to this field whenever
            // _instance is null.
            Ins = this;
        }

        /// <summary>
        /// 生命周期销毁
        /// </summary>
        protected override void OnDestroy()
        {
            // The static is cleared only if it still points here, so destroying an older instance
            // does not wipe a newer one that has already registered.
            if (Ins == this)
            {
                Ins = null;
            }
        }

        /// <summary>
        /// This follows the same pass as the base CalculateScore: per-item base, style gain and
        /// target bonus, then the totals. Only the prosperity part differs.
        /// </summary>
        public override void CalculateScore()
        {
            StarDesignData data = module.GetCurActivityData();

            // There is one flag per target item, so a target adds to the special factor once,
            // however many placed items match it.
            List<bool> targetComplete = new List<bool>();
            for (int i = 0; i < data.TargetItems.Count; i++)
            {
                targetComplete.Add(false);
            }

            // New lists are made on every call, so ShineAnim only ever replays the latest scoring.
            ShineListBase = new List<ShineData>();
            ShineListStyle = new List<ShineData>();
            ShineListSpecial = new List<ShineData>();
            ShineListProsperity = new List<ShineData>();

            float curScore = 0, scoreD = 0;
            float factor = 1;

            float scoreGet = 0;

            // Prosperity divided by the editor level's target picks the multiplier tier. Example:
            // prosperity 60 with target 100 gives a rate of 0.6, which lands in the second tier,
            // so the multiplier is 0.5. A rate of exactly 1.0 still gets 0.8 because each bound is
            // inclusive.
            int curLevelId = GameClient.Client.Ins.Home.GetProsperity();
            float editLevelTarget = GameClient.Client.Ins.HomeCallForIdeas.GetCurEditorLevelInfo().data.Target;
            float getRate = curLevelId / editLevelTarget;
            float multiplier = 0.2f;
            if (getRate <= 0.3f)
            {
                multiplier = 0.2f;
            }
            else if (getRate <= 0.7f)
            {
                multiplier = 0.5f;
            }
            else if (getRate <= 1.0f)
            {
                multiplier = 0.8f;
            }
            else if (getRate <= 1.3f)
            {
                multiplier = 1.2f;
            }
            else
            {
                multiplier = 1.5f;
            }

            // Decoration positions whose item has no BaseScore list are skipped entirely and add
            // no shine entries.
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
                        // StylePreference values index StyleFactor with an offset of 3, so
                        // preferences -3..3 map to factors 0.4..1.6. Example: a part with base 10
                        // and preference 2 uses index 5, factor 1.35, which gives 13.5 and a style
                        // gain of 3.5.
                        base_D += tempData.BaseScore[i] * StyleFactor[3 + data.StylePreference[tempData.Style[i]]];
                        if (data.StylePreference[tempData.Style[i]] != 0) // 存在风格的部件
                            flag = true; // 风格无加成设为是
                    }

                    curScore += base_base;
                    scoreD += base_D;

                    ShineListBase.Add(new ShineData(decoratePos, base_base));
                    scoreGet += base_base;

                    // Style shine is added only for items with at least one styled part. The gain
                    // is negative when the preference is below zero.
                    if (flag)
                    {
                        ShineListStyle.Add(new ShineData(decoratePos, base_D - base_base));
                        scoreGet += base_D - base_base;
                    }

                    // The search stops at the first matching target, so one item fulfils at most
                    // one target entry.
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
                    // Each item's prosperity shine is its own base, style gain and raw target
                    // factor, scaled by the tier multiplier.
                    ShineListProsperity.Add(new ShineData(decoratePos, scoreGet * multiplier));
                }
            }

            // Trims are scored the same way, except there is no BaseScore null check for them.
            foreach (Trim trim in curRoom.GetAllTrims())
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

                ShineListProsperity.Add(new ShineData(trim, scoreGet * multiplier));
            }

            // 基础分(带风格)
            ScoreBase = (int)curScore;
            // The two values are truncated separately. Example: scoreD 27.9 and curScore 20.4 give
            // ScoreBase 20 and ScoreStyle 27 - 20 = 7.
            ScoreStyle = (int)scoreD - ScoreBase;

            // 3.特殊能力
            for (int i = 0; i < targetComplete.Count; i++)
            {
                if (targetComplete[i] == true)
                {
                    // Each fulfilled target adds its factor once to a multiplier that starts at 1.
                    factor += TargetFactor[3 + data.TargetPreference[i]];
                }
            }

            int addScore = ScoreBase + ScoreStyle;
            // ShineData is a struct, so each entry is copied out, rescaled and written back. After
            // this, each special shine holds its target factor times the base-plus-style score.
            for (int i = 0; i < ShineListSpecial.Count; i++)
            {
                ShineData tempData = ShineListSpecial[i];
                tempData.score *= addScore;
                ShineListSpecial[i] = tempData;
            }

            // Example: addScore 200 with one fulfilled target whose factor is 0.25 gives 250, so
            // ScoreSpecial is 50.
            ScoreTotal = (int)(addScore * factor);
            ScoreSpecial = ScoreTotal - addScore;

            // 繁荣度加成计分
            ScoreProsperity = Mathf.FloorToInt((ScoreBase + ScoreStyle + ScoreSpecial) * multiplier);
            // The prosperity bonus above is floor((base + style + special) × multiplier).
            // Continuing the example with multiplier 0.5, the bonus is 125 and the total becomes
            // 250 + 125 = 375.
            ScoreTotal = (ScoreBase + ScoreStyle + ScoreSpecial) + ScoreProsperity;
            Debug.Log("得分" + ScoreBase + "," + ScoreStyle + "," + ScoreSpecial + "," + ScoreProsperity + "," + ScoreTotal);
        }

        /// <summary>
        /// 自动创建一个扩建中的墙纸/地板
        /// </summary>
        /// <param name="TrimID"></param>
        public bool AutoCreateEditorTrim(int TrimID, int PosX = -1, int PosY = -1)
        {
            // Trims whose WallType contains 0 are handled as floor trims and all others as wall
            // trims; Table is never chosen here.
            TrimData trimData = Client.Ins.Home.GetTrimData(TrimID);

            TrimClassify trimClassify;
            if (trimData.WallType.Contains(0))
            {
                trimClassify = TrimClassify.Floor;
            }
            else
            {
                trimClassify = TrimClassify.Wall;
            }

            Trim trim = null;
            TrimData curTrimData = trimData;
            switch (trimClassify)
            {
                case TrimClassify.Wall:

                    curTrimData = trimData;
                    Wall targetWall = curRoom.wall_Front;
                    Vector2 place = Vector2.zero;

                    // The prefab path is picked by the trim's footprint. CreateTempTrim returns
                    // the spot it found on the front wall. A (0,0) result for a trim with positive
                    // size is treated as no room, and the right wall is tried instead.
                    trim = Instantiate(UResources.Load<GameObject>("Trim/TrimWall" + curTrimData.SizeX + "_" + curTrimData.SizeY), targetWall.TrimRoot).GetComponent<Trim>();
                    place = trim.CreateTempTrim(TrimID, targetWall, curRoom.RoomSize_Y, curRoom.RoomSize_Z);
                    if ((place.x == 0 && place.y == 0) && trimData.SizeX > 0 && trimData.SizeY > 0)
                    {
                        targetWall = curRoom.wall_Right;
                        place = trim.CreateTempTrim(TrimID, targetWall, curRoom.RoomSize_Y, curRoom.RoomSize_Z);
                    }
                    trim.gameObject.SetActive(true);
                    trim.AutoCreateTrim(TrimID, targetWall, place);

                    break;
                case TrimClassify.Floor:

                    Wall trimSpace;
                    Vector2 targetPoint;
                    // An explicit grid is used only when both coordinates are non-negative.
                    // Otherwise the surface and grid nearest the virtual camera are looked up.
                    if (PosX >= 0 && PosY >= 0)
                    {
                        trimSpace = curRoom.wall_Floor;
                        targetPoint = new Vector2(PosX, PosY);
                    }
                    else
                    {
                        targetPoint = curRoom.FindNearGrid(Singleton<CameraManager>.Ins.Camera_Virture.transform.position, trimData, false, out trimSpace);
                    }

                    curTrimData = trimData;

                    trim = Instantiate(UResources.Load<GameObject>("Trim/TrimFloor" + curTrimData.SizeX + "_" + curTrimData.SizeY), trimSpace.TrimRoot).GetComponent<Trim>();
                    // Temporary placement runs even with an explicit grid, but its point replaces
                    // the target only when no explicit grid was given. Floor placement passes
                    // RoomSize_X and RoomSize_Z, while wall placement passes RoomSize_Y and
                    // RoomSize_Z.
                    Vector2 tempPoint = trim.CreateTempTrim(TrimID, trimSpace, curRoom.RoomSize_X, curRoom.RoomSize_Z);
                    if (PosX < 0 || PosY < 0)
                    {
                        targetPoint = tempPoint;
                    }
                    trim.gameObject.SetActive(true);
                    trim.AutoCreateTrim(TrimID, trimSpace, targetPoint);

                    break;
            }

            if (trim != null)
            {
                // Confirm decides whether the placement holds. On failure the trim's take-in
                // handler runs and false is returned, so a true result means the trim stayed in
                // the room.
                bool isConfirm = trim.Confirm();
                if (!isConfirm)
                {
                    trim.OnBtnTakeInClick();
                }
                return isConfirm;
            }

            return false;
        }
    }
}
