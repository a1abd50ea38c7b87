using UnityEngine;
using System.Collections;

public class startLevel : MonoBehaviour
{
	public newGame newGameScrpt;
	// the stage select's back button instead of its Play button
	public bool back;
	// the turning of the selected stage cube, shared by all stage cubes
	public Vector3 cubeRotations;

	void OnMouseDown()
	{
		if(!this.newGameScrpt.selectionMenuUp || Shop.instance.openShop)
		{
			return;
		}
		if(this.back)
		{
			this.newGameScrpt.selectionMenuUp = false;
			this.newGameScrpt.backbutton.transform.position = new Vector3(2.9f, -2.6f, -9);
			this.newGameScrpt.StartCoroutine(this.newGameScrpt.moveCamBack());
			return;
		}
		int stage = newGame.menuSelector;
		if(this.newGameScrpt.lockedScrpt[stage].unlocked)
		{
			iTween.PunchScale(this.gameObject, new Vector3(0.1f, 0.4f, 0.1f), 1f);
			this.newGameScrpt.StartLevel(stage);
		}
		else
		{
			cAudio.PlayOneShot("SFX", this.newGameScrpt._mainScrpt.soundFx[12], 0.5f);
		}
	}
}
