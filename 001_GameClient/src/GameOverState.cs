/*
 * Defines the game-over state, which sets only its ID.
 */
using UnityEngine;
using YUtil.YFSM.FsmSystem;

public class GameOverState : FSMState
{
    private void Awake()
    {
        stateID = StateID.GameOver;
    }
}
