/*
 * Goods type that adds nothing to the BaseGoods behaviour it inherits.
 */
using DG.Tweening;
using GameClient;
using UnityEngine;

namespace Game
{
    public class TreeSeed : BaseGoods
    {
        
    }
}
