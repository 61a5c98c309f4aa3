using System.Collections.Generic;

/// <summary>
/// The types of a build's configuration, which BuildConfigLoader reads from Data/BuildConfig.json.
/// </summary>
public class BuildConfigCollection {

	public enum PurchaseType {
		Free,
		InApp,
		Subscribe,
		Locked
	}

	/// <summary>
	/// A lockable item: lockers name it by Id, and Sku is its product in the store.
	/// </summary>
	public class Purchase {
		public string Id;
		public PurchaseType Type;
		public string Sku;
		public string SamsungSku;
		// The page that a Locked item opens.
		public string Link;
	}

	public class BuildConfiguration {
		public StoreType Store;
		public string StorePublicKey;
		public string SamsungGroupId;
		public bool SamsungTestPurchase;
		// The app's name at the banner server.
		public string BannerID;
		public bool WithoutRetina;
		// Completes InApp purchases without asking the store.
		public bool FreePurchases;
		public List<Purchase> Purchases;

		/// <summary>
		/// Gives null for an unknown id.
		/// </summary>
		public Purchase GetPurchase(string id) {
			return Purchases.Find(purchase => purchase.Id == id);
		}
	}
}

public enum StoreType {
	Google,
	Amazon,
	Samsung
}
