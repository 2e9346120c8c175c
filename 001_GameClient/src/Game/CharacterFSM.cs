/*
 * Tracks one character's current animation state and turns named events into state changes,
 * raising a leave callback for the old state and an enter callback for the new one. Callers push
 * events through processEvent. Each state accepts only a fixed set of events and silently ignores
 * the rest, so an unexpected event leaves both the state and every subscriber untouched.
 * Subscribers are plain C# events that are checked for null before each call, so a state with no
 * handler still changes. The machine starts in Idle without raising any callback, and lastState
 * records the state just left on each transition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game
{
    /// <summary>
    /// Holds no timers and no references to Unity objects. Every change happens synchronously
    /// inside processEvent, on whichever thread calls it.
    /// </summary>
    public class CharacterFSM
    {
        /// <summary>
        /// Events 0 to 13 have fixed values and the rest are numbered on from there, so
        /// CutDown_start is 14, Attack is 23 and LeaveStandIdle is 26. Inserting a member anywhere
        /// in the implicit run shifts the value of every member after it.
        /// </summary>
        public enum Event
        {
            Death = 0,
            Enemy_miss = 1,
            Hit = 2,
            Hit_over = 3,
            Find_enemy = 4,
            Reach_attack_range= 5,
            Reach_position = 6,
            Repel= 7,
            Repel_over= 8,
            Run_to_position= 9,
            Skill_end= 10,
            Stun= 11,
            Stun_over= 12,
            Use_skill= 13,
            CutDown_start,
            CutDown_end,
            Soil_start,
            Soil_end,
            Fire_start,
            Fire_end,
            Jump_start,      // 所有角色一起跳跃
            Jump_end,     // 跳跃动画结束，播跳跃下落动
            Jump_leave,     // 下落动画结束，转为idle动画
            Attack,    // 普通攻击
            Attack_over,    // 普通攻击结束
            EnterStandIdle, // 进入待机状态，几秒之后才能进入
            LeaveStandIdle, // 离开待机状态
                
        }

        /// <summary>
        /// Every value is given explicitly, so reordering members does not change any number. The
        /// default value of a State field is Attack, because Attack is 0.
        /// </summary>
        public enum State
        {
            Attack = 0,
            Death = 1,
            Hit = 2,
            Idle = 3,
            Repel = 4,
            Run = 5,
            Skill = 6,
            Stun = 7,
            CutDown = 8,
            Soil = 9,
            Fire=10,
            Jump=11,
            StandIdle=12,
        }
        
       /// <summary>
       /// Every callback receives the single object argument passed to processEvent, unchanged, or
       /// null when the caller gave none.
       /// </summary>
       public delegate void _OnAttackEnter(object obj);
        public event _OnAttackEnter OnAttackEnter;
        public delegate void _OnAttackLeave(object obj);
        public event _OnAttackLeave OnAttackLeave;
        public delegate void _OnDeathEnter(object obj);
        public event _OnDeathEnter OnDeathEnter;
        public delegate void _OnDeathLeave(object obj);
        public event _OnDeathLeave OnDeathLeave;
        public delegate void _OnHitEnter(object obj);
        public event _OnHitEnter OnHitEnter;
        public delegate void _OnHitLeave(object obj);
        public event _OnHitLeave OnHitLeave;
        public delegate void _OnIdleEnter(object obj);
        public event _OnIdleEnter OnIdleEnter;
        public delegate void _OnIdleLeave(object obj);
        public event _OnIdleLeave OnIdleLeave;
        public delegate void _OnReachPos(object obj);
        public event _OnReachPos OnReachPos;
        public delegate void _OnRepelEnter(object obj);
        public event _OnRepelEnter OnRepelEnter;
        public delegate void _OnRepelLeave(object obj);
        public event _OnRepelLeave OnRepelLeave;
        public delegate void _OnRunEnter(object obj);
        public event _OnRunEnter OnRunEnter;
        public delegate void _OnRunLeave(object obj);
        public event _OnRunLeave OnRunLeave;
        public delegate void _OnSkillEnter(object obj);
        public event _OnSkillEnter OnSkillEnter;
        public delegate void _OnSkillLeave(object obj);
        public event _OnSkillLeave OnSkillLeave;
        public delegate void _OnStunEnter(object obj);
        public event _OnStunEnter OnStunEnter;
        public delegate void _OnStunLeave(object obj);
        public event _OnStunLeave OnStunLeave;
        
        
        public delegate void _OnCutDownEnter(object obj);
        public event _OnCutDownEnter OnCutDownEnter;
        public delegate void _OnCutDownLeave(object obj);
        public event _OnCutDownLeave OnCutDownLeave;
        /// <summary>
        /// The Soil events reuse the CutDown delegate types. Only the signature matters, so any
        /// handler taking one object fits.
        /// </summary>
        public event _OnCutDownEnter OnSoilEnter;
        public event _OnCutDownLeave OnSoilLeave;
        public delegate void _OnFireEnter(object obj);
        public event _OnFireEnter OnFireEnter;
        public delegate void _OnFireLeave(object obj);
        public event _OnFireLeave OnFireLeave;
        
        public delegate void _OnJumpEnter(object obj);

        public event _OnJumpEnter OnJumpEnter;
        
        /// <summary>
        /// OnJumpEnd is raised on Jump_end while the machine stays in Jump, between OnJumpEnter and
        /// OnJumpLeave.
        /// </summary>
        public delegate void _OnJumpEnd(object obj);

        public event _OnJumpEnd OnJumpEnd;
        public delegate void _OnJumpLeave(object obj);
        public event _OnJumpLeave OnJumpLeave;
        public delegate void _OnStandIdleEnter(object obj);
        public event _OnStandIdleEnter OnStandIdleEnter;
        public delegate void _OnStandIdleLeave(object obj);
        public event _OnStandIdleLeave OnStandIdleLeave;
        
        /// <summary>
        /// Read at the start of every processEvent call and changed only inside processEvent.
        /// </summary>
        private State _currentState;
        /// <summary>
        /// Set to the state being left just before each change. It starts equal to Idle, and after
        /// a Run-to-Run or Jump-to-Jump step it equals the current state.
        /// </summary>
        private State _lastState;
        /// <summary>
        /// Only stored and returned by the two accessors; processEvent neither reads nor writes it.
        /// Until setBackState is called it holds State.Attack, the enum's zero value.
        /// </summary>
        private State _backState;
        /// <summary>
        /// Events that, in StandIdle, drop the machine back to Idle and are then replayed so the
        /// Idle rules handle them. Each listed event has an Idle transition. While in StandIdle,
        /// any event outside this set other than LeaveStandIdle is ignored, for example Death or
        /// Repel.
        /// </summary>
        private HashSet<Event> leaveStandEventList = new HashSet<Event>()
        {
            Event.Attack, Event.Hit, Event.Stun,Event.CutDown_start,Event.Soil_start,
            Event.Fire_start,Event.Jump_start,Event.Run_to_position
        };

        /// <summary>
        /// Starts in Idle without raising any callback, so an owner that needs Idle's enter
        /// behaviour must trigger it itself.
        /// </summary>
        public CharacterFSM()
        {
            _currentState = State.Idle;
            _lastState = _currentState;
        }

        /// <summary>
        /// Returns the member's own name for each defined state, the same text as ToString, and
        /// "Unknown" for any other integer cast to State.
        /// </summary>
        public string stateName(State state)
        {
            switch (state)
            {
                case State.Attack:
                    return "Attack";
                case State.Death:
                    return "Death";
                case State.Hit:
                    return "Hit";
                case State.Idle:
                    return "Idle";
                case State.Repel:
                    return "Repel";
                case State.Run:
                    return "Run";
                case State.Skill:
                    return "Skill";
                case State.Stun:
                    return "Stun";
                case State.CutDown:
                    return "CutDown";
                case State.Jump:
                    return "Jump";
                case State.Soil:
                    return "Soil";
                case State.Fire:
                    return "Fire";
                case State.StandIdle:
                    return "StandIdle";
                default:
                    return "Unknown";
            }
        }

        public State currentState()
        {
            return _currentState;
        }

        public State lastState()
        {
            return _lastState;
        }

        public State getBackState()
        {
            return _backState;
        }

        /// <summary>
        /// Returns the value passed in so the call can be used inline.
        /// </summary>
        public State setBackState(State stat)
        {
            _backState = stat;
            return stat;
        }

        /// <summary>
        /// Dispatches on the current state and then on the event, running at most one transition
        /// per call; only StandIdle replays the event once. The usual order is the old state's
        /// leave callback, then _lastState, then _currentState, then the new state's enter
        /// callback. Leave handlers therefore still see the old state and enter handlers see the
        /// new one. A handler that calls processEvent again runs nested inside this call.
        /// </summary>
        public void processEvent(Event events, object obj = null)
        {
            switch (_currentState)
            {
                // Attack can be interrupted by Run_to_position, Death, Hit, Stun or Repel, and
                // ends normally on Attack_over.
                case State.Attack:
                    if (events == Event.Run_to_position)
                    {
                        if (OnAttackLeave != null)
                        {
                            OnAttackLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Run;
                        if (OnRunEnter != null)
                        {
                            OnRunEnter(obj);
                        }
                    }
                    else if (Event.Death == events)
                    {
                        if (OnAttackLeave != null)
                        {
                            OnAttackLeave(obj);
                        }
                        _lastState = _currentState;
                        // Death has no case in this switch, so once here every later event is
                        // ignored and the state stays Death for good.
                        _currentState = State.Death;
                        if (OnDeathEnter != null)
                        {
                            OnDeathEnter(obj);
                        }
                    }
                    else if (Event.Hit == events)
                    {
                        if (OnAttackLeave != null)
                        {
                            OnAttackLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Hit;
                        if (OnHitEnter != null)
                        {
                            OnHitEnter(obj);
                        }
                    }
                    else if (events == Event.Stun)
                    {
                        if (OnAttackLeave != null)
                        {
                            OnAttackLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Stun;
                        if (OnStunEnter != null)
                        {
                            OnStunEnter(obj);
                        }
                    }
                    else if (events == Event.Repel)
                    {
                        if (OnAttackLeave != null)
                        {
                            OnAttackLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Repel;
                        if (OnRepelEnter != null)
                        {
                            OnRepelEnter(obj);
                        }
                    }
                    else if (events == Event.Attack_over)
                    {
                        if (OnAttackLeave != null)
                        {
                            OnAttackLeave(obj);
                        }
                        _lastState = _currentState;
                        // Attack_over is the normal end of an attack and always returns to Idle.
                        _currentState = State.Idle;
                        if (OnIdleEnter != null)
                        {
                            OnIdleEnter(obj);
                        }
                    }
                    break;

                // Hit leaves only on Hit_over. Further Hit, Stun, Repel or Death events while in
                // Hit are ignored.
                case State.Hit:
                    if (events == Event.Hit_over)
                    {
                        if (OnHitLeave != null)
                        {
                            OnHitLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Idle;
                        if (OnIdleEnter != null)
                        {
                            OnIdleEnter(obj);
                        }
                    }
                    break;

                // Idle is the only state that can enter Attack, Jump or StandIdle, and it is where
                // every finished action returns.
                case State.Idle:
                    if (events == Event.Run_to_position)
                    {
                        if (OnIdleLeave != null)
                        {
                            OnIdleLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Run;
                        if (OnRunEnter != null)
                        {
                            OnRunEnter(obj);
                        }
                    }
                    else if (events == Event.Hit)
                    {
                        if (OnIdleLeave != null)
                        {
                            OnIdleLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Hit;
                        if (OnHitEnter != null)
                        {
                            OnHitEnter(obj);
                        }
                    }
                    else if (events == Event.Stun)
                    {
                        if (OnIdleLeave != null)
                        {
                            OnIdleLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Stun;
                        if (OnStunEnter != null)
                        {
                            OnStunEnter(obj);
                        }
                    }
                    else if (events == Event.Repel)
                    {
                        if (OnIdleLeave != null)
                        {
                            OnIdleLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Repel;
                        if (OnRepelEnter != null)
                        {
                            OnRepelEnter(obj);
                        }
                    }
                    else if (events == Event.CutDown_start)
                    {
                        _lastState = _currentState;
                        _currentState = State.CutDown;
                        if (OnCutDownEnter != null)
                        {
                            OnCutDownEnter(obj);
                        }
                    }
                    else if (events == Event.Soil_start)
                    {
                        if (OnIdleLeave != null)
                        {
                            OnIdleLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Soil;
                        if (OnSoilEnter != null)
                        {
                            OnSoilEnter(obj);
                        }
                    }
                    else if (events == Event.Fire_start)
                    {
                        if (OnIdleLeave != null)
                        {
                            OnIdleLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Fire;
                        if (OnFireEnter != null)
                        {
                            OnFireEnter(obj);
                        }
                    }
                    else if (events == Event.Jump_start)
                    {
                        if (OnIdleLeave != null)
                        {
                            OnIdleLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Jump;
                        if (OnJumpEnter != null)
                        {
                            OnJumpEnter(obj);
                        }
                    }else if (events == Event.Attack)
                    {
                        if (OnIdleLeave != null)
                        {
                            OnIdleLeave(obj);
                        }
                        _lastState = _currentState;
                        // Attack is entered only from Idle. A running character must first reach
                        // Idle through Reach_position or Reach_attack_range.
                        _currentState = State.Attack;
                        if (OnAttackEnter != null)
                        {
                            OnAttackEnter(obj);
                        }
                    }else if (events == Event.EnterStandIdle)
                    {
                        if (OnIdleLeave != null)
                        {
                            OnIdleLeave(obj);
                        }
                        _lastState = _currentState;
                        // EnterStandIdle is accepted only here. In any other state, including
                        // StandIdle itself, it is dropped.
                        _currentState = State.StandIdle;
                        if (OnStandIdleEnter != null)
                        {
                            OnStandIdleEnter(obj);
                        }
                    }

                    break;
                
                // Stun, Repel, Soil and Fire each accept only their own end event and always
                // return to Idle.
                case State.Stun:
                    if (events == Event.Stun_over)
                    {
                        if (OnStunLeave != null)
                        {
                            OnStunLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Idle;
                        if (OnIdleEnter != null)
                        {
                            OnIdleEnter(obj);
                        }
                    }
                    break;

                case State.Repel:
                    if (events == Event.Repel_over)
                    {
                        if (OnRepelLeave != null)
                        {
                            OnRepelLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Idle;
                        if (OnIdleEnter != null)
                        {
                            OnIdleEnter(obj);
                        }
                    }
                    break;
                
                // Run reacts to arrival, re-targeting, Hit, Repel and the CutDown, Soil and Fire
                // starts. Stun and Death have no branch here, so they are ignored while running.
                case State.Run:
                    if (events == Event.Reach_position)
                    {
                        if (OnRunLeave != null)
                        {
                            OnRunLeave(obj);
                        }
                        // Raised after OnRunLeave but before the state fields change, so its
                        // handlers still see Run as the current state.
                        if (OnReachPos != null)
                        {
                            OnReachPos(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Idle;
                        if (OnIdleEnter != null)
                        {
                            OnIdleEnter(obj);
                        }
                    }
                    else if (events == Event.Run_to_position)
                    {
                        // Re-targeting while running leaves Run and re-enters it. Subscribers get
                        // OnRunLeave followed by OnRunEnter, and _lastState becomes Run.
                        if (OnRunLeave != null)
                        {
                            OnRunLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Run;
                        if (OnRunEnter != null)
                        {
                            OnRunEnter(obj);
                        }
                    }
                    else if (events == Event.Reach_attack_range)
                    {
                        // Reaching attack range returns to Idle like Reach_position, but without
                        // raising OnReachPos.
                        if (OnRunLeave != null)
                        {
                            OnRunLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Idle;
                        if (OnIdleEnter != null)
                        {
                            OnIdleEnter(obj);
                        }
                    }
                    else if (events == Event.Hit)
                    {
                        if (OnRunLeave != null)
                        {
                            OnRunLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Hit;
                        if (OnHitEnter != null)
                        {
                            OnHitEnter(obj);
                        }
                    }
                    else if (events == Event.Repel)
                    {
                        if (OnRunLeave != null)
                        {
                            OnRunLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Repel;
                        if (OnRepelEnter != null)
                        {
                            OnRepelEnter(obj);
                        }
                    }
                    else if (events == Event.CutDown_start)
                    {
                        if (OnRunLeave != null)
                        {
                            OnRunLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.CutDown;
                        if (OnCutDownEnter != null)
                        {
                            OnCutDownEnter(obj);
                        }
                    }
                    else if (events == Event.Soil_start)
                    {
                        if (OnRunLeave != null)
                        {
                            OnRunLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Soil;
                        if (OnSoilEnter != null)
                        {
                            OnSoilEnter(obj);
                        }
                    }
                    else if (events == Event.Fire_start)
                    {
                        if (OnRunLeave != null)
                        {
                            OnRunLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Fire;
                        if (OnFireEnter != null)
                        {
                            OnFireEnter(obj);
                        }
                    }

                    break;
                
                case State.CutDown:
                    if (events == Event.CutDown_end)
                    {
                        if (OnCutDownLeave != null)
                        {
                            OnCutDownLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Idle;
                        if (OnIdleEnter != null)
                        {
                            OnIdleEnter(obj);
                        }
                    }else if (events == Event.Hit)
                    {
                        if (OnCutDownLeave != null)
                        {
                            OnCutDownLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Hit;
                        // Written to the Unity console as an error each time this path runs.
                        // OnCutDownLeave has already run, and the transition still completes.
                        Debug.LogError("CutDown->Hit!!!!");
                        if (OnHitEnter != null)
                        {
                            OnHitEnter(obj);
                        }
                    }
                    break;
                
                case State.Soil:
                    if (events == Event.Soil_end)
                    {
                        if (OnSoilLeave != null)
                        {
                            OnSoilLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Idle;
                        if (OnIdleEnter != null)
                        {
                            OnIdleEnter(obj);
                        }
                    }
                    break;
                
                case State.Fire:
                    if (events == Event.Fire_end)
                    {
                        if (OnFireLeave != null)
                        {
                            OnFireLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Idle;
                        if (OnIdleEnter != null)
                        {
                            OnIdleEnter(obj);
                        }
                    }
                    break;
                
                case State.Jump:
                    // Jump has two steps. Jump_end stays in Jump and raises only OnJumpEnd, with
                    // no leave callback, leaving both _lastState and _currentState as Jump;
                    // Jump_leave then exits to Idle.
                    if (events == Event.Jump_end)
                    {
                        _lastState = _currentState;
                        _currentState = State.Jump;
                        if (OnJumpEnd != null)
                        {
                            OnJumpEnd(obj);
                        }
                    }else if (events == Event.Jump_leave)
                    {
                        if (OnJumpLeave != null)
                        {
                            OnJumpLeave(obj);
                        }
                        _lastState = _currentState;
                        _currentState = State.Idle;
                        if (OnIdleEnter != null)
                        {
                            OnIdleEnter(obj);
                        }
                    }
                    break;
                
                case State.StandIdle:
                    // Here the state is switched to Idle before OnStandIdleLeave is raised, so its
                    // handlers already see Idle. For example, with Hit the state becomes Idle and
                    // OnStandIdleLeave runs. The replayed call then takes Idle's Hit branch,
                    // raising OnIdleLeave and OnHitEnter and ending with _lastState Idle and
                    // _currentState Hit. OnIdleEnter is never raised on this path.
                    if (leaveStandEventList.Contains(events))
                    {
                        _lastState = _currentState;
                        _currentState = State.Idle;
                        if (OnStandIdleLeave != null)
                        {
                            OnStandIdleLeave(obj);
                        }
                        // The replay cannot loop, because no event in the set leads from Idle back
                        // to StandIdle.
                        processEvent(events,obj);
                    }
                    else if (events == Event.LeaveStandIdle)
                    {
                        // LeaveStandIdle is the plain exit. It raises OnStandIdleLeave and then
                        // OnIdleEnter, so Idle's enter behaviour runs again.
                        _lastState = _currentState;
                        _currentState = State.Idle;
                        if (OnStandIdleLeave != null)
                        {
                            OnStandIdleLeave(obj);
                        }
                        if (OnIdleEnter != null)
                        {
                            OnIdleEnter(obj);
                        }
                    }
                    break;
            }
        }
    }
}
