/*
 * Base behaviour for items in the physical-energy views. It keeps price, HP and extra HP in
 * AntiCheatValue.cint fields while writing them to Text labels. It also switches images and text
 * outlines between a gray look and the normal colors. Init runs on every enable so subclasses can
 * refresh.
 */
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Security;
using AntiCheatValue = XPlugin.Security.AntiCheatValue;
public class PhysicalBaseItem : MonoBehaviour
{
    #region 变量
    protected AntiCheatValue.cint Price = 0;
    protected AntiCheatValue.cint HpAmount = 0;
    protected AntiCheatValue.cint HpExtraAmount = 0;
    /// <summary>
    /// Components are written on a 0–255 scale and divided by 255; for example, green 94 becomes
    /// about 0.369.
    /// </summary>
    Color _availableColors = new Color(9, 94, 137, 255) / 255;
    Color _availableCardColors = new Color(17, 136, 2, 255) / 255;
    Color _grayColor = new Color(106, 106, 106, 255) / 255;

    #endregion

    [Header("类型")]
    public PhysicalType physicalType;

    [Header("材质")]
    public Material GrayUI;

    private void OnEnable()
    {
        Init();
    }

    #region 初始化

    public virtual void Init()
    {

    }

    public virtual void InitData()
    {

    }

    public void SetHPAmount(Text Text_GoodNum, int hpNum)
    {
        HpAmount = hpNum;
        // The label is written from the stored cint field, not straight from hpNum.
        Text_GoodNum.text = HpAmount.ToString();
    }

    public void SetExtraAmount(Text Text_ExtraGoodNum, int extra)
    {
        HpExtraAmount = extra;
        // The extra amount is shown with a leading plus: 5 becomes "+5".
        Text_ExtraGoodNum.text = "+" + HpExtraAmount.ToString();
    }

    public void SetPrice(Text Text_Price, int price)
    {
        Price = price;
        Text_Price.text = Price.ToString();
    }

    /// <summary>
    /// This overload only sets the label and leaves Price unchanged.
    /// </summary>
    public void SetPrice(Text Text_Price, string price)
    {
        Text_Price.text = price;
    }

    #endregion

    #region 按钮队列的置灰相关处理

    public void SetGrayMaterial(Image image)
    {
        image.material = GrayUI;
    }

    public void SetGrayMaterial(Text text)
    {
        // The text needs both BetterOutline and Shadow components, or GetComponent returns null
        // here.
        text.GetComponent<BetterOutline>().effectColor = _grayColor;
        text.GetComponent<Shadow>().effectColor = _grayColor;
    }

    public void RecallMaterial(Image image)
    {
        image.material = null;
    }

    public void RecallMaterial(Text text)
    {
        // Card items get the green outline color and every other type gets the blue one.
        Color colors = PhysicalType.Card == physicalType ? _availableCardColors : _availableColors;
        text.GetComponent<BetterOutline>().effectColor = colors;
        text.GetComponent<Shadow>().effectColor = colors;
    }
    #endregion
}
