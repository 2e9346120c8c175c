/*
 * Shrinks a UI Text's font until its wrapped text fits the height of its own rect. Each Refresh
 * reads the rect size, resets the font to maxFontSize and steps it down one point at a time,
 * measuring with a TextGenerator. The measured height is scaled by `size`, the ratio of the menu
 * canvas width to the screen width.
 */
using UnityEngine;
using UnityEngine.UI;
using XUI;
using UI;



[RequireComponent(typeof(Text))]
public class AutoWrapText : MonoBehaviour
{
    [HideInInspector]
    public Text textField;

    /// <summary>
    /// Starting font size for each refresh; the shrink loop only ever lowers it from here.
    /// </summary>
    public int maxFontSize = 40;

    /// <summary>
    /// Rect width and height captured at the last Refresh and used as the fitting target.
    /// </summary>
    float fixedWidth;
    float fixedHeight;

    /// <summary>
    /// Scale applied to measured heights, computed in Init as canvas width divided by screen width.
    /// </summary>
    public float size = 1;
    
    void Awake()
    {
        Init();
    }

    private void Init()
    {
        this.textField = this.GetComponent<Text>();
        // Best fit is turned off so the font size is driven only by UpdateFontSize.
        this.textField.resizeTextForBestFit = false;
        Vector2 screen = new Vector2(Screen.width, Screen.height);
        Vector2 canvans = UIMod<ModMenu>.Ins.transform.parent.rectTransform().rect.size;
        this.size = canvans.x / screen.x;
    }

    void OnEnable()
    {
        Refresh(textField.text);
    }

    public void Refresh(string text)
    {
        if (this.textField == null)
        {
            Init();
        }
        var R = this.textField.rectTransform.rect;
        this.fixedWidth = R.width;
        this.fixedHeight = R.height;
        textField.text = text;
        // Resetting to the maximum lets text that got shorter grow back, because the loop below
        // can only shrink.
        this.textField.fontSize = maxFontSize;

        UpdateFontSize();
    }

    public void Refresh()
    {
        if (this.textField == null)
        {
            Init();
        }
        var R = this.textField.rectTransform.rect;
        this.fixedWidth = R.width;
        this.fixedHeight = R.height;
        this.textField.fontSize = maxFontSize;

        UpdateFontSize();
    }

    void UpdateFontSize()
    {
        string text = textField.text;
        TextGenerator generator = new TextGenerator();
        // The settings carry the current fontSize, so they are fetched again after every decrement
        // below.
        TextGenerationSettings settings = textField.GetGenerationSettings(new Vector2(fixedWidth, fixedHeight)); //获取文本生成设置
        float height = generator.GetPreferredHeight(text, settings) * size;

        if (textField.fontSize > 1)
        {
            // Example with size 1, fixedHeight 100 and a height of 120 at size 40: the font drops
            // to 39, 38 and so on until the measured height is at most 100.
            while (height > fixedHeight)
            {
                textField.fontSize--;
                // Stops at 1 without measuring again, so text that is still too tall stays at size
                // 1.
                if (textField.fontSize <= 1)
                {
                    break;
                }
                TextGenerator generator2 = new TextGenerator();
                settings = textField.GetGenerationSettings(new Vector2(fixedWidth, fixedHeight));
                height = generator2.GetPreferredHeight(text, settings) * size;
            }
        }
    }

}
