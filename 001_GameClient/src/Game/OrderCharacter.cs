/*
 * Drives an order-taking character in the scene. Init binds its order info, either the special
 * character's or the one found by CharacterID, registers the Idle, IdleMove and Produce states and
 * starts in Idle. Every frame, Update advances the current state and re-syncs with the order
 * module: the Produce animation follows the order state, and the bubble is shown, hidden or
 * updated to match. A click, after the guide, UI and building checks pass, opens OrderDialog for
 * this character's info.
 */
using DG.Tweening;
using GameClient;
using Spine;
using UI;
using UnityEngine;
using XUI;

namespace Game
{
    public class OrderCharacter : SimpleFSM
    {
        public int CharacterID; //在order表格里的id
        public bool IsSpecialCharatcer; //是大工的角色
        /// <summary>
        /// Order info object from the order module, read every frame by RefreshOrderState.
        /// </summary>
        OrderCharacterInfo CharacterInfo;

        public OrderBubble orderBubble;
        public ParticleSystem FX_WorkSmoke;

        /// <summary>
        /// Declared with new and called by OrderManager through an OrderCharacter reference; it
        /// must run before Update, which reads the CharacterInfo set here.
        /// </summary>
        public new void Init()
        {
            if (IsSpecialCharatcer)
            {
                CharacterInfo = Client.Ins.Order.SpecialOrderCharacter;
            }
            else
            {
                CharacterInfo = Client.Ins.Order.GetOrederCharacterInfo(CharacterID);
            }

            // The smoke stays hidden until ProduceState shows it.
            FX_WorkSmoke.gameObject.SetActive(false);

            FSM_States.Add(CharacterAnimStateType.Idle, new IdleState(this));
            FSM_States.Add(CharacterAnimStateType.IdleMove, new IdleMoveState(this));
            FSM_States.Add(CharacterAnimStateType.Produce, new ProduceState(this));

            TransitionState(CharacterAnimStateType.Idle);

            RefreshOrderImage();
            RefreshOrderState();

        }

        void Update()
        {
            // This call is what advances the Idle timer and the IdleMove cycle for this character.
            FSM_CurrentState.OnUpdate();
            RefreshOrderState();
        }

        /// <summary>
        /// Special characters always use the special sprite; others change sprite only while queued
        /// and not Free, and otherwise keep their current sprite.
        /// </summary>
        public void RefreshOrderImage()
        {
            if (IsSpecialCharatcer)
            {
                orderBubble.img_OrderIcon.sprite = OrderManager.Ins.GetSpecialOrderSprite();
            }
            else if (CharacterInfo.IsInOrderQueue && CharacterInfo.OrderState != OrderCharacterState.Free)
            {
                OrderData orderData = Client.Ins.Order.GetOrderData(CharacterInfo.OrderID);
                orderBubble.img_OrderIcon.sprite = Utility.Ins.GetSpriteByResourcesID(orderData.SpriteID);
            }
        }

        public void RefreshOrderState()
        {
            // 不在订单列表
            if (!CharacterInfo.IsInOrderQueue)
            {
                orderBubble.Despawn();

                // 激活状态
                if (FSM_CurrentState == FSM_States[CharacterAnimStateType.Produce])
                {
                    TransitionState(CharacterAnimStateType.Idle);
                }

                return;
            }

            // 在订单列表
            Client.Ins.Order.RefreshCharacterState(CharacterInfo);

            // Called every frame while producing, so the character is pushed into Produce as soon
            // as the order state changes.
            if (CharacterInfo.OrderState == OrderCharacterState.Produce)
            {
                // 工作状态
                TransitionState(CharacterAnimStateType.Produce);
            }
            else
            {
                // 非工作状态
                if (FSM_CurrentState == FSM_States[CharacterAnimStateType.Produce])
                {
                    TransitionState(CharacterAnimStateType.Idle);
                }
            }

            switch (CharacterInfo.OrderState)
            {
                case OrderCharacterState.Free:
                    orderBubble.Despawn();
                    break;
                case OrderCharacterState.Ready:
                    orderBubble.Init();
                    // Remembers the red tip's previous visibility; the XOR below is true only when
                    // it changed, so the event fires once per change rather than every frame. For
                    // example, if the tip was off and the materials are now enough, the event
                    // fires once.
                    bool tmp = orderBubble.obj_RedTip.activeSelf;
                    orderBubble.obj_RedTip.SetActive(Client.Ins.Order.IsRawMaterialEnough(CharacterInfo.OrderID));
                    if (tmp ^ orderBubble.obj_RedTip.activeSelf) OrderModule.EventOnOrderStateChange?.Trigger();
                    orderBubble.SetHourglassState(false);
                    break;
                case OrderCharacterState.Produce:
                    orderBubble.Init();
                    orderBubble.obj_RedTip.SetActive(false);
                    orderBubble.SetHourglassState(true);
                    break;
                case OrderCharacterState.Finish:
                    orderBubble.Despawn();
                    break;
                default:
                    break;
            }
        }

        public void OnCharacterClick()
        {
            // 引导中 可以点击老人进行订单合成
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0 && Client.Ins.Guide.Guide1.Step == 23)
            {
                // At this guide step the usual IsCanMove check is skipped, and only this camera
                // flag can block the click.
                if (Client.Ins.Guide.Guide1.MoveCameraCantClickSnow)
                {
                    return;
                }
                Debug.Log("引导点击人物");
            }
            else // 引导以外的情况 为防止重复点击需要置灰
            {
                if (!SmoothFollow.Ins.IsCanMove) { Debug.Log("重复点击"); return; }
            }

            // At guide step 30, clicks on characters are ignored entirely.
            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0 && Client.Ins.Guide.Guide1.Step == 30)
            {
                return;
            }


            // An overlaid main dialog or pending tasks block the click, except during a guide.
            if (UI.ModMenu.Ins.IsOverlayMainDialog() || ModTask.Ins.Count > 0)
            {
                if (!Client.Ins.Guide.IsGuiding)
                {
                    return;
                }
            }

            // 建造中不能点击
            if (!IsSpecialCharatcer && Client.Ins.TerrainBuilding.GetTerrainBuildingInfoByCharacterID(CharacterID).BuildingState != TerrainBuildingState.HaveNPC)
            {
                return;
            }

            // 点击在UI上 不行
            if (InputManager.Ins.IsTouchOnUI)
            {
                return;
            }

            // 点击角色后隐藏浮空文字
            if (SingleUiBehaviour<BlackTipMask>.Ins)
            {
                SingleUiBehaviour<BlackTipMask>.Ins.CloseDialog();
            }

            if (TipsManager.Ins)
            {
                TipsManager.Ins.DespawnUITip();
            }

            // Reached only after every guard above has passed.
            OrderDialog.Show(CharacterInfo);
        }
    }
}
