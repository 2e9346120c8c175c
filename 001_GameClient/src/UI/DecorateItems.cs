/*
 * Fills a decoration entry: the icon sprite is looked up by ID and sized to fit IconMaxSize, and
 * the score is shown as that many star images.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;

namespace UI
{
    public class DecorateItems : MonoBehaviour
    {
        public GameObject decorate;
        public GameObject decorateScore;

        public Sprite[] decorateStar;

        public Vector2 IconMaxSize = new Vector2(88, 82);

        public void BindData(int decorateItemID, int decorateSco)
        {
            decorate.transform.GetComponent<Image>().sprite = Client.Ins.Home.GetImageByUnknownID(decorateItemID);

            decorate.transform.GetComponent<RectTransform>().sizeDelta = ImageScaleHelper.GetImageSizeWithLimit(decorate.transform.GetComponent<Image>().sprite, IconMaxSize);


            // Turns on the first |score| children of decorateScore, which must have at least that
            // many; a score of 0 shows none. For example, -2 activates children 0 and 1 with
            // decorateStar[1].
            for (int i = 0; i < Mathf.Abs(decorateSco); i++)
            {
                decorateScore.transform.GetChild(i).gameObject.SetActive(true);
                decorateScore.transform.GetChild(i).GetComponent<Image>().sprite = decorateStar[decorateSco > 0 ? 0 : 1];
            }
        }
    }
}
