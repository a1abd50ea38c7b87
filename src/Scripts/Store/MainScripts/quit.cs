/*
 * Quit-dialog button: the accept button quits on click or Escape while the quit box is up, first
 * logging a Stage Quit event if a stage is in progress, and the decline button clears the quit box
 * flag.
 */
using UnityEngine;

public class quit : MonoBehaviour {

public bool accept;
public bool decline;
void Update() {
	if(accept && Input.GetKeyDown(KeyCode.Escape) && mainScript.quitBoxUp){
		Analytics.FirstInteraction("Quit");
		if(mainScript.instance.gameInProgress){
            
			// Stage is sent as "currentStage.substage", for example "3.2".
			Analytics.Event("Stage Quit", new System.Collections.Generic.Dictionary<string, object>(){
                {"Time", mainScript.instance.time}, {"Moves", mainScript.instance.moves}, {"Stage", "" + mainScript.instance.currentStage + "." + mainScript.instance.substage}
            });
		}
		Application.Quit();
	}	
}

void OnMouseDown() {
    if(accept && mainScript.quitBoxUp){
		Analytics.FirstInteraction("Quit");
		if(mainScript.instance.gameInProgress){
			Analytics.Event("Stage Quit", new System.Collections.Generic.Dictionary<string, object>(){
                {"Time", mainScript.instance.time}, {"Moves", mainScript.instance.moves},
                {"Stage", "" + mainScript.instance.currentStage + "." + mainScript.instance.substage}
            });
		}
		Application.Quit();
	}
	if(decline){
		mainScript.quitBoxUp = false;
	}
}
}
