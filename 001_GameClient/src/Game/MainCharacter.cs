/*
 * Shows the main character's finished orders as tips spread on an arc around orderCircleCenter and
 * turns a tap on a tip into an eat sequence. Init wires each tip to its slot, registers the Idle,
 * IdleMove and Eat states and starts in Idle; OrderManager calls it from Start. RefreshOrderList
 * rebuilds the tips from the order module's finished queue. EatOrder validates the tapped slot,
 * spawns rewards and updates order, pass-card and stamina data, then hands off to the EatOrderAnim
 * coroutine, which ends by clearing isEatting and refreshing the list.
 */
using DG.Tweening;
using GameClient;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{

    public class MainCharacter : SimpleFSM
    {
        /// <summary>
        /// Fixed pool of tip objects; slots beyond the current finished-order count are hidden
        /// rather than destroyed.
        /// </summary>
        public OrderFinishTip[] FinishTips;
        public OrderEatBubble EatBubble;
        /// <summary>
        /// Snapshot taken by the last successful RefreshOrderList; a tip's index points into this
        /// list.
        /// </summary>
        List<OrderCharacterInfo> FinishOrderList;
        /// <summary>
        /// True from the start of EatOrder until EatOrderAnim finishes; while set, RefreshOrderList
        /// returns early, so tip indices keep matching FinishOrderList during the animation.
        /// </summary>
        public bool isEatting;

        /// <summary>
        /// Stamina rolled in EatOrder and read later by EatOrderAnim to decide whether to show the
        /// stamina effect.
        /// </summary>
        int subStamina;

        public Transform orderCircleCenter;
        public float orderCircleRadius;
        public const float SingleAngle = 40f; //每个订单icon之间的角度

        /// <summary>
        /// Declared with new, so it runs only when called through a MainCharacter reference, as
        /// OrderManager does.
        /// </summary>
        public new void Init()
        {
            //订单初始化
            for (int i = 0; i < FinishTips.Length; i++)
            {
                // Each tip stores its slot index, so its click maps back to EatOrder with the
                // matching FinishOrderList position.
                FinishTips[i].Init(this, i);
            }

            isEatting = false;
            EatBubble.gameObject.SetActive(false);
            RefreshOrderList();

            // The states must be registered before the first TransitionState call below can find
            // Idle.
            FSM_States.Add(CharacterAnimStateType.Idle, new IdleState(this));
            FSM_States.Add(CharacterAnimStateType.IdleMove, new IdleMoveState(this));
            FSM_States.Add(CharacterAnimStateType.Eat, new EatState(this));
            //一开始就是站立动画
            TransitionState(CharacterAnimStateType.Idle);
        }

        public void RefreshOrderList()
        {
            if (isEatting)
            {
                Debug.Log("正在吃订单，无法刷新完成订单显示");
                return;
            }
            FinishOrderList = Client.Ins.Order.GetFinishCharacterInfoInQueue();
            int num = FinishOrderList.Count;
            // The arc is centred on 90 degrees (straight up); for example, num = 3 gives
            // startAngle = 90 + 40 * 2 / 2 = 130, so the tips sit at 130, 90 and 50 degrees, while
            // num = 1 places a single tip at 90.
            float startAngle = 90 + SingleAngle * (num - 1) / 2f;
            for (int i = 0; i < FinishTips.Length; i++)
            {
                if (i < num)
                {
                    FinishTips[i].gameObject.SetActive(true);
                    FinishTips[i].transform.localScale = Vector3.one;
                    float rad = (startAngle - SingleAngle * i) / 180f * Mathf.PI;
                    // The tip is placed on a circle of radius orderCircleRadius in the XY plane,
                    // keeping the centre's z.
                    FinishTips[i].transform.position = orderCircleCenter.position + new Vector3(orderCircleRadius * Mathf.Cos(rad), orderCircleRadius * Mathf.Sin(rad));
                    // Special characters show the shared special-order sprite; all other orders
                    // look up their sprite through the order table.
                    if (FinishOrderList[i].IsSpeicalCharacter)
                    {
                        FinishTips[i].img_OrderIcon.sprite = OrderManager.Ins.GetSpecialOrderSprite();
                    }
                    else
                    {
                        OrderData myData = Client.Ins.Order.GetOrderData(FinishOrderList[i].OrderID);
                        FinishTips[i].img_OrderIcon.sprite = Utility.Ins.GetSpriteByResourcesID(myData.SpriteID);
                    }
                }
                else
                {
                    FinishTips[i].gameObject.SetActive(false);
                }
            }
        }

        #region 订单吃

        //吃订单
        public void EatOrder(int index)
        {
            // Outside the guide, taps are ignored while SmoothFollow.IsCanMove is false, which
            // other code, such as MineralSpeedCampDialog while it is shown, uses to mark the
            // screen as busy.
            if (!Client.Ins.Guide.IsGuiding && !SmoothFollow.Ins.IsCanMove)
            {
                Debug.Log("重复点击");
                return;
            }

            // Guards against a second tap on an order that already left the Finish state during
            // this refresh cycle.
            if (FinishOrderList[index].OrderState != OrderCharacterState.Finish)
            {
                Debug.Log("已经吃过了，重复点击");
                return;
            }

            int emptyCount = GameManager.Ins.EmptyGrids.Count;
            OrderData data = Client.Ins.Order.GetOrderData(FinishOrderList[index].OrderID);
            // Each reward needs its own empty grid; for example, 3 rewards with 2 empty grids
            // shows the tip and returns before any state changes.
            if (emptyCount < data.RewardID.Count)
            {
                global::CommonTip.Show(LocalizedUtil.T("GAME_BASEMINE_GETREWARDS"));
                return;
            }

            Debug.Log("开始吃订单" + index);
            // Set before any rewards are created, so no refresh can reshuffle the tips during the
            // sequence.
            isEatting = true;

            TransitionState(CharacterAnimStateType.Eat, true);

            for (int i = 0; i < data.RewardID.Count; i++)
            {
                MergeForestItemData itemData = Client.Ins.MergeForest.GetItemDataFromIdMap(data.RewardID[i]);
                // Each reward id is resolved to an item type and level and created starting from
                // the tapped tip's world position.
                GameManager.Ins.CreateNewItem(itemData.itemType, itemData.level, GameManager.Ins.GetGridInSameTypeAndLevel(itemData.itemType, itemData.level, null), FinishTips[index].transform.position, true, 3f, false);
            }

            // The order module is told only after all rewards have been spawned.
            Client.Ins.Order.EatOrder(FinishOrderList[index]);

            FinishTips[index].anim_OrderFinish.SetBool("IsEating", true);

            if (Client.Ins.PassCardModule.GoldenTicketType == GoldenTicketType.Order)
            {
                Client.Ins.PassCardModule.AddPassCardScore(data.Score);
            }

            if (Client.Ins.Guide.Guide23.isEnd)
            {
                // The integer Random.Range excludes its upper bound, so the +1 makes Land2PhyUp
                // reachable; for example, 2 and 4 yield 2, 3 or 4.
                subStamina = UnityEngine.Random.Range(data.Land2PhyLower, data.Land2PhyUp + 1);
                Client.Ins.SubPlayer.AddEnergy(subStamina);
            }
            else
            {
                // Zero makes EatOrderAnim skip the stamina effect.
                subStamina = 0;
            }

            // Only the tapped tip stays visible, and it shrinks to nothing over 0.5 seconds.
            for (int i = 0; i < FinishTips.Length; i++)
            {
                FinishTips[i].gameObject.SetActive(i == index);
            }

            FinishTips[index].transform.DOScale(0, 0.5f);

            StartCoroutine(EatOrderAnim(index));
        }

        private IEnumerator EatOrderAnim(int index)
        {
            UI.AudioManager.Ins.SfxPlayer.Play(UI.AudioManager.Ins.Bubble);
            EatBubble.gameObject.SetActive(true);
            EatBubble.Init();
            EatBubble.PlayAnim();

            // The bubble plays for 2.5 seconds, and the whole sequence takes about 3 seconds
            // before the list refreshes.
            yield return new WaitForSeconds(2.5f);

            EatBubble.Despawn();
            UI.AudioManager.Ins.SfxPlayer.Play(UI.AudioManager.Ins.Shu);

            if (Client.Ins.Guide.IsGuiding && Client.Ins.Guide.NowGuidingBigStep == 0)
            {
                Client.Ins.Guide.Guide1.UpStep(1);
                Client.Ins.Guide.Guide1.CheckGuide();
            }

            if (subStamina > 0)
            {
                FX.EffectManager.Ins.ShowSubStaminaEffect(FinishTips[index].transform, subStamina, true, () =>
                {
                    SubPlayerModule.EventOnRefreshStamina?.Trigger();
                    UI.AudioManager.Ins.SfxPlayer.Play(UI.AudioManager.Ins.lockBreak);
                });
            }

            yield return new WaitForSeconds(0.5f);
            Debug.Log("订单吃完了" + index);

            TaskEvent.EventOnEatOrder?.Trigger();
            // isEatting must be cleared before RefreshOrderList, otherwise the refresh would
            // return early and the eaten tip would stay.
            isEatting = false;
            FinishTips[index].anim_OrderFinish.SetBool("IsEating", false);
            RefreshOrderList();
        }



        #endregion

        private void OnDrawGizmos()
        {
            // Editor-only helper that draws the circle the order tips are placed on.
            Gizmos.DrawWireSphere(orderCircleCenter.position, orderCircleRadius);
        }

    }

}
