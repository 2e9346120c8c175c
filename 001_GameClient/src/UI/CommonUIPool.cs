using UnityEngine;

namespace Poolings
{
    /// <summary>
    /// The shared pool of recycled UI items (guild chat lines, collect items...): one PelveLor.Pool
    /// on this object, made on first use when the scene gives none.
    /// </summary>
    public class CommonUIPool : Singleton<CommonUIPool>
    {
        [SerializeField] private PelveLor.Pool _pool;

        public PelveLor.Pool pool
        {
            get
            {
                if (_pool == null)
                {
                    _pool = GetComponent<PelveLor.Pool>();
                    if (_pool == null)
                        _pool = gameObject.AddComponent<PelveLor.Pool>();
                }
                return _pool;
            }
        }
    }
}
