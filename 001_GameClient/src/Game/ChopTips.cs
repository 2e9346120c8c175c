/*
 * Shows a chop prompt in one of three layouts: Long when times is over 10, the NoTime layout when
 * chop is over 1, and Short otherwise. Each layout has two stacked progress bars whose _Progress
 * values are set through MaterialPropertyBlock, plus evenly spaced segment markers and a lower bar
 * that fades in and out. OnClickChop is guarded against repeat clicks. It despawns the prompt,
 * then either moves the camera when the worker queue is empty, or spends energy, assigns a worker
 * and passes it to workerAction. Despawn kills the blink tween, unregisters from EventHideTips
 * and, 0.5 seconds later, clears the worker and the click guard.
 */
using UnityEngine;
using TMPro;
using GameClient;
using System;
using DG.Tweening;

namespace Game
{
    public class ChopTips : SingletonTips
    {
        public Transform Short; // 砍一下
        public Transform Long; // 砍多次
        public Transform Image_Time_Short; // 砍伐时间
        public Transform Image_Time_Long; // 砍伐时间
        public Transform Short_HPMgr; //砍一下 砍伐节点控制
        public Transform Long_HPMgr; //砍多次 砍伐节点控制
        public Transform NoTime; //砍多次 砍伐节点控制
        #region ShortTips
        public Transform LineManager; //血条上升节点控制
        public SpriteRenderer HPBarDown; //血条降低 使用矩阵
        public SpriteRenderer HPBarUp; //血条上升 使用矩阵
        public TextMeshPro text_Time;  // 时间title
        public TextMeshPro text_TimeMonth;  // 时间title
        public TextMeshPro text_Energy;  // 体力title
        public GameObject _imgTimeNoMonthShort;
        public GameObject _imgTimeMonthShort;
        #endregion
        #region LongTips
        public Transform LongLine; //血条上升节点控制
        public SpriteRenderer LongHPBarDown; //血条降低 使用矩阵
        public SpriteRenderer LongHPBarUp; //血条上升 使用矩阵
        public TextMeshPro text_Long_Time;  // 时间title
        public TextMeshPro text_Long_TimeMonth;  // 时间title
        public TextMeshPro text_Long_Energy;  // 体力title
        public GameObject _imgTimeNoMonthLong;
        public GameObject _imgTimeMonthLong;
        #endregion
        #region TimeTips
        public Transform TimeLineManager; //血条上升节点控制
        public SpriteRenderer TimeHPBarDown; //血条降低 使用矩阵
        public SpriteRenderer TimeHPBarUp; //血条上升 使用矩阵
        public TextMeshPro text_Energy1;  // 体力title
        #endregion
        /// <summary>
        /// 闪烁动画 
        /// </summary>
        private Tweener blink;
        /// <summary>
        /// This receives the worker that UseWorker returns in OnClickChop.
        /// </summary>
        private Action<Worker> workerAction;
        /// <summary>
        /// 当前访问的工人
        /// </summary>
        private Worker worker;
        /// <summary>
        /// Target's position and transform are passed to UseWorker when the chop is confirmed.
        /// </summary>
        private Transform Target;
        private BaseGoods goods;
        /// <summary>
        /// This is the energy amount SpendEnergy must succeed with before a worker is assigned.
        /// </summary>
        private int chopEnergy;
        /// <summary>
        /// This blocks repeated OnClickChop calls and is reset 0.5 seconds after Despawn, together
        /// with worker.
        /// </summary>
        private bool IsClick;
        /// <summary>
        /// The times argument is the marker count, chop == 1 shows the time image, and upValue and
        /// downValue become _Progress on the upper and lower bars.
        /// </summary>
        public void RefreshInfo(int times, int chop, int energy, int chopTime, float upValue, float downValue, Transform target, BaseGoods _goods = null, Action<Worker> action = null)
        {
            chopEnergy = energy;
            Show();
            SetTimeState();
            workerAction = action;
            Target = target;
            goods = _goods;
            // This must come after goods is assigned, because ShowChopTime reads goods.
            ShowChopTime(chop == 1);
            SetChopTime(chopTime);
            SetChopEnergy(energy);
            // For example, times 12 gives the Long layout, times 5 with chop 3 gives the NoTime
            // layout, and times 5 with chop 1 gives Short.
            if (times > 10)
            {
                SetLongShow(true);
                SetLongLinePos(times);
                SetNoTimeView(false);
                SetLongHPProgress(upValue, downValue);
                SetLongAnim();
                NoTime.gameObject.SetActive(false);
            }
            else if (chop > 1)
            {
                SetTimeLinePos(times);
                SetTimeHPProgress(upValue, downValue);
                SetNoTimeView(true);
                // The NoTime layout hides both Long and Short directly instead of going through
                // SetLongShow.
                Long.gameObject.SetActive(false);
                Short.gameObject.SetActive(false);
                SetTimeAnim();
            }
            else
            {
                SetLongShow(false);
                SetLinePos(times);
                SetHpProgress(upValue, downValue);
                SetNoTimeView(false);
                SetAnim();
            }
            MergeForestGameModule.EventHideTips?.Register(EventHideTip);
        }

