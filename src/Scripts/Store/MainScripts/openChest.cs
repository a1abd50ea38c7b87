/*
 * One-shot reward chest: OnEnable clears the reward fields and hides the message, and the first
 * click opens the chest, fades the message in and grants each nonzero reward through the store
 * inventory or mainScript. chestUsed blocks further clicks until the object is enabled again, and
 * each open decrements mainScript's chest count and feeds the chests-opened achievement.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Soomla.Store;

public class openChest : MonoBehaviour {

public FCMain FCMainScript;
public bool chestUsed;
public Text amount_mesh;
public mainScript _mainscript;
public int cuboReward;
public int[] boosterReward = new int[4];
public int[] itemsReward = new int[3];
public int lootType;

void Start() {
	_mainscript = mainScript.instance;
}
void OnEnable() {
	Init();
	chestUsed = false;
	FCMainScript.Close();
	amount_mesh.color = new Color(amount_mesh.color.r, amount_mesh.color.g, amount_mesh.color.b, 0);
}
void Init() {
	//cubo type
	cuboReward = 0;
	for(int i = 0; i < boosterReward.Length; i++) {
		boosterReward[i] = 0;
	}
	for(int i = 0; i < itemsReward.Length; i++) {
		itemsReward[i] = 0;
	}
}

void OnMouseDown() {
	if(!chestUsed){
		FCMainScript.ToggleOpen();
		chestUsed = true;
		StartCoroutine(fadeColor());
		checkLoot();
		_mainscript.rewardChests--;
		StatTracker.chestsOpened++;
		Achievements.IncrementCheevo("Chests_Opened", (int)StatTracker.chestsOpened);
	}
}
/// <summary>
/// Each granted reward overwrites amount_mesh.text, so the message names the last reward given.
/// boosterReward indices map 0 to time, 1 to move, 2 to XP, and 3 or above to cubo boosters.
/// </summary>
void checkLoot() {
	if(cuboReward > 0) {
		string _plural = cuboReward == 1 ? "" : "s";
		amount_mesh.text = "You got " + cuboReward + " Cubo" + _plural + "!";
		StoreInventory.GiveItem("CurrencyCubo", cuboReward);
		Shop.UpdateCuboAmount();
	}
	for(int i = 0; i < boosterReward.Length; i++) {
        if(boosterReward[i] > 0) {
			string _boostType;
            string _plural = boosterReward[i] == 1 ? "" : "s";
            if(i == 0) {
				_boostType = "ComboTimeBonus";
                amount_mesh.text = "You got " + boosterReward[i] + " time booster" + _plural + "!";
            } else if(i == 1) {
				_boostType = "ComboMoveBonus";
                amount_mesh.text = "You got " + boosterReward[i] + " move booster" + _plural + "!";
            } else if(i == 2) {
				_boostType = "ComboXPBonus";
                amount_mesh.text = "You got " + boosterReward[i] + " xp booster" + _plural + "!";
			}else {
				_boostType = "ComboCuboBonus";
                amount_mesh.text = "You got " + boosterReward[i] + " cubo booster" + _plural + "!";
            }
			StoreInventory.GiveItem(_boostType, boosterReward[i]);
        }
	}
	// Stops before the last index: index 0 is bombs, 1 is nukes, and index 2 is handled below as
	// doubler minutes.
	for(int i = 0; i < itemsReward.Length - 1; i++) {
        if(itemsReward[i] > 0) {
            string _plural = itemsReward[i] == 1 ? "" : "s";
            if(i == 0) {
				StoreInventory.GiveItem("Bomb", itemsReward[i]);
                amount_mesh.text = "You got " + itemsReward[i] + " bomb" + _plural + "!";
            } else {
				StoreInventory.GiveItem("Nuke", itemsReward[i]);
                amount_mesh.text = "You got " + itemsReward[i] + " nuke" + _plural + "!";
            }
        }
	}
	if(itemsReward[2] > 0) {
		amount_mesh.text = "You got a " + itemsReward[2] + " minute doubler!";
		_mainscript.AddDoublerTime(itemsReward[2]);
	}
}
/// <summary>
/// Raises alpha by 0.1 every 0.1 s, taking the message from the transparent state set in OnEnable
/// to visible in about a second.
/// </summary>
IEnumerator fadeColor() {
	Color _fadeColor = amount_mesh.color;
	while(_fadeColor.a < 1f) {
		amount_mesh.color = _fadeColor;
		_fadeColor.a += 0.1f;
		yield return new WaitForSeconds(0.1f);
	}
}
}
