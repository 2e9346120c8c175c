/*
 * Calls Black.FadeIn when the screen is shown, unless onlyOnResume is set, and when it resumes
 * with fromCover true.
 */
using XUI;

namespace UI
{
    /// <summary>
    /// 在打开界面时会淡入显示
    /// </summary>
    public class UIFadeIn : UIBehaviour
    {
        public bool onlyOnResume;
        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            if (!onlyOnResume)
            {
                Black.FadeIn();
            }
        }

        public override void OnUIResume(bool fromCover)
        {
            base.OnUIResume(fromCover);
            if (fromCover)
            {
                Black.FadeIn();
            }
        }
    }
}
