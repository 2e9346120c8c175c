/*
 * Base UI component with empty virtual hooks for pool spawn and despawn and for stack show, close,
 * pause and resume, so a subclass overrides only the hooks it needs.
 */
using UnityEngine;

namespace XUI
{
    public class UIBehaviour : MonoBehaviour, IUIPoolBehaviour, IUIStackBehaviour
    {
        #region IUIPoolBehaviour

        public virtual void OnUISpawned()
        {
        }

        public virtual void OnUIDespawn()
        {
        }

        #endregion

        #region IUIStackBehaviour

        public virtual void OnUIShow(params object[] args)
        {
        }

        public virtual void OnUIClose()
        {
        }

        public virtual void OnUIPause(bool cover)
        {
        }

        public virtual void OnUIResume(bool fromCover)
        {
        }

        #endregion
    }
}
