/*
 * Drives the game's top-level flow with a finite state machine that has a menu state and a play
 * state. OnInit is a coroutine: it creates the machine with this module as owner, starts it in
 * GameMenuState and yields one frame. While in the menu, a left mouse press fires event 1 on the
 * machine and then switches to GamePlayState, which only logs on entry.
 */
using System.Collections;
using System.Collections.Generic;
using BigHead;
using BigHead.Fsm;
using UnityEngine;
using _Game.GameModule_old;
using YUtil.ModCtrl;

public class GameStateCtrl : BigHeadModule
{
    private int fsmId;

    //游戏事件Enu
    private enum GameStateEventId
    {
        None = 0,
        CubeFsmEventTest01 = 1,
        CubeFsmEventTest02 = 2,
        CubeFsmEventTest03 = 3,
    }

    private IFsm<GameStateCtrl> _fsm;

    internal override IEnumerator OnInit()
    {
        _fsm = ModFsm.FsmManager.CreateFsm(this, new GameMenuState(), new GamePlayState());
        //游戏状态机初始状态
        _fsm.Start<GameMenuState>();
        yield return null;
    }

    internal override void OnUpdate(float elapseSeconds, float realElapseSeconds)
    {
    }

    internal override void Shutdown()
    {
    }

    //游戏状态类
    private class GameMenuState : GameStateBase
    {
        #region Unity周期函数

        protected internal override void OnEnter(IFsm<GameStateCtrl> fsm)
        {
            base.OnEnter(fsm);
            Debug.Log($"GameMenuState...Enter...");

        }

        protected internal override void OnLeave(IFsm<GameStateCtrl> fsm, bool isShutdown)
        {
            base.OnLeave(fsm, isShutdown);
        }

        protected internal override void OnUpdate(IFsm<GameStateCtrl> fsm, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(fsm, elapseSeconds, realElapseSeconds);

            // GetMouseButtonDown is true only on the frame the button goes down, so one click
            // makes one transition.
            if (Input.GetMouseButtonDown(0))
            {
                fsm.FireEvent(this, (int)GameStateEventId.CubeFsmEventTest01);
                ChangeState<GamePlayState>(fsm);
            }
        }

        #endregion
    }

    private class GamePlayState : GameStateBase
    {
        #region Unity周期函数

        protected internal override void OnEnter(IFsm<GameStateCtrl> fsm)
        {
            base.OnEnter(fsm);
            Debug.Log($"CubeLeftRightState...Enter");
        }

        #endregion
    }
}
