/*
 * Numbers discount-gift art by day and tags time-limited bundles by source. DiscountType Three and
 * Five equal their own numbers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GameClient.DiscountGift
{
    public enum DiscountType
    {
        One = 1,    // 首次
        Three = 3,  // 第3天
        Five = 5,   // 第5天
        None = 0,   // 空美术资源
        Six = 6,
        /// <summary>
        /// Initial is another name for One, so both are 1.
        /// </summary>
        Initial = One,
    }
    
    public enum TimeLimitBundleType
    {
        None = 0,
        DiscountGift = 1,   // 折扣优惠礼包
        CustomBundle = 2,   // 发送来的礼包
    }
}
