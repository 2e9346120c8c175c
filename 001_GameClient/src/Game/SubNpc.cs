/*
 * NPC in the scene. Its canvas shows a texture of the model as filmed by the NPC's camera, while
 * AILerp moves it along a path and rotates the model. Init must run once after creation to wire
 * the texture, camera, behaviour and model; InitInfo then applies saved state. Moves store a
 * one-shot callback that runs on arrival, after which the saved info is refreshed. Bubble methods
 * that change currentBubbleType and currentBubbleIconItemId also refresh the saved info, which
 * NpcInfo.RefreshInfo reads from those fields.
 */
using DG.Tweening;
using GameClient;
using Pathfinding;
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Util;
using static GameClient.SubEventActionBase;

namespace Game
{
    public class SubNpc : MonoBehaviour
    {
        public int NpcId;

        public RawImage rawImage;

        public Canvas canvas;

        public CanvasGroup canvasGroup;

        public AILerp aILerp;

        public NpcBehaviour npcBehavior;

        /// <summary>
        /// Pending arrival callback from MoveTo or SpecialMoveTo. A later move with a null callback
        /// keeps the earlier one.
        /// </summary>
        private Action moveCb;

        public NpcBubbleManager bubbleManager;

        [NonSerialized]
        public GameObject Model;

        public Action onHide;

        public Action<NpcInfo> onInitInfo;

        private NpcInfo npcInfo => Client.Ins.SubIsland.GetNpcInfo(NpcId);

        /// <summary>
        /// Set by SpecialMoveTo. It stops arrival from switching the animation back to idle.
        /// </summary>
        private bool specialWalk;

        /// <summary>
        /// The bubble recorded for saving; Null means none.
        /// </summary>
        public SubNpcBubbleType currentBubbleType = SubNpcBubbleType.Null;

        public int currentBubbleIconItemId;

        /// <summary>
        /// NpcId must already be set on the prefab, because the behaviour is initialised with it.
        /// onHide and onInitInfo forward to the behaviour.
        /// </summary>
        public void Init(RenderTexture tex, Camera worldCam, GameObject model)
        {
            rawImage.texture = tex;
            canvas.worldCamera = worldCam;
            npcBehavior = GetComponent<NpcBehaviour>();
            npcBehavior.Init(NpcId, model.GetComponent<NpcState>());
            onHide = npcBehavior.Hide;
            onInitInfo = npcBehavior.OnInitInfo;
            InitaILerp(model);
            bubbleManager.Init(this);
        }

        public void InitInfo(NpcInfo info)
        {
            transform.position = info.Pos;
            Model.transform.rotation = info.Rotation;
            npcBehavior.AngryValue = info.Angry;
            npcBehavior.CanAttack = info.CanAttack;

            // A Null type shows nothing. Any other type goes through ShowBubble, which also stores
            // the fields and refreshes the saved info.
            if (info.bubbleInfo.type != SubNpcBubbleType.Null)
            {
                ShowBubble(info.bubbleInfo.type, info.bubbleInfo.itemId);
            }

            onInitInfo?.Invoke(info);
        }

        private void Update()
        {
            if (Input.GetMouseButtonDown(0))
            {
            }
        }

        /// <summary>
        /// Called from Init and again from OnEnable. Removing each handler before adding it keeps
        /// it registered only once after repeated calls.
        /// </summary>
        public void InitaILerp(GameObject model)
        {
            Model = model;
            if (Model != null)
            {
                Model.transform.localEulerAngles = new Vector3(0, 180, 0);
                aILerp.rotateObj = Model.transform;

                aILerp.onReachDestination -= OnTargetReached;
                aILerp.onCalcRotation -= OnCalcRotation;
                aILerp.onReachDestination += OnTargetReached;
                aILerp.onCalcRotation += OnCalcRotation;
            }
        }

        public void StopLerp()
        {
            aILerp.onReachDestination -= OnTargetReached;
            aILerp.onCalcRotation -= OnCalcRotation;
        }

        private void OnTargetReached()
        {
            // Only a normal walk that was still moving returns to idle; a special or already
            // stopped walk keeps its state.
            if (!specialWalk && aILerp.canMove)
            {
                npcBehavior.State.EnterState(NpcAniState.idle);
            }
            aILerp.canMove = false;
            // The callback is cleared before running so it fires once, and then the new position is
            // saved.
            var cb = moveCb;
            moveCb = null;
            cb?.Invoke();
            Client.Ins.SubIsland.RefreshNpcInfo(NpcId);
        }

