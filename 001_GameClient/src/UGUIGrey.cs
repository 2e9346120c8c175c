using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Greys UGUI graphics by swapping in a grey material (Resources "Materials/UIGrey" unless the
/// caller passes one) and puts the graphic's own material back when the grey is removed.
/// </summary>
public static class UGUIGrey
{
    public const string GreyMaterialPath = "Materials/UIGrey";

    private static Material _greyMaterial;

    /// <summary>
    /// Graphics now grey, each with the material it had before.
    /// </summary>
    private static readonly ConditionalWeakTable<Graphic, MaterialBox> _greyed = new ConditionalWeakTable<Graphic, MaterialBox>();

    private class MaterialBox
    {
        public Material Original;
    }

    public static Material GreyMaterial
    {
        get
        {
            if (_greyMaterial == null)
            {
                _greyMaterial = Resources.Load<Material>(GreyMaterialPath);
            }
            return _greyMaterial;
        }
    }

    public static void SetGreyMaterail(this Graphic graphic, bool isGrey, Material greyMaterial = null)
    {
        if (graphic == null)
        {
            return;
        }
        MaterialBox box;
        bool wasGrey = _greyed.TryGetValue(graphic, out box);
        if (isGrey)
        {
            if (!wasGrey)
            {
                box = new MaterialBox { Original = graphic.material };
                _greyed.Add(graphic, box);
            }
            graphic.material = greyMaterial != null ? greyMaterial : GreyMaterial;
        }
        else if (wasGrey)
        {
            _greyed.Remove(graphic);
            graphic.material = box.Original;
        }
    }

    public static bool IsGrey(this Graphic graphic)
    {
        MaterialBox box;
        return graphic != null && _greyed.TryGetValue(graphic, out box);
    }

    /// <summary>
    /// enable makes the button clickable and clears the grey; false greys it and blocks clicks.
    /// includeChildren also greys the graphics under the button (labels, icons).
    /// </summary>
    public static void SetBtnDisableGrey(this Button button, bool enable, bool includeChildren = true)
    {
        if (button == null)
        {
            return;
        }
        button.interactable = enable;
        if (includeChildren)
        {
            SetAllGrey(button.gameObject, !enable);
        }
        else
        {
            SetGreyMaterail(button.targetGraphic != null ? button.targetGraphic : button.GetComponent<Graphic>(), !enable);
        }
    }

    /// <summary>
    /// enable clears the grey on every graphic of the object and its children and makes its
    /// buttons and toggles interactable again; false greys them and blocks their clicks.
    /// </summary>
    public static void SetObjectDisableGrey(this GameObject go, bool enable)
    {
        if (go == null)
        {
            return;
        }
        SetAllGrey(go, !enable);
        foreach (var selectable in go.GetComponentsInChildren<Selectable>(true))
        {
            selectable.interactable = enable;
        }
    }

    private static void SetAllGrey(GameObject go, bool isGrey)
    {
        foreach (var graphic in go.GetComponentsInChildren<Graphic>(true))
        {
            SetGreyMaterail(graphic, isGrey);
        }
    }
}
