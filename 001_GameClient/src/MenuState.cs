/*
 * Defines the menu state, which moves to play on a left mouse click.
 */
using UnityEngine;
using YUtil.YFSM.FsmSystem;

public class MenuState : FSMState
{
    /// <summary>
    /// Must be set in the Inspector, since Reason calls it without a check.
    /// </summary>
    public Control Control;
    private void Awake()
    {
        stateID = StateID.Menu;
        AddTransition(Transition.MenuToPlay, StateID.Play); 
    }

    //进来菜单前要做什么事
    public override void DoBeforeEntering()
    {
        Debug.Log("Enter MenuState..");

    }

    public override void DoBeforeLeaving()
    {
        Debug.Log("Level MenuState..");
    }

    public override void Act()
    {
    }

    public override void Reason()
    {
        // GetMouseButtonDown is true only on the frame the press starts, so holding the button
        // requests the transition once.
        if (Input.GetMouseButtonDown(0))
        {
            Control.SetTransition(Transition.MenuToPlay); 
        }
    }
}
