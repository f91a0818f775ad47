/*
 * Restore-purchases button that deactivates itself at Start if the saved user data says purchases
 * were already restored, and otherwise subscribes to the purchaser's restored event. A press logs
 * an analytics event, shows a connection dialog when offline, or else starts the store loading
 * indicator and asks the purchaser to restore. The callback stops loading, records the flag, hides
 * the button and confirms.
 */
using DynamicUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RestorePurchasesButton : MonoBehaviour, IPointerDownHandler
{
    void Start()
    {
        if (Game.userData.purchasesRestored)
        {
            gameObject.SetActive(false);
        }
        else
        {
            Game.purchaser.onPurchasedSuccessfullyRestored += OnPurchasesRestored;
        }
    }

    void OnPurchasesRestored()
    {
        AdsService.SharedInstance().StoreStopLoad();
        Game.userData.purchasesRestored = true;
        gameObject.SetActive(false);
        DUIDialog.instance.Open("Congratulations! Purchases have been restored.");
    }

    public void OnPointerDown(PointerEventData data)
    {
        Analytics.MonoSingleton<Analytics.Flurry>.Instance.LogEvent("Restore_Event", new System.Collections.Generic.Dictionary<string, string> { { "Restore_Button_Pressed", string.Empty } });
        if (!AdsService.SharedInstance().IsInternetConnected())
        {
            DialogManager.Instance.SetLabel("Ok", "Ok", "Ok");
            DialogManager.Instance.ShowSubmitDialog("Please check your internet connection!", (r) =>
            {

            });
            return;
        }
        AdsService.SharedInstance().StoreLoad();
        // Purchaser.ProcessPurchase raises the restored event only while this flag is set and the
        // product is the remove-ads ID.
        Game.instance.restoreCheck = true;
        Game.purchaser.RestorePurchases();
    }
}
