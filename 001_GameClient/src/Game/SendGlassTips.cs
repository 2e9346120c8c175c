/*
 * Minimal tip: RefreshInfo activates the object, and Despawn deactivates it without calling the
 * base Despawn.
 */
using UnityEngine;

namespace Game
{
    public class SendGlassTips : SingletonTips
    {
        public void RefreshInfo()
        {
            gameObject.SetActive(true);
        }

        public override void Despawn()
        {
            gameObject.SetActive(false);
        }
    }
}
