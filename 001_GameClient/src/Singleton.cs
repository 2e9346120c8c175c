using UnityEngine;

/// <summary>
/// MonoBehaviour singleton. Ins holds the most recently awoken instance; when that is unset or
/// destroyed (a subclass Awake that hides this one never registers), the first live instance in
/// the scene is found and kept. No instance is ever created here, so Ins is null while none exists.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    protected static T _instance;

    public static T Ins
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
            }
            return _instance;
        }
    }

    protected virtual void Awake()
    {
        _instance = this as T;
    }

    protected virtual void OnDestroy()
    {
        // Destroying an older copy leaves a newer Ins in place.
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
