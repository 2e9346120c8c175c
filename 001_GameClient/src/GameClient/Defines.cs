/*
 * Shared compile-time constants: string keys for settings and saved records, event names, login
 * type names, and fixed numbers for strength, coins and costs. Because they are const, their
 * values are copied into code in other assemblies at compile time, so changing one means
 * rebuilding those assemblies.
 */
namespace GameClient
{
	public class Defines
	{
		public const string GameName = "MergeForest";

		public const string SettingUDID = "UDID";
		public const string LogoutEvent = "User.Logout";
		public const string IAPUpdateEvent = "IAP.Update";
		public const string IAPResultEvent = "IAP.Result";
		public const string ConfigUpdateEvent = "Config.Update";

		//Share
		public const string ShareAssetsImage = "AssetImage";
		public const string ShareMarketUrl = "MarketURL";

		public const string CommonInfo = "CommonInfo";

		public const string CurrentStrength = "CurrentStrength";
		public const string LastRecoverTime = "LastRecoverTime";
		public const string FreeStrengthTime = "FreeStrengthTime";
		/// <summary>
		/// Strength cap; with LevelStrengthCost at 5, a full bar of 30 covers 30 / 5 = 6 payments.
		/// </summary>
		public const int MaxStrength = 30;
		public const int StrengthInterval = 180;
		public const int FullStrengthCost = 100;
		public const int LevelStrengthCost = 5;

		public const string SkinInfo = "SkinInfo";

		public const int DailyCoinAward = 30;
		public const int TipsCoinCost = 50;

		public const string SavingPotInfo = "SavingPotInfo";

		public const string SettingVibration = "SettingVibration";

		public const string LoginID = "LoginID";

		/// <summary>
		/// Login type names; Apple's value is AppleId, so the constant name and its string differ.
		/// </summary>
		public const string Visitor = "visitor";
		public const string Test = "test";
		public const string Facebook = "Facebook";
		public const string Google = "Google";
		public const string Apple = "AppleId";


	}


}
