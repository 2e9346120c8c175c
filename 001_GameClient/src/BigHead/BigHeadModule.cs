using System.Collections;

namespace BigHead
{
    /// <summary>
    /// A framework module: OnInit runs as a coroutine, OnUpdate gets the scaled and unscaled frame
    /// time, Shutdown releases what the module holds.
    /// </summary>
    public abstract class BigHeadModule
    {
        internal abstract IEnumerator OnInit();

        internal abstract void OnUpdate(float elapseSeconds, float realElapseSeconds);

        internal abstract void Shutdown();
    }
}
