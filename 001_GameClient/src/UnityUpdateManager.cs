/*
 * Gives non-MonoBehaviour objects a per-frame call. They register through IUpdate with a manager
 * that survives scene loads, and its Update calls OnUpdate on each registered object; the set
 * ignores duplicate registrations.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IUpdate
{
    void OnUpdate();
}

public class UnityUpdateManager : MonoBehaviour
{
    /// <summary>
    /// The first manager to wake becomes Ins. Later ones are not assigned, though they are still
    /// kept across scene loads.
    /// </summary>
    public static UnityUpdateManager Ins;
    private HashSet<IUpdate> _updateList = new HashSet<IUpdate>();

    private void Awake()
    {
        if (Ins == null)
        {
            Ins = this;
        }
        DontDestroyOnLoad(this.gameObject);
    }

    public void AddUpdate(IUpdate call)
    {
        if (!_updateList.Contains(call))
        {
            _updateList.Add(call);
        }
    }

    public void RemoveUpdate(IUpdate call)
    {
        if (_updateList.Contains(call))
        {
            _updateList.Remove(call);
        }
    }

    /// <summary>
    /// OnUpdate must not add or remove registrations, because changing the HashSet during this
    /// enumeration makes MoveNext throw.
    /// </summary>
    void Update()
    {
        var etor = _updateList.GetEnumerator();
        while (etor.MoveNext())
        {
            etor.Current.OnUpdate();
        }
    }
}
