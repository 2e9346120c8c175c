/*
 * Runs the order handbook popup. On show it freezes map movement, fills every character row and
 * plays a bouncing pop-in. InitCharacter lights each character that has been put into a building
 * and adds one icon per order it has; other rows are greyed. Tapping an icon calls
 * ShowOrderReward, which places a reward bubble above it and fills the reward slots; starting a
 * drag through OrderHandbookScroller hides the bubble. CloseAnim runs only once per opening, then
 * pops the dialog and calls its optional callback.
 */
using DG.Tweening;
using UI;
using UnityEngine;
using UnityEngine.UI;
using XUI;
using GameClient;
namespace UI
{
    public class OrderHandbookDialog : SingleUiBehaviour<OrderHandbookDialog>
    {
        /// <summary>
        /// This is the largest box each order icon may take, passed on to
        /// OrderHandbookItem.InitItem.
        /// </summary>
        public Vector2 ItemImageMaxSize = new Vector2(84f, 84f);
        /// <summary>
        /// 现有黑色遮蔽图
        /// </summary>
        public Image BlackBG;
        /// <summary>
        /// 内容显示部分
        /// </summary>
        public CanvasGroup content;
        /// <summary>
        /// ShowAnim clears this flag and CloseAnim sets it, so repeated close taps are ignored
        /// until the dialog is shown again.
        /// </summary>
        private bool isClosed;//是否被关闭
        /// <summary>
        /// 动画
        /// </summary>
        private Sequence anim_Fade;//淡出动画

        public static void Show()
        {
            UIMod<ModMenu>.Ins.Overlay(new string[] { "UI/OrderHandbookDialog" });
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = false;//禁止地图移动
            InitCharacter();
            ShowAnim();
            AudioManager.Ins.ShowDialogAudioClip();//弹窗音效
        }

        public override void OnUIClose()
        {
            base.OnUIClose();
            Singleton<Game.SmoothFollow>.Ins.IsCanMove = true;//允许地图移动
        }

        //显示动画
        public void ShowAnim()
        {
            isClosed = false;
            // Starts from zero scale and full transparency so the sequence below can grow and fade
            // the panel in.
            content.transform.localScale = Vector3.zero;
            content.alpha = 0;
            BlackBG.color = Color.clear;
            anim_Fade = DOTween.Sequence();
            // Scale goes to 1.14 by 0.3s, 0.92 by 0.42s, 1.04 by 0.52s, then settles at 1 by 0.6s.
            // Both fades are inserted at time 0 and run for 0.4s alongside: the content to full
            // alpha, the backdrop to 0.6.
            anim_Fade.Append(content.transform.DOScale(1.14f, 0.3f))
                .Append(content.transform.DOScale(0.92f,0.12f))
                .Append(content.transform.DOScale(1.04f, 0.1f))
                .Append(content.transform.DOScale(1 ,0.08f)).Insert(0, content.DOFade(1, 0.4f)).Insert(0, BlackBG.DOFade(0.6f, 0.4f));
        }

        //关闭动画
        public void CloseAnim(System.Action cb = null)
        {
            if (isClosed)
            {
                Debug.Log("已经触发过关闭，不要重复点击");
                return;
            }
            isClosed = true;
            // Kill(false) stops the open sequence where it is instead of jumping to its end, so
            // closing starts from the current scale.
            anim_Fade.Kill(false);
            anim_Fade = DOTween.Sequence();
            // The panel swells to 1.1 in 0.15s, then shrinks to 0 by 0.55s while both fades run
            // from 0.15s to 0.55s. After that, OnComplete pops the dialog, runs cb and plays the
            // close sound.
            anim_Fade.Append(content.transform.DOScale(1.1f, 0.15f))
                .Append(content.transform.DOScale(0f, 0.4f))
                .Insert(0.15f, content.DOFade(0, 0.4f))
                .Insert(0.15f, BlackBG.DOFade(0, 0.4f))
                .OnComplete(() => {
                    UIMod<ModMenu>.Ins.Back(true);
                    cb?.Invoke();
                    AudioManager.Ins.CloseDialogAudioClip();//弹窗音效
                });
        }