        private void OnCalcRotation(Quaternion q)
        {
            Model.transform.rotation = q;
        }

        /// <summary>
        /// Starts a walk to target with the walk animation; arrival comes back through
        /// OnTargetReached.
        /// </summary>
        public void MoveTo(Vector3 target, Action cb = null)
        {
            if (cb != null)
            {
                moveCb = cb;
            }
            specialWalk = false;
            aILerp.canMove = true;
            aILerp.destination = target;
            npcBehavior.State.EnterState(NpcAniState.walk);
        }

        public void SpecialMoveTo(Vector3 target, Action cb = null)
        {
            if (cb != null)
            {
                moveCb = cb;
            }
            specialWalk = true;
            aILerp.canMove = true;
            aILerp.destination = target;
            npcBehavior.State.EnterState(NpcAniState.walk2);
        }

        private void LateUpdate()
        {
            // Recomputed every frame from the current world y, after that frame's movement.
            canvas.sortingOrder = Client.Ins.SubIsland.CalcSortingOrder(transform.position.y);
        }

        private void OnDisable()
        {
            StopLerp();
            // The camera is closed only while Client.Ins exists.
            if (Client.Ins != null)
                Client.Ins.SubIsland.SubNpcMgr.CloseCamera(NpcId);
        }

        private void OnEnable()
        {
            // Fetches the model and rehooks the path callbacks again, undoing what OnDisable
            // removed.
            var model = Client.Ins.SubIsland.SubNpcMgr.GetModel(NpcId);
            InitaILerp(model);
            Client.Ins.SubIsland.SubNpcMgr.OpenCamera(NpcId);
        }

        /// <summary> 显示气泡 (会写入存档) </summary>
        public void ShowBubble(SubNpcBubbleType type, int itemId = 0)
        {
            currentBubbleType = type;
            currentBubbleIconItemId = itemId;

            ShowBubble();
            // Refreshes after the fields are stored, because the saved info copies them.
            Client.Ins.SubIsland.RefreshNpcInfo(NpcId);
        }

        public void ShowBubble()
        {
            bubbleManager.ShowBubble(currentBubbleType, currentBubbleIconItemId);
        }

        /// <summary> 清除气泡(会写入存档) </summary>
        public void ClearBubble(SubNpcBubbleType type)
        {
            bubbleManager.ClearBubble(type);
            // The stored fields are cleared only when the cleared type is the current one; the
            // bubble for that type is hidden either way.
            if (type == currentBubbleType)
            {
                currentBubbleType = SubNpcBubbleType.Null;
                currentBubbleIconItemId = 0;
            }
            Client.Ins.SubIsland.RefreshNpcInfo(NpcId);
        }

        /// <summary> 隐藏所有气泡 (不会写入存档) </summary>
        public void HideAllBubbles()
        {
            bubbleManager.HideAllBubbles();
        }

        /// <summary> 清除所有气泡(会写入存档) </summary>
        public void CleanAllBubbles()
        {
            bubbleManager.HideAllBubbles();
            currentBubbleType = SubNpcBubbleType.Null;
            currentBubbleIconItemId = 0;
            Client.Ins.SubIsland.RefreshNpcInfo(NpcId);
        }

        /// <summary> 刷新 icon </summary>
        private void RefreshItem(SubNpcBubbleType type, int itemId)
        {
            bubbleManager.RefreshItem(type, itemId);
        }

        public IEnumerator Fade(FadeType type, float duration)
        {
            // The FadeType value is cast to float as the target alpha. The canvas fade runs
            // alongside the behaviour's fade, and the coroutine ends once both finish.
            var t = canvasGroup.DOFade((float)type, duration);
            yield return npcBehavior.Fade(type, duration);
            yield return t.WaitForCompletion();

        }

        public void Hide()
        {
            // Alpha is set at once, with no tween.
            canvasGroup.alpha = 0;
            HideAllBubbles();
            onHide?.Invoke();
        }

        public void StopMove()
        {
            aILerp.canMove = false;
            // Unlike arrival, this runs the pending callback without clearing it or refreshing the
            // saved info.
            moveCb?.Invoke();
        }
    }
}
