/*
 * Animation states for an order character item; Empty is 0 and also the default.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public enum OrderCharacterItemAnimState
    {
        Empty = 0,
        RedTipScale = 1,
        Hourglass = 2,
        FinishScale = 3,
    }
}
