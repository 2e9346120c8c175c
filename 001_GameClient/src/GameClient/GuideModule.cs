/*
 * Tracks the player's progress through 31 tutorial guides, Guide1 to Guide31, and decides which
 * one to resume. Guide N always sits at index N-1 of `guides`, and every numeric "step" argument
 * below is such an index, so index 17 means Guide18. InitData loads talk rows from the TalkGuide
 * table. InitJson or InitProtobuf rebuilds all guide objects and restores their saved state, and
 * only then sets Enable. At login, CheckUndoneGuide finds the active unfinished guides, resumes
 * the one with the highest Step and puts the rest on the shared dialog queue. PointStepGoing
 * either ends selected guides early or rewinds a guide's Step to a restart point before rechecking
 * it, and ToJsonValue/ToProtobuf write every guide back out under its GuideName.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using Game;
using DG.Tweening;
using Google.Protobuf;
using UI;
using XUI;

namespace GameClient
{
    /// <summary>
    /// Holds every guide object and the talk data, and exposes queries that UI code uses to ask
    /// whether a given guide sub-step is showing.
    /// </summary>
    public class GuideModule : BaseModule
    {
        public static readonly ClientEvent EventOnRefreshGuideMaskActive = new ClientEvent(); //新手引导通知刷新遮罩状态
        public static readonly ClientEvent EventOnRefreshGuideAnimActive = new ClientEvent(); //新手引导通知刷新容器状态
        public static readonly ClientEvent EventOnActiveDailyTask = new ClientEvent(); //激活每日任务
        public static readonly ClientEvent EventUnLockFloorInGuide1 = new ClientEvent(); //新手引导完成第一个消除任务进行提前解锁副本
        
        //各个步骤的模块
        public bool Enable { get; set; }

        /// <summary>
        /// Plain flag. Nothing in this class reads or writes it beyond this default of false.
        /// </summary>
        public bool isSkip = false; //是否跳过引导
        
        /// <summary>
        /// Created in InitGudie as a separate Guide1 instance that is not in `guides`. It plays
        /// task-triggered talks (see CheckGuideTalkByNewTask), so its index and data never disturb
        /// the real Guide1 progress.
        /// </summary>
        public BaseGuide baseGuide; //普通引导,和步骤无关

        /// <summary>
        /// Null until InitJson or InitProtobuf runs. Every property and method that walks it needs
        /// one of those calls first, or it throws NullReferenceException.
        /// </summary>
        public List<BaseGuide> guides;

        public Guide1 Guide1;
        public Guide2 Guide2;
        public Guide3 Guide3;
        public Guide4 Guide4;
        public Guide5 Guide5;
        public Guide6 Guide6;
        public Guide7 Guide7;
        public Guide8 Guide8;
        public Guide9 Guide9;
        public Guide10 Guide10;
        public Guide11 Guide11;
        public Guide12 Guide12;
        public Guide13 Guide13;
        public Guide14 Guide14;
        public Guide15 Guide15;
        public Guide16 Guide16;
        public Guide17 Guide17;
        public Guide18 Guide18;
        public Guide19 Guide19;
        public Guide20 Guide20;
        public Guide21 Guide21; //好友
        public Guide22 Guide22;
        public Guide23 Guide23;
        public Guide24 Guide24;
        public Guide25 Guide25;
        public Guide26 Guide26; //甜蜜甜心
        public Guide27 Guide27; //VIP2
        public Guide28 Guide28;
        public Guide29 Guide29;
        public Guide30 Guide30;
        public Guide31 Guide31;
        
        /// <summary>
        /// True as soon as any guide is active, even one already marked IsEnd. NowGuidingBigStep
        /// and CheckUndoneGuide additionally require !IsEnd.
        /// </summary>
        public bool IsGuiding
        {
            get
            {
                foreach (BaseGuide guide in guides)
                {
                    if (guide.IsActive)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
        
        /// <summary>
        /// Also true for an empty list, because the loop never runs.
        /// </summary>
        public bool IsAllEnd
        {
            get
            {
                foreach (var guide in guides)
                {
                    if (!guide.IsEnd)
                    {
                        return false;
                    }
                }

                return true;
            }
        }


        /// <summary>
        /// Returns a 0-based index into `guides`, not a guide number. With one match it is that
        /// index; with several, ChooseTopStepsGuide picks the one whose Step is largest. For
        /// example, if Guide3 is at Step 2 and Guide9 at Step 5, the result is 8.
        /// </summary>
        public int NowGuidingBigStep //因只有可能单线进行，以此返回当前进行中的引导索引，若有多个也采取最大值Step,-1默认无
        {
            get
            {
                List<int> stepList = new List<int>();

                for (int i = 0; i < guides.Count; i++)
                {
                    if (!guides[i].IsEnd && guides[i].IsActive)
                        stepList.Add(i);
                }

                int num = stepList.Count;
                
                if (num <= 1)
                {
                    if (num == 1)
                        return stepList[0];
                }
                else
                {
                    return ChooseTopStepsGuide(stepList);
                }

                return -1;
            }
        }
        
        /// <summary>
        /// bigStep is an index into `guides`. Callers must rule out the -1 from NowGuidingBigStep,
        /// because indexing a List with -1 throws ArgumentOutOfRangeException.
        /// </summary>
        public int NowGuidingSmallStep(int bigStep)
        {
            return guides[bigStep].Step;
        }
        
        /// <summary>
        /// Talk rows grouped by StepID, each list in table read order. GetGuideDataByID searches
        /// one list for a row with a given ID.
        /// </summary>
        public Dictionary<int, List<GuideData>> GuideDataList = new Dictionary<int, List<GuideData>>();
        
        /// <summary>
        /// Rows whose ID is -1, keyed by TaskID. Only the first row read for each TaskID is kept.
        /// </summary>
        public Dictionary<int, GuideData> NewTaskGuideTalks = new Dictionary<int, GuideData>();

        public bool canClickKey = true;
        
        /// <summary>
        /// Reads every TalkGuide row once and splits the rows between the two dictionaries. The
        /// json argument is not read here. cb runs synchronously after the last row, so callers can
        /// chain the next loading step on it.
        /// </summary>
        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            JsonLiteDB.TableReader tableReader = db["TalkGuide"].GetReader();
            while (tableReader.Read())
            {
                GuideData guide = new GuideData(tableReader);
                if (guide.ID == -1) // 任务完成之后判断还有没有新手引导
                {
                    // A duplicate TaskID is dropped silently; the first row read wins.
                    if (!NewTaskGuideTalks.ContainsKey(guide.TaskID))
                    {
                        NewTaskGuideTalks.Add(guide.TaskID, guide);
                    }
                }
                else
                {
                    // The first row for a StepID creates its list; later rows append, which keeps
                    // table order inside each StepID.
                    if (!GuideDataList.ContainsKey(guide.StepID))
                    {
                        List<GuideData> newList = new List<GuideData>();
                        newList.Add(guide);
                        GuideDataList.Add(guide.StepID, newList);
                    }
                    else
                    {
                        List<GuideData> curList;
                        GuideDataList.TryGetValue(guide.StepID, out curList);
                        curList.Add(guide);
                    }
                }
            }

            cb?.Invoke();
        }

        /// <summary>
        /// Replaces every guide object and the list with fresh ones, discarding any earlier state.
        /// Both restore paths call it first, and any reference taken to an earlier guide object
        /// stops reflecting this module.
        /// </summary>
        private void InitGudie()
        {
            guides = new List<BaseGuide>();
            
            Guide1 = new Guide1(); 
            Guide2 = new Guide2(); 
            Guide3 = new Guide3(); 
            Guide4 = new Guide4(); 
            Guide5 = new Guide5(); 
            Guide6 = new Guide6(); 
            Guide7 = new Guide7(); 
            Guide8 = new Guide8(); 
            Guide9 = new Guide9(); 
            Guide10 = new Guide10(); 
            Guide11 = new Guide11(); 
            Guide12 = new Guide12(); 
            Guide13 = new Guide13(); 
            Guide14 = new Guide14(); 
            Guide15 = new Guide15(); 
            Guide16 = new Guide16(); 
            Guide17 = new Guide17(); 
            Guide18 = new Guide18(); 
            Guide19 = new Guide19(); 
            Guide20 = new Guide20(); 
            Guide21 = new Guide21(); 
            Guide22 = new Guide22(); 
            Guide23 = new Guide23(); 
            Guide24 = new Guide24(); 
            Guide25 = new Guide25(); 
            Guide26 = new Guide26(); 
            Guide27 = new Guide27(); 
            Guide28 = new Guide28(); 
            Guide29 = new Guide29(); 
            Guide30 = new Guide30(); 
            Guide31 = new Guide31(); 

            // The order of these Adds fixes the index mapping that PointStepGoing, JudgeIsGuiding
            // and the stop handlers hard-code. Inserting or reordering a guide shifts every later
            // index.
            guides.Add(Guide1);
            guides.Add(Guide2);
            guides.Add(Guide3);
            guides.Add(Guide4);
            guides.Add(Guide5);
            guides.Add(Guide6);
            guides.Add(Guide7);
            guides.Add(Guide8);
            guides.Add(Guide9);
            guides.Add(Guide10);
            guides.Add(Guide11);
            guides.Add(Guide12);
            guides.Add(Guide13);
            guides.Add(Guide14);
            guides.Add(Guide15);
            guides.Add(Guide16);
            guides.Add(Guide17);
            guides.Add(Guide18);
            guides.Add(Guide19);
            guides.Add(Guide20);
            guides.Add(Guide21);
            guides.Add(Guide22);
            guides.Add(Guide23);
            guides.Add(Guide24);
            guides.Add(Guide25);
            guides.Add(Guide26);
            guides.Add(Guide27);
            guides.Add(Guide28);
            guides.Add(Guide29);
            guides.Add(Guide30);
            guides.Add(Guide31);
            
            // A second Guide1 instance, separate from the one in `guides`, used for task talks
            // only.
            baseGuide = new Guide1();
            Debug.Log("Guide Inited");
        }

        /// <summary>
        /// Rebuilds the guides, then gives each one the sub-object of json stored under its own
        /// GuideKey. baseGuide reads whichever sub-object its own GuideKey names.
        /// </summary>
        public void InitJson(JObject json)
        {
            InitGudie();
            
            foreach (BaseGuide guide in guides)
            {
                guide.InitJsonData(json[guide.GuideKey].OptObject());
            }
            
            baseGuide.InitJsonData(json[baseGuide.GuideKey].OptObject());
            Debug.Log("Guide json inited");
            
            // Set only after every guide has its data, so code that checks Enable never sees
            // guides that are only half restored.
            Enable = true;
        }

        /// <summary>
        /// Rebuilds the guides and merges the serialized PbGuide message into an empty one. With a
        /// null msg nothing is merged, so every guide keeps its constructor defaults.
        /// </summary>
        public void InitProtobuf(Google.Protobuf.ByteString msg)
        {
            InitGudie();
            Auth.PbGuide content = new Auth.PbGuide();
            if (msg != null)
                content.MergeFrom(msg);

            //之前发生过Key改变前玩家引导没有完全进行，之后的所有引导在登录会不执行的情况 //Dev的玩家
            if (content.Guides != null)
            {
                // Only guides with an entry in the message map receive saved data. A guide added
                // after a player's last save keeps its default state rather than failing.
                foreach (BaseGuide guide in guides)
                {
                    if (content.Guides.ContainsKey(guide.GuideKey))
                    {
                        Debug.LogError("Guide is null " + guide.GuideKey);
                        guide.InitPbData(content.Guides[guide.GuideKey]);
                    }
                }

                // baseGuide is restored only when the map contains its key.
                if (content.Guides.ContainsKey(baseGuide.GuideKey))
                    baseGuide.InitPbData(content.Guides[baseGuide.GuideKey]);
            }

            // Enable becomes true whether or not the message had any guide entries.
            Enable = true;
        }
        
        
        /// <summary>
        /// Looks up the rows of one StepID and returns the row whose ID equals step. The loop does
        /// not break, so if two rows share that ID the later one in table order is returned. An
        /// unknown stepID or no match gives null.
        /// </summary>
        public GuideData GetGuideDataByID(int stepID, int step)
        {
            GuideData curData = null;
            List<GuideData> guideDatas;
            GuideDataList.TryGetValue(stepID, out guideDatas);
            if (guideDatas == null)
                return null;
            foreach (GuideData guideData in guideDatas)
            {
                if (guideData.ID == step)
                {
                    curData = guideData;
                }
            }

            return curData;
        }
        
        /// <summary>
        /// count is an index into `guides`. If that guide is unfinished, Step 0 starts it fresh;
        /// any other Step goes through PointStepGoing, which may end the guide, rewind it or resume
        /// it. A finished guide is left alone.
        /// </summary>
        public void JudgeIsGuiding(int count)
        {
            if (IsAllEnd)
                return;
            
            // Only the upper bound is checked. With 31 guides, a count of 31 returns here, but a
            // negative count would throw on the next line.
            if (guides.Count - 1 < count)
                return;
            
            if (!guides[count].IsEnd)
            {
                if (guides[count].Step == 0)
                {
                    guides[count].StartGuide();
                }
                else
                {
                    PointStepGoing(count);
                }
            }
        }

        /// <summary>
        /// 有可能会造成无法上线的情况，请外部做好判断确实无法进入主界面
        /// </summary>
        public void CheckUndoneGuide()
        {
            if (IsAllEnd)
                return;
            
            // Shared scratch list field, cleared and refilled on each call.
            tempGuideIndexArr.Clear();

            for (int i = 0; i < guides.Count; i++)
            {
                if (!guides[i].IsEnd && guides[i].IsActive)
                    tempGuideIndexArr.Add(i);
            }
            
            // With no active unfinished guide, it tries to start Guide1 (index 0). That does
            // nothing once Guide1 has ended.
            if (tempGuideIndexArr.Count <= 0)
            {
                JudgeIsGuiding(0);
                return;
            }

            // A single candidate at Step 0 may be ended by the friend or VIP handlers. Otherwise
            // its start goes through the dialog queue so it waits for earlier dialogs. A candidate
            // already in progress is resumed right away through PointStepGoing.
            if (tempGuideIndexArr.Count == 1)
            {
                if (guides[tempGuideIndexArr[0]].Step == 0)
                {
                    if (FriendGuideStop(tempGuideIndexArr[0]))
                    {
                        return;
                    }
                    if (VipGuideStop(tempGuideIndexArr[0]))
                    {
                        return;
                    }
                    Client.Ins.DialogQueue.Enqueue(() =>
                    {
                        guides[tempGuideIndexArr[0]].StartGuide();
                    }, DialogType.Guide, "重新引导");
                }
                else
                {
                    PointStepGoing(tempGuideIndexArr[0]);
                }
                
                return;
            }

            // With several candidates, the one with the highest Step is handled immediately. The
            // others follow below, each queued as its own dialog.
            int topStepsIndex = ChooseTopStepsGuide(tempGuideIndexArr);
            
            if (guides[topStepsIndex].Step == 0)
            {
                if (FriendGuideStop(topStepsIndex))
                {
                    return;
                }
                if (VipGuideStop(topStepsIndex))
                {
                    return;
                }
                
                // Unlike the single-candidate case, this start is called directly rather than
                // queued.
                guides[topStepsIndex].StartGuide();
            }
            else
            {
                PointStepGoing(topStepsIndex);
            }
            
            List<int> guideStepList = new List<int>();

            foreach (var step in tempGuideIndexArr)
            {
                if (step != topStepsIndex)
                {
                    guideStepList.Add(step);
                }
            }

            if (guideStepList.Count <= 0)
            {
                return;
            }
            
            // The foreach variable is scoped to each iteration, so each queued lambda keeps its
            // own index. For candidates [3, 8, 20] with 8 chosen on top, indices 3 and 20 are
            // queued in that order.
            foreach (var guideStep in guideStepList)
            {
                Action enqueueAction = () =>
                {
                    Client.Ins.Guide.JudgeIsGuiding(guideStep);
                };
                Client.Ins.DialogQueue.Enqueue(enqueueAction, DialogType.Guide, "重新入队 Guide" + (guideStep + 1));
            }
        }
        
        /// <summary>
        /// Returns the candidate index with the strictly greatest Step. A tie keeps the earlier
        /// index, and if every Step is 0 the first element is returned. The list must not be empty,
        /// since element 0 is read up front.
        /// </summary>
        private int ChooseTopStepsGuide(List<int> tempGuideIndexArr)
        {
            int topSteps = 0, topStepIndex = tempGuideIndexArr[0];
            
            for (int i = 0; i < tempGuideIndexArr.Count; i++)
            {
                int step = guides[tempGuideIndexArr[i]].Step;
                
                topStepIndex = step > topSteps ? tempGuideIndexArr[i] : topStepIndex;

                topSteps = step > topSteps ? step : topSteps;
            }

            return topStepIndex;
        }

        /// <summary>
        /// Resumes guide index `step` after a reload. First come the handlers that end a guide
        /// outright, each returning true when it has taken over. Then Guide18 and Guide19 are
        /// ended. Then, for a few guides, Step is rewound to the start of the sub-sequence it was
        /// in, and finally CheckGuide runs on the possibly changed Step.
        /// </summary>
        private void PointStepGoing(int step)
        {
            #region 关卡引导隔断
            if (FriendGuideStop(step))
            {
                return;
            }
            if (VipGuideStop(step))
            {
                return;
            }
            #endregion

            #region 甜蜜活动
            if (SweetGuideStop(step))
            {
                return;
            }

            if (SweetGuideFriendStop(step))
            {
                return;
            }
            #endregion

            #region 家园补给

            if (HomeCallForGuide(step))
            {
                return;
            }

            #endregion
            
          
            // Indices 17 and 18 are Guide18 and Guide19. These are never resumed here; they are
            // ended instead.
            if (step == 17)
            {
                Guide18.EndGuide();
                return;
            }
            else if (step == 18)
            {
                Guide19.EndGuide();
                return;
            }

            if (End29Guide(step))
                return;

            if (End30Guide(step))
                return;
            
            // The stop handlers above pass true to this same call; the resume path passes false.
            GameManager.Ins.ClearItemMoveStateInGuide(false);

            if (step == 0) //清除1Guide引导进度
            {
                // Guide1 at sub-step 11 goes back to 10. No other Guide1 Step is touched.
                if (Guide1.Step == 11)
                    Guide1.Step = 10;
            }

            if (step == 8) //清除9Guide引导进度
            {
                //玩到清除木钉标记
                if (Guide9.Step >= 5 && Guide9.Step <= 9)
                {
                    // Any Step from 5 to 9 restarts at 5. For example, a save taken at Step 7
                    // resumes at Step 5.
                    Guide9.Step = 5;
                }
                //玩法2red清除
                if (Guide9.Step >= 13 && Guide9.Step <= 17)
                {
                    Guide9.Step = 13;
                }
                
                //采集到道具不足
                if (Guide9.Step >= 20 && Guide9.Step <= 21)
                {
                    Guide9.Step = 20;
                }
                
                //修剪回退
                if (Guide9.Step >= 24 && Guide9.Step <= 30)
                {
                    //判断修树道具是否还有，没有了就直接进入宝箱引导
                    Client.Ins.Home.Vo.TrimBagInfoDict.TryGetValue(1100101, out var trimBagInfo);
                    // If the bag entry exists with LeftNum 0, the trimming part is skipped and the
                    // guide jumps to Step 31. A missing entry, or one with uses left, restarts
                    // trimming at Step 24.
                    if (trimBagInfo != null && trimBagInfo.LeftNum == 0)
                    {
                        Guide9.Step = 31;
                    }
                    else
                    {
                        Guide9.Step = 24;
                    }
                }
            }

            if (step == 15) //清除16Guide引导进度
            {
                // Steps 0 to 2 all restart at 0.
                if (Guide16.Step >= 0 && Guide16.Step <= 2)
                    Guide16.Step = 0;
            }

            if (step == 17)
            {
                if (Guide18.Step >= 1 && Guide18.Step <= 2)
                    Guide18.Step = 1;
            }

            // Index 20 is Guide21. Each range of Steps collapses to its first Step, for example 10
            // to 9 and 22 to 19.
            if (step == 20) //21
            {
                //24
                if (Guide21.Step >= 5 && Guide21.Step <= 7)
                {
                    Guide21.Step = 5;
                }
                //25
                if (Guide21.Step >= 9 && Guide21.Step <= 10)
                {
                    Guide21.Step = 9;
                }
                //call预览 
                if (Guide21.Step >= 12 && Guide21.Step <= 13)
                {
                    Guide21.Step = 12;
                }
                //26这几步 不执行了
                if (Guide21.Step >= 19 && Guide21.Step <= 24)
                {
                    Guide21.Step = 19;
                }
            }
            
            if (step == 24) //24
            {
                //25step1捏合操作返回 到0
                if (Guide25.Step <= 5)
                {
                    Guide25.Step = 0;
                }
                else
                {
                    //其他返回6
                    if (Guide25.Step >= 6 && Guide25.Step <= 14)
                    {
                        Guide25.Step = 6;
                    }
                    else //跳到打开日记
                    {
                        Guide25.Step = 100;
                    }
                }
            }
            //30
            if (step == 30)
            {
                // Any saved progress in Guide31 is dropped, so it always restarts from Step 0.
                if (Guide31.Step > 0)
                {
                    Guide31.Step = 0;
                }
            }

            // Runs after the rewinds above, so the guide acts on the rewound Step rather than the
            // saved one.
            guides[step].CheckGuide();
        }

        #region 引导隔断 去好友 去VIP 甜蜜甜点展示

        /// <summary>
        /// Index 20 (Guide21) is never resumed. It is marked inactive and ended, the queued dialog
        /// is dropped via TryDequeue, item moves are unblocked and the camera is freed. Returns
        /// true when it has taken over.
        /// </summary>
        private bool FriendGuideStop(int step)
        {
            if (step == 20) //好友到邮件的引导
            {
                Client.Ins.Guide.Guide21.IsActive = false;
                Client.Ins.Guide.Guide21.IsEnd = true; 

                Client.Ins.DialogQueue.TryDequeue();

                GameManager.Ins.ClearItemMoveStateInGuide(true);
                // It runs on the board, where no CameraManager may be (see Guide9.EndGuide).
                if (CameraManager.Ins != null)
                {
                    CameraManager.Ins.canMove = true;
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Index 19 (Guide20) unlocks Area990 and ends both Guide20 and Guide27. Index 26 ends only
        /// Guide27. Both drop a queued dialog and restore input.
        /// </summary>
        private bool VipGuideStop(int step)
        {
            if (step == 19)
            {
                // The Contains check keeps the fog refresh and VIP land event from firing again,
                // and keeps a duplicate area out of the list, on later logins.
                if (!Client.Ins.MergeForest.allUnlockArea.Contains(GridArea.Area990))
                {
                    MergeForestGameModule.EventOnRefreshFogArea?.Trigger(GridArea.Area990);
                    Client.Ins.MergeForest.allUnlockArea.Add(GridArea.Area990);
                    MapLockCondModule.InitVIPMapLandEvent?.Trigger();
                }

                Client.Ins.Guide.Guide20.IsActive = false;
                Client.Ins.Guide.Guide20.IsEnd = true;

                Client.Ins.Guide.Guide27.IsActive = false;
                Client.Ins.Guide.Guide27.IsEnd = true;

                Client.Ins.DialogQueue.TryDequeue();

                GameManager.Ins.ClearItemMoveStateInGuide(true);
                
                MainDialog.Ins.SetClickMaskState(false);
                CameraManager.Ins.canMove = true;
                return true;
            }
            
            if (step == 26)
            {
                Client.Ins.Guide.Guide27.IsActive = false;
                Client.Ins.Guide.Guide27.IsEnd = true;

                Client.Ins.DialogQueue.TryDequeue();

                GameManager.Ins.ClearItemMoveStateInGuide(true);

                MainDialog.Ins.SetClickMaskState(false);
                CameraManager.Ins.canMove = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Index 24 is cut short only while the sweet activity is closed. It does not mark Guide25
        /// ended, so the guide can run again later, and with the activity open this returns false
        /// and resuming continues.
        /// </summary>
        public bool SweetGuideStop(int step) //甜蜜甜点有指向进入 随后结束
        {
            if (step == 24)
            {
                if (!Client.Ins.Game.SweetActivityIsOpen)
                {
                    Client.Ins.DialogQueue.TryDequeue();
                    
                    GameManager.Ins.ClearItemMoveStateInGuide(true);
                    
                    MainDialog.Ins.SetClickMaskState(false);
                    CameraManager.Ins.canMove = true;

                    return true;
                }
            }
            
            return false;
        }

        /// <summary>
        /// Index 25 (Guide26) is always ended when resumed.
        /// </summary>
        public bool SweetGuideFriendStop(int step) //甜蜜活动好友的引导
        {
            if (step == 25) 
            {
                Client.Ins.Guide.Guide26.IsActive = false;
                Client.Ins.Guide.Guide26.IsEnd = true;

                Client.Ins.DialogQueue.TryDequeue();
                    
                GameManager.Ins.ClearItemMoveStateInGuide(true);
                
                MainDialog.Ins.SetClickMaskState(false);
                CameraManager.Ins.canMove = true;

                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Index 27 ends Guide28 and index 29 ends Guide30, each with the same queue and input
        /// cleanup as the other stop handlers.
        /// </summary>
        public bool HomeCallForGuide(int step) //家园补给出现引导的隔断
        {
            if (step == 27)
            {
                Client.Ins.Guide.Guide28.IsActive = false;
                Client.Ins.Guide.Guide28.IsEnd = true;
                   
                Client.Ins.DialogQueue.TryDequeue();
                
                GameManager.Ins.ClearItemMoveStateInGuide(true);
                MainDialog.Ins.SetClickMaskState(false);
                CameraManager.Ins.canMove = true;
                
                return true;
            }
            if (step == 29)
            {
                Client.Ins.Guide.Guide30.IsActive = false;
                Client.Ins.Guide.Guide30.IsEnd = true;
                   
                Client.Ins.DialogQueue.TryDequeue();
                
                GameManager.Ins.ClearItemMoveStateInGuide(true);
                MainDialog.Ins.SetClickMaskState(false);
                CameraManager.Ins.canMove = true;
                
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// Index 28 (Guide29) at Step 0 or 1 is reset to 0 and returns false, so PointStepGoing
        /// carries on to the rewinds and CheckGuide. Any later Step ends the guide.
        /// </summary>
        public bool End29Guide(int step) //30结束的
        {
            if (step == 28)
            {
                int curStep = Client.Ins.Guide.Guide29.Step;
                if (curStep == 0 || curStep == 1)
                {
                    Client.Ins.Guide.Guide29.Step = 0;
                    return false;
                }
                else
                {
                    Client.Ins.Guide.Guide29.IsActive = false;
                    Client.Ins.Guide.Guide29.IsEnd = true;
                    Client.Ins.DialogQueue.TryDequeue();
                    
                    GameManager.Ins.ClearItemMoveStateInGuide(true);
                    MainDialog.Ins.SetClickMaskState(false);
                    CameraManager.Ins.canMove = true;
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Ends Guide30 for index 29. PointStepGoing calls HomeCallForGuide earlier with the same
        /// index.
        /// </summary>
        public bool End30Guide(int step) //31结束的特殊处理
        {
            if (step == 29)
            {
                Client.Ins.Guide.Guide30.IsActive = false;
                Client.Ins.Guide.Guide30.IsEnd = true;
                Client.Ins.DialogQueue.TryDequeue();
                    
                GameManager.Ins.ClearItemMoveStateInGuide(true);
                MainDialog.Ins.SetClickMaskState(false);
                CameraManager.Ins.canMove = true;
                return true;
                
            }

            return false;
        }
        #endregion
        
        /// <summary>
        /// Task 4 returns without action. Task 10 queues a dialog that shows the shop node and then
        /// runs Guide3 (index 2). Any other task ID does nothing.
        /// </summary>
        public void CheckGuidByTask(int taskID)
        {
            //每日任务 汽车购物袋
            if (taskID == 4)
            {
                return;
            }

            //商店任务 点击商店后指向商店任务 0 完
            if (taskID == 10) //产出商店任务
            {
                Action enqueueAction = () =>
                {
                    // The shop node is activated before JudgeIsGuiding, so the guide can point at
                    // it.
                    MainDialog.Ins.ShopNode.SetActive(true);
                    JudgeIsGuiding(2);
                };
                Client.Ins.DialogQueue.Enqueue(enqueueAction, DialogType.Guide, "商店任务引导");
            }
        }

        /// <summary>
        /// Uses GuideNoEnoughPhysical as a counter: 0 runs Guide4 (index 3), 1 runs Guide5 (index
        /// 4), and 2 or more returns false. The counter is raised before the guide runs, so a
        /// repeated call moves on instead of replaying the same guide.
        /// </summary>
        public bool CheckGuidByEnergy()
        {
            if (Client.Ins.Physical.GuideNoEnoughPhysical == 0)
            {
                Client.Ins.Physical.GuideNoEnoughPhysical += 1;
                JudgeIsGuiding(3);
                
                return true;
            }
            else if (Client.Ins.Physical.GuideNoEnoughPhysical == 1)
            {
                Client.Ins.Physical.GuideNoEnoughPhysical += 1;
                JudgeIsGuiding(4);
                
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only while Guide4 is active at sub-step 1.
        /// </summary>
        public bool CheckOpenGuidePhysicalPremiumItem()
        {
            bool getOpenIsGuide = false;
            if (IsGuiding)
            {
                if (Guide4.IsActive && Guide4.Step == 1)
                {
                    getOpenIsGuide = true;
                }
            }

            return getOpenIsGuide;
        }
        
        /// <summary>
        /// True only while Guide5 is active at sub-step 1.
        /// </summary>
        public bool CheckOpenGuidePhysicalCardItem()
        {
            bool getOpenIsGuide = false;
            if (IsGuiding)
            {
                if (Guide5.IsActive && Guide5.Step == 1)
                {
                    getOpenIsGuide = true;
                }
            }

            return getOpenIsGuide;
        }
        
        /// <summary>
        /// True only while Guide5 is active at sub-step 2.
        /// </summary>
        public bool CheckOpenGuidePhysicalCardContinue()
        {
            bool getOpenIsGuide = false;
            if (IsGuiding)
            {
                if (Guide5.IsActive && Guide5.Step == 2)
                {
                    getOpenIsGuide = true;
                }
            }

            return getOpenIsGuide;
        }
        
        /// <summary>
        /// For a task ID with a talk row, it loads that row into baseGuide, resets baseGuide's
        /// index to 0 and starts the talk. It returns false when the task has no talk.
        /// </summary>
        public bool CheckGuideTalkByNewTask(int newTaskId)
        {
            if (NewTaskGuideTalks.ContainsKey(newTaskId))
            {
                baseGuide.guideData = NewTaskGuideTalks[newTaskId];
                baseGuide.index = 0;
                baseGuide.CheckTalkGuideStep(false);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Bobs the arrow 30 local units down over 0.5 s and back up over the next 0.5 s, with
        /// SetLoops(-1) repeating the cycle forever. The sequence is kept in twe so StopArrowAction
        /// can kill it.
        /// </summary>
        public void StartArrowAction(GameObject arrow)
        {
            var tmpY = arrow.transform.localPosition.y;
            twe = DOTween.Sequence().Insert(0,arrow.transform.DOLocalMoveY(tmpY-30,0.5f)).Insert(0.5f,arrow.transform.DOLocalMoveY(tmpY,0.5f)).SetLoops(-1);
        }

        public void StopArrowAction()
        {
            // Does nothing if no arrow animation has been started.
            twe?.Kill();
        }

        /// <summary>
        /// Sequence from the most recent StartArrowAction call.
        /// </summary>
        Sequence twe;

        /// <summary>
        /// Scratch list used only by CheckUndoneGuide.
        /// </summary>
        private List<int> tempGuideIndexArr = new List<int>();

        public void Ready()
        {
            
        }

        public void Destroy()
        {
            
        }

        /// <summary>
        /// Classifies this module's save data as game data.
        /// </summary>
        public EDataType GetDataType()
        {
            return EDataType.GameData;
        }
        
        /// <summary>
        /// Top-level key under which ToJsonValue's object is stored.
        /// </summary>
        public string ToJsonKey()
        {
            return "Guide";
        }

        /// <summary>
        /// Writes one entry per guide, keyed by GuideName, plus the Enable flag. A new guide needs
        /// a line here, in ToProtobuf and in InitGudie.
        /// </summary>
        public JObject ToJsonValue()
        {
            return new JObject()
            {
                [Guide1.GuideName] = Guide1.ToJson(),
                [Guide2.GuideName] = Guide2.ToJson(),
                [Guide3.GuideName] = Guide3.ToJson(),
                [Guide4.GuideName] = Guide4.ToJson(),
                [Guide5.GuideName] = Guide5.ToJson(),
                [Guide6.GuideName] = Guide6.ToJson(),
                [Guide7.GuideName] = Guide7.ToJson(),
                [Guide8.GuideName] = Guide8.ToJson(),
                [Guide9.GuideName] = Guide9.ToJson(),
                [Guide10.GuideName] = Guide10.ToJson(),
                
                [Guide11.GuideName] = Guide11.ToJson(),
                [Guide12.GuideName] = Guide12.ToJson(),
                [Guide13.GuideName] = Guide13.ToJson(),
                [Guide14.GuideName] = Guide14.ToJson(),
                [Guide15.GuideName] = Guide15.ToJson(),
                [Guide16.GuideName] = Guide16.ToJson(),
                [Guide17.GuideName] = Guide17.ToJson(),
                [Guide18.GuideName] = Guide18.ToJson(),
                [Guide19.GuideName] = Guide19.ToJson(),
                [Guide20.GuideName] = Guide20.ToJson(),
                
                [Guide21.GuideName] = Guide21.ToJson(),
                [Guide22.GuideName] = Guide22.ToJson(),
                [Guide23.GuideName] = Guide23.ToJson(),
                [Guide24.GuideName] = Guide24.ToJson(),
                [Guide25.GuideName] = Guide25.ToJson(),
                [Guide26.GuideName] = Guide26.ToJson(),
                [Guide27.GuideName] = Guide27.ToJson(),
                [Guide28.GuideName] = Guide28.ToJson(),
                [Guide29.GuideName] = Guide29.ToJson(),
                [Guide30.GuideName] = Guide30.ToJson(),
                
                [Guide31.GuideName] = Guide31.ToJson(),
                ["Enable"] = Enable,
            };
        }

        /// <summary>
        /// Builds the same per-guide map as ToJsonValue, but without Enable; InitProtobuf sets
        /// Enable to true on load regardless. The map uses indexer assignment, so two guides with
        /// the same GuideName would leave only the last entry.
        /// </summary>
        public Google.Protobuf.IMessage ToProtobuf()
        {
            Dictionary<string, Auth.PbGuideInfo> guideContent = new Dictionary<string, Auth.PbGuideInfo>
            {
                [Guide1.GuideName] = Guide1.ToProtobuf(),
                [Guide2.GuideName] = Guide2.ToProtobuf(),
                [Guide3.GuideName] = Guide3.ToProtobuf(),
                [Guide4.GuideName] = Guide4.ToProtobuf(),
                [Guide5.GuideName] = Guide5.ToProtobuf(),
                [Guide6.GuideName] = Guide6.ToProtobuf(),
                [Guide7.GuideName] = Guide7.ToProtobuf(),
                [Guide8.GuideName] = Guide8.ToProtobuf(),
                [Guide9.GuideName] = Guide9.ToProtobuf(),
                [Guide10.GuideName] = Guide10.ToProtobuf(),
                
                [Guide11.GuideName] = Guide11.ToProtobuf(),
                [Guide12.GuideName] = Guide12.ToProtobuf(),
                [Guide13.GuideName] = Guide13.ToProtobuf(),
                [Guide14.GuideName] = Guide14.ToProtobuf(),
                [Guide15.GuideName] = Guide15.ToProtobuf(),
                [Guide16.GuideName] = Guide16.ToProtobuf(),
                [Guide17.GuideName] = Guide17.ToProtobuf(),
                [Guide18.GuideName] = Guide18.ToProtobuf(),
                [Guide19.GuideName] = Guide19.ToProtobuf(),
                [Guide20.GuideName] = Guide20.ToProtobuf(),
                
                [Guide21.GuideName] = Guide21.ToProtobuf(),
                [Guide22.GuideName] = Guide22.ToProtobuf(),
                [Guide23.GuideName] = Guide23.ToProtobuf(),
                [Guide24.GuideName] = Guide24.ToProtobuf(),
                [Guide25.GuideName] = Guide25.ToProtobuf(),
                [Guide26.GuideName] = Guide26.ToProtobuf(),
                [Guide27.GuideName] = Guide27.ToProtobuf(),
                [Guide28.GuideName] = Guide28.ToProtobuf(),
                [Guide29.GuideName] = Guide29.ToProtobuf(),
                [Guide30.GuideName] = Guide30.ToProtobuf(),
                [Guide31.GuideName] = Guide31.ToProtobuf(),
            };
            //因是对可遍历方法使用方法，请保证字段同步情况
            var pbGuide = new Auth.PbGuide
            {
                Guides = { guideContent }
            };

            return pbGuide;
        }
        
        public void Clear()
        {

        }
    }
}
