/*
 * Extends Item11 with references to several Spine character objects and a separate renderer for
 * the human's Spine. That renderer's draw order is kept in step with the tile the human stands on.
 * The plain sprite starts hidden, and OnRemoveHumanInPutTerrain destroys the Spine renderer's
 * object.
 */
using UnityEngine;
using Game;

namespace Game
{
/// <summary>
/// 可做工的人
/// </summary>
public class ItemHuman : Item11
{
    [Space(20)]
    public GameObject SnowWhiteSpine;
    public GameObject PinocchioSpine;
    public GameObject RoleMermaidSpine;
    public GameObject RoleCinderellaSpine;
    public GameObject RoleFrogSpine;
    public GameObject NormalWorkerSpine;
    public GameObject FastWorkerSpine;
    [HideInInspector]
    public MeshRenderer spineRenderer;
    [HideInInspector]
    public GameObject Spine;
    [HideInInspector]
    public MeshRenderer HumanSpineRenderer;
    /// <summary>
    /// Scaling to zero as well as deactivating keeps the sprite invisible even if it is reactivated
    /// without its scale being restored.
    /// </summary>
    private void Start()
    {
        //初始时将地块设置为0不可见
        goSprite.transform.localScale = new Vector3(0, 0, 0);
        goSprite.gameObject.SetActive(false);
    }
    /// <summary>
    /// Uses the same order as other items, tile count minus anchor index, or 19999 while lifted. A
    /// human without an anchor tile or without a Spine renderer keeps its previous order.
    /// </summary>
    public override void ChangeSortingLayer(bool isTop = false)
    {
        base.ChangeSortingLayer(isTop);
        if (gameItemInfo.CurrentGridItem != null)
        {
            var index = GameManager.Ins.AllGridItems.Count - gameItemInfo.CurrentGridItem.gridInfo.Index;
            if (HumanSpineRenderer == null)
            {
                return;
            }
            HumanSpineRenderer.sortingOrder = isTop ? 19999 : index;

        }

    }
    /// <summary>
    /// Nulling the field after destroying its object makes later ChangeSortingLayer calls return
    /// early instead of touching the destroyed renderer.
    /// </summary>
    public void OnRemoveHumanInPutTerrain()
    {
        if (HumanSpineRenderer != null)
        {
            Destroy(HumanSpineRenderer.gameObject);
            HumanSpineRenderer = null;
        }
    }
}
}
