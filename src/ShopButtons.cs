/*
 * Opens a purchase dialog for the configured shop product when the button is pressed. The dialog's
 * title and body are chosen by the product's enum name. Answering yes buys it through IAP, as a
 * consumable for protection and as a non-consumable otherwise. A successful purchase of either
 * kind is passed to ShopController.ConsumeProduct.
 */
using System;
using UnityEngine;

public class ShopButtons : MonoBehaviour {

	public PluginsConfiguration.ShopItems product;

    /// <summary>
    /// Acts only on press-down, and the dialog opens on each press. The InApp analytics event is
    /// sent as soon as the dialog is shown, before the player answers; for removeAds, for example,
    /// it sends "InApp-removeAds".
    /// </summary>
    private void OnPress(bool pressed)
    {
        if (pressed)
        {
            string titlePopDialog = GetTittleForProduct();
            string messagePopDialog = GetMessageForProduct();
            DialogManager.Instance.SetLabel("Yes, Sure!", "No, Thanks!", "CLOSE");
            DialogManager.Instance.ShowSelectDialog(titlePopDialog, messagePopDialog, delegate (bool result) {if (result) BuyProduct();});

            GoogleAnalytics.Client.SendEventHit("Buttons", "InApp-" + product.ToString(), string.Empty, -1);
        }
    }

    /// <summary>
    /// Shared callback for both purchase kinds. On failure nothing happens; on success the product
    /// goes to ShopController whether or not it was bought as consumable.
    /// </summary>
    private void OnPurchaseCompleted(bool succeded)
    {
        if (succeded)
        {
            ShopController.instance.ConsumeProduct(product);
        }
    }
    /// <summary>
    /// Only protection is bought as consumable, and every other ShopItems value, including the mode
    /// packages, takes the non-consumable path. Both paths look up the product ID in
    /// shopProductsAndroid by the enum value.
    /// </summary>
    private void BuyProduct()
    {
        if (product == PluginsConfiguration.ShopItems.protection)
        {
            IAP.purchaseConsumableProduct(PluginsConfiguration.shopProductsAndroid[product], OnPurchaseCompleted);
        }
        else
        {
            IAP.purchaseNonconsumableProduct(PluginsConfiguration.shopProductsAndroid[product], OnPurchaseCompleted);
        }
    }

    /// <summary>
    /// Matches on the enum name, so a ShopItems member without a case here gets an empty title, and
    /// also an empty message from GetMessageForProduct.
    /// </summary>
    private string GetTittleForProduct()
    {
        switch (product.ToString())
        {
            case "modeEasy":
                return "Would you like to unlock Mode Easy?";

            case "modeFun":
                return "Would you like to unlock Mode Fun?";

            case "modePro":
                return "Would you like to unlock Mode Pro?";

            case "modeChamp":
                return "Would you like to unlock Mode Champ?";

            case "removeAds":
                return "Would you like to remove Ads?";

            case "protection":
                return "Would you like to unlock Protection?";

            case "modeAll":
                return "Would you like to unlock Mode All?";

            default:
                return string.Empty;
        }
    }

    private string GetMessageForProduct()
    {
        switch (product.ToString())
        {
            case "modeEasy":
                return "The easy mode will get 3X longer nitro time, 4X more magnet power 2X get double score ALWAYS Cars will be 25% slower for better handling + FREE bonus: 25% bigger fuel tank YES! Get this package and playing just got a lot easier.";

            case "modeFun":
                return "Fun mode will make the game more… Fun 2X longer Nitro Time 2.5X more magnet time 2X get double score ALWAYS Car will be 25% faster + FREE bonus: Double your fuel tank, YES! Get this package and playing just got a lot easier.";

            case "modePro":
                return "This package is for PRO players only! 25% LESS nitro time 20% less Magnet time Car is Always low on fuel! Earn LESS points + FREE bonus: 25% increase in CAR SPEED - YES! Get this package if you are a PRO driver.";

            case "modeChamp":
                return "Get the champ package for best value ( 50% SALE! ) 50% less Nitro time 50% less Magnet time 50% less fuel + FREE bonus: 200% increase in CAR SPEED - YES! This package is for champ drivers, get it now.";

            case "removeAds":
                return "Remove the ads from the game and help support our game company by doing this";

            case "protection":
                return "protection";

            case "modeAll":
                return "Best Value Package-Unlocks ALL game modes,Levels, unlimited revives and NO ADS.";

            default:
                return string.Empty;
        }
    }
}
