/*
 * Switches a camera's far clip plane between 0 and 1000 according to the sign of its depth. For
 * the camera named play cam, it also hides or shows mainScript's dynamic background.
 */
using UnityEngine;

public class disableCam : MonoBehaviour
{
    private Camera thisCamera;
    public mainScript _mainScrpt;

    private void Start()
    {
        thisCamera = GetComponent<Camera>();
    }

    private void Update()
    {
        // Checking the far plane makes each switch happen once instead of every frame; a depth of
        // exactly 0 changes nothing.
        if (thisCamera.depth < 0f && thisCamera.farClipPlane != 0f)
        {
            thisCamera.farClipPlane = 0f;
            if (name == "play cam")
            {
                if (this._mainScrpt.dynamicBG)
                    this._mainScrpt.dynamicBG.SetActive(false);
            }
        }
        if (thisCamera.depth > 0f && thisCamera.farClipPlane != 1000f)
        {
            thisCamera.farClipPlane = 1000f;
            if (name == "play cam")
            {
                if (this._mainScrpt.dynamicBG)
                    this._mainScrpt.dynamicBG.SetActive(true);
            }
        }
    }
}
