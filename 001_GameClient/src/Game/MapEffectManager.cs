/*
 * Drifts the background image around its starting point and keeps spawning clouds that cross the
 * screen. Start records the background origin and sets up the cloud timers and the pool, so it
 * must run before Update uses them. Each frame, Update moves the background toward a random target
 * near the origin and picks a new target on arrival. A cloud is spawned every 2 to 4 seconds.
 * Clouds that finish their crossing are hidden and queued, and later spawns reuse them.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using XPlugin.Update;

namespace Game
{
    public class MapEffectManager : MonoBehaviour
    {
        private void Start()
        {
            // The origin is captured once, so every later target is an offset from this point and
            // the background never wanders outside the configured rectangle.
            BGPos_Origin = MapBG.transform.position;
            SetRandomMapBGTarget();

            cloudTime = 0f;
            // A cooldown of zero makes the first cloud appear on the first frame in which any time
            // has passed. After that, each cooldown is drawn between CloudInitTimeMin and
            // CloudInitTimeMax.
            cloudCD = 0f;
            CloudItemsEnd = new Queue<GameObject>();
        }

        private void Update()
        {

            MapBG.transform.position = Vector3.MoveTowards(MapBG.transform.position, BGPos_Target, MapBGMoveSpeed * Time.deltaTime);
            // MoveTowards stops exactly on the target, so this threshold is reached once the
            // background arrives. A new target then keeps the drift going forever.
            if (Vector3.Distance(MapBG.transform.position, BGPos_Target) < 0.1f)
            {
                SetRandomMapBGTarget();
            }

           

            cloudTime += Time.deltaTime;
            if(cloudTime > cloudCD)
            {
                //重置冷却时间
                cloudTime = 0f;
                cloudCD = UnityEngine.Random.Range(CloudInitTimeMin, CloudInitTimeMax);

                //生成一朵云
                InitCloud();
            }
        }

        public void SetRandomMapBGTarget()
        {
            // Resetting to the origin before adding the offset keeps targets from accumulating.
            // With MapBGMoveMinPos (-1,-1) and MapBGMoveMaxPos (1,1), every target lies within one
            // unit of the origin on each axis.
            BGPos_Target = BGPos_Origin;
            BGPos_Target.x += UnityEngine.Random.Range(MapBGMoveMinPos.x, MapBGMoveMaxPos.x);
            BGPos_Target.y += UnityEngine.Random.Range(MapBGMoveMinPos.y, MapBGMoveMaxPos.y);
        }

        public void InitCloud()
        {
            GameObject targetCloud;
            // Reuses a cloud that finished its crossing, so the number of instances stays near the
            // count needed to fill one 100-second crossing.
            if (CloudItemsEnd.Count > 0)
            {
                targetCloud = CloudItemsEnd.Dequeue();
            }
            else
            {
                targetCloud = GameObject.Instantiate(CloudItem, CloudFather);
            }
            targetCloud.SetActive(true);
            targetCloud.GetComponent<SpriteRenderer>().sprite = CloudSprites[UnityEngine.Random.Range(0, CloudSprites.Length)];
            targetCloud.transform.position = CloudStartPosMin.transform.position;
            // Clouds start at the x of CloudStartPosMin, and their height is picked uniformly
            // between the two start markers.
            targetCloud.transform.SetPositionY(UnityEngine.Random.Range(CloudStartPosMin.transform.position.y, CloudStartPosMax.transform.position.y));

            // The cloud travels for a fixed 100 seconds whatever the distance, so its speed
            // depends on how far apart the start and end markers are. On completion it returns to
            // the pool.
            targetCloud.transform.DOMoveX(CloudEndPos.transform.position.x, 100f).SetEase(Ease.Linear).OnComplete(() =>
            {
                targetCloud.SetActive(false);
                CloudItemsEnd.Enqueue(targetCloud);
            });

            targetCloud.transform.localScale = new Vector3(0.96f, 0.96f, 0.96f);
            // Each pulse grows for 2 seconds and shrinks for 2 seconds, and 24 loops make 96
            // seconds. This ends the pulsing just before the 100-second crossing finishes.
            DOTween.Sequence().Append(targetCloud.transform.DOScale(1.04f, 2f)).Append(targetCloud.transform.DOScale(0.96f, 2f)).SetLoops(24);
        }

        //Map的移动
        [Header("背景图片")]
        public GameObject MapBG;
        public Vector2 MapBGMoveMaxPos;
        public Vector2 MapBGMoveMinPos;
        public float MapBGMoveSpeed = 0.25f;

        private Vector3 BGPos_Origin;
        private Vector3 BGPos_Target;


        //云的生成点
        [Header("云雾")]
        public Transform CloudFather;
        public GameObject CloudItem;
        public Sprite[] CloudSprites;

        /// <summary>
        /// Pool of hidden clouds ready for reuse. It is created in Start, so InitCloud must not run
        /// earlier.
        /// </summary>
        private Queue<GameObject> CloudItemsEnd;

        public GameObject CloudStartPosMin;
        public GameObject CloudStartPosMax;
        public GameObject CloudEndPos;
        private float CloudInitTimeMin = 2f;
        private float CloudInitTimeMax = 4f;

        private float cloudTime;
        private float cloudCD;
    }
}
