/*
 * Plays the sound effect at AudioClipPath through the shared audio manager's SFX player each time
 * the pointer clicks the GameObject this component sits on.
 */
using UnityEngine.EventSystems;
using UI;

/// <summary>
/// 可以绑定到GameObject上的按钮音效
/// </summary>
public class AutoAudioBtn : UnityEngine.MonoBehaviour, IPointerDownHandler, IPointerClickHandler
{
    public string AudioClipPath = "Audio/btndown";
    public void OnPointerDown(PointerEventData eventData)
    {
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        Singleton<AudioManager>.Ins.SfxPlayer.Play(AudioClipPath);
    }
}
