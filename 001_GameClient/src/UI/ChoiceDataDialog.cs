/*
 * Lets the player choose between the on-device save and a server save by showing the two side by
 * side. Show overlays the dialog with a JSON object. OnUIShow reads the local player counters,
 * decodes the server bag from that object, and then writes both sets of values into text fields.
 * CompareData highlights whichever side holds more of each counter, and SetGoodIcon marks the save
 * judged better overall. Each click handler confirms the binding through ConfrimBindAccount: one
 * keeps the local data, and the other deletes it and restarts the game.
 */
using System;
using Auth;
using GameClient;
using Google.Protobuf;
using UnityEngine;
using UnityEngine.SceneManagement;
using XPlugin.Data.Json;
using XUI;
using FX;

namespace UI
{
    public class ChoiceDataDialog : SingleUiBehaviour<ChoiceDataDialog>
    {
        public Transform Main;
        public UnityEngine.UI.Image BlackBg;

        [Space(15)] public GameObject Obj_LocalIcon;
        public UnityEngine.UI.Text Text_LocalState;
        public UnityEngine.UI.Text Text_LocalLevel;
        public UnityEngine.UI.Text Text_LocalExp;
        public UnityEngine.UI.Text Text_LocalKey;
        public UnityEngine.UI.Text Text_LocalCoin;
        public UnityEngine.UI.Text Text_LocalDiamond;

        [Space(15)] public GameObject Obj_ServerIcon;
        public UnityEngine.UI.Text Text_ServerState;
        public UnityEngine.UI.Text Text_ServerLevel;
        public UnityEngine.UI.Text Text_ServerExp;
        public UnityEngine.UI.Text Text_ServerKey;
        public UnityEngine.UI.Text Text_ServerCoin;
        public UnityEngine.UI.Text Text_ServerDiamond;
        
        /// <summary>
        /// These are the highlight colours for the larger value in a comparison. Both have alpha
        /// 200/255, so the green text and its dark-green outline are slightly translucent.
        /// </summary>
        private Color Color_Text = new Color(96f / 255f, 230f / 255f, 40f / 255f, 200f / 255f);
        private Color Color_OutLine = new Color(20f / 255f, 84f / 255f, 0f / 255f, 200f / 255f);
        
        /// <summary>
        /// OnUIShow receives the data object as args[0] and reads its "time" and "Bag" entries.
        /// </summary>
        public static void Show(JObject data)
        {
            UIMod<ModMenu>.Ins.Overlay(new[] {"UI/ChoiceDataDialog"}, data);
        }

        private int LocalLevel;
        private int LocalExp;
        private int LocalKey;
        private int LocalCoin;
        private int LocalDiamond;
        private long LocalTime;

        private int ServerLevel;
        private int ServerExp;
        private int ServerKey;
        private int ServerCoin;
        private int ServerDiamond;
        private long ServerTime;
        private long NowTime;

        public override void OnUIShow(params object[] args)
        {
            base.OnUIShow(args);
            
            Singleton<EffectManager>.Ins.PopupDialogShow(Main, BlackBg);
            
            // Both Renovate methods must run before RenovateText, because RenovateText only
            // formats the fields they fill.
            RenovateLocalViewInfo();
            RenovateServerViewInfo((JObject) args[0]);
            RenovateText();
            Singleton<AudioManager>.Ins.ShowDialogAudioClip();
        }

        ////刷新本地数据面板 
        private void RenovateLocalViewInfo()
        {
            LocalLevel = Client.Ins.Experience.NowLevel;
            // Local experience is the amount earned within the current level. This matches the
            // server value, which LevelReceivedExp also reduces to a within-level amount.
            LocalExp = (int) Client.Ins.Experience.CurrentLevelReceivedExp();
            LocalKey = Client.Ins.Player.Relic;
            LocalCoin = Client.Ins.Player.Coin;
            LocalDiamond = Client.Ins.Player.Diamond;
        }

