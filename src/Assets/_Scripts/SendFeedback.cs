/*
 * A click handler that emails the debug console log, then passes ExecuteWhen a console-hiding
 * action and a visibility check.
 */
using UnityEngine;
using Opencoding.Console;


public class SendFeedback : MonoBehaviour {

	public void ContactUs()
	{
		Debug.Log("Feedback button has been pressed.");
		DebugConsole.Instance.EmailLog();
		this.ExecuteWhen(() => { DebugConsole.IsVisible = false; },  () => { return DebugConsole.IsVisible; } );
	}

    void OnMouseDown()
    {
        ContactUs();
    }
}
