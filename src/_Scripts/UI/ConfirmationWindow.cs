/*
 * Confirmation dialog driven by static calls: Create fills the labels, shows window and stores a
 * callback, and Confirm hides window and passes the answer to that callback. instance is set in
 * Awake, so Awake must have run before Create or Confirm.
 */
using UnityEngine;

public class ConfirmationWindow : MonoBehaviour {
	private static ConfirmationWindow instance;
	
	public UILabel description;
	public UILabel halfDes;
	public UILabel priceLabel;
	public UISprite gem;
	public UISprite credit;
	public UISprite coin;
	
	public GameObject window;
	
	/// <summary>
	/// Holds the callback from the latest Create; a second Create before Confirm replaces it.
	/// </summary>
	GenericCallback<bool> cb;

	void Awake(){
		instance = this;
	}
	
	public static void Create(string text, GenericCallback<bool> callback){
		instance.description.text = text;
		instance.halfDes.text = string.Empty;
		instance.priceLabel.text = string.Empty;
		instance.gem.enabled = false;
		instance.coin.enabled = false;
		instance.credit.enabled = false;
		instance.window.SetActive(true);
		
		instance.cb = callback;
	}
	
	/// <summary>
	/// Coin prices go through StringFunction.MjCoinString and other currencies show the raw amount;
	/// only the icon matching the currency is enabled.
	/// </summary>
	public static void Create(string text, ItemCost cost, GenericCallback<bool> callback){
		instance.description.text = string.Empty;
		instance.halfDes.text = text;
		instance.priceLabel.text = cost.currency == InGameCurrency.coin ? StringFunction.MjCoinString(cost.amount) : cost.amount.ToString();
		instance.gem.enabled = cost.currency == InGameCurrency.gem;
		instance.coin.enabled = cost.currency == InGameCurrency.coin;
		instance.credit.enabled = cost.currency == InGameCurrency.credit;

		instance.window.SetActive(true);
		
		instance.cb = callback;
	}
	
	public static void Confirm(bool confirm){
		instance.window.SetActive(false);
		
		if(instance.cb != null)
			instance.cb(confirm);
	}
}
