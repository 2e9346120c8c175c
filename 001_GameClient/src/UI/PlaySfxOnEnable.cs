/*
 * Plays the named sound effect each time this object becomes enabled.
 */
using UnityEngine;

namespace UI
{
	/// <summary>
	/// 当物体（UI）激活时，播放音效
	/// </summary>
	public class PlaySfxOnEnable : MonoBehaviour
	{
		public string clip;

		private void OnEnable()
        {
			Singleton<AudioManager>.Ins.SfxPlayer.Play(clip);
		}
	}
}
