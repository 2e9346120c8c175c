/*
 * Builds a state machine from every FSMState component on this object and its children when it
 * starts, begins in the menu state, and lets states request transitions through SetTransition.
 */
using UnityEngine;
using YUtil.YFSM.FsmSystem;

/// <summary>
/// 此脚本挂在place Holder上，加载在根状态机上。
/// 分别有几个状态：游戏结束，暂停，进入游戏，
/// </summary>
public class Control : MonoBehaviour
{
    private FSMSystem fsm;


    private void Start()
    {
        MakeFsm();

    }


    private void FixedUpdate()
    {

    }

    /// <summary>
    /// 状态转换接口
    /// </summary>
    /// <param name="t"></param>
    public void SetTransition(Transition t)
    {
        fsm.PerformTransition(t);
    }

    /// <summary>
    /// 构造状态机的方法
    /// </summary>
    private void MakeFsm()
    {
        fsm = new FSMSystem();

        // GetComponentsInChildren also returns components on this object itself, so states may sit
        // here or on any child.
        FSMState[] states = GetComponentsInChildren<FSMState>();
        foreach (FSMState state in states)
        {
            fsm.AddState(state);
        }

        MenuState mState = GetComponentInChildren<MenuState>();

        //初始状态是菜单状态
        fsm.SetCurrentState(mState);
    }
}
