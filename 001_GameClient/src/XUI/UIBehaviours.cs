/*
 * Hooks for pooled UI spawn and despawn, and for stacked UI show with arguments, close, and pause
 * and resume with cover flags.
 */
namespace XUI
{
    public interface IUIPoolBehaviour
    {
        void OnUISpawned();

        void OnUIDespawn();
    }

    public interface IUIStackBehaviour
    {
        void OnUIShow(params object[] args);

        void OnUIClose();

        void OnUIPause(bool cover);

        void OnUIResume(bool fromCover);
    }
}
