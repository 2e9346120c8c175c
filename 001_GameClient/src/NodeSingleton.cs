/*
 * A generic base class for MonoBehaviour singletons that survive scene loads. The last instance to
 * run Awake becomes Ins, and an instance clears Ins on destroy only if it still holds it.
 */
using UnityEngine;

public class NodeSingleton<T> : MonoBehaviour where T : NodeSingleton<T>
{
    protected static T _instance;
    public static T Ins => _instance;

    protected virtual void Awake()
    {
        // Each Awake overwrites the instance, so a later copy replaces an earlier one without
        // destroying it.
        _instance = (T)this;
        DontDestroyOnLoad(gameObject);
    }

    protected virtual void OnDestroy()
    {
        // The check stops an older copy being destroyed from clearing the current instance.
        if (_instance == this)
            _instance = null;
    }

    /// <summary>
    /// 销毁本节点
    /// </summary>
    public void OnDestroyNode()
    {
        Destroy(gameObject);
    }
}
