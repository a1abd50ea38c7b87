/*
 * Shows a build label on screen, in edit mode as well, and at start fetches a version number from
 * a server, adding an update notice to the label when that number is higher.
 */
using UnityEngine;
using System.Collections;

[ExecuteInEditMode]
public class RefreshTestCS : MonoBehaviour
{
	public string buildName;
	public int versionNumber;
	
	public void OnGUI()
	{
		GUILayout.Label(string.Format(" Cubiq Beta {0}: {1}", versionNumber, buildName));
	}

	public IEnumerator Start()
	{
		WWW www = new WWW("http://updates.example/cubiq/version");
		yield return www;

		int version = 0;
		// A non-numeric or failed response leaves the label unchanged; in the format, {1} is the
		// old name and {0} the newer version.
		if(int.TryParse(www.text, out version) && versionNumber < version)
		{
			buildName = string.Format("{1}\n <color=red><b>UPDATE AVAILABLE! Please update to version {0}</b></color>.", version, buildName);
		}
	}
}
