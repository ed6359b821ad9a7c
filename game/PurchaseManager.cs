/*
 * Sells one unlock through OuyaBridge and keeps ownership in PlayerPrefs under "HasMainUnlock".
 * Start seeds the flag, shows placeholder price text or removes both buy panels, then requests
 * products and polls receipts. Bridge events, subscribed only while enabled, fill in the price
 * and, on a "mainunlock" purchase, set the flag to 1 and reload scene 0.
 */
using UnityEngine;
using System.Collections;

public class PurchaseManager : MonoBehaviour {
	public TextMesh priceText;
	public TextMesh priceText2;
	
	public GameObject buyPanel;
	public GameObject buyPanel2;
	
	private void OnEnable() {
		OuyaBridge.onProductPurchased += OnProductPurchased;
		OuyaBridge.onReceiptsUpdated += OnReceiptsUpdated;
		OuyaBridge.onProductsUpdated += OnProductsUpdated;
	}
	
	private void OnDisable() {
		OuyaBridge.onProductPurchased -= OnProductPurchased;
		OuyaBridge.onReceiptsUpdated -= OnReceiptsUpdated;
		OuyaBridge.onProductsUpdated -= OnProductsUpdated;
	}
	
	// Use this for initialization
	void Start () {
		if (!PlayerPrefs.HasKey("HasMainUnlock")) {
			PlayerPrefs.SetInt("HasMainUnlock", 0);
		}
		
		if(PlayerPrefs.GetInt("HasMainUnlock") == 0) {
			// The smaller size fits the two-line placeholder, and OnProductsUpdated restores 0.1
			// once a price arrives.
			priceText.characterSize = 0.05f;
			priceText.text = "Fetching\nPrice";
			
			priceText2.characterSize = 0.05f;
			priceText2.text = "Fetching\nPrice";
		} else {
			Destroy(buyPanel);
			Destroy(buyPanel2);
		}
		
		StartCoroutine(CheckReceipts());
		OuyaBridge.RequestProducts();
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.P)) {
			PurchaseProduct("mainunlock");
		}
	}

	void OnProductsUpdated() {
		Debug.Log("Products Updated");
		
		for (int i=0; i < OuyaBridge.products.Count; i++) {
			Debug.Log("ProductInfo: " + OuyaBridge.products[i].name + "\nPrice: " + OuyaBridge.products[i].priceInCents + "\nID: " + OuyaBridge.products[i].identifier);
		}
		// Both labels take the price of products[0]. Nothing changes if the list is empty or the
		// unlock is owned.
		if(PlayerPrefs.GetInt("HasMainUnlock") == 0 && OuyaBridge.products.Count > 0) {
			priceText.characterSize = 0.1f;
			priceText.text = OuyaBridge.products[0].localizedPrice();
			
			priceText2.characterSize = 0.1f;
			priceText2.text = OuyaBridge.products[0].localizedPrice();
		}
		
	}
	
	public void PurchaseProduct(string productID) {
		// An owned unlock makes this a no-op, so pressing P cannot start a second purchase.
		if(PlayerPrefs.GetInt("HasMainUnlock") == 1) {
			return;
		}
		
		OuyaBridge.PurchaseProduct(productID);
	}

	void OnProductPurchased(string purchaseInfo)
	{	
		if(purchaseInfo == "mainunlock") {
			Debug.Log("Main Unlock Purchased");
			UnlockMainUnlock();
		}
	}
	
	void UnlockMainUnlock() {
		Debug.Log("Main Unlock Unlocked");
		// The flag is written before the reload, so Start in scene 0 reads 1 and destroys the buy
		// panels.
		PlayerPrefs.SetInt("HasMainUnlock", 1);
		
		Application.LoadLevel(0);
		Destroy(gameObject);
	}
	
	private IEnumerator CheckReceipts()
	{
		while (true) {
		    Debug.Log("Checking receipts..");
		    OuyaBridge.RefreshReceipts();
		    yield return new WaitForSeconds(10.0f);
		}
	}

	/// <summary>
	/// This handler only logs receipts and never touches the unlock flag.
	/// </summary>
	void OnReceiptsUpdated() {
		Debug.Log("Receipts Updated");
		for (int i=0; i < OuyaBridge.receipts.Count; i++) {
			Debug.Log("ProductInfo: " + OuyaBridge.receipts[i].identifier + "\nPrice: " + OuyaBridge.receipts[i].priceInCents + "\nDate: " + OuyaBridge.receipts[i].purchaseDate);
		}
	}
}
