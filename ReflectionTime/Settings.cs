/*
 * Shows and toggles the sound setting kept in the sound preference, where 2 means off and any
 * other value, including an unset 0, means on.
 */
using UnityEngine;
using UnityEngine.UI;
public class Settings : MonoBehaviour {
    public Sprite soundON;
    public Sprite soundOFF;
    public Image image;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        // Polled every frame, so changes made elsewhere show up at once.
        if (PlayerPrefs.GetInt("sound") != 2)
        {
            image.sprite = soundON;
        }
        else
        {
            image.sprite = soundOFF;
        }
	}
    public void SoundSet()
    {
        // Toggles the value between 2 and 0.
        if(PlayerPrefs.GetInt("sound") != 2)
        {
            PlayerPrefs.SetInt("sound", 2);
        }
        else
        {
            PlayerPrefs.SetInt("sound", 0);
        }

    }
}
