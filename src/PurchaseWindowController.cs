/*
 * A purchase dialog. ShowWindow stores the SKU, opens the window and fills the price text from
 * SmartIAP's item info. Tapping purchase asks SmartIAP to buy that SKU and closes the window;
 * tapping close only hides it.
 */
using UnityEngine;

public class PurchaseWindowController : MonoBehaviour {

	[SerializeField]
	private GameObject _closeButton;
	[SerializeField]
	private GameObject _purchaseButton;
	[SerializeField]
	private GameObject _purchaseWindow;
	[SerializeField]
	private tk2dTextMesh _price;


	[HideInInspector]
	public string Sku;

	#region Event_handler 

	private void OnEnable() {
		EasyTouch.On_SimpleTap += SimpleTap;
	}

	private void OnDisable() {
		EasyTouch.On_SimpleTap -= SimpleTap;
	}

	private void OnDestroy() {
		EasyTouch.On_SimpleTap -= SimpleTap;
	}

	#endregion

	private void GetItemPrice() {
		SmartIAPItem item = SmartIAP.Instance().GetItemInfo(Sku);
		_price.text = item.price + " " + item.currency;
	}
	public void ShowWindow(string sku) {
		// Sku must be set before GetItemPrice, which looks the item up by it.
		Sku = sku;
		_purchaseWindow.SetActive(true);
		GetItemPrice();
	}

	private void SimpleTap(Gesture gesture) {
		if(gesture.pickObject == _closeButton) {
			_purchaseWindow.SetActive(false);
		}
		if( gesture.pickObject == _purchaseButton) {
			SmartIAP.Instance().Purchase(Sku);
			_purchaseWindow.SetActive(false);

		} 
	}



}
