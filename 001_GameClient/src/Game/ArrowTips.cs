/*
 * Shows a hint arrow that points in one of eight directions and goes away after a delay or when
 * the hide-hint event fires. Show makes a new arrow from a prefab in resources and can destroy it
 * on a timer. The two RefreshInfo overloads instead reuse an existing arrow: they activate it,
 * rotate it, register Hide on EventHideHintArrow and can deactivate it after a delay. When it is
 * given a world transform, the arrow is projected into screen space through the game camera, and
 * Update keeps following that transform while Word is set. OnDisable and OnDestroy unregister the
 * handler, so each hide drops the registration and the next RefreshInfo adds it again.
 */
using UnityEngine;
using GameClient;
using XPlugin.Update;
using DG.Tweening;
using UI;

namespace Game
{
    public class ArrowTips : MonoBehaviour
    {
        /// <summary>
        /// Directions ArrowDirection takes; the arrow points down at 1.
        /// </summary>
        public enum Direction
        {
            Down = 1,
            Up = 2,
            Left = 3,
            Right = 4,
            LeftDown = 5,
            LeftUp = 6,
            RightUp = 7,
            RightDown = 8,
        }

        /// <summary>
        /// While true, Update projects wordPos through the game camera every frame; the fromWord
        /// overload sets it, and the delayed despawn in that overload clears it.
        /// </summary>
        [HideInInspector] public bool Word;
        private Transform wordPos;
        /// <summary>
        /// The time is added to TimeUtil.Timestamp, so it is in that timestamp's units; for
        /// example, time 5 schedules destruction at Timestamp + 5, and 0 leaves the arrow alive.
        /// The parent may be null, which instantiates the arrow at the root.
        /// </summary>
        public static GameObject Show(Vector3 pos, int direction, int time = 0, Transform parent = null)
        {
            GameObject go = GameObject.Instantiate(UResources.Load<GameObject>("TipsPrefab/ArrowTips"), parent);
            ArrowTips arrowTips = go.GetComponent<ArrowTips>();
            arrowTips.transform.position = pos;
            arrowTips.ArrowDirection(direction);
            if (time != 0)
            {
                Utility.Ins.AddTimer(TimeUtil.Timestamp + time, () =>
                {
                    // This destroys the object, unlike Despawn, which only deactivates it.
                    Destroy(arrowTips.gameObject);
                });
            }
            return arrowTips.gameObject;
        }

        //出现
        public void RefreshInfo(Item item, int direction, int delayTime, CallBack callBack)
        {
            this.gameObject.SetActive(true);
            // With a delay of 0 or less, the arrow stays until EventHideHintArrow or Despawn hides
            // it, and callBack is never invoked.
            if (delayTime > 0)
            {
                Utility.Ins.Delay(() =>
                {
                    Despawn();
                    callBack?.Invoke();
                }, delayTime);
            }
            ArrowDirection(direction);
            MergeForestGameModule.EventHideHintArrow?.Register(Hide);
        }
        //出现
        public void RefreshInfo(Transform transform, int direction, int delayTime, bool fromWord = false, CallBack callBack = null)
        {
            this.gameObject.SetActive(true);
            // A world-space target is turned into a screen position, and the transform is kept so
            // Update can track it as the camera moves.
            if (fromWord)
            {
                this.gameObject.transform.position = Singleton<GameManager>.Ins.gameCamera.WorldToScreenPoint(transform.position);
                wordPos = transform;
                Word = true;
            }
            else
            {
                this.gameObject.transform.position = transform.position;
            }
            MergeForestGameModule.EventHideHintArrow?.Register(Hide);
            ArrowDirection(direction);
            if (delayTime > 0)
            {
                Utility.Ins.Delay(() =>
                {
                    Despawn();
                    // The follow state is cleared here so that a later reuse through the non-world
                    // path does not keep tracking the old transform.
                    if (Word)
                    {
                        Word = false;
                        wordPos = null;
                    }
                    callBack?.Invoke();
                }, delayTime);
            }
        }

        public void ResetPos(Vector3 v3)
        {
            this.gameObject.transform.position = v3;
        }

        //方向
        public void ArrowDirection(int direction)
        {
            // Each case sets an absolute Z rotation. Case 1 is 0 degrees, so the prefab's rest
            // pose points down, and Left (3) gives -90. Values outside 1 to 8 leave the current
            // rotation unchanged.
            switch (direction)
            {
                case 1:
                    this.transform.rotation = Quaternion.Euler(0, 0, 0);
                    break;
                case 2:
                    this.transform.rotation = Quaternion.Euler(0, 0, 180);
                    break;
                case 3:
                    this.transform.rotation = Quaternion.Euler(0, 0, -90);
                    break;
                case 4:
                    this.transform.rotation = Quaternion.Euler(0, 0, 90);
                    break;
                case 5:
                    this.transform.rotation = Quaternion.Euler(0, 0, -45);
                    break;
                case 6:
                    this.transform.rotation = Quaternion.Euler(0, 0, -135);
                    break;
                case 7:
                    this.transform.rotation = Quaternion.Euler(0, 0, 135);
                    break;
                case 8:
                    transform.rotation = Quaternion.Euler(0, 0, 45);
                    break;
            }
        }

        /// <summary>
        /// This handler for EventHideHintArrow ignores its arguments. Deactivating the object
        /// triggers OnDisable, which unregisters the handler.
        /// </summary>
        void Hide(ClientEvent clientEvent, object[] args)
        {
            if (this.gameObject != null)
            {
                this.gameObject.SetActive(false);
            }
        }
        public void Despawn()
        {
            if (this.gameObject != null)
            {
                this.gameObject.SetActive(false);
            }
        }
        void OnDisable()
        {
            MergeForestGameModule.EventHideHintArrow?.Remove(Hide);
        }

        void OnDestroy()
        {
            MergeForestGameModule.EventHideHintArrow?.Remove(Hide);
        }
        /// <summary>
        /// Update needs wordPos to be set whenever Word is true.
        /// </summary>
        void Update()
        {
            if (Word)
            {
                this.gameObject.transform.position = Singleton<GameManager>.Ins.gameCamera.WorldToScreenPoint(wordPos.position);
            }
        }
    }
}
