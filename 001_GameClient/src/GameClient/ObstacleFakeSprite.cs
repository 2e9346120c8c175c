/*
 * Keeps the listed sprites drawn above an obstacle's effect. Awake hooks SetOrder onto the
 * obstacle's initEndAction, so it runs when Init finishes. For this to work, obstacleBase must be
 * assigned and Awake must run before Init.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using NaughtyAttributes;
using GameClient;

namespace GameClient
{
    /// <summary>
    /// 钩子阻挡，在ob上配置要放在特效前面的东西
    /// </summary>
    public class ObstacleFakeSprite : MonoBehaviour
    {
        [Header("特效之上的节点")]
        [ReorderableList]
        public List<SpriteRenderer> fakeIcons;

        [Header("ObstacleBase脚本")]
        public ObstacleBase obstacleBase;
        
        [Header("根节点")]
        public SpriteRenderer obRenderer;

        [Header("特效物体")]
        public GameObject fx;
        
        private void Awake()
        {
            obstacleBase.initEndAction += SetOrder;
        }

        void SetOrder()
        {
            // GetComponentsInChildren also includes fx's own renderer. Last() picks the last
            // renderer in hierarchy order, not the one with the highest order.
            var renderers = fx.transform.GetComponentsInChildren<Renderer>();
            int order = GetComponent<SpriteRenderer>().sortingOrder;
            if (renderers.Any())
            {
                // For example, if the last effect renderer has order 10, three fake icons get 11,
                // 12 and 13. With no effect renderers, counting starts from this object's
                // SpriteRenderer.
                order = renderers.Last().sortingOrder;
            }
            
            foreach (var fake in fakeIcons)
            {
                order += 1;
                fake.sortingOrder = order;
            }
        }
    }
}
