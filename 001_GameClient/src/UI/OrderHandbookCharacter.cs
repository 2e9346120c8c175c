/*
 * Switches one character row of the order handbook between lit and greyed. The lit objects are
 * shown and the grey ones hidden, or the other way round. When unlit, the head image gets the
 * handbook dialog's grey material.
 */
using UnityEngine;
using UnityEngine.UI;
namespace UI
{
    public class OrderHandbookCharacter : MonoBehaviour
    {
        public int CharacterID;
        public GameObject[] objLight;
        public GameObject[] objGray;
        public Image imgHead;
        public Transform Trans_OrderLayout;//订单布局

        /// <summary>
        /// 根据是否点亮，设置相应组件状态
        /// </summary>
        public void SetGrayState(bool isLight)
        {
            //点亮图片
            foreach (var item in objLight)
            {
                item.SetActive(isLight);
            }
            //灰色图片
            foreach (var item in objGray)
            {
                item.SetActive(!isLight);
            }
            //不点亮，灰度化图标
            if (!isLight)
            {
                // This reads OrderHandbookDialog.Ins, so the handbook dialog must already exist
                // when this is called.
                imgHead.material = OrderHandbookDialog.Ins.mat_Gray;
            }
        }
    }
}
