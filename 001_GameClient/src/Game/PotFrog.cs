/*
 * Declares a goods type that adds nothing to BaseGoods.
 */
using UnityEngine;

namespace Game
{
    public class PotFrog : BaseGoods
    {
    }
}
