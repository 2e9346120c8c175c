/*
 * CombRevivingInfo is 0 and MerchantRevivingInfo counts on to 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameClient
{
    public enum RevivingItemType
    {
        CombRevivingInfo = 0,
        MerchantRevivingInfo,
    }
}
