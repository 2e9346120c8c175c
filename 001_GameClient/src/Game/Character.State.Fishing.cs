/*
 * Drives a character's fishing animation with a small state machine whose moves are requested
 * through EnterState. Each accepted move first updates currentState, then invokes the old state's
 * leave action and the new state's enter action; requests the current state does not allow are
 * ignored. By default those actions set bools or a trigger on the Animator. Awake adds an
 * AnimatorCheckEnd component on the same Animator, and its clip-finished callback feeds the next
 * move back into EnterState, so cast and lift return to idle and harvest returns to None without
 * outside calls.
 */
using System;
using DG.Tweening;
using GameClient;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using XUI;

namespace Game
{
    /// <summary>
    /// 钓鱼状态机：
    /// 每个状态都有进入(Enter) 和 退出(Leave)
    /// </summary>
    public class CharacterFishingState : MonoBehaviour
    {
        /// <summary>
        /// 钓鱼动画
        /// </summary>
        public Animator animator;
        
        /// <summary>
        /// 钓鱼状态机
        /// </summary>
        public FishingState currentState;
        
        /// <summary>
        /// Fish动画 空闲状态 进入
        /// </summary>
        public Action OnFishIdleEnterAction;
        
        /// <summary>
        /// Fish动画 空闲状态 离开
        /// </summary>
        public Action OnFishIdleLeaveAction;
        
        /// <summary>
        /// Fish动画 抛竿 进入
        /// </summary>
        public Action OnFishCastEnterAction;
        
        /// <summary>
        /// Fish动画 抛竿 离开
        /// </summary>
        public Action OnFishCastLeaveAction;
        
        /// <summary>
        /// Fish动画 收杆
        /// </summary>
        public Action OnFishLiftEnterAction;
        
        /// <summary>
        /// Fish动画 收杆
        /// </summary>
        public Action OnFishLiftLeaveAction;
        
        /// <summary>
        /// Fish动画 收获
        /// </summary>
        public Action OnFishHarvestEnterAction;
        
        /// <summary>
        /// Fish动画 收获
        /// </summary>
        public Action OnFishHarvestLeaveAction;
        
        /// <summary>
        /// Added at runtime in Awake; reports when an Animator state's clip has finished so the
        /// machine can move on.
        /// </summary>
        private AnimatorCheckEnd animatorCheckEnd;
        
        private void Awake()
        {
            animatorCheckEnd = gameObject.AddComponent<AnimatorCheckEnd>();
            // The animator reference is copied once here, so it must already be assigned before
            // Awake (e.g. in the Inspector), and reassigning animator later does not update the
            // checker.
            animatorCheckEnd.animator = animator;
            
            //动画片段播放结束后离开状态
            animatorCheckEnd.OnAnimatorStateEnd += OnAnimatorStateEnd;
            // The default handlers are combined into the public delegates, so any handlers other
            // code adds run alongside these animator updates.
            OnFishIdleEnterAction += OnFishIdleEnter;
            OnFishIdleLeaveAction += OnFishIdleLeave;
            OnFishCastEnterAction += OnFishCastEnter;
            OnFishCastLeaveAction += OnFishCastLeave;
            OnFishLiftEnterAction += OnFishLiftEnter;
            OnFishLiftLeaveAction += OnFishLiftLeave;
            OnFishHarvestEnterAction += OnFishHarvestEnter;
            OnFishHarvestLeaveAction += OnFishHarvestLeave;
        }
        
