using GameClient;
using UnityEngine;
using UnityEngine.UI;
using XUI;


namespace UI
{
    public class MonthCardDescDialog : SingleUiBehaviour<MonthCardDescDialog>
    {
        public Transform main;
        public Image mask;
        public Image furniture;

        public GameObject[] lines;

        public static void Show(int type) //0小卡；1大卡
        {
            UIMod<ModMenu>.Ins.Overlay("UI/MonthCard/MonthCardDescDialog", type);
        }

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);

            // args[0] must be a boxed int, or the cast throws.
            var type = (int)args[0];

            Game.SmoothFollow.Ins.IsCanMove = false;

            for (var i = 0; i < lines.Length; i++)
            {
                lines[i].SetActive(false);
            }

            if (type == 0)
            {
                furniture.sprite =  Client.Ins.Home.GetImageByUnknownID((int)Client.Ins.Shop.sMonthCardDecorate);
                lines[0].SetActive(true);
                lines[2].SetActive(true);
             
            }
            else
            {
                // The big card needs at least four entries in lines.
                furniture.sprite = Client.Ins.Home.GetImageByUnknownID((int)Client.Ins.Shop.bMonthCardDecorate);

                lines[0].SetActive(true);
                lines[1].SetActive(true);
                lines[2].SetActive(true);
                lines[3].SetActive(true);
            }
        }



        public void OnTouchClose()
        {
            UIMod<ModMenu>.Ins.Back(true);
        }



    }
}
