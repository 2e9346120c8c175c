using UnityEngine;
using FX;
using System;

public class AutoDespawn : MonoBehaviour
{
    /// <summary>
    /// Seen in editor.
    /// 销毁时间
    /// </summary>
    public float destroyTime = 1f;

    public Action OnDespawn;

    /// <summary>
    /// Use this for initialization.
    /// </summary>
    public void Init(float time = 1f, Action cb = null)
    {
        destroyTime = time;
        // With a time of zero or less nothing is scheduled: no callback is stored and no despawn
        // happens.
        if (destroyTime > 0)
        {
            OnDespawn = cb;
            Invoke("DestroyPre", destroyTime);
        }
    }

    private void DestroyPre()
    {
        // The callback runs before the object is handed back to EffectManager3D.
        OnDespawn?.Invoke();
        EffectManager3D.Ins.DeSpawn(gameObject);

    }
}
