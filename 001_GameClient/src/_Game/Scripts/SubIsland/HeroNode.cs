/*
 * A component exposing a public Transform field named Head, which Unity serializes.
 */
using UnityEngine;

namespace _Game.Scripts.SubIsland
{
    /// <summary>
    /// 主角节点
    /// </summary>
    public class HeroNode : MonoBehaviour
    {
        public Transform Head;
    }
}
