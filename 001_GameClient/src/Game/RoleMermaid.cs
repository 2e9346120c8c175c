/*
 * Gives a human piece its mermaid Spine model after loading. When the item is an ItemHuman, the
 * prefab is instantiated under the item's object and its MeshRenderer is stored. Clicks go to
 * BaseHuman unchanged.
 */
using UnityEngine;
using UI;
using GameClient;
namespace Game
{
    public class RoleMermaid : BaseHuman
    {
        public override void AfterItemLoadData()
        {
            base.AfterItemLoadData();


            if (item is ItemHuman itemHuman)
            {
                itemHuman.Spine = Object.Instantiate(itemHuman.RoleMermaidSpine, item.gameObject.transform);
                itemHuman.HumanSpineRenderer = itemHuman.Spine.GetComponent<MeshRenderer>();
            }

        }
        public override void OnClick()
        {
            base.OnClick();
        }
    }
}
