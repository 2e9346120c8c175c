using UnityEngine;

namespace Scripts.Util.Core
{
    /// <summary>
    /// Generic Singleton
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        #region Properties

        /// <summary>
        /// Gets the singleton instance.
        /// </summary>
        /// <value>The singleton instance.</value>
        public static T Instance { get; private set; }

        #endregion

        #region Unity methods

        /// <summary>
        /// Raises the awake event.
        /// </summary>
        protected virtual void Awake()
        {
            // Set singleton if not already assigned, else destroy this instance
            if (Instance == null) 
            {
                // The first instance to run Awake is kept. Subclasses that override Awake must
                // call base.Awake to register.
                Instance = (T) this;
            }
            else
            {
                // Destroys the whole GameObject of the duplicate, including its other components.
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Raises the destroy event.
        /// </summary>
        protected void OnDestroy()
        {
            // Destroy the game object if this is the singleton instance
            if (Instance == this)
            {
                // Acts only for the registered instance; duplicates are already handled in Awake.
                Destroy(gameObject);
            }
        }

        #endregion
    }
}
