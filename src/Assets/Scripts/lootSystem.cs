/*
 * Hands out end-of-stage rewards. For a stage number above 10, getReward grants Cubo currency
 * through the Soomla store and shows a bag. Otherwise it activates one or two chests, rolls each
 * chest's loot into its openChest script and picks the displayed prop prefab from lootType. Each
 * roll splits 31/40/29 percent between Cubos, boosters and items, with amounts scaled by a tier of
 * ceil(stage/2). disableChests hides everything again and pushes the XP bar back to z 100.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using CodeStage.AntiCheat.ObscuredTypes;
using Soomla;
using Soomla.Store;
using Random = UnityEngine.Random;

public class lootSystem : MonoBehaviour
{
	public GameObject xpBar;
	public FCMain[] rewardChests;
	public GameObject rewardBag;
	public FCProp[] rewardChestProps;
	public openChest[] openChestScript;
	public GameObject[] rewardProps;
	public UnityEngine.UI.Text bagAmountText;
	private ObscuredBool tutorialRewardCollected = false;

	// Use this for initialization
	void Start ()
	{
		// Loads the persisted flag so the 10-Cubo bonus is paid only once across sessions.
		tutorialRewardCollected = ObscuredPrefs.GetBool("tutorialRewardCollected");
	}

	public void getReward(int chestAmount, int currentStage)
	{
		// Brings the XP bar forward to z -6.3; disableChests moves it back to 100.
		xpBar.transform.position = new Vector3(xpBar.transform.position.x, xpBar.transform.position.y, -6.3f);
		// Any stage number above 10 takes the bag path and returns before the chest branches.
		if(currentStage > 10)
		{
			chestAmount = 0;
			currentStage = 1;
			rewardBag.SetActive(true);
			if(!tutorialRewardCollected)
			{
				StoreInventory.GiveItem("CurrencyCubo", 10);
				bagAmountText.text = "You received 10 Cubos!";
				tutorialRewardCollected = true;
				ObscuredPrefs.SetBool("tutorialRewardCollected", tutorialRewardCollected);
				
			} 
			else
			{
				StoreInventory.GiveItem("CurrencyCubo", 1);
				bagAmountText.text = "You received 1 Cubo!";
			}
			Shop.UpdateCuboAmount();
			
			return;
			
		}
		// Chest 0 is used alone, and chests 1 and 2 are used as a pair; other counts activate no
		// chest. Tier example: stage 5 gives ceil(2.5) = 3, and stage 4 gives 2.
		if(chestAmount == 1)
		{
			rewardChests[0].gameObject.SetActive (true);
			rollRandom(Mathf.CeilToInt(currentStage/2f), openChestScript[0]);
			// lootType indexes rewardProps, so that array needs at least 10 entries to cover the
			// values 0, 1, 4–7, 8 and 9 set below.
			rewardChestProps[0].m_Prefab = rewardProps[openChestScript[0].lootType];
		}
		else if (chestAmount == 2)
		{
			rewardChests[1].gameObject.SetActive (true);
			rewardChests[2].gameObject.SetActive (true);
			rollRandom(Mathf.CeilToInt(currentStage/2f), openChestScript[1]);
			rollRandom(Mathf.CeilToInt(currentStage/2f), openChestScript[2]);
			rewardChestProps[1].m_Prefab = rewardProps[openChestScript[1].lootType];
			rewardChestProps[2].m_Prefab = rewardProps[openChestScript[2].lootType];
		
		}

		
	}

	public void disableChests()
	{
		rewardChests [0].gameObject.SetActive (false);
		rewardChests [1].gameObject.SetActive (false);
		rewardChests [2].gameObject.SetActive (false);
		rewardBag.SetActive(false);
        xpBar.transform.position = new Vector3(xpBar.transform.position.x, xpBar.transform.position.y, 100f);
	}

	private void rollRandom(int chestType, openChest _chestScrpt)
	{
		// The integer overload excludes the upper bound, so values run 0–99.
		int randInt = Random.Range (0, 100);
		if (randInt <= 30)
		{
			this.getCubos(chestType, _chestScrpt);
		} 
		else if (randInt <= 70)
		{
			this.getBoosters(chestType, _chestScrpt);
		} 
		else
		{
			this.getItems(chestType, _chestScrpt);
		}
		
		
		
	}
	
	private void getCubos(int chestType, openChest _chestScrpt)
	{
		// Base amount is 10 (76%), 25 (20%) or 50 (4%), then multiplied by the tier: at tier 3, a
		// roll of 25 becomes 75.
		int cuboWon = Random.Range (0, 100);
		if (cuboWon <= 75)
		{
			_chestScrpt.cuboReward = 10;
		} 
		else if (cuboWon <= 95)
		{
			_chestScrpt.cuboReward = 25;
		} 
		else 
		{
			_chestScrpt.cuboReward = 50;
		}
		_chestScrpt.cuboReward = _chestScrpt.cuboReward * chestType;
		_chestScrpt.lootType = 0;
	}
	
	private void getBoosters(int chestType, openChest _chestScrpt)
	{
		// Picks one of four booster slots; lootType becomes the slot plus 4, so boosters use
		// prefab indices 4–7.
		int boosterFound = Random.Range (0, 4);
		// Count is 1 (76%), 3 (20%) or 5 (4%) of that booster before scaling by tier.
		int boosterAmount = Random.Range (0, 100);
		if (boosterAmount <= 75)
		{
			_chestScrpt.boosterReward[boosterFound] = 1;
		} 
		else if (boosterAmount <= 95)
		{
			_chestScrpt.boosterReward[boosterFound] = 3;
		} 
		else 
		{
			_chestScrpt.boosterReward[boosterFound] = 5;
		}
		_chestScrpt.boosterReward[boosterFound] = _chestScrpt.boosterReward[boosterFound] * chestType;
	
		_chestScrpt.lootType = boosterFound + 4;
	}
	
	private void getItems(int chestType, openChest _chestScrpt)
	{
		// Doublers 56%, bombs 30%, nukes 14%.
		int itemFound = Random.Range (0, 100);
		if (itemFound <= 55) {
			_chestScrpt.lootType = 1; //from the itemType we know this is doubler reward//
			int doublerAmount = Random.Range (0, 100);
			// Doubler count goes in itemsReward[2]: 5 (61%), 10 (20%), 15 (10%), 30 (7%) or 60
			// (2%), each times the tier.
			if (doublerAmount <= 60) {
				_chestScrpt.itemsReward [2] = 5 * chestType;
			} else if (doublerAmount <= 80) {
				_chestScrpt.itemsReward [2] = 10 * chestType;
			} else if (doublerAmount <= 90) {
				_chestScrpt.itemsReward [2] = 15 * chestType;
			} else if (doublerAmount <= 97) {
				_chestScrpt.itemsReward [2] = 30 * chestType;
			} else {
				_chestScrpt.itemsReward [2] = 60 * chestType;
			}
						
		}
		else if (itemFound <= 85) {
			_chestScrpt.lootType = 8; //from the itemType we know this is bomb reward//
			int bombAmount = Random.Range (0, 100);
			// Bombs go in itemsReward[0]: 1, 2 or 3 per tier at 76/20/4 percent.
			if (bombAmount <= 75){
				_chestScrpt.itemsReward[0] = 1 * chestType;
			} else if (bombAmount <= 95){
				_chestScrpt.itemsReward[0] = 2 * chestType;
					} else {
				_chestScrpt.itemsReward[0] = 3 * chestType;
			}

		}
		else {
			_chestScrpt.lootType = 9; //from the itemType we know this is nuke reward//
			int nukeAmount = Random.Range (0, 100);
			// Nukes go in itemsReward[1] with the same odds and amounts as bombs.
			if (nukeAmount <= 75){
				_chestScrpt.itemsReward[1] = 1 * chestType;
			} else if (nukeAmount <= 95){
				_chestScrpt.itemsReward[1] = 2 * chestType;
			} else {
				_chestScrpt.itemsReward[1] = 3 * chestType;
			}
			
		}
		
	}
}
