/*
 * A human item that, once its data is loaded, spawns a spine instance under its item's game object
 * and keeps its mesh and skeleton renderers; clicks use the base behavior.
 */
using System;
using GameClient;
using Spine;
using Spine.Unity;
using UnityEngine;
using XUI;
using UI;
using UnityEngine.UI;
using XPlugin.Data.Json;

namespace Game
{
    public class Dorothy : BaseHuman
    {
        private SkeletonRenderer roleSkeleton;
        public override void AfterItemLoadData()
        {
            base.AfterItemLoadData();
            // The cast gives null when the item is not an ItemHuman; then no spine is created and
            // roleSkeleton stays unset.
            ItemHuman itemHuman = item as ItemHuman;
            if (itemHuman != null)
            {
                itemHuman.Spine = UnityEngine.Object.Instantiate(itemHuman.SnowWhiteSpine,
                     item.gameObject.transform);
                itemHuman.HumanSpineRenderer = itemHuman.Spine.GetComponent<MeshRenderer>();
                roleSkeleton = itemHuman.Spine.GetComponent<SkeletonRenderer>();
            }
        }

        public override void OnClick()
        {
            base.OnClick();
        }


    }
}
