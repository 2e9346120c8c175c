using UnityEngine;

/// <summary>
/// Base class for pooled objects that must define spawn and unspawn hooks.
/// </summary>
public abstract class ReusbleObject : MonoBehaviour, IReusable
{
    public abstract void OnSpawn();
    public abstract void OnUnspawn();
}
