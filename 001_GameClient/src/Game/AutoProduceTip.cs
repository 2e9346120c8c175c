/*
 * Shows the auto-production tip over one obstacle. SetData binds the tip to an obstacle id, fills
 * up to icons.Length item icons and then calls Refresh. While production runs, Update drains the
 * progress bar and shows the remaining time, and it forces completion once the end time has
 * passed. When the module raises its done event for this obstacle, Refresh swaps the timer
 * background for the particle effect, and a click then drops the items and coins and restarts
 * production. The info property looks the obstacle up by id on every access, so SetData must run
 * before anything reads it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using GameClient;
using UI;
using YUtil.Util;
using TimeUtil = UI.TimeUtil;

namespace Game
{
    public class AutoProduceTip : MonoBehaviour
    {
        public SpriteRenderer[] icons;
        private string infoId;
        public Image progress;
        public TextMeshProUGUI timeText;
        public GameObject canvasBg;
        public GameObject particle;
        private ObstacleInfo info => Client.Ins.SubIsland.GetObstacleInfo(infoId);

        private void OnEnable()
        {
            // Registered on enable and removed on disable, so a hidden tip never handles done
            // events.
            SubIslandModule.OnAutoProduceDone.Register(OnProduceDone);
        }

        private void OnDisable()
        {
            SubIslandModule.OnAutoProduceDone.Remove(OnProduceDone);
        }

        // Update is called once per frame
        private void Update()
        {
            if (info != null && info.autoProduce != null && !info.autoProduceDone)
            {
                var duration = info.autoProduce.GetEndTime() - TimeUtil.Timestamp;
                // A negative remainder means the end time has passed, so completion is forced and
                // nothing is drawn this frame.
                if (duration < 0)
                {
                    info.autoProduce.ForceProduceDone();
                    return;
                }

                // The bar drains as time runs out: 30 seconds left of a 120-second interval gives
                // 0.25. Multiplying by 1f keeps the division in floating point.
                progress.fillAmount = duration * 1f / info.Data.AutoProduceInterval;
                TimeSpan time = TimeSpan.FromSeconds(duration);
                timeText.text = time.ToString(@"mm\:ss");
            }
        }

        public void SetData(string _infoId)
        {
            infoId = _infoId;
            List<SubItemAmount> ams = info.Data.AutoProduce;
            for (int i = 0; i < icons.Length; i++)
            {
                if (ams.Count > i)
                {
                    icons[i].sprite =
                        Singleton<Utility>.Ins.GetSpriteSubIsLandByID(Client.Ins.SubItem[ams[i].ItemId].Img);
                    icons[i].gameObject.SetActive(true);
                }
            }

            if (icons.Length > ams.Count)
            {
                for (int i = ams.Count; i < icons.Length; i++)
                {
                    icons[i].gameObject.SetActive(false);
                }
            }

            Refresh();
        }

        public void Refresh()
        {
            canvasBg.SetActive(!info.autoProduceDone);
            particle.SetActive(info.autoProduceDone);
        }

        public void OnClick()
        {
            if (info.autoProduceDone)
            {
                Client.Ins.SubIsland.DropItems(info.Data.AutoProduce, info.Data.DropCoins, info.worldCenterPos,
                    Singleton<AudioManager>.Ins.Land2CutDown);
                info.StartAutoProduce();
                Refresh();
            }
        }

        private void OnProduceDone(ClientEvent e, object[] args)
        {
            if (info.ID.Equals(args[0]))
            {
                Refresh();
            }
        }
    }
}
