/*
 * Shows how much time a speed-up saved by writing the duration, prefixed with a minus sign, into a
 * TextMeshPro label.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace FX
{
    public class EffectSpeedUp : MonoBehaviour
    {
        public TMPro.TextMeshPro txtTime;
        public SpriteRenderer imgClock;

        public void Init(float time)
        {
            txtTime.text = $"-{GameClient.SUtility.Kit_NumToTimehms(time)}";
        }
    }
}
