/*
 * Shows a repair popup for one obstacle. Show passes the obstacle id and the camera zoom to return
 * to. OnUIShow freezes camera panning and plays a zoom-in of the background, and Fresh lists the
 * build costs with plus signs between them and sets the build button by whether the bag covers
 * every cost. Closing is accepted only after the intro ends; it zooms the camera back with island
 * clicks locked, and OnUIClose reshows the obstacle's bubble. OnTouchUpgrade closes, then consumes
 * materials and upgrades only if the bag holds enough.
 */
using DG.Tweening;
using FX;
using GameClient;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;

public class BuildRepairDialog : SingleUiBehaviour<BuildRepairDialog>
{
    private string _id;
    public Image bg;
    public RectTransform bgTran;
    public GameObject content;
    public Text title;
    public Transform itemContent;
    public GameObject itemPre;
    public GameObject addPre;
    public State buildBtnState;
    public GameObject arrow;
    private float _oldZoom;
    /// <summary>
    /// Looked up again on every access, so it reflects the current obstacle state for _id.
    /// </summary>
    private ObstacleInfo _info => Client.Ins.SubIsland.GetObstacleInfo(_id);
    private bool isShow = false;

    public static void Show(string id,float oldZoom)
    {
        UIMod<ModMenu>.Ins.Overlay("UI/SubisLand/BuildRepairDialog",id, oldZoom);
    }

    public override void OnUIShow(params object[] args)
    {
        base.OnUIShow(args);
        string _id = (string)args[0];
        // The argument must be a boxed float, which the float parameter of Show ensures.
        _oldZoom = (float)args[1];
        Singleton<SubIslandCamera>.Ins.IsCanMove = false;

        this._id = _id;
        bg.color = new Color(1f, 1f, 1f, 0f);
        bgTran.localScale = new Vector3(2.5f, 2.5f, 1f);
        content.SetActive(false);

        bg.DOColor(new Color(1f, 1f, 1f, 1), 0.2f);
        // content stays hidden and isShow stays false until this scale tween ends, so the close
        // button does nothing during the 0.2 second intro.
        bgTran.DOScale(1f, 0.2f).OnComplete(() =>
        {
            isShow = true;
            content.SetActive(true);
        });

        Fresh();
        Singleton<AudioManager>.Ins.ShowDialogAudioClip();
    }

    public override void OnUIClose()
    {
        base.OnUIClose();
        Singleton<SubIslandCamera>.Ins.IsCanMove = true;
        Client.Ins.SubIsland.buildBubbles[_id]?.gameObject.SetActive(true);
    }

    public void Fresh()
    {
        title.text = Client.Ins.SubIsland.GetBuildLocalizedName(_info.Data.ID);
        List<SubItemAmount> l = _info.Data.BuildCost;

        itemContent.DestroyAllChildren();
        // The templates are switched on so their clones start active, then switched off after the
        // loop. A separator goes before every cost but the first, so three costs give item, plus,
        // item, plus, item.
        addPre.SetActive(true);
        itemPre.SetActive(true);

        int addCount = 0;
        for (int i = 0; i < l.Count; i++)
        {
            if (i > 0)
            {
                Instantiate(addPre, itemContent);
            }
            GameObject go = Instantiate(itemPre, itemContent);
            BuildNeedItem bni = go.GetComponent<BuildNeedItem>();
            bni?.Fresh(l[i].ItemId,l[i].Amount);
            if(Client.Ins.SubBag[l[i].ItemId].Amount >= l[i].Amount)
            {
                addCount++;
            }
        }

        // State 1 is set only when every cost is covered. An empty cost list gives 0 == 0 and also
        // picks state 1.
        if(addCount != l.Count)
        {
            buildBtnState.stateChange(0);
        }
        else
        {
            buildBtnState.stateChange(1);
        }

        addPre.SetActive(false);
        itemPre.SetActive(false);
    }

    public void OnBtnCloseClick()
    {
        if (isShow)
        {
            UIMod<ModMenu>.Ins.Back(true);

            // Island clicks stay locked until the 0.3 second zoom back to the saved zoom
            // completes.
            Client.Ins.SubIsland.lockClick = true;
            Singleton<SubIslandCamera>.Ins.Scale2(_oldZoom, 0.3f, () =>
            {
                Client.Ins.SubIsland.lockClick = false;
            });
            
            if(SubGuideDialog.Ins != null)
            {
                SubGuideDialog.Ins.StopArrowAction();
            }
        }
    }

    public void OnTouchUpgrade()
    {
        Debug.LogError("OnTouchUpgrade");
        OnBtnCloseClick();
        List<SubItemAmount> l = _info.Data.BuildCost;
        // Materials are checked again here, regardless of the button state that Fresh set.
        if (Client.Ins.SubBag.HasEnoughSubMeterial(l))
        {
            Client.Ins.SubBag.ConsumeItem(l);
            Client.Ins.SubIsland.UpgradeBuild(_id);
        }
        else
        {
            Debug.LogError("材料不足");
        }
    }
}
