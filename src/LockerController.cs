using UnityEngine;

public class LockerController : MonoBehaviour {
	private enum ActionOnPurchase {
		HideThis,
		ShowSprites
	}

	[SerializeField]
	tk2dSprite[] _sprites;

	[SerializeField]
	PurchaseWindowController _purchaseWindowController;

	[SerializeField]
	string _purchaseId;

	[SerializeField]
	ActionOnPurchase _actionOnPurchase;

	[SerializeField]
	bool _useChildProtection = true;

	[SerializeField]
	Vector4 _lockedSpriteColor = new Vector4(0.65f, 0.65f, 0.65f, 1.0f);

	bool GetPurchaseStatus() {
		var a = BuildConfigLoader.LoadConfiguration();
		var purchase = a.GetPurchase(_purchaseId);
		
		if (purchase == null) {
			Debug.LogError("Purchase id incorrect!");
			return false;
		}

		switch (purchase.Type) {
			case BuildConfigCollection.PurchaseType.Free:
				return true;

			case BuildConfigCollection.PurchaseType.InApp:
				if (PlayerPrefs.GetInt("purchased", -1) == 1) {
					return true;
				}
				else {
					return false;
				}

			case BuildConfigCollection.PurchaseType.Subscribe:
				return (PlayerPrefs.GetString(ForParentsHelper.Instance.PrefKeySubscribeEmail, string.Empty) != string.Empty);

			case BuildConfigCollection.PurchaseType.Locked:
				return false;

			default:
				throw new System.ArgumentOutOfRangeException();
		}
	}
	
	void Start() {
		var a = BuildConfigLoader.LoadConfiguration();
		var purchase = a.GetPurchase(_purchaseId);
		
		if (purchase == null) {
			Debug.LogError("Purchase id incorrect!");
			return;
		}
		
		if (GetPurchaseStatus()) {
			PurchaseComplete();
		}
		else {
			foreach (var item in _sprites) {
				item.color = _lockedSpriteColor;
			}
		}
	}

	#region ItemHandlers
	void OnEnable() {
		SceneMessenger.Instance.Subscribe(SubscribeController.SubscribedMessage, Subscribed);
		SceneMessenger.Instance.Subscribe(MathUnlocker.RemoveProtectionMessage, ChildProtectionRemoved);
		
		EasyTouch.On_SimpleTap += OnSimpleTap;

		SmartIAPAgent.OnPurchaseCompleted += OnPurchaseCompleted;
		SmartIAPAgent.OnItemAlreadyOwned += OnItemAlreadyOwned;
		SmartIAPAgent.OnOwnedItemReported += OnOwnedItemReported;
	}
	
	void OnDisable() {
		SceneMessenger.Instance.Unsubscribe(SubscribeController.SubscribedMessage, Subscribed);
		SceneMessenger.Instance.Unsubscribe(MathUnlocker.RemoveProtectionMessage, ChildProtectionRemoved);
		
		EasyTouch.On_SimpleTap -= OnSimpleTap;

		SmartIAPAgent.OnPurchaseCompleted -= OnPurchaseCompleted;
		SmartIAPAgent.OnItemAlreadyOwned -= OnItemAlreadyOwned;
		SmartIAPAgent.OnOwnedItemReported -= OnOwnedItemReported;
	}
		
	void OnDestroy() {
		SceneMessenger.Instance.Unsubscribe(SubscribeController.SubscribedMessage, Subscribed);
		SceneMessenger.Instance.Unsubscribe(MathUnlocker.RemoveProtectionMessage, ChildProtectionRemoved);

		EasyTouch.On_SimpleTap -= OnSimpleTap;

		SmartIAPAgent.OnPurchaseCompleted -= OnPurchaseCompleted;
		SmartIAPAgent.OnItemAlreadyOwned -= OnItemAlreadyOwned;
		SmartIAPAgent.OnOwnedItemReported -= OnOwnedItemReported;
	}
	#endregion
	
