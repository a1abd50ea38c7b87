/*
 * One second after start, detects a 4:3 screen (an aspect between 1.3 and 1.34; 4:3 is about
 * 1.333) and applies camsize.
 */
using System.Collections;
using UnityEngine;

public class fixRatioCam : MonoBehaviour
{
    public Camera thisCam;
    public float camsize;

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(1f);
        if (thisCam.aspect > 1.3f && thisCam.aspect < 1.34f)
        {
            Debug.Log("4:3 aspect ratio detected.");
            // camsize is the orthographic size for an orthographic camera, and otherwise the
            // camera's z position.
            if (thisCam.isOrthoGraphic)
            {
                thisCam.orthographicSize = camsize;
            }
            else
            {
                thisCam.transform.position = new Vector3(thisCam.transform.position.x, thisCam.transform.position.y, camsize);
            }
        }
        yield break;
    }
}
