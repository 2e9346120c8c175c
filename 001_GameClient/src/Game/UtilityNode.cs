/*
 * Node singleton holding the GM and report objects; InitGM shows each assigned one only when the
 * client config's IsGM flag is set, and hides it otherwise.
 */
using UnityEngine;

namespace Game
{
    public class UtilityNode : NodeSingleton<UtilityNode>
    {
        public GameObject gm;
        public GameObject report;
        public PelveLor.Pool pool;

        public void InitGM()
        {
            if (gm != null)
                gm.SetActive(GameClient.Client.Ins.Config.IsGM);

            if (report != null)
                report.SetActive(GameClient.Client.Ins.Config.IsGM);
        }
    }
}
