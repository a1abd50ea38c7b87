/*
 * Drives one stage cube in the stage-select menu. It starts dark, with its chain showing and a
 * slow iTween wobble on its parent; once unlocked it turns white, hides the chain and spins.
 * Pressing the cube writes its identifier into the shared newGame.menuSelector. Releasing it
 * without horizontal mouse movement updates the level info text, and greys or whitens the play
 * button depending on the unlocked state. Unlocked cubes share one rotation through
 * startlvlscrpt.cubeRotations, which is written by the cube referenced as cube1 and copied by the
 * others.
 */
using UnityEngine;
using System.Collections;

public class locked : MonoBehaviour
{
	public int identifier;
	public bool unlocked;
	public GameObject chain;
	public Transform cube1;
	private int oldMenuSelector;
	private bool rotating = false;
	public startLevel startlvlscrpt;
	private Vector3 _eulerAngles;
	/// <summary>
	/// Filled in Start with X positions 3 units apart, counting down from the grandparent's local
	/// X: starting from 0 it holds 0, -3, ... -30.
	/// </summary>
	private float[] menuPosition = new float[11];
	private Color lockedReflectColor = new Color (0.081f, 0.081f, 0.081f, 0.502f);
	private Color unlockedReflectColor = new Color (0.346f, 0.346f, 0.346f, 0.502f);


	// Use this for initialization
	void Start ()
	{
		// Starts in the dark locked look; Update switches to the white look on the first unlocked
		// frame.
		GetComponent<Renderer>().material.color = new Color (0.074f, 0.074f, 0.074f, 1);
		GetComponent<Renderer>().material.SetColor("_ReflectColor", this.lockedReflectColor);
		if(this.chain == null)
		{
			this.chain = this.transform.parent.transform.FindChild("chain").gameObject;
		}
		// Captured before the wobble starts so Update can put the parent back at its resting
		// angles when the cube unlocks.
		this._eulerAngles = transform.parent.transform.eulerAngles;
		StartCoroutine (this.startWobbling());
		float _initialXPos = transform.parent.parent.localPosition.x;
		for(int i=0; i < 11; i++)
		{
			this.menuPosition[i] = _initialXPos;
			_initialXPos -= 3f;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(unlocked)
		{
				// rotating latches the switch to the unlocked look, so it runs only on the first
				// unlocked frame and not every frame.
				if(!this.rotating)
				{
					GetComponent<Renderer>().material.color = Color.white;
					this.GetComponent<Renderer>().material.SetColor("_ReflectColor", this.unlockedReflectColor);
					this.chain.SetActive (false);
					this.transform.parent.transform.eulerAngles = this._eulerAngles;
					this.rotating = true;
				}
				// Only the cube assigned as cube1 advances the spin, by degrees scaled with frame
				// time, and publishes its angles; every other unlocked cube copies them, so all
				// unlocked cubes stay in step.
				if(cube1 == this.transform)
				{
					this.transform.parent.Rotate (-4*Time.deltaTime, 4*Time.deltaTime, -6*Time.deltaTime);
					startlvlscrpt.cubeRotations = transform.parent.eulerAngles;
				}
				else
				{
					this.transform.parent.eulerAngles = startlvlscrpt.cubeRotations;
				}
		}
				
		if(this.oldMenuSelector != newGame.menuSelector){
			this.oldMenuSelector = newGame.menuSelector;
		}
		
	}
	
	void OnMouseDown()
	{
		newGame.menuSelector = identifier;
	}

	public void skipTut()
	{
		newGame.menuSelector = identifier;
	}
	
	void OnMouseExit()
	{
	}

	public void OnMouseUp(){
				
		// The release only counts when the mouse X equals newGameScrpt.oldMousePos, so a drag that
		// scrolls the menu does not select a stage.
		if(startlvlscrpt.newGameScrpt.oldMousePos == Input.mousePosition.x)
		{
			startlvlscrpt.newGameScrpt.iTweenThis(2f);
			startlvlscrpt.newGameScrpt._mainScrpt.SetCurrentStage (newGame.menuSelector);
			// Selector 0 is the tutorial; other values index levelNames directly.
			if (newGame.menuSelector != 0)
			{
				startlvlscrpt.newGameScrpt.levelInfoText.text = "Stage " + newGame.menuSelector + ": " + startlvlscrpt.newGameScrpt.levelNames[newGame.menuSelector];
			}
			else
			{
				startlvlscrpt.newGameScrpt.levelInfoText.text = "Tutorial";
			}

			if (unlocked)
			{
				startlvlscrpt.newGameScrpt.playbutton.GetComponent<Renderer>().material.color = Color.white;
				startlvlscrpt.newGameScrpt.levelInfoText.GetComponent<Renderer>().material.color = Color.white;
			} else {
				startlvlscrpt.newGameScrpt.playbutton.GetComponent<Renderer>().material.color = Color.grey;
				startlvlscrpt.newGameScrpt.levelInfoText.GetComponent<Renderer>().material.color = Color.grey;
			}
		}
	}

	private IEnumerator startWobbling()
	{
		iTween.RotateBy (transform.parent.gameObject, iTween.Hash ("x", -0.005f, "time", 6,"easetype", "linear"));
		iTween.RotateBy (transform.parent.gameObject, iTween.Hash ("y", -0.004f, "time", 7,"easetype", "linear"));
		iTween.RotateBy (transform.parent.gameObject, iTween.Hash ("z", -0.003f, "time", 7,"easetype", "linear"));
		yield return new WaitForSeconds(4f);
		
		iTween.RotateBy (transform.parent.gameObject, iTween.Hash ("x", 0.005f, "time", 6,"easetype", "linear", "looptype" ,"pingPong"));
		iTween.RotateBy (transform.parent.gameObject, iTween.Hash ("y", 0.004f, "time", 7,"easetype", "linear", "looptype","pingPong"));
		iTween.RotateBy (transform.parent.gameObject, iTween.Hash ("z", 0.003f, "time", 7,"easetype", "linear", "looptype","pingPong"));

	}


}