        public void OnBtnCloseClick()
        {
            CloseAnim();
        }

        /// <summary>
        /// 建筑角色栏
        /// </summary>
        public OrderHandbookCharacter[] OrderHandbookCharacterArr;
        /// <summary>
        /// 材质球
        /// </summary>
        public Material mat_Gray;
        /// <summary>
        /// 订单图标预制体
        /// </summary>
        public GameObject Prefab_OrderHandbookItem;

        /// <summary>
        /// 请求手册栏信息并初始化
        /// </summary>
        public void InitCharacter()
        {
            // Each slot's CharacterID, set on the slot component, decides whether the row is lit.
            for (int i = 0; i < OrderHandbookCharacterArr.Length; i++)
            {
                //角色是否放入
                if (Client.Ins.TerrainBuilding.IsCharacterPutIntoBuilding(OrderHandbookCharacterArr[i].CharacterID))
                {
                    //点亮角色栏
                    OrderHandbookCharacterArr[i].SetGrayState(true);
                    var orderCharacterInfo = Client.Ins.Order.GetOrederCharacterInfo(OrderHandbookCharacterArr[i].CharacterID);
                    foreach (var item in orderCharacterInfo.OrderInfoDict)
                    {
                        // Each new item is parented under its own character's order layout, one
                        // for each entry in OrderInfoDict.
                        OrderHandbookItem orderHandbookItem = Instantiate(Prefab_OrderHandbookItem, OrderHandbookCharacterArr[i].Trans_OrderLayout).GetComponent<OrderHandbookItem>();
                        var orderData =  Client.Ins.Order.GetOrderData(item.Value.OrderID);
                        var spriteOrder = Utility.Ins.GetSpriteByResourcesID(orderData.SpriteID);
                        // IsUnlock decides whether the icon shows in colour or with the grey
                        // material.
                        orderHandbookItem.InitItem(item.Value.OrderID, spriteOrder, ItemImageMaxSize, item.Value.IsUnlock);
                    }
                }
                else
                {
                    //黑化角色栏
                    OrderHandbookCharacterArr[i].SetGrayState(false);
                }

            }
        }

        public GameObject obj_Reward;//奖励显示桥
        public Image[] img_RewardArr;//奖励显示图标组
        public void OnBeginDrag()
        {
            // The bubble is placed only once, when it is shown, so it is hidden as soon as the
            // list starts to scroll.
            obj_Reward.SetActive(false);
        }

        public const float RewardScale = 0.66f;
        public void ShowOrderReward(OrderHandbookItem orderHandbookItem)
        {
            obj_Reward.SetActive(true);
            // First the bubble snaps to the item's world position, then it moves 82 units up in
            // its parent's local space.
            obj_Reward.transform.position = orderHandbookItem.transform.position;
            obj_Reward.transform.localPosition += new Vector3(0, 82, 0);
            var orderData = Client.Ins.Order.GetOrderData(orderHandbookItem.orderID);
            // Slot i is shown only if the order has more than i rewards. For example, 2 rewards
            // and 3 slots show slots 0 and 1 and hide slot 2. Rewards beyond the number of slots
            // are not shown.
            for (int i = 0; i < img_RewardArr.Length; i++)
            {
                if (orderData.RewardID.Count>i)
                {
                    img_RewardArr[i].gameObject.SetActive(true);
                    var sprite = Utility.Ins.GetSpriteByID(orderData.RewardID[i]);
                    img_RewardArr[i].sprite = sprite;
                    // Each icon is sized from its sprite's pixel rect times 0.66; for example, a
                    // 100×80 sprite becomes 66×52.8.
                    img_RewardArr[i].GetComponent<RectTransform>().sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height) * RewardScale;
                }
                else
                {
                    img_RewardArr[i].gameObject.SetActive(false);
                }
            }
        }
    }
}
