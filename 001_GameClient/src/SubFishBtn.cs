/*
 * A hold button for fishing. Pressing greys it, fires OnProgressValueUp, puts the fishing hero
 * into fishLift and plays fishing audio; releasing restores the colour and fires
 * OnProgressValueDown. Disabling runs Reset, which clears both callbacks, so they must be set
 * again after re-enabling.
 */
using System;
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SubFishBtn : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public Image bg;
    public Action OnProgressValueUp;
    public Action OnProgressValueDown;
    private float addValueSpeed = 0.2f;
    Color pressColor = Color.gray;

    public void OnPointerDown(PointerEventData eventData)
    {
        bg.color = pressColor;
        OnProgressValueUp?.Invoke();
        Client.Ins.SubIsland.fishingHero.state.EnterState(FishingState.fishLift);
        Singleton<AudioManager>.Ins.PlayFishingAudioClip();
    }
    public void OnPointerUp(PointerEventData eventData)
    {
        ResetIconColor();
        OnProgressValueDown?.Invoke();
    }
    public void Reset()
    {
        ResetIconColor();
        OnProgressValueDown = null;
        OnProgressValueUp = null;
    }
    void ResetIconColor()
    {
        bg.color = Color.white;
    }
    void OnDisable()
    {
        Reset();
    }
}
