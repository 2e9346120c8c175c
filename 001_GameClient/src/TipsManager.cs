/*
 * Creates tip prefabs from Resources and keeps one arrow tip under the tip module's UI, created on
 * first use. Every InitArrowUI call reuses that arrow. It places the arrow's first child at the
 * given offset and passes the target, direction, delay and callback on to the arrow component.
 */
using GameClient;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;

public class TipsManager : Singleton<TipsManager>
{
    GameObject arrow;
    public GameObject CreateTips(string prefabUrl, Transform parent)
    {
        var prefab = Resources.Load(prefabUrl) as GameObject;
        return Instantiate(prefab,parent);
    }


    public GameObject InitArrowUI(Transform transform, int direction, int delayTime = 0, bool fromWord = false, int posX = 0, int posY = 0, CallBack callBack = null)
    {
        if (arrow == null)
        {
            arrow = CreateTips("TipsPrefab/ArrowTips_UGUI", UIMod<ModTip>.Ins.gameObject.transform);
        }
        // Zeroing first makes the offset absolute. Without it, repeated calls would add up: two
        // calls with posX 10 would leave the arrow at 20.
        var tempTran = arrow.transform.GetChild(0).transform;
        tempTran.SetLocalPositionX(0);
        tempTran.SetLocalPositionY(0);
        tempTran.SetLocalPositionX(tempTran.localPosition.x + posX);
        tempTran.SetLocalPositionY(tempTran.localPosition.y + posY);
        arrow.GetComponent<ArrowTips_UGUI>().RefreshInfo(transform, direction, delayTime, fromWord, callBack);
        return arrow;
    }

    public void DespawnUITip()
    {
        if (arrow == null)
        {
            return;
        }
        arrow.GetComponent<ArrowTips_UGUI>().DespawnUITip();
    }

    /// <summary>
    /// The arrow is parented under the tip module rather than under this manager, so it is
    /// destroyed here explicitly.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (arrow!= null)
        {
            GameObject.Destroy(arrow.gameObject);
            arrow = null;
        }
    }
}
