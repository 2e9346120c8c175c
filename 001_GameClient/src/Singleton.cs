using UnityEngine;

/// <summary>
/// MonoBehaviour singleton. Ins holds the most recently awoken instance; when that is unset or
/// destroyed (a subclass Awake that hides this one never registers), the first live instance in
/// the scene is found and kept, else a destroyed one stays (== null, as Unity compares it). No
/// instance is ever created here.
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
                // A destroyed instance is kept (it still answers, and == null) until a live one is found.
                T found = FindObjectOfType<T>();
                if (found != null || (object)_instance == null)
                {
                    _instance = found;
                }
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
    }
}
