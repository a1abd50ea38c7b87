/*
 * Mute toggle for one cAudio channel named by audioLabel: Update mirrors the channel volume into
 * the button texture, and a click swaps between zero and the last remembered nonzero volume, with
 * SFX also driving the "pitch" and "Theme SFX" channels.
 */
using UnityEngine;

public class mute : MonoBehaviour {

public string audioLabel;
public Texture2D[] state;
private float _oldAmount;
public TextMesh amount;

private int _volume;

void Update () {
			// Rounded to whole percent, so a volume of 0.004 reads as 0 and shows the muted
			// texture.
			_volume = Mathf.RoundToInt(cAudio.GetVolume(audioLabel) * 100f);
	if(_volume == 0 && renderer.material.mainTexture != state[0]){
		renderer.material.mainTexture = state[0];
	}
	if(_volume != 0 && renderer.material.mainTexture != state[1]){
		renderer.material.mainTexture = state[1];
	}
}
void OnMouseDown () {
	if(_volume != 0){
		_oldAmount = cAudio.GetVolume(audioLabel);
		cAudio.SetVolume(audioLabel, 0);
		amount.text = "0";
	}else{
		cAudio.SetVolume(audioLabel, _oldAmount);
		if(audioLabel == "Music"){
			mainScript.instance.theme_AS.volume = 0;
			mainScript.instance.credits_AS.volume = 0;
		}
		amount.text = "" +  _oldAmount * 100f;
	}
	if(audioLabel == "SFX") {
		cAudio.SetVolume("pitch", cAudio.GetVolume(audioLabel));
		if(themeSFX.ThemeSounds) {
			cAudio.SetVolume("Theme SFX", cAudio.GetVolume(audioLabel));	
		}else{
			cAudio.SetVolume("Theme SFX", 0);	
		}
	}
}
}
