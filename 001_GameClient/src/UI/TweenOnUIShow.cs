/*
 * Each time the UI is shown, rewinds every UITweener on this object to its start and plays it
 * again.
 */
using XUI;

namespace UI
{
    /// <summary>
    /// 使用UIMod打开该tween后可以自动开始播放
    /// </summary>
	public class TweenOnUIShow : UIBehaviour
	{
        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);

            foreach (var tween in GetComponents<UITweener>())
            {
                tween.ResetToBeginning();
                tween.Play(true);
            }
        }
    }
}
