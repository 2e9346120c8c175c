/*
 * One character head tab in the order dialog's strip. Init binds the dialog, this tab's index and
 * the head sprite, and a click asks the dialog to scroll to that index. SetChooseState swaps
 * between the selected and unselected backgrounds. SetAnimState writes the state's integer value
 * to the animator.
 */
using Coffee.UIExtensions;
using GameClient;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
namespace UI
{
    public class OrderScrollerCharacterItem : MonoBehaviour, IPointerClickHandler
    {
        public GameObject BGNotChoose; //没有被选择的bg
        public GameObject BGChoose;    //被选中的bg
        public OrderDialog _OrderDialog;//发起调用的脚本
        /// <summary>
        /// This index is the value passed to ScrollToItem, so it must match the character's
        /// position in the dialog's list.
        /// </summary>
        public int index; //对应的OrderCharacter坐标下标
        public Image img_HeadIcon;    //头像
        public Animator animator;       //动画控制器 

        public void Init(OrderDialog orderDialog, int index, Sprite spriteHead)
        {
            _OrderDialog = orderDialog;
            this.index = index;
            img_HeadIcon.sprite = spriteHead;
        }
        public void OnPointerClick(PointerEventData eventData)
        {
            //点击滑动到角色item并设置对应可点击（前一步已经做判断，所以这里只做跳转）
            _OrderDialog.ScrollToItem(index, true);
        }

        public void SetChooseState(bool isChoose)
        {
            BGNotChoose.SetActive(!isChoose);
            BGChoose.SetActive(isChoose);
        }

        public void SetAnimState(OrderCharacterItemAnimState animState)
        {
            // The enum value is cast to int and written to "OrderState", so the controller needs
            // an integer parameter with that exact name.
            animator.SetInteger("OrderState", (int)animState);
        }
    }
}
