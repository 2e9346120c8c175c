/*
 * A human item that, after its data loads, spawns the PinocchioSpine prefab as a child of its
 * item's transform and stores its MeshRenderer on the ItemHuman; clicks use the base behavior.
 */
using System;
using GameClient;
using Spine;
using Spine.Unity;
using UnityEngine;
using XUI;

namespace Game
{
    public class DuoDuo : BaseHuman
    {
        public override void AfterItemLoadData()
        {
            base.AfterItemLoadData();
            ItemHuman itemHuman = item as ItemHuman;
            if (itemHuman != null)
            {
                itemHuman.Spine = UnityEngine.Object.Instantiate(itemHuman.PinocchioSpine,
                    item.gameObject.transform);
                itemHuman.HumanSpineRenderer = itemHuman.Spine.GetComponent<MeshRenderer>();
            }
        }

        public override void OnClick()
        {
            base.OnClick();
        }
    }
}
