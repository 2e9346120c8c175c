/*
 * A board goods type with no behaviour beyond its BaseGoods base.
 */
using DG.Tweening;
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using XPlugin;
using XPlugin.Update;
using UI;

namespace Game
{
    public class PotCinderella : BaseGoods
    {
    }
}