        /// <summary>
        /// Only the Short and Long layouts have time labels; the NoTime layout shows only
        /// text_Energy1.
        /// </summary>
        private void SetTimeState()
        {
            _imgTimeMonthShort.SetActive(Client.Ins.Shop.GetMonthBCardIsOpen());
            _imgTimeNoMonthShort.SetActive(!Client.Ins.Shop.GetMonthBCardIsOpen());
            text_TimeMonth.gameObject.SetActive(Client.Ins.Shop.GetMonthBCardIsOpen());
            text_Time.gameObject.SetActive(!Client.Ins.Shop.GetMonthBCardIsOpen());

            _imgTimeMonthLong.SetActive(Client.Ins.Shop.GetMonthBCardIsOpen());
            _imgTimeNoMonthLong.SetActive(!Client.Ins.Shop.GetMonthBCardIsOpen());
            text_Long_TimeMonth.gameObject.SetActive(Client.Ins.Shop.GetMonthBCardIsOpen());
            text_Long_Time.gameObject.SetActive(!Client.Ins.Shop.GetMonthBCardIsOpen());
        }

        private void SetLongShow(bool show)
        {
            Long.gameObject.SetActive(show);
            Short.gameObject.SetActive(!show);
        }

        private void SetNoTimeView(bool show)
        {
            NoTime.gameObject.SetActive(show);
        }

        /// <summary>
        /// When goods is null, both time images are hidden and the bars sit at y 0.3 whatever
        /// isShow is. When goods is set, showing the time lowers the bars to y 0.12.
        /// </summary>
        private void ShowChopTime(bool isShow)
        {
            if (goods == null)
            {
                Image_Time_Short.transform.gameObject.SetActive(false);
                Image_Time_Long.transform.gameObject.SetActive(false);
                Short_HPMgr.localPosition = new Vector3(0, 0.3f, 0);
                Long_HPMgr.localPosition = new Vector3(0, 0.3f, 0);
                return;
            }
            if (isShow)
            {
                Short_HPMgr.localPosition = new Vector3(0, 0.12f, 0);
                Long_HPMgr.localPosition = new Vector3(0, 0.12f, 0);
            }
            else
            {
                Short_HPMgr.localPosition = new Vector3(0, 0.3f, 0);
                Long_HPMgr.localPosition = new Vector3(0, 0.3f, 0);
            }
            Image_Time_Short.transform.gameObject.SetActive(isShow);
            Image_Time_Long.transform.gameObject.SetActive(isShow);

        }
        /// <summary>
        /// 设置砍伐时间
        /// </summary>
        /// <param name="time"></param>
        private void SetChopTime(int time)
        {
            text_Time.text = SUtility.Kit_NumToTime(time);
            text_TimeMonth.text = SUtility.Kit_NumToTime(time);

            text_Long_Time.text = SUtility.Kit_NumToTime(time);
            text_Long_TimeMonth.text = SUtility.Kit_NumToTime(time);
        }
        /// <summary>
        /// 设置砍伐消耗的体力
        /// </summary>
        /// <param name="energy"></param>
        private void SetChopEnergy(int energy)
        {
            // Concatenating with an empty string turns the integer into its text form for all
            // three energy labels.
            text_Energy.text = energy + "";
            text_Long_Energy.text = energy + "";
            text_Energy1.text = energy + "";
        }

