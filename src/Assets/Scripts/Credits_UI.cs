/*
 * Scrolls the credits list slowly down from the top after a short delay each time the panel is
 * enabled, and opens links for credit buttons.
 */
using UnityEngine;
using UnityEngine.UI;

public class Credits_UI : MonoBehaviour {

	public ScrollRect ourScrollRect;
	private float timefloat;
	private float waitTime = 1f;
	
	void Start () {
		waitTime = waitTime*Time.timeScale;
	}
	
	void OnEnable ()
	{

		ourScrollRect.verticalNormalizedPosition = 1;
		timefloat = Time.time;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(ourScrollRect.verticalNormalizedPosition>0 && Time.time > waitTime + timefloat)
		{
			// The speed is 0.005 normalized units per second, so a full scroll from 1 to 0 takes
			// 200 seconds.
			ourScrollRect.verticalNormalizedPosition -= 0.005f*Time.deltaTime;
		}

	}
	
	public void OpenURL(string URL)
	{
		Application.OpenURL(URL);
	}
}
