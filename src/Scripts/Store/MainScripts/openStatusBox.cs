/*
 * Exposes two status popups through static methods: Start copies the inspector arrays into
 * statics, and each EnableBox overload fills any missing text from the defaults and activates box
 * 0 for success or box 1 for failure. Calls made before Start has run find the static arrays still
 * null.
 */
using UnityEngine;
using UnityEngine.UI;

public class openStatusBox : MonoBehaviour {

	public GameObject[] statusBoxes;
	public Text[] statusText;
	public Text[] statusName;

	public string[] defaultmessages;
	public string[] defaultnames;

	private static GameObject[] _statusBoxes;
	private static Text[] _statusText;
	private static Text[] _statusTitle;
	private static string[] _defaultMessages;
	private static string[] _defaultTitles;

	void Start() {
		_statusBoxes = statusBoxes;
		_statusText = statusText;
		_statusTitle = statusName;

		_defaultMessages = defaultmessages;
		_defaultTitles = defaultnames;
	}

	/// <summary>
	/// Message and title both come from the defaults at the same index as the chosen box.
	/// </summary>
	public static void EnableBox(bool success = true) {
		if(success) {
            EnableBox(success, _defaultMessages[0], _defaultTitles[0]);
        } else {
            EnableBox(success, _defaultMessages[1], _defaultTitles[1]);
		}
	}
	public static void EnableBox(bool success, string message) {
		if(success) {
            EnableBox(success, message, _defaultTitles[0]);
        } else {
            EnableBox(success, message, _defaultTitles[1]);
        }
	}
	public static void EnableBox(bool success, string message, string title) {
		if(success) {
			_statusBoxes[0].SetActive(true);
			_statusText[0].text = message;
			_statusTitle[0].text = title;
		}else {
			_statusBoxes[1].SetActive(true);
			_statusText[1].text = message;
            _statusTitle[1].text = title;
		}
	}

}
