/*
 * Singleton that plays a named clip once through its single AudioSource, looking the clip up in
 * its array by name.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;

    [Header("Sound effects")]
    public AudioSource sfxSource;
    public AudioClip[] clips;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    internal void PlaySFX(string clipName, bool randomPitch)
    {
        for (int i = 0; i < clips.Length; i++)
        {
            // Every clip whose name matches is played, and a name with no match plays nothing.
            if (clips[i].name == clipName)
            {
                // A slightly random pitch keeps repeated explosions from sounding the same.
                sfxSource.pitch = randomPitch ? Random.Range(0.9f, 1.1f) : 1f;
                sfxSource.PlayOneShot(clips[i]);
            }
        }
    }
}
