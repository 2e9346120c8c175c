/*
 * Contract for objects that expose an OnUpdate step to be called from outside.
 */
namespace UI
{
    public interface IUpdate
    {
        void OnUpdate();
    }
}