	#region Callbacks

	void OnSimpleTap(Gesture gesture) {
		if (gesture.pickObject != gameObject) {
			return;
		}

		Purchase();
	}

	public void Purchase() {
		if (_useChildProtection) {
			AssetsCore.EventTracker.Log("Locked Car Clicked: " + this.gameObject.name);

			SceneMessenger.Instance.Send(MathUnlocker.ShowMessage, this);
		}
		else {
			this.ChildProtectionRemoved(new SceneMessage() {Sender = this});
		}
	}

	void ChildProtectionRemoved(SceneMessage m) {
		Debug.Log(m.Sender + " but " + this);

		if (m.Sender != this) {
			return;
		}

		var a = BuildConfigLoader.LoadConfiguration();
		var purchase = a.GetPurchase(_purchaseId);

		if (purchase == null) {
			Debug.LogError("Purchase id incorrect!");
			return;
		}
		
		var trace = "Locked Car Action: " + this.gameObject.name + " -> ";

		switch (purchase.Type) {
			case BuildConfigCollection.PurchaseType.Free:
				return;
			
			case BuildConfigCollection.PurchaseType.InApp:
				if (_purchaseWindowController == null) {
					if (!a.FreePurchases) {
						SmartIAP.Instance().Purchase(purchase.Sku);
					} else {
						var fi = typeof(SmartIAPAgent).GetField("OnPurchaseCompleted_Handler", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
					  
						if (fi != null) {
							SmartIAPAgent.OnPurchaseCompleted_Delegate del = fi.GetValue(null) as SmartIAPAgent.OnPurchaseCompleted_Delegate;
							if (del != null) {
								del(new SmartIAPReceipt() { sku = purchase.Sku });
							}
						}
					}

					trace += "Send PurchaseInfo Query";
				}
				else {
					trace += "Open PurchaseInfo Window";

					_purchaseWindowController.ShowWindow(purchase.Sku);
				}
				break;
			
			case BuildConfigCollection.PurchaseType.Subscribe:
				SceneMessenger.Instance.Send(SubscribeController.OpenSubscribeFormMessage);
				trace += "Open Subscribe";
				break;
			
			case BuildConfigCollection.PurchaseType.Locked:
				Application.OpenURL(purchase.Link);
				trace += "Open Url";
				break;
			
			default:
				throw new System.ArgumentOutOfRangeException();
		}

		AssetsCore.EventTracker.Log(trace);
	}
	
	void Subscribed(SceneMessage m) {
		if (GetPurchaseStatus()) {
			PurchaseComplete();
		}

		return;
	}

	void OnOwnedItemReported(string sku) {
		PlayerPrefs.SetInt("purchased", 1);

		this.PurchaseComplete();

		AssetsCore.EventTracker.Log("Locked Car Action: " + this.gameObject.name + " -> OnOwnedItemReported and unlock");
	}
	
	void OnPurchaseCompleted(SmartIAPReceipt receipt) {
		PlayerPrefs.SetInt("purchased", 1);
		this.PurchaseComplete();

		AssetsCore.EventTracker.Log("Locked Car Action: " + this.gameObject.name + " -> PurchaseCompleted and unlock");
	}
	
	void OnItemAlreadyOwned(string sku) {
		PlayerPrefs.SetInt("purchased", 1);
		PurchaseComplete();

		AssetsCore.EventTracker.Log("Locked Car Action: " + this.gameObject.name + " -> ItemAlreadyOwned and unlock");
	}

	void PurchaseComplete() {
		switch (_actionOnPurchase) {
			case ActionOnPurchase.HideThis:
				gameObject.SetActive(false);
				break;

			case ActionOnPurchase.ShowSprites:
				foreach (var item in _sprites) {
					item.gameObject.SetActive(true);
				}
				break;
		}
	}
	#endregion
}
