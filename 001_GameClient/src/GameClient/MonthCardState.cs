/*
 * canGet is 1 and haveGet is 2, while canBuy, CanBuy and cantBuy all share 0.
 */
using UnityEngine;
using UnityEngine.UI;


namespace GameClient
{
    public enum MonthCardState
    {
        canBuy,
        canGet,
        haveGet,
        CanBuy = canBuy,
        cantBuy = canBuy,
    }
}
