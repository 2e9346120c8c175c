/*
 * A generic MonoBehaviour base that publishes the most recently awakened T through Ins and clears
 * Ins when that same instance is destroyed.
 */
using UnityEngine;

namespace YUtil.ModCtrl
{
    public class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        public static T Ins { get; private set; }

        protected virtual void Awake()
        {
            Ins = (T) this;
        }

        protected virtual void OnDestroy()
        {
            if (Ins == this)
            {
                Ins = null;
            }
        }
    }
}
