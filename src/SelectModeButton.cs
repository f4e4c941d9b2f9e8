/*
 * Handles a press on a game-mode button. An unlocked mode becomes the selected mode and the menu
 * moves on to car selection. A locked mode with a shop product opens a yes/no dialog whose title
 * and body are chosen by the mode's enum name. Answering yes starts a non-consumable purchase, and
 * a successful purchase callback unlocks the mode in GameSettings.
 */
using System;
using UnityEngine;

public class SelectModeButton : MonoBehaviour {
	public GameSettings.GameModes mode;
	
	/// <summary>
	/// Runs only on press-down; a release (pressed false) does nothing. The unlock state is read
	/// from GameSettings on each press, so a mode bought earlier goes straight to car selection.
	/// </summary>
	private void OnPress(bool pressed)
    {
        if (pressed)
        {
            if (GameSettings.instance.IsModeUnlocked(mode))
            {
               
                // Stored before ChooseCars is called, so the new mode is already set when that
                // call runs.
                GameSettings.instance.selectedMode = mode;
                if (mode == GameSettings.GameModes.normal)
                {
                     
                    GoogleAnalytics.Client.SendEventHit("Buttons", "Normal", string.Empty, -1);
                    // Only the normal mode sets crashProtectionsFromMode, to 1; other unlocked
                    // modes leave its value unchanged here.
                    GameSettings.instance.crashProtectionsFromMode = 1;
                }
                MenuController.instance.ChooseCars();
            } else
            {
                PluginsConfiguration.ShopItems? nullableProduct;

                nullableProduct = null;
                // A locked mode without a case here, such as normal, leaves nullableProduct
                // null. No dialog or purchase event is then sent.
                switch (mode)
                {
                    case GameSettings.GameModes.modeEasy:
                        nullableProduct = PluginsConfiguration.ShopItems.modeEasy;
                        GoogleAnalytics.Client.SendEventHit("Buttons", "Mode easy", string.Empty, -1);
                        break;

                    case GameSettings.GameModes.modeFun:
                        nullableProduct = PluginsConfiguration.ShopItems.modeFun;
                        GoogleAnalytics.Client.SendEventHit("Buttons", "Mode fun", string.Empty, -1);
                        break;

                    case GameSettings.GameModes.modePro:
                        nullableProduct = PluginsConfiguration.ShopItems.modePro;
                        GoogleAnalytics.Client.SendEventHit("Buttons", "Mode pro", string.Empty, -1);
                        break;

                   
                    case GameSettings.GameModes.modeChamp:
                        nullableProduct = PluginsConfiguration.ShopItems.modeChamp;
                        GoogleAnalytics.Client.SendEventHit("Buttons", "Mode All", string.Empty, -1);
                        break;
                }
                if (nullableProduct.HasValue)
               {
                    string titlePopDialog = GetTittleForProduct();
                    string messagePopDialog = GetMessageForProduct();
                    DialogManager.Instance.SetLabel("Yes, Sure!", "No, Thanks!", "CLOSE");
                    // The callback gets the player's answer, and only true starts a purchase; a
                    // false answer leaves the mode locked.
                    DialogManager.Instance.ShowSelectDialog(titlePopDialog, messagePopDialog, delegate (bool result) {
                        if (result) BuyProduct();
                    }); 

                    // Sent as soon as the dialog is shown, before the player answers, so it counts
                    // offers rather than purchases; for example, modeFun sends the action
                    // "InApp-modeFun".
                    GoogleAnalytics.Client.SendEventHit("Buttons", "InApp-"+mode.ToString(), string.Empty, -1);
                }
                   
            }
        }
    }

    private void BuyProduct()
    {
        
            // The cast converts mode to ShopItems by its underlying number, so each purchasable
            // mode must share its value with the matching ShopItems member to look up the right
            // product ID.
            IAP.purchaseNonconsumableProduct(PluginsConfiguration.shopProductsAndroid[(PluginsConfiguration.ShopItems)mode], OnModePurchaseSucceded);
        
    }
    /// <summary>
    /// Unlocks the mode only on success. selectedMode is not set here, so the player presses the
    /// button again to pick the newly unlocked mode.
    /// </summary>
    private void OnModePurchaseSucceded(bool succeded)
    {
        if (succeded)
        {
            GameSettings.instance.UnlockMode(mode);
        }
    }

    /// <summary>
    /// Matches on the enum's name string, and names without a case, such as normal, give an empty
    /// title. The removeAds, protection and modeAll cases match only if GameModes has members with
    /// those names.
    /// </summary>
    private string GetTittleForProduct()
    {
        string product = mode.ToString();

        switch (product)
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

    /// <summary>
    /// Uses the same name matching as the title, returning the body text shown under it; unmatched
    /// names give an empty message.
    /// </summary>
    private string GetMessageForProduct()
    {
        string product = mode.ToString();

        switch (product)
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
