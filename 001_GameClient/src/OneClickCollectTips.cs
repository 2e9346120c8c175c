/*
 * Works like the plain amount tip, but each refresh also asks the effect manager to run its light
 * action on the Light transform. Hiding is immediate here too, with no tween.
 */
using DG.Tweening;
using FX;
using GameClient;
using TMPro;
using UnityEngine;

public class OneClickCollectTips : SingletonTips
{
    public TextMeshPro Text_Amount;
    public Transform Light;
    public void RefreshInfo(int amount)
    {
        if (!gameObject.activeSelf)
        {
            Show();
        }
        Text_Amount.text = string.Format("{0}", amount);
        Singleton<EffectManager>.Ins.LightAction(Light);
    }

    public override void Despawn()
    {
        transform.gameObject.SetActive(false);
    }
}
