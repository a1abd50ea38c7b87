/*
 * Runs the in-game shop screen. After the store reports ready, it fills each card's named child
 * text and image objects from the inspector item list, then keeps the cubo balance displays and
 * the confirm-price color in step with the store inventory. Tapping a card either starts a
 * real-money purchase at once or opens a confirm box. The confirm button then buys with cubos,
 * shows an ad for the ad card, or opens the buy-cubo popup when the balance is too low. The static
 * helpers go through the instance set in Start, so Start must run before any of them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI; 
using System;
using System.Timers;
// added for Soomla
using Soomla.Store;
using Soomla;
using CodeStage.AntiCheat.ObscuredTypes;

public class Shop : MonoBehaviour {
	
	[System.Serializable]
	public class itemClass {
		public string itemID;
		public string name;	
		public string description;
		public int amount;
		public int cuboCost;
		public float moneyCost;
		public Sprite icon;
	}


	const int doubler = 6;
	const int doubler6h = 7;
	const int doubler24h = 8;
	/// <summary>
	/// Index into shopitems of the ad card; _SetCards shows shopitems[9] on buyCuboCards[0], and
	/// buttonclicked and buyItem compare against it.
	/// </summary>
	const int adShopCard = 9;

	public GameObject CubeMenu;

	public splashIntro splashScrpt;
	public mainScript mainScrpt;

	public GameObject shopUI;
	public GameObject cuboShopUI;
	/// <summary>
	/// Mirrors the buy-cubo popup's visible state and is written only by ToggleCuboPopup.
	/// </summary>
	public static bool openCuboShop;
	public bool openShop;
	/// <summary>
	/// True while the confirm box is open, so its bounce plays only on the opening click;
	/// closeConfirmBox clears it.
	/// </summary>
	bool confirmBox;
	/// <summary>
	/// Element 0 is the confirm box root and element 1 is parented under it in Start, so hiding
	/// element 0 hides both.
	/// </summary>
	public GameObject[] confirmBoxItems;
	/// <summary>
	/// Filled on the first cubo-item click and reused after that.
	/// </summary>
	Image confirmBoxImage;

	public Transform[] xReference;

	float panelX;
	float startXpos;
	float progressXpos;
	/// <summary>
	/// bounce runs only while this is exactly 0; StopSlidingCoroutine steps it back toward 0.
	/// </summary>
	float calculatedXpos;


	/// <summary>
	/// Index of the item shown in the confirm box; buyItem and UpdatePurchasePriceColor read it,
	/// and it starts at 0 so the color check works before any click.
	/// </summary>
	int currentItem;

	public Text cuboDisplayAmountShop;
	public SpriteFont cuboDisplayAmountGame;

	/// <summary>
	/// Only element 1 of these three arrays is written here.
	/// </summary>
	public Text[] confirmPrice;
	public Text[] confirmItem;
	public Text[] confirmdescription;

	public itemClass[] shopitems;

	public GameObject[] cards;
	public GameObject[] buyCuboCards;
	public Sprite[] currencyIcons;

	public float slowdownspeed = 0.05f;

	Color moneyColor = new Color(0.25f, 0.86f, 0.14f, 1f);
	private static Shop _instance;
	public static Shop instance { get { return _instance; } }

	/// <summary>
	/// The order matters: hide the UI, wait until the store is ready, then size fonts, fill cards,
	/// read the balance and hide the popup, because those steps query the store.
	/// </summary>
	private IEnumerator Start() {
		_instance = this;

		// Reparenting first lets the following SetActive(false) also hide element 1.
		confirmBoxItems[1].transform.SetParent(confirmBoxItems[0].transform);
		confirmBoxItems[0].SetActive(false);
		shopUI.SetActive(false);

		// Yielding 0 waits one frame per check.
		while(!mainScript.instance.soomlaReady) {
			yield return 0;
		}

		SetFontSize();

		_SetCards();
		UpdateCuboAmount();
		ToggleCuboPopup(false);
	}

	/// <summary>
	/// Static, so it needs _instance from Start; it reads the "CurrencyCubo" balance once, writes
	/// it to the game and shop displays, then recolors the confirm price.
	/// </summary>
	public static void UpdateCuboAmount() {
		mainScript.instance.UpdateCuboAmount();

		int cubos = StoreInventory.GetItemBalance("CurrencyCubo");
		_instance.cuboDisplayAmountGame.SetText(cubos.ToString());
		_instance.cuboDisplayAmountShop.text = cubos.ToString();

		_instance.UpdatePurchasePriceColor();
	}

	/// <summary>
	/// Turns owned doubler goods into doubler time one unit at a time until each balance is 0. For
	/// example, two 6-hour goods call AddDoublerTime(360) twice, adding 720 in total.
	/// </summary>
	public static void UpdateDoublerInfo() {
		string doubler1hId = StoreGoods.Doubler1Hour.ItemId;
		while(StoreInventory.GetItemBalance(doubler1hId) > 0) {
			mainScript.instance.AddDoublerTime(60);
			StoreInventory.TakeItem(doubler1hId, 1);
		}
		string doubler6hId = StoreGoods.Doubler6Hour.ItemId;
		while(StoreInventory.GetItemBalance(doubler6hId) > 0) {
			mainScript.instance.AddDoublerTime(360);
			StoreInventory.TakeItem(doubler6hId, 1);
		}
		string doubler24hId = StoreGoods.Doubler24Hour.ItemId;
		while(StoreInventory.GetItemBalance(doubler24hId) > 0) {
			mainScript.instance.AddDoublerTime(1440);
			StoreInventory.TakeItem(doubler24hId, 1);
		}
	}

	/// <summary>
	/// The confirm price turns red when the balance is below the current item's cuboCost, for
	/// example 50 against 80, and white otherwise.
	/// </summary>
	void UpdatePurchasePriceColor() {
		int cubos = StoreInventory.GetItemBalance("CurrencyCubo");

		if(cubos < shopitems[currentItem].cuboCost) {
			confirmPrice[1].color = Color.red;
		} else {
			confirmPrice[1].color = Color.white;
		}
	}

	/// <summary>
	/// Picks text sizes from Screen.width thresholds. For example, a width of 900 gives 18 for
	/// names and prices and 14 for descriptions. Widths below 400 keep the size set in the prefab.
	/// </summary>
	void SetFontSize() {
		for (int i=0; i<_instance.cards.Length; i++) {
			foreach (Transform child in _instance.cards[i].transform) {
				if (child.name == "item name" || child.name == "item price") {
					var text = child.GetComponent<Text> ();
					if (Screen.width>=1200) {
						text.fontSize=25;
					} else if (Screen.width>=1000) {
						text.fontSize=22;
					} else if (Screen.width>=800) {
						text.fontSize=18;
					} else if (Screen.width>=400){
						text.fontSize=14;
					}
				} else if (child.name == "item description") {
					var text = child.GetComponent<Text> ();
					if (Screen.width>=1200) {
						text.fontSize=19;
					} else if (Screen.width>=1000) {
						text.fontSize=17;
					} else if (Screen.width>=800) {
						text.fontSize=14;
					} else if (Screen.width>=400){
						text.fontSize=11;
					}
				}
			}
		}

		// Only the first buy-cubo card is sized.
		for (int i=0; i<1; i++) {
			foreach (Transform child in _instance.buyCuboCards[i].transform) {
				if (child.name == "item name" || child.name == "item price") {
					var text = child.GetComponent<Text> ();
					if (Screen.width>=1200) {
						text.fontSize=25;
					} else if (Screen.width>=1000) {
						text.fontSize=22;
					} else if (Screen.width>=800) {
						text.fontSize=18;
					} else if (Screen.width>=400){
						text.fontSize=14;
					}
				} else if (child.name == "item description") {
					var text = child.GetComponent<Text> ();
					if (Screen.width>=1200) {
						text.fontSize=19;
					} else if (Screen.width>=1000) {
						text.fontSize=17;
					} else if (Screen.width>=800) {
						text.fontSize=14;
					} else if (Screen.width>=400){
						text.fontSize=11;
					}
				}
			}
		}
	}

	/// <summary>
	/// Copies shopitems[i] into cards[i] by matching child names, so cards needs at least
	/// shopitems.Length entries. A price shows cuboCost first, then "$" plus moneyCost, otherwise
	/// nothing. The coin image uses currencyIcons[0] for cubos, no sprite for money and
	/// currencyIcons[4] for neither.
	/// </summary>
	void _SetCards() {
		for (int i=0; i<shopitems.Length; i++) {
			foreach (Transform child in _instance.cards[i].transform) {
				if (child.name == "item name") {
					if (i < shopitems.Length) {
						child.GetComponent<Text> ().text = shopitems [i].name;
					}
				}
				else if (child.name == "item price") {
					if(i < shopitems.Length) {
						if(shopitems[i].cuboCost > 0) {
							child.GetComponent<Text> ().text = shopitems [i].cuboCost.ToString();
						} else if(shopitems[i].moneyCost > 0.0f) {
							child.GetComponent<Text> ().text = "$" + shopitems [i].moneyCost.ToString();
							// A price text colored black in the prefab keeps that color instead of
							// taking the green.
							if(child.GetComponent<Text> ().color != Color.black) {
								child.GetComponent<Text> ().color = moneyColor;
							}
						} else {
							child.GetComponent<Text> ().text = string.Empty;
						}
					}
				}
				else if (child.name == "coin image") {
					if (i < shopitems.Length) {
						if(shopitems[i].cuboCost > 0) {
							child.GetComponent<Image> ().sprite = currencyIcons[0];
						} else if(shopitems [i].moneyCost > 0.0f) {
							child.GetComponent<Image> ().sprite = null;
						} else {
							child.GetComponent<Image> ().sprite = currencyIcons [4];
						}
					}
				}
				else if (child.name == "item description") {
					if (i < shopitems.Length) {
						child.GetComponent<Text> ().text = shopitems [i].description;
					}
				}
				else if (child.name == "item image") {
					if (i < shopitems.Length) {
						child.GetComponent<Image> ().sprite = shopitems [i].icon;
					}
				}
			}
		}

		// The buy-cubo card shows shopitems[adShopCard], so shopitems needs at least ten entries.
		for (int i=0; i<1; i++) {
			foreach (Transform child in _instance.buyCuboCards[i].transform) {
				if (child.name == "item name") {
					if (i < shopitems.Length) {
						child.GetComponent<Text> ().text = shopitems [i+adShopCard].name;
					}
				}
				else if (child.name == "item price") {
					if(i < shopitems.Length) {
						if(shopitems[i+adShopCard].moneyCost > 0.0f) {
							child.GetComponent<Text> ().text = "$" + shopitems [i+adShopCard].moneyCost.ToString();
							if(child.GetComponent<Text> ().color != Color.black) {
								child.GetComponent<Text> ().color = moneyColor;
							}
						} else {
							child.GetComponent<Text> ().text = string.Empty;
						}
					}
				}
				else if (child.name == "coin image") {
					if (i < shopitems.Length) {
						if(shopitems[i+adShopCard].cuboCost > 0) {
							child.GetComponent<Image> ().sprite = currencyIcons[0];
						} else if(shopitems [i+adShopCard].moneyCost > 0.0f) {
							// For a money-priced ad card the coin sprite is left as is, where the
							// main loop clears it.
							continue;
						} else {
							child.GetComponent<Image> ().sprite = currencyIcons [4];
						}
					}
				}
				else if (child.name == "item description") {
					if (i < shopitems.Length) {
						child.GetComponent<Text> ().text = shopitems [i+adShopCard].description;
					}
				}
				else if (child.name == "item image") {
					if (i < shopitems.Length) {
						child.GetComponent<Image> ().sprite = shopitems [i+adShopCard].icon;
					}
				}
			}
		}
	}

	/// <summary>
	/// Fills cards from the store catalog rather than the inspector list: goods first, then
	/// non-consumables. For example, with 3 goods and 2 items, cards 0–2 take goods and cards 3–4
	/// take buyItems[0] and buyItems[1].
	/// </summary>
	public static void SetCards() {
		Debug.Log("Setting card values!");
		List<VirtualGood> goods = StoreInfo.GetVirtualGoods();
		List<NonConsumableItem> buyItems = StoreInfo.GetNonConsumableItems();
		int cardsCount = goods.Count + buyItems.Count;

		for (int i = 0; i < cardsCount; i++) {

			foreach (Transform child in _instance.cards[i].transform) {
				if (child.name == "item name") {
					if(i < goods.Count)
						child.GetComponent<Text> ().text = goods[i].Name;
					else
						child.GetComponent<Text> ().text = buyItems[i - goods.Count].Name;
				}
				else if (child.name == "item price") {
					if(i < goods.Count)
						child.GetComponent<Text> ().text = goods[i].GetPrice().ToString();
					else
						child.GetComponent<Text> ().text = buyItems[i - goods.Count].GetPrice().ToString();
				}
				else if (child.name == "item description") {
					if(i < goods.Count)
						child.GetComponent<Text> ().text = goods[i].Description;
					else
						child.GetComponent<Text> ().text = buyItems[i - goods.Count].Description;
				}
			}
		}
		Debug.Log ("Finished setting card values!");
	}

	// Update is called once per frame
	void Update () {

	}
	
	
	/// <summary>
	/// Steps calculatedXpos by 0.1 toward 0, waiting slowdownspeed seconds per step, then sets it
	/// to exactly 0. For example, 0.35 becomes 0.25, 0.15, 0.05 and -0.05, then 0.
	/// </summary>
	IEnumerator StopSlidingCoroutine() {
		if (calculatedXpos >0) {
			while (calculatedXpos >0) {
				calculatedXpos-=0.1f;
				yield return new WaitForSeconds(slowdownspeed);
			}
			calculatedXpos=0;
		} else if (calculatedXpos <0) {
			while (calculatedXpos <0) {
				calculatedXpos+=0.1f;
				yield return new WaitForSeconds(slowdownspeed);
			}
			calculatedXpos=0;
		}
	}
	

	/// <summary>
	/// Logs the click, then branches on cost. A positive moneyCost goes straight to the store
	/// purchase; anything else opens the confirm box.
	/// </summary>
	public void buttonclicked(int item) {
		cAudio.PlayOneShot ("SFX", mainScrpt.soundFx [(int)mainScript.SFXEnum.MenuNavigationUp], 1);
	string analyticsID = "Shop Item Clicked";
		Dictionary<string,object> parameters = new Dictionary<string, object>();
		parameters.Add("Item ID", shopitems[item].itemID);
		parameters.Add("Item Name",shopitems[item].name);
		Analytics.Event(analyticsID, parameters);


		// Check if the item costs dollars
		if(shopitems[item].moneyCost > 0.0f) {
			// This item is bought with real money so launch into the google play store
			Debug.Log("Attempting to launch Google Play Store to purchase ItemID: " + shopitems[item].itemID);
			StoreInventory.BuyItem(shopitems[item].itemID);
		}
		// Otherwise this item is bought with Cubos
		else {
			confirmBoxItems [0].SetActive (true);
			confirmBoxItems [1].SetActive (true);
			// Hides the buy-cubo popup so it does not overlap the confirm box.
			this.ToggleCuboPopup(false);
			// GameObject.Find only finds active objects, so this lookup comes after the box is
			// activated.
			if(confirmBoxImage == null) {
				confirmBoxImage = GameObject.Find ("confirm Button").transform.FindChild("coin image").GetComponent<Image>();
			}
			if (!confirmBox) {
				bounce(confirmBoxItems[0]);
				confirmBox = true;
			}

			// currentItem must be set before the price color check, which reads it.
			currentItem = item;
			UpdatePurchasePriceColor();

			string itemDescription = shopitems[currentItem].name;
			// Newlines in the card name are replaced by spaces so the name reads as one line in
			// the sentences below.
			itemDescription = itemDescription.Replace("\n", " ");
			confirmItem[1].text = itemDescription;

			// For the ad card the button reads "Watch" and shows currencyIcons[4] instead of a
			// cubo price.
			if(item == adShopCard) {
				// This is the ad shop card so we display different text
				Debug.Log("Item is adShopCard");
				UnityAdsHelper.InitializeAds();
				confirmPrice[1].text = "Watch";
				confirmdescription[1].text="Watch an ad for the " + itemDescription + ".";
				confirmBoxImage.sprite = currencyIcons[4];
			} else {
				confirmPrice[1].text = shopitems[currentItem].cuboCost.ToString();
				confirmdescription[1].text="Press the button if you want to buy the " + itemDescription + ".";
				confirmBoxImage.sprite = currencyIcons[0];
			}
		}
	}

	public void closeConfirmBox() {
		cAudio.PlayOneShot ("SFX", mainScrpt.soundFx [0], 1.5f);
		confirmBox = false;
		confirmBoxItems [0].SetActive (false);
	}

	/// <summary>
	/// Flips the shop open or closed, then refreshes the balance.
	/// </summary>
	public void ToggleShop(){
		ToggleShop(!openShop);
		UpdateCuboAmount();
	}

	public void playcloseSound() {
		cAudio.PlayOneShot ("SFX", mainScrpt.soundFx [0], 1.5f);
	}

	public void ToggleCuboPopup(bool state) {
		openCuboShop = state;
		cuboShopUI.SetActive(openCuboShop);
		if(state) {
			StartCoroutine(bounceButton(cuboShopUI));
		}
	}

	/// <summary>
	/// Swaps the shop with the cube menu and dynamic background. canPlay is set to false on both
	/// paths. Closing also shuts the confirm box and refreshes the inventory sprites.
	/// </summary>
	public void ToggleShop(bool open) {
		openShop = open;
		shopUI.SetActive (openShop);

		if (openShop) {
			mainScrpt.canPlay = false;
			Analytics.FirstInteraction("Open Shop");
			Analytics.SimpleEvent("Screen Visit", "Shop");
			Analytics.SimpleEvent("Shop Opened", 1);
			CubeMenu.SetActive(false);
			splashScrpt.dynamicBG.SetActive(false);
		} else {
			closeConfirmBox ();
			inventory.instance.UpdateSprites ();
			mainScrpt.canPlay = false;
			CubeMenu.SetActive(true);
			splashScrpt.dynamicBG.SetActive (true);
		}

		// disable automatic boosters in the getready menu
		if(mainScrpt.getreadyBG.activeInHierarchy) {
			boosterSelect.instance.EnableAutomaticBoosters(false);
		}
	}

	/// <summary>
	/// Static wrapper that needs _instance from Start.
	/// </summary>
	public static void closeShop() {
		_instance.ToggleShop (false);
	}

	public static void OpenShop() {
		_instance.ToggleShop (true);
	}

	/// <summary>
	/// The bounce is skipped unless calculatedXpos is exactly 0.
	/// </summary>
	public void bounce(GameObject button) {
		if (calculatedXpos == 0) {
			StartCoroutine (bounceButton (button));
		}
	}


	/// <summary>
	/// The ad card plays an ad and closes the box. Otherwise the balance is checked against
	/// cuboCost: with 100 against 80 the buy goes through, and with 50 against 80 the buy-cubo
	/// popup opens.
	/// </summary>
	public void buyItem() {
		cAudio.PlayOneShot ("SFX", mainScrpt.soundFx [(int)mainScript.SFXEnum.CubeChimeSuccess], 1);
		if(currentItem == adShopCard) {
			//This is the ad shop card so the confirm buy button initiates an ad for cubos instead of purchasing a card
			UnityAdsHelper.Instance.ShowAdCubos();
			closeConfirmBox();
			UpdateCuboAmount();
		} else {
			// Check to see if the player has enough cubos to buy this item and if so then buy it
			int cubos = StoreInventory.GetItemBalance("CurrencyCubo");
			if(cubos >= shopitems[currentItem].cuboCost) {
				StoreInventory.BuyItem(shopitems[currentItem].itemID);
				StatTracker.cubosSpent += shopitems[currentItem].cuboCost;
				Achievements.IncrementCheevo("Cubos_Spent",(int)StatTracker.cubosSpent);
				string analyticsID = "Cubos Spent";
				Dictionary<string,object> parameters = new Dictionary<string, object>();
				parameters.Add("Item Purchased", shopitems[currentItem].name);
				parameters.Add("Cubos Spent", shopitems[currentItem].cuboCost);
				parameters.Add("Lifetime Cubos Spent", StatTracker.cubosSpent);
				Analytics.Event(analyticsID, parameters);
				// Turns any doubler good just bought into time before the displays are refreshed.
				UpdateDoublerInfo();
				UpdateCuboAmount();
			}
			// Otherwise the player does not have enough cubos ...
			else {
				this.ToggleCuboPopup(true);
			}
		}
	}

	/// <summary>
	/// Stops any running tween, resets the scale to 1 so punches do not stack, then punches by 0.1
	/// over 3 seconds. The tiny waits still last at least a frame each.
	/// </summary>
	IEnumerator bounceButton(GameObject button) {
		if (iTween.Count (button) > 0) {
			iTween.Stop(button);
		}
		
		yield return new WaitForSeconds (0.1f / 1000);
		
		button.transform.localScale = new Vector3 (1, 1, 1);
		
		yield return new WaitForSeconds (0.1f / 1000);
		iTween.PunchScale (button, new Vector3 (.1f, .1f, .1f), 3f);
		
		
	}
}
