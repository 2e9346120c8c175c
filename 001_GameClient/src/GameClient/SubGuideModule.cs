/*
 * Drives the sub-island tutorial guides one at a time within the current stage. InitData creates
 * the guide classes SubGuide1 to SubGuide11 by reflection and groups them by mapId in ascending id
 * order; the indexer and currentGuide look guides up in the current stage's group. InitJson and
 * InitProtobuf hook the finish and chat events, mark saved guides as done, then resume the
 * in-processing guide or advance to the next existing one. The current guide's Listener reaches
 * OnGuideEnter, which starts the guide when its trigger matches. The static GuideFinish event
 * leads to EndGuide, which closes the dialog, fires a story trigger, marks the guide done and
 * moves on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Auth;
using Google.Protobuf;
using UnityEngine;
using XPlugin.Data.Json;
using XPlugin.Data.JsonLiteDB;
using XPlugin.Security;
using XUI;

namespace GameClient
{
    public class SubGuideModule : BaseModule
    {
        public int currentGuideId;
        private int _inProcessingGuideId;
        /// <summary>
        /// Resolved against the current stage on every access, so it is null when that stage has no
        /// guide with currentGuideId.
        /// </summary>
        private SubGuide currentGuide => this[currentGuideId];

        public bool taskIconIsFlying = false;

        public int inProcessingGuideId
        {
            get { return _inProcessingGuideId; }
            // Every assignment marks this module for local save and upload, including the reset to
            // 0 in Clear.
            set
            {
                _inProcessingGuideId = value;
                Client.Ins.SetAndSaveLocalUploadTime(Client.Ins.SubGuide);
            }
        }

        public Dictionary<int, SubGuideActionBase> GuideActionList = new Dictionary<int, SubGuideActionBase>();
        public Dictionary<int, SortedDictionary<int, SubGuide>> GuideList = new Dictionary<int, SortedDictionary<int, SubGuide>>();
        private int stage => Client.Ins.SubIsland.CurrentStage;
        
        /// <summary>
        /// Ids of finished chats taken from the ChatEnd event's first argument; the set drops
        /// repeats.
        /// </summary>
        public HashSet<int> EndChatIdList = new HashSet<int>();

        public void InitData(JsonLiteDB db, JObject json, Action cb)
        {
            // If the created object is not a SubGuide, the as cast yields null and setting Id
            // throws. SortedDictionary keeps each stage's guides in ascending id order, which
            // CheckNextGuide's Last() and the FindLast in the save methods rely on.
            for (int i = 1; i < 12; i++)
            {
                var guide = Activator.CreateInstance(Util.GALTAVIOUtil.GetType("GameClient", "SubGuide" + i)) as SubGuide;
                guide.Id = i;
                if (GuideList.ContainsKey(guide.mapId))
                {
                    GuideList[guide.mapId].Add(i, guide);
                }
                else
                {
                    var gList = new SortedDictionary<int, SubGuide>();
                    gList.Add(i, guide);
                    GuideList.Add(guide.mapId, gList);
                }
            }
            // Invoked without a null check, so cb must not be null.
            cb.Invoke();
        }

        public void Ready()
        {
        }

        public void Destroy()
        {
        }

        /// <summary>
        /// Unhooks both events and resets Listener and HasDone on the guides of every stage, not
        /// only the current one.
        /// </summary>
        public void Clear()
        {
            GuideFinish.Remove(OnGuideEnd);
            SubIslandModule.ChatEnd.Remove(OnChatEnd);
            foreach (var item in GuideList.Values)
            {
                foreach (var node in item.Values)
                {
                    node.Listener.RemoveAll();
                    node.HasDone = false;
                }
            }

            currentGuideId = 0;
            inProcessingGuideId = 0;
        }

        public void InitJson(JObject json)
        {
            // The handlers are registered before the early return, so events are hooked even when
            // the stage has no guides.
            GuideFinish.Register(OnGuideEnd);
            SubIslandModule.ChatEnd.Register(OnChatEnd);

            var gList = GetCurrentStageGuideList(stage);
            if (gList == null) return;

            var maxGuide = 0;
            if (json.IsValid)
            {
                maxGuide = json["done"].OptInt();
                inProcessingGuideId = json["processing"].OptInt();
            }

            // With done = 3 and processing = 0, guides 1–3 are marked done, currentGuideId becomes
            // 3, and CheckNextGuide moves it to the next existing id.
            foreach (var item in gList.Values)
            {
                if (item.Id <= maxGuide)
                {
                    item.HasDone = true;
                }
            }
            
            if (inProcessingGuideId != 0)
            {
                currentGuideId = inProcessingGuideId;   
            }
            else
            {
                currentGuideId = maxGuide;
                CheckNextGuide();   
            }
        }

        /// <summary>
        /// Mirrors InitJson, reading from protobuf; a null message leaves done at 0 and the
        /// in-processing id unchanged.
        /// </summary>
        public void InitProtobuf(ByteString msg)
        {
            GuideFinish.Register(OnGuideEnd);
            SubIslandModule.ChatEnd.Register(OnChatEnd);
            var gList = GetCurrentStageGuideList(stage);
            if (gList == null) return;
            var maxGuide = 0;
            if (msg != null)
            {
                var pb_guide = new PbSubGuide();
                pb_guide.MergeFrom(msg);
                maxGuide = pb_guide.Done;
                inProcessingGuideId = pb_guide.Processing;
            }

            foreach (var item in GetCurrentStageGuideList(stage).Values)
            {
                if (item.Id <= maxGuide)
                {
                    item.HasDone = true;
                }
            }
            
            if (inProcessingGuideId != 0)
            {
                currentGuideId = inProcessingGuideId;   
            }
            else
            {
                currentGuideId = maxGuide;
                CheckNextGuide();   
            }
        }

        public string ToJsonKey()
        {
            return "SubGuide";
        }

        /// <summary>
        /// Returns null when the stage has no guides. Otherwise "done" is the highest id marked
        /// done, or 0 if none.
        /// </summary>
        public JObject ToJsonValue()
        {
            var doneId = 0;
            if (GetCurrentStageGuideList(stage) == null) return null;
            var maxGuide = GetCurrentStageGuideList(stage).Values.ToList().FindLast(it => it.HasDone);
            if (maxGuide != null)
            {
                doneId = maxGuide.Id;
            }

            return new JObject {{"done", doneId}, {"processing", inProcessingGuideId}};
        }

        public IMessage ToProtobuf()
        {
            var doneId = 0;
            if (GetCurrentStageGuideList(stage) == null) return null;
            var maxGuide = GetCurrentStageGuideList(stage)?.Values.ToList().FindLast(it => it.HasDone);
            if (maxGuide != null)
            {
                doneId = maxGuide.Id;
            }

            return new PbSubGuide {Done = doneId, Processing = inProcessingGuideId};
        }

        public static ClientEvent GuideFinish = new ClientEvent();

        public static ClientEvent OnAddTask = new ClientEvent();

        public EDataType GetDataType()
        {
            return EDataType.SubIsland;
        }

        /// <summary>
        /// Returns null for a stage with no guides or an id not in that stage.
        /// </summary>
        public SubGuide this[int id]
        {
            get
            {
                if (GuideList.ContainsKey(stage))
                {
                    GuideList[stage].TryGetValue(id, out var guide);
                    return guide;
                }

                return null;
            }
        }

        /// <summary>
        /// Steps past ids missing from the stage until it finds a guide or reaches the last key.
        /// For guides 4, 5 and 9 with a current id of 5, it tries 6, 7 and 8, then starts listening
        /// to 9. Past the last key, currentGuide stays null.
        /// </summary>
        private void CheckNextGuide()
        {
            currentGuideId++;
            if (currentGuide != null)
            {
                StartListenGuide();
            }
            else
            {
                if (GuideList.ContainsKey(stage))
                {
                    if (currentGuideId < GuideList[stage].Last().Key)
                    {
                        CheckNextGuide();
                    }
                }
            }
        }

        private void StartListenGuide()
        {
            currentGuide.Listener.Register(OnGuideEnter);
        }
        
        /// <summary>
        /// The story trigger and listener removal use the finishing guide, so they must run before
        /// CheckNextGuide changes currentGuideId.
        /// </summary>
        private void EndGuide()
        {
            if (SingleUiBehaviour<SubGuideDialog>.Ins != null)
            {
                UIMod<UI.ModMenu>.Ins.Back(true);
            }
            
            Client.Ins.SubIsland.TriggerStory(SubStoryTriggerType.guideEnd, currentGuide.Id);
            currentGuide.Listener.Remove(OnGuideEnter);
            currentGuide.HasDone = true;
            CheckNextGuide();
        }

        /// <summary>
        /// The event arguments are passed to the guide's own checkTrigger to decide whether to
        /// start it.
        /// </summary>
        private void OnGuideEnter(ClientEvent e, params object[] args)
        {
            if (currentGuide.checkTrigger(args))
            {
                Client.Ins.SubIsland.subGuideMgr.StartGuide(currentGuide);
            }
        }

        private SortedDictionary<int, SubGuide> GetCurrentStageGuideList(int stageIndex)
        {
            GuideList.TryGetValue(stageIndex, out var list);
            return list;
        }

        private void OnGuideEnd(ClientEvent e, params object[] args)
        {
            EndGuide();
        }
        
        private void OnChatEnd(ClientEvent e, params object[] args)
        {
            EndChatIdList.Add((int) args[0]);
        }
    }

    /// <summary>
    /// Display and input settings for one guide step, with Clear methods that reset groups of
    /// fields.
    /// </summary>
    public class SubGuideParam
    {
        /// <summary>
        /// Directions of the guide arrow (SubGuideDialog.SetArrowState).
        /// </summary>
        public enum Arror
        {
            Left = 1,
            Up = 2,
            Right = 3,
            Down = 4,
            LeftUp = 5,
            RightUp = 6,
            RightDown = 7,
            LeftDown = 8,
        }

        /// <summary>
        /// ClearTarget sets this to 0, not back to the default 200.
        /// </summary>
        public int radius = 200;
        public Vector3 targetPos;
        public bool showBlackHole = true;
        public int spriteId;
        public GameObject targetObj;
        public string contentLocalizedKey;
        public Vector3 fingerStartPos;
        public Vector3 fingerEndPos;
        public bool showFinger;
        public Action ActClick;
        public Action ActPointerDown;
        public Action ActPointerUp;
        public Action ActPointerEnter;

        public Action ActPointerExit;
        public Action ActBeginDrag;
        public Action ActOnDrag;

        public Action ActEndDrag;
        public Vector3 GuideNodePos = Vector3.zero;

        public bool IsShowArrow;
        public void ClearShowFinger()
        {
            showFinger = false;
            fingerStartPos = Vector3.zero;
            fingerEndPos = Vector3.zero;
        }

        public void ClearImage()
        {
            spriteId = 0;
        }

        public void ClearContent()
        {
            contentLocalizedKey = null;
        }

        public void ClearAction()
        {
            ActClick = null;
            ActPointerDown = null;
            ActPointerUp = null;
            ActPointerEnter = null;
            ActPointerExit = null;
            ActBeginDrag = null;
            ActOnDrag = null;
            ActEndDrag = null;
        }

        public void ClearTarget()
        {
            targetObj = null;
            targetPos = Vector3.zero;
            radius = 0;
        }

        /// <summary>
        /// showBlackHole, GuideNodePos and IsShowArrow are not reset here.
        /// </summary>
        public void ClearAll()
        {
            ClearAction();
            ClearShowFinger();
            ClearImage();
            ClearContent();
            ClearTarget();
        }
    }
}