        private void RenovateServerViewInfo(JObject data)
        {
            // The time is read before the bag check, so the state text still shows it when the bag
            // is empty. An empty bag leaves every server counter unchanged.
            ServerTime = data["time"].OptLong();
            var bagData = data["Bag"].OptString();
            if (bagData == "")
            {
                return;
            }

            // The bag arrives as Base64 text of compressed bytes. It is decoded, then decompressed
            // with Utils.DecompressBytes, then parsed as a PbBag protobuf message, in that order.
            var bagFromServer = Convert.FromBase64String(bagData);
            var bagRoadFromServer = Utils.DecompressBytes(bagFromServer);
            PbBag bag = new PbBag();
            bag.MergeFrom(bagRoadFromServer);
            if (bag.Infos == null)
            {
                return;
            }

            var items = Client.Ins.Item;
            foreach (var bagItem in bag.Infos)
            {
                // Bag keys are strings that hold item ids. Any entry whose id has no item in
                // Client.Ins.Item is skipped.
                var type = Convert.ToInt32(bagItem.Key);
                var item = items[type];
                if (item == null)
                {
                    continue;
                }

                var nowAmount = (int) bagItem.Value.Amount;
                // Only gold, diamond, key and exp items affect the view, and other item types pass
                // through the switch untouched. If two ids map to the same type, the one read last
                // wins.
                switch (item.ItemType)
                {
                    case ItemType.Gold:
                        ServerCoin = nowAmount;
                        break;

                    case ItemType.Diamond:
                        ServerDiamond = nowAmount;
                        break;

                    case ItemType.CurrencyKey:
                        ServerKey = nowAmount;
                        break;

                    case ItemType.Exp:
                        var lastExp = bagItem.Value.Add;
                        // Server experience is Add plus Amount. For example, Add 40 and Amount 60
                        // give 100; CalCurLevel derives the level from that total, and
                        // LevelReceivedExp derives the part earned inside that level.
                        var serverExp = lastExp + nowAmount;
                        ServerLevel = Client.Ins.Experience.CalCurLevel(serverExp);
                        ServerExp = Client.Ins.Experience.LevelReceivedExp(ServerLevel, serverExp);
                        break;
                }
            }
        }
        
        private void RenovateText()
        {
            Text_LocalLevel.text = LocalLevel.ToString();
            Text_LocalExp.text = LocalExp.ToString();
            Text_LocalKey.text = LocalKey.ToString();
            Text_LocalCoin.text = LocalCoin.ToString();
            Text_LocalDiamond.text = LocalDiamond.ToString();
            
            Text_ServerLevel.text = ServerLevel.ToString();
            Text_ServerExp.text = ServerExp.ToString();
            Text_ServerKey.text = ServerKey.ToString();
            Text_ServerCoin.text = ServerCoin.ToString();
            Text_ServerDiamond.text = ServerDiamond.ToString();
            
            // The state text shows ServerTime after conversion by SUtility.Kit_NumToHour.
            Text_ServerState.text = SUtility.Kit_NumToHour(ServerTime).ToString();
            CompareData();
            SetGoodIcon();
        }

        /// <summary>
        /// 比较与服务端数据 优劣
        /// </summary>
        private void CompareData()
        {
            // Level is left out of the per-counter colouring; SetGoodIcon weighs it instead.
            SetTextColor(Text_LocalExp, Text_ServerExp, LocalExp, ServerExp);
            SetTextColor(Text_LocalKey, Text_ServerKey, LocalKey, ServerKey);
            SetTextColor(Text_LocalCoin, Text_ServerCoin, LocalCoin, ServerCoin);
            SetTextColor(Text_LocalDiamond, Text_ServerDiamond, LocalDiamond, ServerDiamond);
        }

        /// <summary>
        /// Only the side whose value is strictly larger is coloured, so on a tie neither text
        /// changes. Both texts need a Shadow and a BetterOutline component, because each receives
        /// the outline colour.
        /// </summary>
        private void SetTextColor(UnityEngine.UI.Text A, UnityEngine.UI.Text B, int valueA, int valueB)
        {
            if (valueA > valueB)
            {
                A.color = Color_Text;
                A.GetComponent<UnityEngine.UI.Shadow>().effectColor = Color_OutLine;
                A.GetComponent<BetterOutline>().effectColor = Color_OutLine;
                return;
            }
            if (valueA < valueB)
            {
                B.color = Color_Text;
                B.GetComponent<UnityEngine.UI.Shadow>().effectColor = Color_OutLine;
                B.GetComponent<BetterOutline>().effectColor = Color_OutLine;
            }
        }

        private void SetGoodIcon()
        {
            // When levels are equal, the plain sums of exp, keys, coins and diamonds decide, and a
            // tie goes to local. For example, local 50+2+300+10 = 362 against a server total of
            // 360 shows the local icon. Otherwise the higher level wins outright, so exactly one
            // icon is active in every case.
            if (LocalLevel == ServerLevel)
            {
                var C = LocalExp + LocalKey + LocalCoin + LocalDiamond;
                var S = ServerExp + ServerKey + ServerCoin + ServerDiamond;
                Obj_ServerIcon.SetActive(S>C);
                Obj_LocalIcon.SetActive(S<=C);
                return;
            }
            Obj_LocalIcon.SetActive(LocalLevel > ServerLevel);
            Obj_ServerIcon.SetActive(LocalLevel < ServerLevel);
        }

        public void ClickOnLocal()
        {
            // Passing true selects the local save; once the choice is confirmed, the dialog is
            // simply closed.
            Client.Ins.ConfrimBindAccount(true, (() =>
            {
                UIMod<ModMenu>.Ins.Back();
            }));
        }

        public void ClickOnServer()
        {
            // IsReload is cleared before the confirmation is requested. After confirmation, the
            // local data is deleted and the game restarted.
            Client.IsReload = false;
            Client.Ins.ConfrimBindAccount(false, (() =>
            {
                Client.Ins.DeleteLocalData();
                Client.Ins.RestartGame();
            }));
        }
    }
}
