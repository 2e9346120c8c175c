/*
 * Shows one goal sprite with its amount text and sets its own canvas to the sorting order returned
 * by EffectManager.CheckCanvasSortingLayer(false).
 */
using UnityEngine;
using UnityEngine.UI;
using FX;
public class NewTaskItem : MonoBehaviour
{
    public Image Img_Goal;
    public Text Text_Amount;
    public Canvas _Canvas;
    public void BindData(Sprite sprite,string num)
    {
        Img_Goal.sprite = sprite;
        Img_Goal.preserveAspect = true;
        Img_Goal.enabled = true;
        Text_Amount.text = num;
        _Canvas.sortingOrder = EffectManager.Ins.CheckCanvasSortingLayer(false);
    }
}
