using UnityEngine;

/// <summary>
/// Plays the game's clips through this object's AudioSource. Nothing plays while the "sound"
/// preference is 2, the value Settings.SoundSet stores for off.
/// </summary>
public class Sounds : MonoBehaviour {
    public AudioClip death;
    public AudioClip rain;
    public AudioClip bounce;

    public void PlayDeath()
    {
        Play(death);
    }
    public void PlayRain()
    {
        Play(rain);
    }
    public void Playbounce()
    {
        Play(bounce);
    }
    void Play(AudioClip clip)
    {
        if (PlayerPrefs.GetInt("sound") != 2)
            GetComponent<AudioSource>().PlayOneShot(clip);
    }
}
