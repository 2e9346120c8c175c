/*
 * Wraps a fixed event id and forwards it, along with optional key/value data, to
 * Client.Ins.Analytcs.Event, so call sites can report a named event without repeating its string.
 * Each predefined event is a shared public static instance created by its field initializer, and
 * callers pick one and call Trigger on it. Data reaches Trigger either as a ready Dictionary or as
 * a flat list of alternating keys and values, which Param folds into a Dictionary first. An
 * instance holds only its id, and each Trigger call passes or builds its own dictionary, so calls
 * share no data.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace GameClient
{
    /// <summary>
    /// Instances carry no public state; the only way to set the id is the constructor, and the only
    /// way to use it is Trigger.
    /// </summary>
    public class StatEvent
    {
        /// <summary>
        /// Set only by the constructor and read by both Trigger overloads, where it is the first
        /// argument handed to Event.
        /// </summary>
        private string _id;

        /// <summary>
        /// The id is stored as given with no check, so a null or empty id is passed on to Event
        /// unchanged on every Trigger.
        /// </summary>
        public StatEvent(string id)
        {
            _id = id;
        }

        /// <summary>
        /// Passes the dictionary through untouched; when it is omitted, null goes to Event as the
        /// data argument. The second and fourth arguments are always null and an empty string in
        /// both overloads. A single Dictionary argument binds to this overload rather than being
        /// wrapped by the params overload, because an exact Dictionary match beats a conversion to
        /// object.
        /// </summary>
        public void Trigger(Dictionary<string, object> param = null)
        {
            Client.Ins.Analytcs.Event(_id, null, param, "");
        }

        /// <summary>
        /// Routes loose arguments through Param, so its pairing rules and exceptions apply here.
        /// For example, Trigger("level", 3, "mode", "hard") sends the dictionary {"level": 3,
        /// "mode": "hard"} under this instance's id.
        /// </summary>
        public void Trigger(params object[] p)
        {
            Client.Ins.Analytcs.Event(_id, null, Param(p), "");
        }

        /// <summary>
        /// Static so a caller can build the dictionary once and pass it to the Dictionary overload,
        /// or use it without any event instance. Passing no arguments gives an empty array and so
        /// an empty dictionary.
        /// </summary>
        public static Dictionary<string, object> Param(params object[] p)
        {
            // An odd count only logs an error through Debug.LogError; it neither throws nor
            // returns early, so the pairs that are complete are still built and returned.
            if (p.Length % 2 != 0)
            {
                Debug.LogError("Param should be pair!");
            }
            // A new dictionary on every call, so results from separate calls never share entries.
            var r = new Dictionary<string, object>();
            // The i+1 < p.Length test stops before a trailing unpaired element. With ("a", 1, "b")
            // the length is 3: at i = 0 the pair a→1 is added, at i = 2 the test 3 < 3 fails, so
            // "b" is dropped and the result is {"a": 1}, after the error above has been logged.
            for (int i = 0; i+1 < p.Length; i += 2)
            {
                // Keys go through ToString, so non-string keys become text (the int 5 becomes
                // "5"), while a null key throws NullReferenceException. A repeated key makes
                // Dictionary.Add throw ArgumentException, so ("a", 1, "a", 2) fails instead of
                // keeping the last value. Values are stored as given, including null.
                r.Add(p[i].ToString(), p[i + 1]);
            }
            return r;
        }

        /// <summary>
        /// The predefined events start here. Each id string is the name sent to Event, so renaming
        /// a field leaves reports unchanged while editing the string changes them. The fields are
        /// not readonly, so an assignment anywhere would replace the shared instance for every
        /// caller. This first block pairs a Start and a Success event per level variant, and only
        /// the plain level set has a Failed event.
        /// </summary>
        public static StatEvent Level_Start = new StatEvent("Level_Start");
        public static StatEvent Level_Success = new StatEvent("Level_Success");
        public static StatEvent Level_Failed = new StatEvent("Level_Failed");
        public static StatEvent Level_Start_soeasy = new StatEvent("Level_Start_soeasy");
        public static StatEvent Level_Success_soeasy = new StatEvent("Level_Success_soeasy");
        public static StatEvent Level_Start_easy = new StatEvent("Level_Start_easy");
        public static StatEvent Level_Success_easy = new StatEvent("Level_Success_easy");
        public static StatEvent Level_Start_medium = new StatEvent("Level_Start_medium");
        public static StatEvent Level_Success_medium = new StatEvent("Level_Success_medium");
        public static StatEvent Level_Start_hard = new StatEvent("Level_Start_hard");
        public static StatEvent Level_Success_hard = new StatEvent("Level_Success_hard");
        public static StatEvent Level_Start_veryhard = new StatEvent("Level_Start_veryhard");
        public static StatEvent Level_Success_veryhard = new StatEvent("Level_Success_veryhard");
        /// <summary>
        /// Activity levels use the same Start/Success pairing as the level events above.
        /// </summary>
        public static StatEvent ActivityLevel_Start = new StatEvent("ActivityLevel_Start");
        public static StatEvent ActivityLevel_Success = new StatEvent("ActivityLevel_Success");
        public static StatEvent Level_Start_new = new StatEvent("Level_Start_new");
        public static StatEvent Level_Success_new = new StatEvent("Level_Success_new");
        public static StatEvent Level_Start_one = new StatEvent("Level_Start_one");
        public static StatEvent Level_Success_one = new StatEvent("Level_Success_one");
        /// <summary>
        /// Rune events are split into Buy events for two runes and Use events for three others,
        /// each with its own id.
        /// </summary>
        public static StatEvent Buy_Seek_Rune = new StatEvent("Buy_Seek_Rune");
        public static StatEvent Buy_Magnet_Rune = new StatEvent("Buy_Magnet_Rune");
        public static StatEvent Use_Back_Rune = new StatEvent("Use_Back_Rune");
        public static StatEvent Use_Regain_Rune = new StatEvent("Use_Regain_Rune");
        public static StatEvent Use_Restart_Rune = new StatEvent("Use_Restart_Rune");

        //New Ad
        public static StatEvent Ad_Is_Play = new StatEvent("Ad_Is_Play");
        /// <summary>
        /// Ad events: the playback ids above and below vary by where playback happens, and each
        /// rewarded-ad type has a Click event and a Finish event.
        /// </summary>
        public static StatEvent Ad_Is_LevelEnd_Play = new StatEvent("Ad_Is_LevelEnd_Play");
        public static StatEvent Ad_Is_LevelStart_Play = new StatEvent("Ad_Is_LevelStart_Play");
        public static StatEvent Ad_Is_PageStill_Play = new StatEvent("Ad_Is_PageStill_Play");
        public static StatEvent Ad_Reward_Any_Click = new StatEvent("Ad_Reward_Any_Click");
        public static StatEvent Ad_Reward_Any_Finish = new StatEvent("Ad_Reward_Any_Finish");
        public static StatEvent Ad_Reward_GetCoin_Click = new StatEvent("Ad_Reward_GetCoin_Click");
        public static StatEvent Ad_Reward_GetCoin_Finish = new StatEvent("Ad_Reward_GetCoin_Finish");
        public static StatEvent Ad_Reward_GetDiamonds_Click = new StatEvent("Ad_Reward_GetDiamonds_Click");
        public static StatEvent Ad_Reward_GetDiamonds_Finish = new StatEvent("Ad_Reward_GetDiamonds_Finish");
        public static StatEvent Ad_Reward_TripleReward_Click = new StatEvent("Ad_Reward_TripleReward_Click");
        public static StatEvent Ad_Reward_TripleReward_Finish = new StatEvent("Ad_Reward_TripleReward_Finish");

        //Merge
        public static StatEvent AdIsPlay = new StatEvent("Ad_Is_Play");
        /// <summary>
        /// AdIsPlay, on the line above, is constructed with the same "Ad_Is_Play" id as Ad_Is_Play,
        /// so triggering either field reports under the same event name.
        /// </summary>
        public static StatEvent Ad_Is_Win_Play = new StatEvent("Ad_Is_Win_Play");
        public static StatEvent Rate_Game_Good = new StatEvent("Rate_Game_Good");
        public static StatEvent Rate_Game_Bad = new StatEvent("Rate_Game_Bad");


        //Purchase
        public static StatEvent Diamonds_300_Buy_Click = new StatEvent("300_Diamonds_Buy_Click");
        /// <summary>
        /// C# identifiers cannot start with a digit, so these field names put the amount after the
        /// currency word while the ids keep the amount first; for example, Diamonds_300_Buy_Click
        /// sends "300_Diamonds_Buy_Click". Each pack amount has a Click and a Finish event.
        /// </summary>
        public static StatEvent Diamonds_300_Buy_Finish = new StatEvent("300_Diamonds_Buy_Finish");
        public static StatEvent Diamonds_400_Buy_Click = new StatEvent("400_Diamonds_Buy_Click");
        public static StatEvent Diamonds_400_Buy_Finish = new StatEvent("400_Diamonds_Buy_Finish");
        public static StatEvent Diamonds_1000_Buy_Click = new StatEvent("1000_Diamonds_Buy_Click");
        public static StatEvent Diamonds_1000_Buy_Finish = new StatEvent("1000_Diamonds_Buy_Finish");
        public static StatEvent Diamonds_2200_Buy_Click = new StatEvent("2200_Diamonds_Buy_Click");
        public static StatEvent Diamonds_2200_Buy_Finish = new StatEvent("2200_Diamonds_Buy_Finish");
        public static StatEvent Diamonds_7200_Buy_Click = new StatEvent("7200_Diamonds_Buy_Click");
        public static StatEvent Diamonds_7200_Buy_Finish = new StatEvent("7200_Diamonds_Buy_Finish");
        public static StatEvent Coins_1000_Buy_Click = new StatEvent("1000_Coins_Buy_Click");
        public static StatEvent Coins_1000_Buy_Finish = new StatEvent("1000_Coins_Buy_Finish");
        public static StatEvent Coins_2800_Buy_Click = new StatEvent("2800_Coins_Buy_Click");
        public static StatEvent Coins_2800_Buy_Finish = new StatEvent("2800_Coins_Buy_Finish");
        public static StatEvent Coins_6800_Buy_Click = new StatEvent("6800_Coins_Buy_Click");
        public static StatEvent Coins_6800_Buy_Finish = new StatEvent("6800_Coins_Buy_Finish");
        public static StatEvent Coins_15000_Buy_Click = new StatEvent("15000_Coins_Buy_Click");
        public static StatEvent Coins_15000_Buy_Finish = new StatEvent("15000_Coins_Buy_Finish");
        public static StatEvent Coins_48000_Buy_Click = new StatEvent("48000_Coins_Buy_Click");
        public static StatEvent Coins_48000_Buy_Finish = new StatEvent("48000_Coins_Buy_Finish");
        /// <summary>
        /// VIP and gift purchases follow the same Click/Finish pairing, but here each id matches
        /// its field name exactly.
        /// </summary>
        public static StatEvent VIP_Week_Buy_Click = new StatEvent("VIP_Week_Buy_Click");
        public static StatEvent VIP_Week_Buy_Finish = new StatEvent("VIP_Week_Buy_Finish");
        public static StatEvent Super_Gift_Buy_Click = new StatEvent("Super_Gift_Buy_Click");
        public static StatEvent Super_Gift_Buy_Finish = new StatEvent("Super_Gift_Buy_Finish");
        public static StatEvent Special_Gift_Buy_Click = new StatEvent("Special_Gift_Buy_Click");
        public static StatEvent Special_Gift_Buy_Finish = new StatEvent("Special_Gift_Buy_Finish");

        //Campaign
        public static StatEvent Rookie_Quests_Open = new StatEvent("Rookie_Quests_Open");
        /// <summary>
        /// Campaign milestones; the stage ids match their field names character for character, and
        /// the listed stages are the only ones that have an event.
        /// </summary>
        public static StatEvent Stage_One_Finsh = new StatEvent("Stage_One_Finsh");
        public static StatEvent Stage_Four_Finsh = new StatEvent("Stage_Four_Finsh");
        public static StatEvent Stage_Five_Finsh = new StatEvent("Stage_Five_Finsh");
        public static StatEvent Stage_Six_Finsh = new StatEvent("Stage_Six_Finsh");
        public static StatEvent Stage_Seven_Finsh = new StatEvent("Stage_Seven_Finsh");
        public static StatEvent Stage_Eight_Finsh = new StatEvent("Stage_Eight_Finsh");
        public static StatEvent First_Time_Start = new StatEvent("First_Time_Start");
        public static StatEvent Level_Up = new StatEvent("Level_Up");
        public static StatEvent Map_Unlock = new StatEvent("Map_Unlock");
        public static StatEvent Main_Task_Start = new StatEvent("Main_Task_Start");
        public static StatEvent Main_Task_Finish = new StatEvent("Main_Task_Finish");
        public static StatEvent Manor_Level_Up = new StatEvent("Manor_Level_Up");
        public static StatEvent Room_Unlock = new StatEvent("Room_Unlock");

        //AdventureIsland
        public static StatEvent SubIslandStory = new StatEvent("SubIslandStory");
        /// <summary>
        /// Adventure-island events, with the stamina shop split into one event per payment route:
        /// coins, diamonds or advertising.
        /// </summary>
        public static StatEvent SubExShop_Enter = new StatEvent("SubExShop_Enter");
        public static StatEvent SubExShop_Buy = new StatEvent("SubExShop_Buy");
        public static StatEvent SubIsland_Enter = new StatEvent("SubIsland_Enter");
        public static StatEvent SubIsland_Stamina_Shop_Coins = new StatEvent("SubIsland_Stamina_Shop_Coins");
        public static StatEvent SubIsland_Stamina_Shop_Diamonds = new StatEvent("SubIsland_Stamina_Shop_Diamonds");
        public static StatEvent SubIsland_Stamina_Shop_Advertise = new StatEvent("SubIsland_Stamina_Shop_Advertise");

        //Production
        public static StatEvent Confirm_Close = new StatEvent("Confirm_Close");
        /// <summary>
        /// Production events, including separate Click and Finish events for a market refresh and
        /// events for the world-tree feature.
        /// </summary>
        public static StatEvent Crop_All_Close = new StatEvent("Crop_All_Close");
        public static StatEvent Diamond_Acceleration = new StatEvent("Diamond_Acceleration");
        public static StatEvent Ad_Acceleration = new StatEvent("Ad_Acceleration");
        public static StatEvent Daily_Task_All_Finish = new StatEvent("Daily_Task_All_Finish");
        public static StatEvent Market_Fresh_Click = new StatEvent("Market_Fresh_Click");
        public static StatEvent Market_Fresh_Finish = new StatEvent("Market_Fresh_Finish");
        public static StatEvent Market_Buy_Finish = new StatEvent("Market_Buy_Finish");
        public static StatEvent Event_World_Tree_Open = new StatEvent("Event_World_Tree_Open");
        public static StatEvent World_Tree_Task_Finish = new StatEvent("World_Tree_Task_Finish");
        public static StatEvent World_Tree_Stage_Chest_Open = new StatEvent("World_Tree_Stage_Chest_Open");

        //Activity
        public static StatEvent Pass_Open = new StatEvent("Pass_Open");
        /// <summary>
        /// Each pass level from 1 to 10 has its own instance and id; none of these takes the level
        /// number as data.
        /// </summary>
        public static StatEvent Pass_level_1 = new StatEvent("Pass_level_1");
        public static StatEvent Pass_level_2 = new StatEvent("Pass_level_2");
        public static StatEvent Pass_level_3 = new StatEvent("Pass_level_3");
        public static StatEvent Pass_level_4 = new StatEvent("Pass_level_4");
        public static StatEvent Pass_level_5 = new StatEvent("Pass_level_5");
        public static StatEvent Pass_level_6 = new StatEvent("Pass_level_6");
        public static StatEvent Pass_level_7 = new StatEvent("Pass_level_7");
        public static StatEvent Pass_level_8 = new StatEvent("Pass_level_8");
        public static StatEvent Pass_level_9 = new StatEvent("Pass_level_9");
        public static StatEvent Pass_level_10 = new StatEvent("Pass_level_10");
        public static StatEvent Pass_Vip_Click = new StatEvent("Pass_Vip_Click");
        public static StatEvent Pass_Vip_Buy_Success = new StatEvent("Pass_Vip_Buy_Success");
        public static StatEvent Pass_Vip_Buy_Fail = new StatEvent("Pass_Vip_Buy_Fail");
        public static StatEvent Ad_Magic_Star_Click = new StatEvent("Ad_Magic_Star_Click");
        public static StatEvent Ad_Magic_Star_Watch = new StatEvent("Ad_Magic_Star_Watch");
        public static StatEvent Ad_Magic_Star_Close = new StatEvent("Ad_Magic_Star_Close");
        public static StatEvent Stamina_Shop_Open = new StatEvent("Stamina_Shop_Open");
        /// <summary>
        /// Day-numbered series from Day1 to Day7 follow, for lottery claims and for the stamina
        /// shop's coin and ad routes, one instance per day.
        /// </summary>
        public static StatEvent Lottery_Claim_Day1 = new StatEvent("Lottery_Claim_Day1");
        public static StatEvent Lottery_Claim_Day2 = new StatEvent("Lottery_Claim_Day2");
        public static StatEvent Lottery_Claim_Day3 = new StatEvent("Lottery_Claim_Day3");
        public static StatEvent Lottery_Claim_Day4 = new StatEvent("Lottery_Claim_Day4");
        public static StatEvent Lottery_Claim_Day5 = new StatEvent("Lottery_Claim_Day5");
        public static StatEvent Lottery_Claim_Day6 = new StatEvent("Lottery_Claim_Day6");
        public static StatEvent Lottery_Claim_Day7 = new StatEvent("Lottery_Claim_Day7");
        public static StatEvent Stamina_Shop_Coins_Day1 = new StatEvent("Stamina_Shop_Coins_Day1");
        public static StatEvent Stamina_Shop_Coins_Day2 = new StatEvent("Stamina_Shop_Coins_Day2");
        public static StatEvent Stamina_Shop_Coins_Day3 = new StatEvent("Stamina_Shop_Coins_Day3");
        public static StatEvent Stamina_Shop_Coins_Day4 = new StatEvent("Stamina_Shop_Coins_Day4");
        public static StatEvent Stamina_Shop_Coins_Day5 = new StatEvent("Stamina_Shop_Coins_Day5");
        public static StatEvent Stamina_Shop_Coins_Day6 = new StatEvent("Stamina_Shop_Coins_Day6");
        public static StatEvent Stamina_Shop_Coins_Day7 = new StatEvent("Stamina_Shop_Coins_Day7");
        public static StatEvent Stamina_Shop_Ad_Day1 = new StatEvent("Stamina_Shop_Ad_Day1");
        public static StatEvent Stamina_Shop_Ad_Day2 = new StatEvent("Stamina_Shop_Ad_Day2");
        public static StatEvent Stamina_Shop_Ad_Day3 = new StatEvent("Stamina_Shop_Ad_Day3");
        public static StatEvent Stamina_Shop_Ad_Day4 = new StatEvent("Stamina_Shop_Ad_Day4");
        public static StatEvent Stamina_Shop_Ad_Day5 = new StatEvent("Stamina_Shop_Ad_Day5");
        public static StatEvent Stamina_Shop_Ad_Day6 = new StatEvent("Stamina_Shop_Ad_Day6");
        public static StatEvent Stamina_Shop_Ad_Day7 = new StatEvent("Stamina_Shop_Ad_Day7");
        public static StatEvent Coins_Shop_Buy = new StatEvent("Coins_Shop_Buy");
        /// <summary>
        /// Shop and pack events mix Click, Success, Fail, Open and Reward ids; the limited-edition
        /// pack has a separate Reward event for each of its three rewards.
        /// </summary>
        public static StatEvent Diamond_Shop_Click = new StatEvent("Diamond_Shop_Click");
        public static StatEvent Diamond_Shop_Success = new StatEvent("Diamond_Shop_Success");
        public static StatEvent Diamond_Shop_Fail = new StatEvent("Diamond_Shop_Fail");
        public static StatEvent Limited_Edition_Pack_Open = new StatEvent("Limited_Edition_Pack_Open");
        public static StatEvent Limited_Edition_Pack_Buy_Success = new StatEvent("Limited_Edition_Pack_Buy_Success");
        public static StatEvent Limited_Edition_Pack_Reward_1 = new StatEvent("Limited_Edition_Pack_Reward_1");
        public static StatEvent Limited_Edition_Pack_Reward_2 = new StatEvent("Limited_Edition_Pack_Reward_2");
        public static StatEvent Limited_Edition_Pack_Reward_3 = new StatEvent("Limited_Edition_Pack_Reward_3");
        public static StatEvent Vip_Small_Click = new StatEvent("Vip_Small_Click");
        public static StatEvent Vip_Small_Buy_Success = new StatEvent("Vip_Small_Buy_Success");
        public static StatEvent Vip_Big_Click = new StatEvent("Vip_Big_Click");
        public static StatEvent Vip_Big_Buy_Success = new StatEvent("Vip_Big_Buy_Success");
        public static StatEvent Seven_Reward_Open = new StatEvent("Seven_Reward_Open");
        public static StatEvent Seven_Reward_Advanced_Buy = new StatEvent("Seven_Reward_Advanced_Buy");
        public static StatEvent Seven_Reward_Normal_Reward = new StatEvent("Seven_Reward_Normal_Reward");
        public static StatEvent Seven_Reward_Advanced_Reward = new StatEvent("Seven_Reward_Advanced_Reward");
        public static StatEvent First_Charge_Pack_Open = new StatEvent("First_Charge_Pack_Open");
        public static StatEvent First_Charge_Pack_Click = new StatEvent("First_Charge_Pack_Click");
        public static StatEvent First_Charge_Pack_Buy_Success = new StatEvent("First_Charge_Pack_Buy_Success");
        public static StatEvent First_Charge_Pack_Reward = new StatEvent("First_Charge_Pack_Reward");
        public static StatEvent Island_Vip_Click = new StatEvent("Island_Vip_Click");
        public static StatEvent Island_Vip_Buy_Success = new StatEvent("Island_Vip_Buy_Success");
        public static StatEvent Decoration_Exchange_Finish = new StatEvent("Decoration_Exchange_Finish");

        //Photograph
        public static StatEvent Camera_Click = new StatEvent("Camera_Click");
        /// <summary>
        /// Camera events cover opening the camera, shooting, saving and sharing a picture.
        /// </summary>
        public static StatEvent Camera_Shoot = new StatEvent("Camera_Shoot");
        public static StatEvent Camera_Save = new StatEvent("Camera_Save");
        public static StatEvent Camera_Share = new StatEvent("Camera_Share");

        //Friends
        public static StatEvent Friends_Open = new StatEvent("Friends_Open");
     
        /// <summary>
        /// The friends cake series has one event per day, Day1 to Day7, like the day series above.
        /// </summary>
        public static StatEvent Friends_Cake_Day1 = new StatEvent("Friends_Cake_Day1");
        public static StatEvent Friends_Cake_Day2 = new StatEvent("Friends_Cake_Day2");
        public static StatEvent Friends_Cake_Day3 = new StatEvent("Friends_Cake_Day3");
        public static StatEvent Friends_Cake_Day4 = new StatEvent("Friends_Cake_Day4");
        public static StatEvent Friends_Cake_Day5 = new StatEvent("Friends_Cake_Day5");
        public static StatEvent Friends_Cake_Day6 = new StatEvent("Friends_Cake_Day6");
        public static StatEvent Friends_Cake_Day7 = new StatEvent("Friends_Cake_Day7");

        //Beginner guide
        public static StatEvent Novice_Guide_Merge_SnowWhite = new StatEvent("Novice_Guide_Merge_SnowWhite");
        /// <summary>
        /// The novice-guide steps in this block are interleaved with the design-contest Unlock,
        /// Start and Reward events.
        /// </summary>
        public static StatEvent Novice_Guide_Rebuilding_Swing = new StatEvent("Novice_Guide_Rebuilding_Swing");
        public static StatEvent Novice_Guide_Clean_Floor = new StatEvent("Novice_Guide_Clean_Floor");
        public static StatEvent Activity_Design_Contest_Unlock = new StatEvent("Activity_Design_Contest_Unlock");
        public static StatEvent Activity_Design_Contest_Start = new StatEvent("Activity_Design_Contest_Start");
        public static StatEvent Activity_Design_Contest_Reward = new StatEvent("Activity_Design_Contest_Reward");
        public static StatEvent Novice_Guide_Clean_Restaurant = new StatEvent("Novice_Guide_Clean_Restaurant");
        public static StatEvent Novice_Guide_Add_Friend = new StatEvent("Novice_Guide_Add_Friend");
        public static StatEvent Novice_Guide_Eat_Cake = new StatEvent("Novice_Guide_Eat_Cake");
        public static StatEvent Novice_Guide_Enter_Scene = new StatEvent("Novice_Guide_Enter_Scene");
        public static StatEvent Novice_Guide_Merge_Bowknot = new StatEvent("Novice_Guide_Merge_Bowknot");

        /// <summary>
        /// Events that are not listed under any group heading; each id matches its field name.
        /// </summary>
        public static StatEvent Switched_AB_Server = new StatEvent("Switched_AB_Server");
        public static StatEvent Load_Online_Hotfix_Failed = new StatEvent("Load_Online_Hotfix_Failed");
        public static StatEvent Discount_Gift = new StatEvent("Discount_Gift");
        public static StatEvent Custom_Bundle = new StatEvent("Custom_Bundle");

        /// <summary>
        /// Forest pack ids are lowercase and match their field names. The select and discount packs
        /// have events only for 1, 3 and 5, while the initial discount packs cover 1 to 5.
        /// </summary>
        public static StatEvent forest_select_pack_1 = new StatEvent("forest_select_pack_1");
        public static StatEvent forest_select_pack_3 = new StatEvent("forest_select_pack_3");
        public static StatEvent forest_select_pack_5 = new StatEvent("forest_select_pack_5");
        public static StatEvent forest_discount_initial_pack_1 = new StatEvent("forest_discount_initial_pack_1");
        public static StatEvent forest_discount_initial_pack_2 = new StatEvent("forest_discount_initial_pack_2");
        public static StatEvent forest_discount_initial_pack_3 = new StatEvent("forest_discount_initial_pack_3");
        public static StatEvent forest_discount_initial_pack_4 = new StatEvent("forest_discount_initial_pack_4");
        public static StatEvent forest_discount_initial_pack_5 = new StatEvent("forest_discount_initial_pack_5");
        public static StatEvent forest_discount_pack_1 = new StatEvent("forest_discount_pack_1");
        public static StatEvent forest_discount_pack_3 = new StatEvent("forest_discount_pack_3");
        public static StatEvent forest_discount_pack_5 = new StatEvent("forest_discount_pack_5");
    }
}
