// Stand-in for the in-app purchase store: every purchase answers unpaid unless a test marked its product paid.
using System.Collections.Generic;
using UnityEngine;

public class InAppManager : MonoBehaviour
{
    public const string     NoAdsId         = "no_ads";
    public const string     AllPlayersId    = "all_players";

    private Ui_Manager      ui_Manager;
    private List<string>    paidProducts    = new List<string>();

    private void Awake() 
    {
        ui_Manager              = GameObject.FindWithTag("Ui_Manager").GetComponent<Ui_Manager>();
    }

    /// <summary>
    /// For tests only: the product's next purchase or restore is delivered.
    /// </summary>
    public void MarkPaid (string productId)
    {
        paidProducts.Add(productId);
    }

    public void PurchaseNoAds ()
    {
        Purchase(NoAdsId);
    }

    public void PurchaseAllPlayers ()
    {
        Purchase(AllPlayersId);
    }

    public void RestorePurchases ()
    {
        print("Store: restoring purchases");
        if (paidProducts.Contains(NoAdsId))      Deliver(NoAdsId);
        if (paidProducts.Contains(AllPlayersId)) Deliver(AllPlayersId);
    }

    private void Purchase (string productId)
    {
        if (paidProducts.Contains(productId)) Deliver(productId);
        else                                  print("Store: " + productId + " was not paid");
    }

    // As the store's purchase callback would.
    private void Deliver (string productId)
    {
        print("Store: " + productId + " delivered");
        if (productId == NoAdsId) ui_Manager.UnlockPremium();
        else                      ui_Manager.UnlockAllPlayers(true);
    }
}
