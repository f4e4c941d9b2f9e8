using System.Collections.Generic;

/// <summary>
/// The store's products and their ids on the Android store.
/// </summary>
public static class PluginsConfiguration {
	/// <summary>
	/// The four modes share their numbers with GameSettings.GameModes.
	/// </summary>
	public enum ShopItems {
		modeEasy = 1,
		modeFun,
		modePro,
		modeChamp,
		removeAds,
		protection,
		modeAll
	}

	public static readonly Dictionary<ShopItems, string> shopProductsAndroid = new Dictionary<ShopItems, string> {
		{ ShopItems.modeEasy, "mode_easy" },
		{ ShopItems.modeFun, "mode_fun" },
		{ ShopItems.modePro, "mode_pro" },
		{ ShopItems.modeChamp, "mode_champ" },
		{ ShopItems.removeAds, "remove_ads" },
		{ ShopItems.protection, "protection" },
		{ ShopItems.modeAll, "mode_all" }
	};
}