        /// <summary>
        /// Maps finished clips back into transitions: fishCast goes to fishIdle, fishLift to
        /// fishIdle, fishHarvest to None; a clip with any other name changes nothing.
        /// </summary>
        private void OnAnimatorStateEnd(AnimatorStateInfo animatorStateInfo, AnimationClip clip)
        {
            if (clip.name.Equals("fishCast"))
            {
                EnterState(FishingState.fishIdle);
            }
            else if (clip.name.Equals("fishLift") && SubFishingDialog.Ins != null && !SubFishingDialog.Ins.floatSliderGrowing)
            {
                EnterState(FishingState.fishIdle);
            }
            else if (clip.name.Equals("fishHarvest"))
            {
                EnterState(FishingState.None);
            }
        }
        
        
        /// <summary>
        /// 状态机只考虑三件事情：
        /// 1）不要鬼畜状态，即首先需要一定要完成上一个已经处于的状态
        /// 2）状态必须有条件触发
        /// 3）状态存在循环依赖
        /// </summary>
        /// <param name="state"></param>
        public void EnterState(FishingState state)
        {
            switch (currentState)
            {
                // 状态：生成鱼饵，等待鱼儿咬钩 
                case FishingState.fishIdle:
                    //状态：收杆
                    if (state == FishingState.fishLift)
                    {
                        // currentState is updated before the leave and enter actions run, so
                        // handlers that read it already see the new state.
                        currentState = FishingState.fishLift;
                        OnFishIdleLeaveAction?.Invoke();
                        OnFishLiftEnterAction?.Invoke();
                    }
                    //状态：收获
                    else if (state == FishingState.fishHarvest)
                    {
                        currentState = FishingState.fishHarvest;
                        OnFishIdleLeaveAction?.Invoke();
                        OnFishHarvestEnterAction?.Invoke();
                    }
                    break;
                
                //状态：抛竿
                case FishingState.fishCast:
                    if (state == FishingState.fishIdle)
                    {
                        currentState = FishingState.fishIdle;
                        OnFishCastLeaveAction?.Invoke();
                        OnFishIdleEnterAction?.Invoke();
                    }
                    break;
                
                //状态：收杆
                case FishingState.fishLift:
                    //状态：生成鱼饵，等待鱼儿咬钩 
                    if (state == FishingState.fishIdle)
                    {
                        currentState = FishingState.fishIdle;
                        OnFishLiftLeaveAction?.Invoke();
                        OnFishIdleEnterAction?.Invoke();
                    }
                    //状态：收获
                    else if (state == FishingState.fishHarvest)
                    {
                        currentState = FishingState.fishHarvest;
                        OnFishLiftLeaveAction?.Invoke();
                        OnFishHarvestEnterAction?.Invoke();
                    }
                    break;
                
                //状态：收获
                case FishingState.fishHarvest:
                    // None has no enter action, so this move only runs the harvest leave handler.
                    if (state == FishingState.None)
                    {
                        currentState = FishingState.None;
                        OnFishHarvestLeaveAction?.Invoke();
                    }
                    break;
                
                case FishingState.None:
                    //状态：抛竿
                    if (state == FishingState.fishCast)
                    {
                        currentState = FishingState.fishCast;
                        OnFishCastEnterAction?.Invoke();
                    }
                    //状态：生成鱼饵，等待鱼儿咬钩 
                    else if (state == FishingState.fishIdle)
                    {
                        currentState = FishingState.fishIdle;
                        OnFishIdleEnterAction?.Invoke();
                    }
                    break;
            }
            
        }
        
        /// <summary>
        /// Fish动画 空闲状态 进入
        /// </summary>
        private void OnFishIdleEnter()
        {
            // Idle, Lift and Harvest are bools set true on enter and false on leave, so each stays
            // on for the whole state.
            animator.SetBool("Idle", true);
        }
        
        /// <summary>
        /// Fish动画 空闲状态 离开
        /// </summary>
        private void OnFishIdleLeave()
        {
            animator.SetBool("Idle", false);
        }
        
        /// <summary>
        /// Fish动画 抛竿 进入
        /// </summary>
        private void OnFishCastEnter()
        {
            // Cast is a trigger, which the Animator consumes when a transition uses it, so unlike
            // the bools it is not reset on leave.
            animator.SetTrigger("Cast");
        }
        
        /// <summary>
        /// Fish动画 抛竿 离开
        /// </summary>
        private void OnFishCastLeave()
        {
        }
        
        /// <summary>
        /// Fish动画 收杆
        /// </summary>
        private void OnFishLiftEnter()
        {
            animator.SetBool("Lift", true);
        }
        
        /// <summary>
        /// Fish动画 收杆
        /// </summary>
        private void OnFishLiftLeave()
        {
            animator.SetBool("Lift", false);
        }
        
        /// <summary>
        /// Fish动画 收获
        /// </summary>
        private void OnFishHarvestEnter()
        {
            animator.SetBool("Harvest", true);
        }
        
        /// <summary>
        /// Fish动画 收获
        /// </summary>
        private void OnFishHarvestLeave()
        {
            animator.SetBool("Harvest", false);
        }

    }
}
