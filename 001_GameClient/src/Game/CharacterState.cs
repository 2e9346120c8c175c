/*
 * Binds one character's Animator to a CharacterFSM. Awake swaps the character's clips into an
 * override controller, creates the machine and subscribes handlers that flip Animator booleans and
 * show or hide tool objects. Notifications from the AnimatorCheckEnd component added here come
 * back through OnAnimatorStateEnd and become end events for the current state. Entering Idle
 * starts a ten-second repeating timer that pushes EnterStandIdle, and the end of the standIdle
 * clip pushes LeaveStandIdle, which re-enters Idle and restarts the timer. A string-keyed
 * dictionary also holds arbitrary per-character values.
 */
using System;
using System.Collections.Generic;
using GameClient;
using UnityEngine;

namespace Game
{
    public class CharacterState : MonoBehaviour
    {
        //获取角色状态
        public CharacterFSM.State currentState
        {
            // Reads straight from fsm, so it throws a NullReferenceException until Awake has
            // created the machine.
            get { return this.fsm.currentState(); }
        }

        //获取角色状态数据
        public T GetCustomValue<T>(string key, T opt)
        {
            object obj;
            // Returns opt when the key is absent. When the key is present, the stored object is
            // cast to T, which throws InvalidCastException if the boxed type differs, for example
            // an int stored and a long requested.
            if (this.CustomValue.TryGetValue(key, out obj))
            {
                return (T)obj;
            }

            return opt;
        }

        public void SetCustomValue(string key, object value)
        {
            // Overwrites an existing key or adds a new one, which has the same effect as assigning
            // through the indexer.
            if (this.CustomValue.ContainsKey(key))
            {
                this.CustomValue[key] = value;
                return;
            }

            this.CustomValue.Add(key, value);
        }

        //动画控制器
        public Animator animator;
        //角色死亡动画剪切
        public AnimationClip deathClip;
        //角色奔跑动画剪切
        public AnimationClip runClip;
        //角色出场动画剪切
        public AnimationClip ShowClip;
        //角色空闲动画剪切
        public AnimationClip idleClip;
        //角色待机动画剪切
        public AnimationClip standIdleClip;
        //角色攻击动画剪切
        public AnimationClip attackClip;
        /// <summary>
        /// doSkillEnd, doDeathEnd and DoRepelEnd are called from OnAnimatorStateEnd without null
        /// checks. Each must therefore be set before its state's animation can end.
        /// </summary>
        public System.Action doSkillEnd;
        public System.Action doIdleEnd;
        public System.Action doAttackEnd;
        public System.Action doDeathEnd;
        public System.Action DoRepelEnd;
        public AnimationClip cutDownClip;
        public AnimationClip soilClip;
        public AnimationClip fireClip;
        public Action DoCutDownEnd;
        
        public AnimationClip jumpClip;
        public AnimationClip jumpLoopClip;
        public AnimationClip jumpEndClip;
        public AnimationClip hitClip;
        [NonSerialized]  //阻止序列化
        public bool isHoldState;
        //角色死亡动画特效控制器
        public MonoBehaviour deathEffectController;

        public GameObject aex;
        public GameObject shovel;
        public GameObject torch;

        [NonSerialized] [EnumFlagAttribute] public CharacterUnion union;

        public CharacterFSM fsm;

        public Dictionary<string, object> CustomValue = new Dictionary<string, object>();
        private bool thisAnimAlreadyEnd=false;

        [NonSerialized]
        public AnimatorCheckEnd animatorCheckEnd;

