/*
 * Pops in a tip that shows a number. Hiding it switches the object off at once, without the base
 * class's shrink tween or its delayed release of input.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class OneClickCollectNormalTips : SingletonTips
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
    }

    public override void Despawn()
    {
        transform.gameObject.SetActive(false);
    }
}
