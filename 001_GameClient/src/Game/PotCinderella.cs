using DG.Tweening;
using FX;
using GameClient;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using FPLibrary;
using XPlugin;
using XPlugin.Extensions;
using XPlugin.Update;
using XPlugin.Debug;
using UI;
using XPlugin.Ext;

namespace Game
{
    /// <summary>
    /// Adds nothing to BaseGoods; all behaviour comes from the base class.
    /// </summary>
    public class PotCinderella : BaseGoods
    {
    }
}
