/*
 * Declares a goods type with no behavior beyond what BaseGoods provides.
 */
using GameClient;
using UnityEngine;
using XPlugin;

namespace Game
{
    public class PotMermaid : BaseGoods
    {
    }
}
