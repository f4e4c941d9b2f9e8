using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Applies what billing sold: modes, protections and the removal of ads.
/// </summary>
public class ShopController : SingletonBehaviour<ShopController> {

	public void ConsumeProduct(PluginsConfiguration.ShopItems product) {
		switch (product) {
			case PluginsConfiguration.ShopItems.protection:
				GameSettings.instance.crashProtections++;
				break;
			case PluginsConfiguration.ShopItems.removeAds:
				AdsController.instance.adsRemoved = true;
				break;
			case PluginsConfiguration.ShopItems.modeAll:
				for (PluginsConfiguration.ShopItems mode = PluginsConfiguration.ShopItems.modeEasy; mode <= PluginsConfiguration.ShopItems.modeChamp; mode++) {
					GameSettings.instance.UnlockMode((GameSettings.GameModes)mode);
				}
				AdsController.instance.adsRemoved = true;
				break;
			default:
				GameSettings.instance.UnlockMode((GameSettings.GameModes)product);
				break;
		}
	}

	/// <summary>
	/// Billing hands back each product bought once and for all, by its store id.
	/// </summary>
	public void RestorePurchases() {
		IAP.restoreCompletedTransactions(delegate(string productId) {
			foreach (KeyValuePair<PluginsConfiguration.ShopItems, string> product in PluginsConfiguration.shopProductsAndroid) {
				if (product.Value == productId) {
					ConsumeProduct(product.Key);
				}
			}
		});
	}
}
