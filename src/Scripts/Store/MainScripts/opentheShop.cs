/*
 * Opens the shop on click; an inactive shop object is activated first and the click replayed by
 * Invoke 0.1 s later.
 */
using UnityEngine;

public class opentheShop : MonoBehaviour {

public Shop shopScrpt;

void OnMouseDown() {
	cAudio.PlayOneShot("SFX", shopScrpt.mainScrpt.soundFx[0], 1f);
	if(shopScrpt.openShop || Opencoding.Console.DebugConsole.IsVisible)
		return;
	if(!shopScrpt.gameObject.activeInHierarchy) {
		shopScrpt.gameObject.SetActive(true);
		Invoke("OnMouseDown", 0.1f);
		return;
	}
		
	shopScrpt.ToggleShop();
}
}
