/*
 * Moves clouds across the home map sky. Update spawns one cloud after each random wait of 4 to 7
 * seconds. InitCloud reuses a finished cloud from the queue before it instantiates a new one. Each
 * cloud tweens to the end marker's x over 100 seconds, then deactivates itself and goes back into
 * the queue.
 */
using DG.Tweening;
using GameClient;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using XPlugin.Update;

namespace Game
{
    public class HomeMapEffectMamager : MonoBehaviour
    {
        #region 天气系统
        [Header("云彩")]
        [SerializeField] public Transform CloudFather; 
        [SerializeField] public GameObject CloudItem; 
        [SerializeField] public Sprite[] CloudSprites;
        /// <summary>
        /// Holds clouds that have finished their flight and wait inactive for reuse. It is created
        /// in Start.
        /// </summary>
        private Queue<GameObject> CloudItemsEnd = null;
        [SerializeField] public GameObject CloudStartPosMin;
        [SerializeField] public GameObject CloudStartPosMax;
        [SerializeField] public GameObject CloudEndPos;

        private float CloudInitTimeMin = 4;
        private float CloudInitTimeMax = 7;

        private float cloudTime = 0;

        private float cloudCD = 0;
        #endregion

        #region 生命周期
        private void Start()
        {
            cloudTime = 0;
            cloudCD = 0;
            CloudItemsEnd = new Queue<GameObject>();
        }

        private void Update()
        {
            cloudTime += Time.deltaTime;
            // cloudCD starts at 0, so the first cloud appears on the first frame with a positive
            // delta time. After that, the wait is rerolled each time a cloud spawns.
            if (cloudTime > cloudCD)
            {
                cloudTime = 0;
                cloudCD = UnityEngine.Random.Range(CloudInitTimeMin, CloudInitTimeMax);
                InitCloud();
            }
        }
        #endregion

        #region 动态方法

        /// <summary>
        /// 刷新天空云彩
        /// </summary>
        public void InitCloud()
        {
            GameObject targetCloud = null;
            if (CloudItemsEnd.Count > 0)
            {
                targetCloud = CloudItemsEnd.Dequeue();
            }
            else
            {
                targetCloud = Instantiate(CloudItem, CloudFather);
            }

            targetCloud.SetActive(true);
            // Integer Random.Range excludes its upper bound, so every sprite index from 0 to
            // Length - 1 can be picked.
            targetCloud.GetComponent<SpriteRenderer>().sprite = CloudSprites[UnityEngine.Random.Range(0, CloudSprites.Length)];
            targetCloud.transform.position = CloudStartPosMin.transform.position;
            // The x position comes from the min marker, and y is random between the two markers'
            // heights.
            targetCloud.transform.SetPositionY(UnityEngine.Random.Range(CloudStartPosMin.transform.position.y, CloudStartPosMax.transform.position.y));
            targetCloud.transform.DOMoveX(CloudEndPos.transform.position.x, 100).SetEase(Ease.Linear).OnComplete(() =>
            {
                targetCloud.SetActive(false);
                CloudItemsEnd.Enqueue(targetCloud);
            });
        }
        #endregion

    }
}