        public override void OnClickChop()
        {
            if (IsClick) {
                return;
            }
            IsClick = true;
            base.OnClickChop();
            // Despawn runs first, and it delays resetting worker and IsClick, so the worker
            // assigned below stays set for those 0.5 seconds.
            Despawn();
            // An empty worker queue leads to the camera focus path instead of chopping, and no
            // energy is spent.
            if (Client.Ins.Worker.worksQuene.Count <= 0)
            {
                Item i = Singleton<GameManager>.Ins.GetLessTimeItemPos();
                if (i != null)
                {
                    Singleton<GameManager>.Ins.MoveCameraToTarget(i.transform, i.goods);
                }
            }
            else
            {
                // If SpendEnergy returns false, nothing more happens, and the prompt has already
                // been despawned.
                if (Client.Ins.Player.SpendEnergy(chopEnergy))//消耗体力
                {
                    if (worker == null)
                    {
                        // A BaseMine passes true and its item's sortingOrder, while other targets
                        // pass false and a fixed 20000.
                        if (goods != null && goods is BaseMine)
                        {
                            worker = Client.Ins.Worker.UseWorker(Target.position, true, goods.item._spriteRenderer.sortingOrder, Target, false);
                        }
                        else
                        {
                            worker = Client.Ins.Worker.UseWorker(Target.position, false, 20000, Target, false);
                        }
                        workerAction?.Invoke(worker);
                    }
                }
            }
        }

        private void EventHideTip(ClientEvent clientEvent, object[] arguments)
        {
            Despawn();
        }

