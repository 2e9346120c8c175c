/*
 * An empty base for FSM states whose owner type is GameStateCtrl.
 */
using BigHead.Fsm;

namespace _Game.GameModule_old
{
    public class GameStateBase : FsmState<GameStateCtrl>
    {
    }
}
