/*
 * Initializes cAudio and creates the Music, SFX and Speech labels at 0.8 before calling Load.
 */
using UnityEngine;

public class audiosettings : MonoBehaviour
{
    private void Awake()
    {
        cAudio.Init();
        cAudio.CreateLabel("Music", 0.8f, null);
        cAudio.CreateLabel("SFX", 0.8f, null);
        cAudio.CreateLabel("Speech", 0.8f, null);
        cAudio.Load();
    }
}