        #region ShortTips单次砍伐UI
        // 设置砍伐进度
        private void SetHpProgress(float upValue, float downValue)
        {
            // Reading the existing block first keeps the renderer's other overrides, so only
            // _Progress changes, and no per-renderer material copy is made.
            var matMananger_Up = new MaterialPropertyBlock();
            HPBarUp.GetPropertyBlock(matMananger_Up);
            matMananger_Up.SetFloat("_Progress", upValue);
            HPBarUp.SetPropertyBlock(matMananger_Up);
            var matMananger_Down = new MaterialPropertyBlock();
            HPBarDown.GetPropertyBlock(matMananger_Down);
            matMananger_Down.SetFloat("_Progress", downValue);
            HPBarDown.SetPropertyBlock(matMananger_Down);
        }
        //设置线位置
        private void SetLinePos(int count)
        {
            // Markers divide the width into count + 1 equal gaps without touching the ends. For
            // example, width 1 and count 3 give x = -0.25, 0 and 0.25. The container needs at
            // least count children, and children beyond count keep their previous state.
            LineManager.gameObject.SetActive(count > 0);
            float width = LineManager.GetComponent<RectTransform>().rect.width;
            for (int i = 0; i < count; i++)
            {
                LineManager.GetChild(i).gameObject.SetActive(true);
                LineManager.GetChild(i).transform.localPosition = new Vector3((width / (count + 1) * (i + 1)) - width / 2, 0, 0);
            }
        }
        //设置动画
        private void SetAnim()
        {
            HPBarDown.color = new Color(1, 1, 1, 1);
            // The alpha is reset to 1 so each run starts opaque; the loop then fades to 0.5 over
            // 0.5 seconds and back, endlessly. The tween is stored in blink so Despawn can kill
            // it.
            blink = HPBarDown.DOFade(0.5f, 0.5f).SetLoops(-1, LoopType.Yoyo);
        }
        #endregion
        #region LongTips 快速砍伐UI
        //设置动画
        private void SetLongAnim()
        {
            LongHPBarDown.color = new Color(1, 1, 1, 1);
            // This is the same blink as SetAnim, on the Long layout's lower bar.
            blink = LongHPBarDown.DOFade(0.5f, 0.5f).SetLoops(-1, LoopType.Yoyo);
        }
        // 设置砍伐进度
        private void SetLongHPProgress(float upValue, float downValue)
        {
            // This uses the same read-modify-write of the property block as SetHpProgress, applied
            // to the Long bars.
            var matMananger_Up = new MaterialPropertyBlock();
            LongHPBarUp.GetPropertyBlock(matMananger_Up);
            matMananger_Up.SetFloat("_Progress", upValue);
            LongHPBarUp.SetPropertyBlock(matMananger_Up);
            var matMananger_Down = new MaterialPropertyBlock();
            LongHPBarDown.GetPropertyBlock(matMananger_Down);
            matMananger_Down.SetFloat("_Progress", downValue);
            LongHPBarDown.SetPropertyBlock(matMananger_Down);
        }
        //设置线位置
        private void SetLongLinePos(int count)
        {
            // The marker spacing is the same as SetLinePos, on the Long container.
            LongLine.gameObject.SetActive(count > 0);
            float width = LongLine.GetComponent<RectTransform>().rect.width;
            for (int i = 0; i < count; i++)
            {
                LongLine.GetChild(i).gameObject.SetActive(true);
                LongLine.GetChild(i).transform.localPosition = new Vector3((width / (count + 1) * (i + 1)) - width / 2, 0, 0);
            }
        }
        #endregion
        #region TimeTips 百分比砍伐
        // 设置砍伐进度
        private void SetTimeHPProgress(float upValue, float downValue)
        {
            var matMananger_Up = new MaterialPropertyBlock();
            TimeHPBarUp.GetPropertyBlock(matMananger_Up);
            matMananger_Up.SetFloat("_Progress", upValue);
            TimeHPBarUp.SetPropertyBlock(matMananger_Up);
            var matMananger_Down = new MaterialPropertyBlock();
            TimeHPBarDown.GetPropertyBlock(matMananger_Down);
            matMananger_Down.SetFloat("_Progress", downValue);
            TimeHPBarDown.SetPropertyBlock(matMananger_Down);
        }
        //设置线位置
        private void SetTimeLinePos(int count)
        {
            // The marker spacing is the same as SetLinePos, on the NoTime container.
            TimeLineManager.gameObject.SetActive(count > 0);
            float width = TimeLineManager.GetComponent<RectTransform>().rect.width;
            for (int i = 0; i < count; i++)
            {
                TimeLineManager.GetChild(i).gameObject.SetActive(true);
                TimeLineManager.GetChild(i).transform.localPosition = new Vector3((width / (count + 1) * (i + 1)) - width / 2, 0, 0);
            }
        }
        //设置动画
        private void SetTimeAnim()
        {
            TimeHPBarDown.color = new Color(1, 1, 1, 1);
            // This is the same blink as SetAnim, on the NoTime layout's lower bar.
            blink = TimeHPBarDown.DOFade(0.5f, 0.5f).SetLoops(-1, LoopType.Yoyo);
        }
        #endregion
        public override void Despawn()
        {
            base.Despawn();
            MergeForestGameModule.EventHideTips?.Remove(EventHideTip);
            // Kill(false) stops the tween without completing it, so the alpha is left mid-fade
            // until the next SetAnim-style call resets it to 1.
            blink?.Kill(false);
            // The reset is delayed, so IsClick stays true for 0.5 seconds after the prompt closes,
            // which blocks a quick second chop.
            Singleton<Utility>.Ins.Delay(() =>
            {
                worker = null;
                IsClick = false;
            }, 0.5f);
        }
    }
}
