/*
 * Renders one task target row: icon, localized name, a progress bar with a count, and either a go
 * button or a finished mark. OnClickBtnGo backs out of the current menu, then asks the sub-island
 * to find or locate the target according to the row's goto type.
 */
using UnityEngine;
using UnityEngine.UI;
using GameClient;
using DG.Tweening;
using XPlugin.Data;
using XUI;

namespace UI
{
    public class ItemSubTarget : MonoBehaviour
    {
        public Image icon;
        public Text textDes;
        public Text textPar;
        public Image fill;
        public Image fillArea;

        public GameObject gGoto;
        public GameObject gFinish;

        private SubTaskTarget info;
        private int param = 0;

        public void InitUI(SubTaskTarget data, int par)
        {
            info = data;
            param = par;
            icon.sprite = Utility.Ins.GetSpriteFromID(data.Icon);
            //勿改
            textDes.text = LocalizedUtil.T(Utility.Ins.GetLocallizedByIDAll(data.Name, "SubMap_Cond_"));
            int pro = par;
            int all = info.ConMax;
            // With ConMax 0 the target becomes a single step that counts as done only when par is
            // 0 or less: par 0 gives 1/1, and par 3 gives 0/1.
            if (info.ConMax == 0)
            {
                all = 1;
                pro = par > 0 ? 0 : 1;
            }

            float w = 0;
            if (pro > 0)
            {
                // Progress is capped at 1 and scaled to the fill area width less 8. For 3 of 4 in
                // a 208-wide area that is 0.75 * 200 = 150.
                w = (pro < all ? (1f * pro / all) : 1) * (fillArea.GetComponent<RectTransform>().rect.width - 8);
            }
            fill.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, w);
            textPar.text = $"{pro}/{all}";
            gGoto.SetActive(pro < all);
            gFinish.SetActive(pro >= all);
        }

        public void OnClickBtnGo()
        {
            UIMod<ModMenu>.Ins.Back();
            // Goto types other than 0, 1 or 2 do nothing beyond the Back call above.
            switch (info.GotoType)
            {
                case 0:
                    Debug.Log("查找建筑");
                    Client.Ins.SubIsland.FindBuild(info.GotoPar1);
                    break;
                case 1:
                    Debug.Log("定位坐标");
                    Client.Ins.SubIsland.LocPos(info.GetLocPos());
                    break;
                case 2:
                    Debug.Log("定位建筑");
                    Client.Ins.SubIsland.LocBuild(info.GetLocBuildId());
                    break;
            }
        }

    }
}