        protected void Awake()
        {
            //添加动画检查组件
            animatorCheckEnd = this.gameObject.AddComponent<AnimatorCheckEnd>();
            animatorCheckEnd.animator = animator;
            animatorCheckEnd.OnAnimatorStateEnd += OnAnimatorStateEnd;
            //替换默认动画剪切
            RuntimeAnimatorController oldController = animator.runtimeAnimatorController;
            // The override keeps the base controller's states and transitions and swaps only
            // clips. Each key names a clip in the base controller, and the jumpDown slot takes
            // jumpEndClip.
            AnimatorOverrideController overrideController = new AnimatorOverrideController();
            overrideController.runtimeAnimatorController = oldController;
            overrideController["death"] = this.deathClip;
            overrideController["run"] = this.runClip;
            overrideController["attack"] = this.attackClip;
            overrideController["idle"] = this.idleClip;
            overrideController["standIdle"] = this.standIdleClip;
            overrideController["show"] = this.ShowClip;
            overrideController["cutDown"] = this.cutDownClip;
            overrideController["soil"] = this.soilClip;
            overrideController["fire"] = this.fireClip;
            overrideController["jump"] = this.jumpClip;
            overrideController["jumpLoop"] = this.jumpLoopClip;
            overrideController["jumpDown"] = this.jumpEndClip;
            overrideController["hit"] = this.hitClip;
            animator.runtimeAnimatorController = overrideController;
             //角色状态机
             this.fsm = new CharacterFSM();
             this.fsm.OnAttackEnter += this.OnAttackEnter;
             this.fsm.OnAttackLeave += this.OnAttackLeave;
             this.fsm.OnDeathEnter += this.OnDeathEnter;
             this.fsm.OnDeathLeave += this.OnDeathLeave;
             this.fsm.OnIdleEnter += this.OnIdleEnter;
             this.fsm.OnIdleLeave += this.OnIdleLeave;
             this.fsm.OnRunEnter += this.OnRunEnter;
             this.fsm.OnRunLeave += this.OnRunLeave;
             this.fsm.OnSkillEnter += this.OnSkillEnter;
             this.fsm.OnSkillLeave += this.OnSkillLeave;
             this.fsm.OnHitEnter += this.OnHitEnter;
             this.fsm.OnHitLeave += this.OnHitLeave;
             this.fsm.OnReachPos += this.OnReachPos;
             this.fsm.OnStunEnter += this.OnStunEnter;
             this.fsm.OnStunLeave += this.OnStunLeave;
             this.fsm.OnRepelEnter += this.OnRepelEnter;
             this.fsm.OnRepelLeave += this.OnRepelLeave;
             this.fsm.OnCutDownEnter += this.OnCutDownEnter;
             this.fsm.OnCutDownLeave += this.OnCutDownLeave;
             this.fsm.OnSoilEnter += this.OnSoilEnter;
             this.fsm.OnSoilLeave += this.OnSoilLeave;
             this.fsm.OnFireEnter += this.OnFireEnter;
             this.fsm.OnFireLeave += this.OnFireLeave;
             this.fsm.OnJumpEnter += this.OnJumpEnter;
             this.fsm.OnJumpEnd += this.OnJumpEnd;
             this.fsm.OnStandIdleEnter += this.OnStandIdleEnter;
             this.fsm.OnStandIdleLeave += this.OnStandIdleLeave;
        }

        void Start()
        {
            // Calls the Idle enter handler directly because the machine starts in Idle without
            // raising OnIdleEnter. This starts the stand-idle timer.
            OnIdleEnter(null); //设置默认状态
        }

        //动画播放完
        private void OnAnimatorStateEnd(AnimatorStateInfo animatorStateInfo,AnimationClip clip)
        {
            // Uses only the machine's current state and the finished clip's name. The name checks
            // keep an unrelated clip from ending the state; for example, in Attack only a clip
            // whose name starts with attack sends Attack_over.
            CharacterFSM.State currentState = fsm.currentState();
            switch (currentState)
            {
                case CharacterFSM.State.Attack:
                    if (clip.name.StartsWith("attack"  ))
                    {
                        this.fsm.processEvent(CharacterFSM.Event.Attack_over);
                    }
                     break;
                case CharacterFSM.State.Repel:
                    this.DoRepelEnd();
                    break;
                case CharacterFSM.State.Death:
                    this.doDeathEnd();
                    break;
                case CharacterFSM.State.Idle:
                    break;
                case CharacterFSM.State.Skill:
                    if (clip.name.StartsWith("skill"))
                    {
                        // Clears the five flags skill0 to skill4 before the skill end action runs.
                        for (int i = 0; i < 5; i++)
                        {
                            this.animator.SetBool("skill" + i, false); //关闭所有技能动画标记
                        }

                        this.doSkillEnd();
                    }
                    break;
                case CharacterFSM.State.Jump:
                    if (clip.name.Equals("jumpDown"))
                    {
                        this.fsm.processEvent(CharacterFSM.Event.Jump_leave);    
                    }
                    break;
                case CharacterFSM.State.Hit:
                    // While held, the end of the hit clip does not end Hit. In that case only
                    // UnHold sends Hit_over.
                    if (clip.name.Equals("hit") && !this.isHoldState)
                    {
                        this.fsm.processEvent(CharacterFSM.Event.Hit_over);
                    }
                    break;
                case CharacterFSM.State.StandIdle:
                    if (clip.name.Equals("standIdle"))
                    {
                        // Leaving after one play of the standIdle clip returns to Idle and
                        // restarts the ten-second timer through OnIdleEnter.
                        this.fsm.processEvent(CharacterFSM.Event.LeaveStandIdle);
                    }
                    break;
            }
        }


        private void OnDestroy()
        {
            
        }

        //判断角色当前状态
        public bool IsCurrentState(CharacterFSM.State state)
        {
            return this.fsm.currentState() == state;
        }

        /// <summary>
        /// 坚持打断技能状态
        /// </summary>
        public void Hold()
        {
            // The flag is set before Hit is sent so the end of the hit clip cannot send Hit_over
            // in between. Hit is accepted only from Attack, Idle, Run, CutDown or StandIdle;
            // elsewhere the flag is set but the state does not change.
            this.isHoldState = true;
            this.ProcessEvent(CharacterFSM.Event.Hit);
        }

        public void UnHold()
        {
            // Hit_over has an effect only in Hit. In any other state, only the flag is cleared.
            this.isHoldState = false;
            this.ProcessEvent(CharacterFSM.Event.Hit_over);
        }
        
