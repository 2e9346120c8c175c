/*
 * Displays the processing state of the terrain building keyed by ID: a radial countdown ring with
 * time text, the icon of the current job and a row of queue slots. OnEnable registers for
 * EventProcess and pulls the end time and process info. After that, LateUpdate drives the
 * countdown each frame and refetches both once the end time is reached. Clicking opens the
 * speed-up dialog while a countdown is running. Awake makes a private copy of the fill material,
 * and OnDestroy destroys it.
 */
using System.Collections.Generic;
using DG.Tweening;
using GameClient;
using TMPro;
using UI;
using UnityEngine;
using static GameClient.TerrainBuildingModule;

namespace Game
{
    public class TerrainBuildingProcess : MonoBehaviour
    {
        public Sprite[] spRewardIcon;
        [SerializeField]
        private int ID;
        /// <summary>
        /// This is read live from the player each time, so VIP slot locks reflect the current level
        /// on every refresh.
        /// </summary>
        private int vipLevel { get { return (int)Client.Ins.Player.Me.VipLevel.Level; } }
        /// <summary>
        /// This returns null when ProcessInfos has no entry for ID.
        /// </summary>
        public TerrainBuildingProcessInfo curInfo
        {
            get
            {
                if (!Client.Ins.TerrainBuilding.ProcessInfos.ContainsKey(ID)) return null;
                return Client.Ins.TerrainBuilding.ProcessInfos[ID];
            }

        }
        public TextMeshPro txtTime;
        public SpriteRenderer imgProcessingIcon;
        public GameObject goSpeed;
        public Transform trProcessContent;

        public SpriteRenderer spProcess;
        public Material matSprFill;
        /// <summary>
        /// This is a per-instance copy, so setting _Angle does not affect other renderers that
        /// share matSprFill.
        /// </summary>
        private Material mat;
        /// <summary>
        /// It is filled by RefreshTimeData. A value of 0 or less means no countdown, which hides
        /// the ring and disables OnClick.
        /// </summary>
        private long endTime;

        private void Awake()
        {
            mat = Instantiate(matSprFill);
            spProcess.material = mat;
        }

        private void OnDestroy()
        {
            Destroy(mat);
        }
        private void OnEnable()
        {
            EventProcess.Register(Refresh);
            RefreshTimeData();
            RefreshAllProcess();
        }
        private void OnDisable()
        {
            EventProcess.Remove(Refresh);
        }
        public void OnClick()
        {
            if (endTime > 0)
            {
                ProcessSpeedCampDialog.Show(endTime,ID);
            }
        }
        private void LateUpdate()
        {
            if (curInfo != null && endTime > 0)
            {
                // The remaining time t is the end time minus the current local timestamp.
                var ts = DateTimeExt.ToTimeStamp(System.DateTime.Now);
                var t = endTime - ts;
                txtTime.text = endTime >= 0 ? SUtility.Kit_Num_Total_Hours_Min_Sec_Auto(t) : "";
                spProcess.gameObject.SetActive(true);
                // The ring's target angle is the remaining fraction of the total duration times
                // 360, eased with a factor of deltaTime * 0.5. For example, start 1000, end 1100
                // and now 1050 give subT 100 and t 50, so the ring eases toward 180 degrees.
                var subT = (int)(endTime - curInfo.StartProcessTime);
                if (subT > 0 && t > 0)
                {
                    progressValue = Mathf.Lerp(progressValue, (t / (float)subT) * 360f, Time.deltaTime * .5f);
                }
                else
                {
                    progressValue = 0;
                }
                mat.SetFloat("_Angle", progressValue);
                // Once time runs out, the angle snaps back to full and the data is refetched,
                // which may start the next job's countdown.
                if (ts >= endTime)
                {
                    progressValue = 360;
                    RefreshTimeData();
                    RefreshAllProcess();
                }
            }
            else
            {
                txtTime.text = "";
                progressValue = 360;
                spProcess.gameObject.SetActive(false);
            }
            // The speed-up button is visible exactly when the ring is.
            goSpeed.SetActive(spProcess.gameObject.activeSelf);
        }
        private void RefreshTimeData()
        {
            endTime = Client.Ins.TerrainBuilding.RefreshTimeData(ID);
        }

        private void RefreshAllProcess()
        {
            TerrainBuildingProcessInfo info = null;
            Client.Ins.TerrainBuilding.ProcessInfos.TryGetValue(ID, out info);
            if (info != null && info.ProcessID.Count > 0)
            {
                imgProcessingIcon.gameObject.SetActive(true);
                // The first ProcessID entry is shown as the job in progress, and the slots list
                // the entries after it.
                imgProcessingIcon.sprite = Utility.Ins.GetSpriteByID(info.ProcessID[0]);
            }
            else
            {
                imgProcessingIcon.gameObject.SetActive(false);
            }
            // Each child of trProcessContent is one queue slot, and slot i shows ProcessID[i + 1].
            for (int i = 0; i < trProcessContent.childCount; i++)
            {
                var item = trProcessContent.GetChild(i);
                RefreshProcess(item, i, info);
            }
        }
        void RefreshProcess(Transform item, int index, TerrainBuildingProcessInfo info)
        {
            // Each slot expects three children in this order: normal, unlock and VIP lock.
            var trNormal = item.GetChild(0);
            var trUnlock = item.GetChild(1);
            var trVipLock = item.GetChild(2);

            trNormal.gameObject.SetActive(false);
            trUnlock.gameObject.SetActive(false);
            trVipLock.gameObject.SetActive(false);
            // Slot 2 needs VIP level 5 and slot 3 needs VIP level 7; a locked slot shows only its
            // lock.
            if (index == 2)
            {
                trVipLock.gameObject.SetActive(vipLevel < 5);
            }
            if (index == 3)
            {
                trVipLock.gameObject.SetActive(vipLevel < 7);
            }
            if (trVipLock.gameObject.activeSelf) return;
            if (info == null)
            {
                trUnlock.gameObject.SetActive(true);
                return;
            }
            // For example, with three ProcessIDs, slots 0 and 1 show ProcessID[1] and
            // ProcessID[2], and every later unlocked slot shows the unlock state.
            if (index < info.ProcessID.Count - 1)
            {
                trNormal.gameObject.SetActive(true);
                trNormal.GetChild(1).GetComponent<SpriteRenderer>().sprite = Utility.Ins.GetSpriteByID(info.ProcessID[index + 1]);
            }
            else
            {
                trUnlock.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// This EventProcess handler ignores its arguments and refetches everything.
        /// </summary>
        void Refresh(ClientEvent e, object p)
        {
            RefreshTimeData();
            RefreshAllProcess();
        }
        /// <summary>
        /// It starts at a full circle, and LateUpdate resets it to 360 whenever there is no
        /// countdown.
        /// </summary>
        float progressValue = 360;
    }
}
