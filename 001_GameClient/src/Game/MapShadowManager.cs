/*
 * Controls two arrays of overlay objects indexed by GridArea value: area shadows and "glass"
 * pieces. Two events drive them: MapShadowAreaEvent finds the first fogged area itself, while
 * ChangeMapShadowEvent takes an area id as its argument. Each event hides all overlays, shows the
 * shadow just before that area plus fixed extra shadows chosen by the last unlocked fog area, and
 * shows glass from that index to the end. FlyToDesMapGlass plays one area's glass effect, fades
 * its shadow, and starts the FlyGlass coroutine, which invokes the callback once every glass
 * child's tween is done. Ins is held by the first instance to wake.
 */
using DG.Tweening;
using GameClient;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game
{
    public class MapShadowManager : MonoBehaviour
    {
        /// <summary>
        /// Holds the first instance whose Awake runs; later instances do not replace it.
        /// </summary>
        public static MapShadowManager Ins;
        /// <summary>
        /// Upper bound of the scan in MapShadowAreaEvent, so only area values 0 to 25 are tested
        /// for fog.
        /// </summary>
        private int allAreasCount = 26;
        /// <summary>
        /// 为了让玩家感觉渲染层级变化，而做的地图的阴影
        /// 从城堡到伊甸园为止
        /// </summary>
        public GameObject[] mapShadowArea;

        /// <summary>
        /// 为了让玩家感觉渲染层级变化，而做的关键地块和最高层的阴影
        /// 从城堡到暗世城为止
        /// </summary>
        public GameObject[] mapShadowGlass;

        /// <summary>
        /// 所有已经解锁地块大杂烩
        /// </summary>
        private List<GridArea> allUnlockArea
        {
            // Reads the live list on each access; nothing is copied here.
            get { return Client.Ins.MergeForest.allUnlockArea; }
        }

        /// <summary>
        /// 所有已经解锁地图大杂烩,单独封装起来避免污染map.allUnlockArea
        /// </summary>
        private List<GridArea> allUnlockFogArea
        {
            get { return Client.Ins.MergeForest.allUnlockFogArea; }
        }

        private void Awake()
        {
            if (Ins == null)
            {
                Ins = this;//重生之门直接拿到这个引用。
            }
        }

        private void OnEnable()
        {
            MapLockCondModule.MapShadowAreaEvent?.Register(MapShadowAreaEvent);
            MapLockCondModule.ChangeMapShadowEvent?.Register(ChangeMapShadowEvent);
        }

        private void OnDisable()
        {
            MapLockCondModule.MapShadowAreaEvent?.Remove(MapShadowAreaEvent);
            MapLockCondModule.ChangeMapShadowEvent?.Remove(ChangeMapShadowEvent);
        }


        /// <summary>
        /// 设置迷雾阴影前一个地图的样式
        /// </summary>
        /// <param name="clientEvent"></param>
        /// <param name="args"></param>
        void MapShadowAreaEvent(ClientEvent clientEvent, object[] args)
        {
            //遍历所有的地图，判断最新迷雾的地图
            List<GridArea> fogArea = new List<GridArea>();
            // Collects every area value not in the unlocked fog list, in ascending order; if 0 to
            // 4 are unlocked, fogArea starts at 5 and shadow index 4 is used.
            for (int i = 0; i < allAreasCount; i++)
            {
                if (!allUnlockFogArea.Contains((GridArea)i))
                {
                    fogArea.Add((GridArea)i);
                }
            }
            //node:默认都没有
            HiddenAllAreasShadow();
            HiddenAllAreasGlass();

            // With no fogged area, all overlays stay hidden and no renew-grid event is raised.
            if (fogArea.Count <= 0)
            {
                return;
            }
            //node:需要显示阴影的前一个地块
            if (((int)fogArea[0] - 1) < 0)
            {
                Debug.LogError("设置阴影错误");
            }

            // Cases 0, 5 and 10 show shadows 10, 15 and 19 besides the one before the fog; case 15
            // shows 15 and 19; any other last-unlocked value shows no shadow at all.
            switch ((int)allUnlockFogArea[allUnlockFogArea.Count - 1])
            {
                case 0:
                case 5:
                case 10:
                    mapShadowArea[(int)fogArea[0] - 1].SetActive(true);
                    mapShadowArea[10].SetActive(true);
                    mapShadowArea[15].SetActive(true);
                    mapShadowArea[19].SetActive(true);
                    break;
                case 15:
                    mapShadowArea[(int)fogArea[0] - 1].SetActive(true);
                    mapShadowArea[15].SetActive(true);
                    mapShadowArea[19].SetActive(true);
                    break;
                default:
                    break;
            }

            // Passes the whole fogged-area list as the single event argument.
            MergeForestGameModule.EventOnRenewGrid?.Trigger(new object[] { fogArea });

            // Glass is shown from the index before the first fogged area through the end of the
            // array.
            for (int i = (int)fogArea[0] - 1; i < mapShadowGlass.Length; i++)
            {
                mapShadowGlass[i].SetActive(true);
            }

        }


        /// <summary>
        /// 设置阴影，测试阶段
        /// </summary>
        /// <param name="clientEvent"></param>
        /// <param name="args"></param>
        void ChangeMapShadowEvent(ClientEvent clientEvent, object[] args)
        {
            // Shadows are hidden before the range checks, so an out-of-range id leaves every
            // shadow hidden while the glass keeps its previous state.
            HiddenAllAreasShadow();

            // Unlike MapShadowAreaEvent, the given id is used directly as the shadow index,
            // without subtracting one.
            GridArea mapId = (GridArea)args[0];
            if (mapId < 0)
            {
                return;
            }
            if ((int)mapId > mapShadowArea.Length - 1)
            {
                return;
            }

            // Uses the same case table as MapShadowAreaEvent, with the given id in place of the
            // computed one.
            switch ((int)allUnlockFogArea[allUnlockFogArea.Count - 1])
            {
                case 0:
                case 5:
                case 10:
                    mapShadowArea[(int)mapId].SetActive(true);
                    mapShadowArea[10].SetActive(true);
                    mapShadowArea[15].SetActive(true);
                    mapShadowArea[19].SetActive(true);
                    break;
                case 15:
                    mapShadowArea[(int)mapId].SetActive(true);
                    mapShadowArea[15].SetActive(true);
                    mapShadowArea[19].SetActive(true);
                    break;
                default:
                    break;
            }

            // Glass is cleared only after the shadows are set, then shown again from the given id
            // onward.
            HiddenAllAreasGlass();

            //指定的关键地块以后的阴影全部显示
            for (int i = (int)mapId; i < mapShadowGlass.Length; i++)
            {
                mapShadowGlass[i].SetActive(true);
            }

        }
        /// <summary>
        /// 默认不开启阴影
        /// </summary>
        void HiddenAllAreasShadow()
        {
            // A shadow left at alpha 0 is reset to opaque white before it is deactivated, so the
            // next SetActive(true) shows it fully rather than invisibly.
            foreach (var item in mapShadowArea)
            {
                //新增判断：没有消融的话，必须设置为1，否则透不过去
                if (item.GetComponent<SpriteRenderer>().color.a == 0)
                {
                    item.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
                }
                item.SetActive(false);
            }
        }

        void HiddenAllAreasGlass()
        {
            foreach (var item in mapShadowGlass)
            {
                item.SetActive(false);
            }
        }

        /// <summary>
        /// 碎片飞往目的地，特效持续时间 + 2s
        /// </summary>
        /// <param name="mapId"></param>
        /// <param name="callBack"></param>
        public void FlyToDesMapGlass(GridArea mapId, Action callBack)
        {
            // Ids above the glass count skip all animation and invoke the callback at once; the
            // arrays are then indexed at id minus one.
            if (mapId > (GridArea)mapShadowGlass.Length)
            {
                callBack?.Invoke();
                return;
            }
            //技能飞行游戏物体
            if ((int)mapId - 1 == 5)
            {//4缓坡熔炉内不同的特效和光
                mapShadowGlass[(int)mapId - 1].transform.GetChild(0).GetComponent<ParticleSystem>().Play();
                mapShadowGlass[(int)mapId - 1].transform.GetChild(1).GetComponent<ParticleSystem>().Play();
            }
            else
            {
                mapShadowGlass[(int)mapId - 1].transform.GetChild(0).GetComponent<ParticleSystem>().Play();
            }

            Sequence mySequence = DOTween.Sequence();
            // The shadow fades to alpha 0 over 1 second, then is deactivated and reset to opaque
            // so it can be reused.
            mySequence.Append(mapShadowArea[(int)mapId - 1].GetComponent<SpriteRenderer>().DOFade(0, 1)).OnComplete(() =>
            {
                mapShadowArea[(int)mapId - 1].SetActive(false);
                mapShadowArea[(int)mapId - 1].GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);//其余ui层级要操作颜色显示等！！这里为了符合层级逻辑，先不修改
            });

            Transform glassMap = mapShadowGlass[(int)mapId - 1].transform;
            // The coroutine runs on this component, so disabling or destroying it stops the
            // remaining pieces.
            StartCoroutine(FlyGlass(glassMap, callBack));
        }
        /// <summary>
        /// Field shared by every FlyGlass run; it counts finished piece tweens and resets to 0 when
        /// it reaches the child count.
        /// </summary>
        int flyCount = 0;
        IEnumerator FlyGlass(Transform glassMap, Action callBack)
        {
            // Children start from the last one, 0.1 seconds apart; for each, the rise and fade
            // take 0.8 plus 0.1 per index, so child 2 takes 1.0 second.
            for (int i = glassMap.childCount - 1; i >= 0; i--)
            {
                Transform glass = glassMap.GetChild(i);
                Vector3 posY = glass.position;

                Sequence mySequence = DOTween.Sequence();
                // Squashes to 0.8 height for 0.3 seconds, restores over 0.2 seconds, then starts
                // the fade and the 3-unit rise at 0.5 seconds.
                mySequence.Insert(0, glass.DOScale(new Vector3(1, 0.8f, 1), 0.3f));//技能ui反馈ok
                mySequence.Insert(0.3f, glass.DOScale(new Vector3(1, 1, 1), 0.2f));

                mySequence.Insert(0.5f, glass.GetComponent<SpriteRenderer>()?.DOFade(0, 0.8f + i * 0.1f));
                mySequence.Insert(0.5f, glass.DOMoveY(posY.y + 3, 0.8f + i * 0.1f))
                  .OnComplete(() =>
                  {
                      flyCount++;
                      // The callback runs only when the count of completed rises equals the number
                      // of children.
                      if (flyCount == glassMap.childCount)
                      {
                          flyCount = 0;
                          callBack?.Invoke();
                      }
                  });
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}
