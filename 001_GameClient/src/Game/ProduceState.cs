/*
 * Loops the work animation, shows the owner's FX_WorkSmoke on entry and hides it on exit along
 * with a sound. If the owner is not an OrderCharacter, the as-cast yields null, the access throws,
 * and the catch only logs an error; on exit, the sound is then skipped as well. OnUpdate does
 * nothing.
 */
using GameClient;
using Spine;
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Produce状态
    /// </summary>
    public class ProduceState : IState
    {
        SimpleFSM manager;

        public ProduceState(SimpleFSM manager)
        {
            this.manager = manager;
        }

        public void OnEnter()
        {
            manager.spineCharacter.AnimationState.SetAnimation(0, "work", true);
            try
            {
                var smokeTarget = (manager as Game.OrderCharacter).FX_WorkSmoke;
                smokeTarget.gameObject.SetActive(true);
            }
            catch
            {
                Debug.LogError("未找到烟雾");
            }

        }

        public void OnExit()
        {
            try
            {
                var smokeTarget = (manager as Game.OrderCharacter).FX_WorkSmoke;
                smokeTarget.gameObject.SetActive(false);
                UI.AudioManager.Ins.SfxPlayer.Play(UI.AudioManager.Ins.CardTip);
            }
            catch
            {
                Debug.LogError("未找到烟雾");
            }
        }

        public void OnUpdate()
        {


        }
    }

}
