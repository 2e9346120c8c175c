/// <summary>
/// An object a pool hands out again: OnSpawn runs when it is taken, OnUnspawn when it goes back.
/// </summary>
public interface IReusable
{
    void OnSpawn();

    void OnUnspawn();
}
