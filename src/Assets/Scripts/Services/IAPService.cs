using UnityEngine;
using UnityEngine.Purchasing;

public delegate void IAPOnOwnedItemReportedHandler( string aProductId );
public delegate void IAPOnPurchaseCompletedHandler( string aProductId );

// The store: at start it reports the products the store says are owned, and it reports completed purchases.
public class IAPService : MonoBehaviour, IStoreListener
{
	// no ad, XP booster, XP pack, then the accessories' IAP names
	public string[] nonconsProducts;

	public event IAPOnOwnedItemReportedHandler IAPOnOwnedItemReported;
	public event IAPOnPurchaseCompletedHandler IAPOnPurchaseCompleted;

	void Start()
	{
		ConfigurationBuilder builder = ConfigurationBuilder.Instance( StandardPurchasingModule.Instance() );
		foreach( string product in nonconsProducts )
		{
			builder.AddProduct( product, ProductType.NonConsumable );
		}
		UnityPurchasing.Initialize( this, builder );
	}

	public void OnInitialized( IStoreController aController )
	{
		foreach( Product product in aController.products.all )
		{
			if( product.hasReceipt && IAPOnOwnedItemReported != null )
			{
				IAPOnOwnedItemReported( product.definition.id );
			}
		}
	}

	public PurchaseProcessingResult ProcessPurchase( PurchaseEventArgs e )
	{
		if( IAPOnPurchaseCompleted != null )
		{
			IAPOnPurchaseCompleted( e.purchasedProduct.definition.id );
		}
		return PurchaseProcessingResult.Complete;
	}
}
