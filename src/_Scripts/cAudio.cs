/*
 * Plays sounds through named labels, each a GameObject whose first AudioSource stands for the
 * label, plus any sources that Play adds. CreateLabel must come before PlayOneShot, which ignores
 * unknown labels, while Play creates a missing label itself with a default of 1. A label's volume
 * is its saved percent if one exists, else the default given at creation, else 1. SetVolume saves
 * the percent and applies it to every source on the label's object. Init drops labels whose
 * objects were destroyed, and Load reapplies the saved volumes.
 */
using UnityEngine;
using System.Collections.Generic;

// Audio labels: each label is an object "cAudio <label>" whose AudioSources play at the label's volume.
// Volumes are saved 0-100 in PlayerPrefs; "Music" and "SFX" share the keys the settings sliders save.
public static class cAudio {

    private static Dictionary<string, AudioSource> labels = new Dictionary<string, AudioSource>();
    private static Dictionary<string, float> defaultVolumes = new Dictionary<string, float>();

    private static string VolumeKey(string label) {
        if (label == "Music") {
            return "Music Volume";
        }
        if (label == "SFX") {
            return "Fx Volume";
        }
        return label + " Volume";
    }

    public static void Init() {
        // forget labels whose objects are gone
        List<string> gone = new List<string>();
        // Removal goes through a separate list because a Dictionary cannot be changed while it is
        // being enumerated.
        foreach (KeyValuePair<string, AudioSource> label in labels) {
            if (label.Value == null) {
                gone.Add(label.Key);
            }
        }
        for (int i = 0; i < gone.Count; i++) {
            labels.Remove(gone[i]);
        }
    }

    public static void CreateLabel(string label, float volume, AudioClip clip = null) {
        // A live existing label keeps its first default volume; a repeated call can only swap its
        // clip.
        if (labels.ContainsKey(label) && labels[label] != null) {
            if (clip != null) {
                labels[label].clip = clip;
            }
            return;
        }
        // A label whose object was destroyed reaches this point and gets a new object, which
        // replaces the stale entry.
        defaultVolumes[label] = volume;
        GameObject go = new GameObject("cAudio " + label);
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = GetVolume(label);
        labels[label] = source;
    }

    // applies the saved volumes to the labels' sources
    public static void Load() {
        foreach (KeyValuePair<string, AudioSource> label in labels) {
            if (label.Value != null) {
                ApplyVolume(label.Key, GetVolume(label.Key));
            }
        }
    }

    public static float GetVolume(string label) {
        string key = VolumeKey(label);
        if (PlayerPrefs.HasKey(key)) {
            // The saved percent is turned back into 0..1: 75 gives 0.75, and out-of-range values
            // are clamped.
            return Mathf.Clamp01(PlayerPrefs.GetInt(key) / 100f);
        }
        float volume;
        return defaultVolumes.TryGetValue(label, out volume) ? volume : 1f;
    }

    public static void SetVolume(string label, float volume) {
        volume = Mathf.Clamp01(volume);
        // The volume is stored as a whole percent, so 0.333 saves as 33 and reads back as 0.33.
        PlayerPrefs.SetInt(VolumeKey(label), Mathf.RoundToInt(volume * 100f));
        ApplyVolume(label, volume);
    }

    private static void ApplyVolume(string label, float volume) {
        AudioSource source;
        if (!labels.TryGetValue(label, out source) || source == null) {
            return;
        }
        // Every AudioSource on the label's object gets the volume, including the ones Play added,
        // since they share that object.
        foreach (AudioSource s in source.GetComponents<AudioSource>()) {
            s.volume = volume;
        }
    }

    // volumeScale scales the label's volume; on the label "pitch" it sets the pitch instead
    public static void PlayOneShot(string label, AudioClip clip, float volumeScale = 1f) {
        AudioSource source;
        if (clip == null || !labels.TryGetValue(label, out source) || source == null) {
            return;
        }
        if (label == "pitch") {
            source.pitch = volumeScale;
            source.PlayOneShot(clip, 1f);
        } else {
            source.PlayOneShot(clip, volumeScale);
        }
    }

    // a new AudioSource on the label playing the clip at the label's volume
    public static AudioSource Play(string label, AudioClip clip, bool loop = false) {
        AudioSource labelSource;
        if (!labels.TryGetValue(label, out labelSource) || labelSource == null) {
            CreateLabel(label, 1f);
            labelSource = labels[label];
        }
        AudioSource source = labelSource.gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.loop = loop;
        source.volume = GetVolume(label);
        source.Play();
        if (!loop && clip != null) {
            // Non-looping sources are removed one second after their clip ends; looping ones are
            // left to the caller.
            Object.Destroy(source, clip.length + 1f);
        }
        return source;
    }
}
