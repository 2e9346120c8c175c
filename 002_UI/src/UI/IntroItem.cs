/*
 * Fills one intro row from a text index and a picture index. A value of -1 hides that part; any
 * other value loads the localized FeatureManual_Text_ string or the FeatureManual_ png sprite with
 * that number.
 */
using GameClient;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class IntroItem : MonoBehaviour
    {
        public Text TxtContent;
        public Image ImgPic;
        public void Init(int textIndex,int picIndex)
        {
            if(textIndex == -1)
                TxtContent.gameObject.SetActive(false);
            else 
                TxtContent.text = LocalizedUtil.T($"FeatureManual_Text_{textIndex}");
            if (picIndex == -1)
            {
                ImgPic.gameObject.SetActive(false);
            }
            else
            {
                ImgPic.sprite = Util.GALTAVIOUtil.Load<Sprite>($"FeatureManual_{picIndex}",extension:".png");
            }
        }
    }
}
