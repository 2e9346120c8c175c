/*
 * Draws one entry of a task tip strip. The icon is looked up by id. A corner mark is picked from
 * Corners by mark type. Icon and arrow turn gray while the entry is locked, and the arrow is
 * hidden for the final or last entries. The question-mark image stays hidden until SetActiveWenHao
 * turns it on.
 */
using GameClient;
using UnityEngine;
using UnityEngine.UI;

public class TaskTipItem : MonoBehaviour
{
    public Image Img_Icon;
    public Image Img_corner;
    public Image Image_lock;//问号
    public GameObject arrow;
    public GameObject Tip;
    public Material Gray;
    public Sprite[] Corners;

    private bool _last5;
    private bool _final;
    private int _id;

    [HideInInspector]public SpriteMapItemState _mapItemState;

    public void BindData(int id, SpriteMapItemState spriteMapItemState,bool final = false, bool tip = false, bool last = false )
    {
        _id = id;
        _mapItemState = spriteMapItemState;
        _final = final;
        _last5 = last;
        Bind();
        Image_lock.gameObject.SetActive(false);
        Tip.gameObject.SetActive(tip);
    }

    private void Bind()
    {
        Img_Icon.sprite = Singleton<Utility>.Ins.GetSpriteByUnknownType(_id);
        if (_mapItemState.SpriteMapMarkType != SpriteMapMarkType.None)
        {
            // Corners is indexed by the enum's int value, so it needs a sprite at every non-None
            // value's position.
            Img_corner.sprite = Corners[(int)_mapItemState.SpriteMapMarkType];
        }
        else
        {
            Img_corner.gameObject.SetActive(false);
        }

        if (!_mapItemState.IsUnLock)
        {
            Img_Icon.material = Gray;
            arrow.GetComponent<Image>().material = Gray;
        }

        // Either flag hides the arrow, so there is no arrow after the final or last entries.
        if (_final || _last5)
        {
            arrow.SetActive(false);
        }
    }

    public void SetActiveWenHao()
    {
        Image_lock.gameObject.SetActive(true);
    }
}