        public void OnStandIdleEnter(object obj)
        {
            animator.SetBool("standIdle", true);
        }
        public void OnStandIdleLeave(object obj)
        {
            animator.SetBool("standIdle", false);
        }


        public void OnHitEnter(object obj)
        {
            animator.SetBool("hit", true);
        }

        public void OnHitLeave(object obj)
        {
            animator.SetBool("hit", false);
        }

        public void OnStunEnter(object obj)
        {
        }

        public void OnStunLeave(object obj)
        {
            // Plays the animator state named stand directly instead of clearing a flag, and
            // OnRepelLeave does the same.
            animator.Play("stand");
        }

        public void OnRepelEnter(object obj)
        {
        }

        public void OnRepelLeave(object obj)
        {
            animator.Play("stand");
        }

        public void OnAttackEnter(object obj)
        {
            animator.SetBool("attack", true);
        }

        public void OnAttackLeave(object obj)
        {
            animator.SetBool("attack", false);
            // Restores normal playback speed whenever an attack ends or is interrupted.
            animator.speed = 1;
        }

        public void OnDeathEnter(object obj)
        {
        }

        public void OnDeathLeave(object obj)
        {
            animator.ResetTrigger("death");
        }

        public void OnIdleEnter(object obj)
        {
            // The first call comes after 10 seconds and then every 10 seconds until OnIdleLeave
            // cancels it. The Idle-to-StandIdle transition raises OnIdleLeave, so the timer stops
            // once the character is standing idle.
            this.InvokeRepeating("EnterIdle", 10, 10);
        }

        public void OnIdleLeave(object obj)
        {
            this.CancelInvoke("EnterIdle");
        }

        public void OnRunEnter(object obj)
        {
            if (!this.animator.GetBool("run"))
            {
                this.animator.SetBool("run", true);
            }

            animator.SetBool("run", true);
        }

        public void OnRunLeave(object obj)
        {
            animator.SetBool("run", false);
        }

        public void OnCutDownEnter(object obj)
        {
            // Only the first enter shows the axe and sets the flag. A repeat enter while the flag
            // is already set changes nothing, and the soil and fire enters follow the same rule.
            if (!this.animator.GetBool("cutDown")) 
            {
                aex.SetActive(true);
                animator.SetBool("cutDown", true);
            }
        }

        /// <summary>
        /// Hides the axe, clears the flag and calls LaborEnd on Client.Ins.SubIsland. OnSoilLeave
        /// and OnFireLeave do the same with their own tool.
        /// </summary>
        public void OnCutDownLeave(object obj)
        {
            aex.SetActive(false);
            animator.SetBool("cutDown", false);
            Client.Ins.SubIsland.LaborEnd();
        }
        
        public void OnSoilEnter(object obj)
        {
            if (!this.animator.GetBool("soil"))
            {
                shovel.SetActive(true);
                animator.SetBool("soil", true);
            }
        }

        public void OnSoilLeave(object obj)
        {
            shovel.SetActive(false);
            animator.SetBool("soil", false);
            Client.Ins.SubIsland.LaborEnd();
        }
        
        
        public void OnFireEnter(object obj)
        {
            if (!this.animator.GetBool("fire"))
            {
                torch.SetActive(true);
                animator.SetBool("fire", true);
            }
        }

        public void OnFireLeave(object obj)
        {
            torch.SetActive(false);
            animator.SetBool("fire", false);
            Client.Ins.SubIsland.LaborEnd();
        }
        
        public void OnJumpEnd(object obj)
        {
            // Only clears the jump flag. The machine stays in Jump until the jumpDown clip ends
            // and OnAnimatorStateEnd sends Jump_leave.
            animator.SetBool("jump", false);
        }
        public void OnJumpEnter(object obj)
        {
            animator.SetBool("jump", true);
        }

        public void OnSkillEnter(object obj)
        {
        }

        public void OnSkillLeave(object obj)
        {
        }

        void OnReachPos(object obj)
        {
        }

        /// <summary>
        /// 对角色进行操作流程
        /// </summary>
        /// <param name="eventInfo"></param>
        /// <param name="otherInfo"></param>
        public void ProcessEvent(CharacterFSM.Event eventInfo, object otherInfo = null)
        {
            // Takes the same path as HandleServerEvent; both end in fsm.processEvent with the same
            // arguments.
            HandleServerEvent(eventInfo, otherInfo);
        }
        /// <summary>
        /// 处理后台的协议
        /// </summary>
        /// <param name="eventInfo">协议产生的事件</param>
        /// <param name="otherInfo">其它参数</param>
        public void HandleServerEvent(CharacterFSM.Event eventInfo, object otherInfo = null)
        {
            this.fsm.processEvent(eventInfo, otherInfo);
        }
        /// <summary>
        /// 攻击
        /// </summary>
        public void OnAttack()
        {
        }

        private void EnterIdle()
        {
            // Called by name through InvokeRepeating, so renaming this method stops the stand-idle
            // timer without any error. In any state other than Idle, the machine drops this event.
            this.fsm.processEvent(CharacterFSM.Event.EnterStandIdle);
        }
    }
}
